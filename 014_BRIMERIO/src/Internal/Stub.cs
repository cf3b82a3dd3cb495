using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Internal;

/// <summary>
/// AllowMultiple lets one target carry several instances; Inherited false keeps them off derived
/// types.
/// </summary>
[ComVisible(true)]
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class |
                AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method |
                AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
                AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate,
                AllowMultiple = true, Inherited = false)]
internal sealed class Stub : Attribute
{
    /// <summary>
    /// Each getter pairs with the setter after it over one field, InvokeStrategy with ListStrategy.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool InvokeStrategy()
    {
        return request;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ListStrategy(bool s)
    {
        request = s;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ForgotStrategy()
    {
        return m_Publisher;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ConnectStrategy(bool s)
    {
        m_Publisher = s;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string DestroyStrategy()
    {
        return _Error;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CompareStrategy(string s)
    {
        _Error = s;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool LogoutStrategy()
    {
        return reponse;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckStrategy(bool s)
    {
        reponse = s;
    }

    private bool request;
    private bool m_Publisher;
    private bool reponse;
    /// <summary>
    /// Null until CompareStrategy sets it, so DestroyStrategy can return null.
    /// </summary>
    private string _Error;

    /// <summary>
    /// Always true, while PostFilter is always false; neither reads instance state.
    /// </summary>
    internal static bool PushFilter()
    {
        return true;
    }

    internal static bool PostFilter()
    {
        return false;
    }
}
