/*
 * Declares a class whose static Run method and constructor both have empty bodies, so calling
 * either has no effect.
 */
using System.Runtime.CompilerServices;

namespace BRIMERIO.Application.Internal;

internal class MessageWorker
{
    private static bool _ValueWorker;

    [MethodImpl(MethodImplOptions.NoInlining)] internal static void Run()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)] public MessageWorker()
    {
    }
}
