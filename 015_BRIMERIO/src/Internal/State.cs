/*
 * An internal class whose static method and constructor do nothing and are marked so the JIT never
 * inlines them.
 */
using System.Runtime.CompilerServices;

namespace BRIMERIO.Internal
{
    internal class State
    {
        private static bool setGetter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal void InitializeValueSmall()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public State()
        {
        }
    }
}
