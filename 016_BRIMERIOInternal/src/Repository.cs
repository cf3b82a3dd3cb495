/*
 * Defines an attribute that can sit on almost any program element and carries three flags and one
 * string. Each value is read and written through its own pair of non-inlined methods. Two static
 * methods return the fixed results true and false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Internal;

[ComVisible(true)]
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
sealed class Repository : Attribute
{
    internal static bool ChangeList() => true;

    bool annotation;
    bool _Task;
    bool m_Dispatcher;
    string _Struct;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool FillInterceptor() => annotation;

    /// <summary>
    /// Each setter writes the field its getter reads: ViewInterceptor pairs with FillInterceptor,
    /// PushInterceptor with ConnectInterceptor, SortInterceptor with PatchInterceptor, and
    /// SetupInterceptor with LogoutInterceptor.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ViewInterceptor(bool ab) => annotation = ab;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ConnectInterceptor() => _Task;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PushInterceptor(bool ab) => _Task = ab;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string PatchInterceptor() => _Struct;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SortInterceptor(string ab) => _Struct = ab;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool LogoutInterceptor() => m_Dispatcher;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupInterceptor(bool ab) => m_Dispatcher = ab;

    internal static bool TestList() => false;
}
