/*
 * Defines an attribute that stores three boolean flags and one string for its target. Each value
 * sits in a private field and is read and written through a get/set method pair marked NoInlining,
 * rather than through a property. Two static helpers return fixed constants.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Plugins.EvbeRio.Internal;

/// <summary>
/// AllowMultiple lets one target carry several instances, and Inherited = false keeps them off
/// derived classes and overriding members.
/// </summary>
[AttributeUsage(
        AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum |
        AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true,
        Inherited = false)]
[ComVisible(true)]
internal sealed class ObfuscationSettingsAttribute : Attribute
{
    /// <summary>
    /// Starts true, so a new instance reports exclude until SetExclude(false) is called.
    /// </summary>
    private bool _exclude = true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetExclude()
    {
        return _exclude;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetExclude(bool value)
    {
        _exclude = value;
    }

    private bool _applyToMembers;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetApplyToMembers()
    {
        return _applyToMembers;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetApplyToMembers(bool value)
    {
        _applyToMembers = value;
    }

    private bool _stripAfterObfuscation;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetStripAfterObfuscation()
    {
        return _stripAfterObfuscation;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetStripAfterObfuscation(bool value)
    {
        _stripAfterObfuscation = value;
    }

    /// <summary>
    /// Has no initializer, so GetFeature returns null until SetFeature assigns it.
    /// </summary>
    private string _feature;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetFeature()
    {
        return _feature;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetFeature(string value)
    {
        _feature = value;
    }

    /// <summary>
    /// Returns a constant with no side effect; AlwaysFalse below does the same with false.
    /// </summary>
    internal static bool AlwaysTrue()
    {
        return true;
    }

    internal static bool AlwaysFalse()
    {
        return false;
    }
}
