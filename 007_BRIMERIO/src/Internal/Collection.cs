/*
 * An attribute that can be applied many times to almost any code element, holding three flags and
 * one string. Each value is read and written only through its own pair of non-inlined methods, and
 * two static helpers return fixed booleans.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Internal
{
    /// <summary>
    /// AllowMultiple lets one target carry several instances, and Inherited false keeps it off
    /// derived types and overriding members.
    /// </summary>
    [ComVisible(true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    sealed class Collection : Attribute
    {
        /// <summary>
        /// Read by RunExporter and written by ResolveExporter; false until set.
        /// </summary>
        bool m_Setter;

        bool _Attr;

        bool m_Token;

        /// <summary>
        /// Null until ManageExporter assigns it; AssetExporter returns it unchanged.
        /// </summary>
        string m_Factory;

        /// <summary>
        /// NoInlining keeps each accessor a distinct call instead of folding it into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RunExporter()
        {
            return this.m_Setter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResolveExporter(bool h)
        {
            this.m_Setter = h;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetExporter()
        {
            return this._Attr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrepareExporter(bool h)
        {
            this._Attr = h;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AssetExporter()
        {
            return this.m_Factory;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ManageExporter(string h)
        {
            this.m_Factory = h;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoginExporter()
        {
            return this.m_Token;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckExporter(bool h)
        {
            this.m_Token = h;
        }

        /// <summary>
        /// Returns true whatever any instance holds.
        /// </summary>
        internal static bool RateState()
        {
            return true;
        }

        /// <summary>
        /// Returns false, the fixed counterpart to RateState.
        /// </summary>
        internal static bool AddState()
        {
            return false;
        }

    }

}
