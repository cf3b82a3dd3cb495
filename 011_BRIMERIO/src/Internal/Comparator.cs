/*
 * Declares an empty internal class, whose static Initialize method and constructor do nothing, and
 * an attribute that can be placed several times on many kinds of target. The attribute holds three
 * Boolean flags and one string, each read and written through its own pair of methods. Every
 * method marked NoInlining stays a real call at run time. No method checks or links the values;
 * each setter just overwrites its field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Internal;

internal class Comparator {
    static bool m_Test;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Initialize() {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Comparator() {
    }
}

/// <summary>
/// Inherited = false means a derived class does not see instances placed on its base.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct |
                AttributeTargets.Enum | AttributeTargets.Method |
                AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
                AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate,
                AllowMultiple = true, Inherited = false)] // Multiuse attribute.
[ComVisible(true)]
internal sealed class Field : Attribute {
    // Attribute state.
    private bool m_Utils;
    private bool _Params;
    private bool _Tokenizer;
    /// <summary>
    /// Stays null until LogoutParser runs, so CalculateParser returns null before then.
    /// </summary>
    private string m_Error;

    /// <summary>
    /// Gets the Boolean value associated with this attribute instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CollectParser() => m_Utils;

    /// <summary>
    /// Last call wins; CollectParser returns the value most recently passed here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PostParser(bool c) => m_Utils = c;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DefineParser() => _Params;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ComputeParser(bool c) => _Params = c;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string CalculateParser() => m_Error;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LogoutParser(string c) => m_Error = c;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool MoveParser() => _Tokenizer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CloneParser(bool c) => _Tokenizer = c;

    /// <summary>
    /// Returns a constant true without reading any field.
    /// </summary>
    internal static bool ComputeCollection() {
        return true;
    }

    /// <summary>
    /// Returns a constant false without reading any field.
    /// </summary>
    internal static bool SortCollection() {
        return false;
    }
}
