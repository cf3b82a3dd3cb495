using System.Runtime.CompilerServices;

namespace BRIMERIO.Internal;

internal class Watcher
{
    private static bool _Account;

    /// <summary>
    /// NoInlining keeps each call to this empty method a real call.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Watcher()
    {
    }
}
