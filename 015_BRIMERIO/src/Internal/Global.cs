/*
 * Defines an attribute that stores three flags and one string, each read and written through its
 * own pair of methods, plus two static methods that return fixed true and false values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Internal;

[ComVisible(true)]
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
internal sealed class Global : Attribute
{
    /// <summary>
    /// The getter and setter for m_Info form a pair; NoInlining keeps each accessor a separate
    /// call.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DeleteIterator() => m_Info;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void NewIterator(bool @as) => m_Info = @as;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ForgotIterator() => m_Annotation;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PrepareIterator(bool @as) => m_Annotation = @as;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string SortIterator() => _Helper;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteIterator(string @as) => _Helper = @as;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool RestartService() => m_Advisor;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DisableService(bool @as) => m_Advisor = @as;
    private bool m_Info;
    private bool m_Annotation;
    private bool m_Advisor;
    private string _Helper;
    /// <summary>
    /// Always returns true; NewMethod below always returns false.
    /// </summary>
    internal static bool PrintMethod() => true;
    internal static bool NewMethod() => false;
}
