/*
 * Defines a multi-use attribute that holds three booleans and an optional string, each with its
 * own getter and setter method. It also defines a class whose static method and constructor are
 * empty and marked NoInlining, so the JIT keeps calls to them as real calls.
 */
using System.Runtime.InteropServices;

namespace BRIMERIO.Internal
{
    /// <summary>
    /// AllowMultiple lets one target carry several instances, and Inherited = false stops the
    /// attribute from passing to derived classes or overriding members.
    /// </summary>
    [ComVisible(true), AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    internal sealed class ObserverAdapter : Attribute
    {
        /// <summary>
        /// Stays false until NewAdapter sets it. PostAdapter returns it.
        /// </summary>
        bool m_RegistryAdapter;
        public bool PostAdapter() => m_RegistryAdapter;
        public void NewAdapter(bool d) => m_RegistryAdapter = d;
        bool iteratorAdapter;
        public bool SortAdapter() => iteratorAdapter;
        public void RunAdapter(bool d) => iteratorAdapter = d;
        private bool m_ContextAdapter;
        /// <summary>
        /// Stays null until ConnectTask is called, and ListTask returns whatever was stored.
        /// </summary>
        private string? _ProxyAdapter;
        public string? ListTask() => _ProxyAdapter;
        public void ConnectTask(string? d) => _ProxyAdapter = d;
        public bool CountTask() => m_ContextAdapter;
        public void CompareTask(bool d) => m_ContextAdapter = d;
        /// <summary>
        /// Both return constants that do not depend on any instance state.
        /// </summary>
        internal static bool PatchIdentifier() => true;
        internal static bool ConnectIdentifier() => false;
    }

    internal class ResolverAdapter
    {
        static bool m_MethodAdapter;
        /// <summary>
        /// NoInlining keeps Touch a real call even though its body is empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Touch()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ResolverAdapter()
        {
        }
    }
}
