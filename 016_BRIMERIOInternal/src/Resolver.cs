/*
 * Declares a class with a static flag, and a static Initialize method and a constructor whose
 * bodies are empty.
 */
using System.Runtime.CompilerServices;

namespace BRIMERIO.Internal;

class Resolver
{
    static bool m_Broadcaster;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Resolver()
    {
    }
}
