/*
 * Declares a class with a static flag, an empty static initializer method and an empty
 * constructor.
 */
using System.Runtime.CompilerServices;

namespace BRIMERIO.Internal;

internal class Indexer
{

    static bool m_Proccesor;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Indexer()
    {
    }
}
