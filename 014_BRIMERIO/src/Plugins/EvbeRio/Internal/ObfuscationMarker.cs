/*
 * Declares an empty static method and an empty constructor, each marked NoInlining so the JIT
 * keeps every call to them.
 */
using System.Runtime.CompilerServices;

namespace BRIMERIO.Plugins.EvbeRio.Internal;

internal class ObfuscationMarker
{
    private static bool _flag;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ObfuscationMarker()
    {
    }
}
