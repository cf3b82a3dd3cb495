/*
 * Defines an attribute that can be applied several times to assemblies, types, members, parameters
 * and delegates, and is not inherited by derived types. It stores three flags and one string, each
 * read and written through its own pair of non-inlined methods, and offers two static methods that
 * return constant true and false.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Application.Internal;

/// <summary>
/// Represents the register.
/// </summary>
[ComVisible(true)]
[AttributeUsage(
    AttributeTargets.Assembly |
    AttributeTargets.Class |
    AttributeTargets.Struct |
    AttributeTargets.Enum |
    AttributeTargets.Method |
    AttributeTargets.Property |
    AttributeTargets.Field |
    AttributeTargets.Event |
    AttributeTargets.Interface |
    AttributeTargets.Parameter |
    AttributeTargets.Delegate,
    AllowMultiple = true,
    Inherited = false
)]
internal sealed class Reg : Attribute
{
    private bool m_Publisher;

    private bool _Role;

    private bool code;

    private string m_Proc;

    /// <summary>
    /// Returns the flag written by QueryWrapper, which is false until that setter runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool MapWrapper() => m_Publisher;

    /// <summary>
    /// Queries the wrapper.
    /// </summary>
    /// <param name="d">if set to <c>true</c> [d].</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void QueryWrapper(bool d) => m_Publisher = d;

    /// <summary>
    /// Returns the flag written by SelectWrapper.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool SetWrapper() => _Role;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SelectWrapper(bool d)
    {
        _Role = d;
    }

    /// <summary>
    /// Returns the string written by CalculateWrapper, which is null until that setter runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string ChangeWrapper()
    {
        return m_Proc;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CalculateWrapper(string d)
    {
        m_Proc = d;
    }

    /// <summary>
    /// Returns the flag written by DisableWrapper.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CountWrapper()
    {
        return code;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DisableWrapper(bool d)
    {
        code = d;
    }

    /// <summary>
    /// Returns true without reading any instance state.
    /// </summary>
    internal static bool ViewAttribute() => true;

    internal static bool DestroyAttribute() => false;
}
