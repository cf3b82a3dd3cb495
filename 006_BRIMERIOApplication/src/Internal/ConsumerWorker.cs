/*
 * Declares an attribute class that holds three bool flags and one string. Each value is read and
 * written only through its own pair of public methods marked NoInlining. The getters return the
 * stored field and the setters overwrite it. No method checks or combines values, so calls may
 * come in any order. Two static helpers return fixed constants.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Application.Internal;

/// <summary>
/// AllowMultiple lets the attribute appear several times on one target, and Inherited = false keeps
/// it from carrying over to derived classes or overriding members.
/// </summary>
[ComVisible(true)]
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct |
                AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property |
                AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface |
                AttributeTargets.Parameter | AttributeTargets.Delegate,AllowMultiple = true, Inherited = false)]
internal sealed class ConsumerWorker : Attribute
{
    /// <summary>
    /// Enable or disable the worker
    /// </summary>
    private bool m_ExceptionWorker;

    private bool refWorker;

    private bool publisherWorker;

    private string parserWorker;

    [MethodImpl(MethodImplOptions.NoInlining)] public bool VerifyWorker() => m_ExceptionWorker;

    /// <summary>
    /// Sets the value
    /// </summary>
    /// <param name="d">Value to set</param>
    [MethodImpl(MethodImplOptions.NoInlining)] public void EnableWorker(bool d) => m_ExceptionWorker = d;

    [MethodImpl(MethodImplOptions.NoInlining)] public bool StartWorker() => refWorker;

    [MethodImpl(MethodImplOptions.NoInlining)] public void RegisterWorker(bool d) => refWorker = d;

    /// <summary>
    /// Returns parserWorker, which is null until SetupInvocation assigns it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] public string SetInvocation() => parserWorker;

    [MethodImpl(MethodImplOptions.NoInlining)] public void SetupInvocation(string d) => parserWorker = d;

    [MethodImpl(MethodImplOptions.NoInlining)] public bool InvokeInvocation() => publisherWorker;

    [MethodImpl(MethodImplOptions.NoInlining)] public void ChangeInvocation(bool d) => publisherWorker = d;

    internal static bool StartConfiguration() => true;

    internal static bool PostConfiguration() => false;
}
