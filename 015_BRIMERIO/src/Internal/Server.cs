/*
 * Declares an empty class and an attribute that carries three flags and a string. Server has a
 * static flag plus an initializer and a constructor that do nothing. Mapper keeps its four values
 * in private fields, each read and written through its own pair of methods. Two static helpers on
 * Mapper return fixed results.
 */
using System;

namespace BRIMERIO.Internal;

internal class Server
{
    static bool m_Advisor;
    /// <summary>
    /// Both bodies are empty, so calling Initialize or the constructor changes no state; NoInlining
    /// keeps each one as a real call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public Server ()
    {
    }
}

/// <summary>
/// AllowMultiple lets one target carry several Mapper instances, and Inherited = false keeps
/// derived types from picking them up through inherited attribute lookup.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
[System.Runtime.InteropServices.ComVisible(true)]
internal sealed class Mapper : Attribute
{
    /// <summary>
    /// Until their setters run, the bools read as false and method reads as null.
    /// </summary>
    private bool _Comparator;
    private bool _Visitor;
    private bool state;
    private string method;

    /// <summary>
    /// ResolveThread returns whatever EnableThread last stored, with no checks on the value.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public bool ResolveThread()
    {
        return this._Comparator;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void EnableThread(bool @as)
    {
        this._Comparator = @as;
    }

    /// <summary>
    /// ForgotThread and DefineThread read and write _Visitor the same way.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public bool ForgotThread()
    {
        return this._Visitor;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void DefineThread(bool @as)
    {
        this._Visitor = @as;
    }

    /// <summary>
    /// Returns null if CheckThread has never been called on this instance.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public string CalculateThread()
    {
        return this.method;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void CheckThread(string @as)
    {
        this.method = @as;
    }

    /// <summary>
    /// MoveExpression and PushExpression read and write the state field.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public bool MoveExpression()
    {
        return this.state;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public void PushExpression(bool @as)
    {
        this.state = @as;
    }

    /// <summary>
    /// These take no input, and their results never change: LogoutWrapper returns true and
    /// RateWrapper returns false.
    /// </summary>
    internal static bool LogoutWrapper()
    {
      return true;
    }

    internal static bool RateWrapper()
    {
      return false;
    }
}
