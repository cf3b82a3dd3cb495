/*
 * Defines an attribute that holds three boolean flags and one string. Each value sits in a private
 * field that is read and written only through its own pair of non-inlined methods. The attribute
 * may be applied more than once to assemblies, types, members, parameters and delegates, and
 * derived classes do not inherit it. The two static helpers return fixed constants and touch no
 * field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Internal;

#pragma warning disable 219, 162

[ComVisible(true)]
[AttributeUsage(AttributeTargets.Assembly
                | AttributeTargets.Class
                | AttributeTargets.Struct
                | AttributeTargets.Enum
                | AttributeTargets.Method
                | AttributeTargets.Property
                | AttributeTargets.Field
                | AttributeTargets.Event
                | AttributeTargets.Interface
                | AttributeTargets.Parameter
                | AttributeTargets.Delegate,
    AllowMultiple = true, Inherited = false)]
internal sealed class Predicate : Attribute
{
    private bool service;
    private bool m_Container;
    private bool m_Producer;
    /// <summary>
    /// Stays null until MoveConfiguration assigns it, so CalculateConfiguration can return null;
    /// the bool fields likewise start false.
    /// </summary>
    private string m_Dic;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool PrepareConfiguration() => service;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CompareConfiguration(bool value) => service = value;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AddConfiguration() => m_Container;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetConfiguration(bool value) => m_Container = value;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string CalculateConfiguration() => m_Dic;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MoveConfiguration(string value) => m_Dic = value;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool MapConfiguration() => m_Producer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CalcConfiguration(bool value) => m_Producer = value;

    internal static bool RemoveInstance() => true;
    internal static bool FillInstance() => false;
}
