/*
 * Defines an attribute that stores three bools and one string in private fields, each read and
 * written through its own pair of methods rather than through properties. No method touches any
 * field but its own. Two static methods return fixed booleans and read no state, and each applied
 * instance keeps its own values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using BRIMERIO.Core.Plugins;
using BRIMERIO.Plugins;

namespace BRIMERIO.Internal;

/// <summary>
/// The targets cover everything except modules, constructors, return values and generic parameters;
/// AllowMultiple lets the attribute appear more than once on one target.
/// </summary>
[AttributeUsage(AttributeTargets.Class
                | AttributeTargets.Assembly
                | AttributeTargets.Struct
                | AttributeTargets.Enum
                | AttributeTargets.Method
                | AttributeTargets.Property
                | AttributeTargets.Field
                | AttributeTargets.Event
                | AttributeTargets.Interface
                | AttributeTargets.Parameter
                | AttributeTargets.Delegate,
    AllowMultiple = true, // multiuse attribute.
    Inherited = false)] // This is not inherited in any derived class.

[ComVisible(true)] 
internal sealed class Queue : Attribute
{
    /// <summary>
    /// Always returns true, regardless of any instance.
    /// </summary>
    internal static bool PopWrapper()
    {
        return true;
    }
    /// <summary>
    /// SpecialName marks the method as having a special role, as an accessor does; together with
    /// TestFacade it reads and writes m_Iterator, which starts as false.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName]
    public bool RunFacade()
    {
        return m_Iterator;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName]
    public void TestFacade(bool value)
    {
        m_Iterator = value;
    }
    /// <summary>
    /// Always returns false, the fixed counterpart of PopWrapper.
    /// </summary>
    internal static bool StopWrapper()
    {
        return false;
    }
    private bool m_Iterator;

    /// <summary>
    /// Read half of the pair over configuration, which stays false until ConnectFacade sets it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName]
    public bool CheckFacade()
    {
        return configuration;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName]
    public void ConnectFacade(bool value)
    {
        configuration = value;
    }
    private bool configuration;

    /// <summary>
    /// Returns thread, which is null until ListFacade assigns it, because the field has no
    /// initializer.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName]
    public string NewFacade()
    {
        return thread;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName]
    public void ListFacade(string value)
    {
        thread = value;
    }

    /// <summary>
    /// Read half of the pair over m_Advisor; ExcludeFacade below is the only writer shown.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName]
    public bool MoveFacade()
    {
        return m_Advisor;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), System.Runtime.CompilerServices.SpecialName]
    public void ExcludeFacade(bool value)
    {
        m_Advisor = value;
    }
    private bool m_Advisor;
    private string thread;
}
