/*
 * Run and the constructor have empty bodies, so calling either changes no state.
 */
using System.Runtime.CompilerServices;

namespace BRIMERIO.Internal;

#pragma warning disable 219, 162

internal class Tests {
    private static bool _Rule;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Run()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Tests()
    {
    }
}
