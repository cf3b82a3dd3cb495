/*
 * Defines an attribute that can be placed more than once on assemblies, types, members, parameters
 * and delegates, carrying three flags and one string setting. Each value sits in a private field
 * reached only through a paired get and set method. Every accessor is marked special-named and
 * non-inlinable. Nothing in the class reads the values itself. Two static helpers return fixed
 * booleans.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Plugins.Authentication.Internal
{
    /// <summary>
    /// COM can see this type. AllowMultiple lets several instances sit on one target, and Inherited
    /// = false keeps them off derived types and overriding members.
    /// </summary>
    [ComVisible(true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    internal sealed class MarkerAttribute : Attribute
    {


        /// <summary>
        /// Each flag stays false, and the string below stays null, until its setter is called.
        /// </summary>
        private bool _exclude;

        private bool _stripAfterProcessing;

        private bool _applyToMembers;

        private string _feature;
        /// <summary>
        /// NoInlining keeps each accessor a separate call instead of being merged into its callers.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.NoInlining)]
        [method: SpecialName]
        public bool GetExclude()
        {
            return _exclude;
        }
        [method: MethodImpl(MethodImplOptions.NoInlining)]
        [method: SpecialName]
        public void SetExclude(bool value)
        {
            _exclude = value;
        }
        [method: MethodImpl(MethodImplOptions.NoInlining)]
        [method: SpecialName]
        public bool GetStripAfterProcessing()
        {
            return _stripAfterProcessing;
        }
        [method: MethodImpl(MethodImplOptions.NoInlining)]
        [method: SpecialName]
        public void SetStripAfterProcessing(bool value)
        {
            _stripAfterProcessing = value;
        }
        [method: MethodImpl(MethodImplOptions.NoInlining)]
        [method: SpecialName]
        public string GetFeature()
        {
            return _feature;
        }
        [method: MethodImpl(MethodImplOptions.NoInlining)]
        [method: SpecialName]
        public void SetFeature(string value)
        {
            _feature = value;
        }
        [method: MethodImpl(MethodImplOptions.NoInlining)]
        [method: SpecialName]
        public bool GetApplyToMembers()
        {
            return _applyToMembers;
        }
        [method: MethodImpl(MethodImplOptions.NoInlining)]
        [method: SpecialName]
        public void SetApplyToMembers(bool value)
        {
            _applyToMembers = value;
        }

        /// <summary>
        /// These results are constant and touch no instance state.
        /// </summary>
        internal static bool ReturnTrue()
        {
            return true;
        }

        internal static bool ReturnFalse()
        {
            return false;
        }


    }

}
