/*
 * An attribute that can be placed, any number of times, on methods, types, fields, parameters, the
 * assembly and other targets, carrying three flags and a message. Each field is read and written
 * through its own pair of non-inlined methods rather than through properties, and two static
 * members return fixed booleans.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Internal
{
    /// <summary>
    /// Inherited = false keeps the attribute from being reported on derived classes or overriding
    /// members when inherited attributes are requested.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Assembly | AttributeTargets.Delegate | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    [ComVisible(true)]
    internal sealed class Struct : System.Attribute
    {
        #region Field
        /// <summary>
        /// Starts true; QueryAccount overwrites it and VisitAccount returns it.
        /// </summary>
        private bool mapping = true;
        private bool _Page;
        private bool m_Prototype = true;
        /// <summary>
        /// Stays null until RegisterAccount runs, so ResetAccount returns null before that.
        /// </summary>
        private string m_Message;
        #endregion

        #region Property
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VisitAccount()
        {
            return mapping;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void QueryAccount(bool value)
        {
            mapping = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CompareAccount()
        {
            return _Page;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SortAccount(bool value)
        {
            _Page = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ResetAccount()
        {
            return m_Message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterAccount(string value)
        {
            m_Message = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveWrapper()
        {
            return m_Prototype;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CloneWrapper(bool value)
        {
            m_Prototype = value;
        }
        #endregion

        /// <summary>
        /// Returns true on every call, while EnableWrapper returns false; neither touches instance
        /// state.
        /// </summary>
        static internal bool DefineWrapper() => true;

        static internal bool EnableWrapper() => false;
    }
}
