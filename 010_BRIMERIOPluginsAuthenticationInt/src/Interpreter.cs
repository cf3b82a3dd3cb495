/*
 * Declares an internal class whose static Initialize method and constructor have empty bodies and
 * are never inlined.
 */
using System.Runtime.CompilerServices;

namespace BRIMERIO.Plugins.Authentication.Internal;
internal class Interpreter {
    private static bool consumer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Initialize () {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Interpreter () {
    }
}
