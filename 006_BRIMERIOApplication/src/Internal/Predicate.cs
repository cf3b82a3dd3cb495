/*
 * Holds a private static flag and exposes an empty static Initialize method and an empty
 * constructor, both marked to stay out of inlining.
 */
using System.Runtime.CompilerServices;

namespace BRIMERIO.Application.Internal;

internal class Predicate
{
    private static bool m_Interceptor;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Predicate()
    {
    }
}
