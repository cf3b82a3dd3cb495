/*
 * Defines a COM-visible attribute that can be applied many times to most kinds of target and is
 * not inherited. It carries three flags and one string, each read and written through its own pair
 * of methods, and adds two static methods with fixed results.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Plugins.Authentication.Internal;

[ComVisible(true)]
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Event | AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
internal sealed class Merchant : Attribute {
    /// <summary>
    /// Read by ChangeParams and set by FillParams; false until set.
    /// </summary>
    private bool m_Reg;
    /// <summary>
    /// Read by UpdateParams and set by DeleteParams.
    /// </summary>
    private bool predicate;
    /// <summary>
    /// Read by InstantiateParams and set by CalculateParams.
    /// </summary>
    private bool m_Customer;
    /// <summary>
    /// Read by StopParams and set by CollectParams; null until CollectParams runs.
    /// </summary>
    private string _Helper;

    [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
    public bool ChangeParams () => m_Reg;

    [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
    public void FillParams ( bool q ) => m_Reg = q;

    [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
    public bool UpdateParams () => predicate;

    [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
    public void DeleteParams ( bool q ) => predicate = q;

    [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
    public string StopParams () => _Helper;

    [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
    public void CollectParams ( string q ) => _Helper = q;

    [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
    public bool InstantiateParams () => m_Customer;

    [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
    public void CalculateParams ( bool q ) => m_Customer = q;
    /// <summary>
    /// Always returns true and reads no state.
    /// </summary>
    internal static bool InsertRecord () => true;
    /// <summary>
    /// Always returns false, the opposite of InsertRecord.
    /// </summary>
    internal static bool TestRecord () => false;
}
