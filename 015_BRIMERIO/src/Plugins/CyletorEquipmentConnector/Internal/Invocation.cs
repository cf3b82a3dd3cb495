/*
 * Declares an attribute that many kinds of code element can carry more than once. It holds three
 * flags and an optional string, each read and written through its own pair of non-inlined methods.
 * Two static helpers return fixed true and false.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector.Internal;
/// <summary>
/// With Inherited set to false, a subclass of a marked class does not report this attribute when
/// inherited attributes are requested.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly|AttributeTargets.Class|AttributeTargets.Struct|AttributeTargets.Enum|AttributeTargets.Method|AttributeTargets.Property|AttributeTargets.Field|AttributeTargets.Event|AttributeTargets.Interface|AttributeTargets.Parameter|AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
[ComVisible(true)]
internal sealed class Invocation : Attribute
{
	/// <summary>
	/// Every flag starts false until its setter is called.
	/// </summary>
	bool _Template;

	bool _Account;

	bool m_Schema;

	/// <summary>
	/// Stays null until SortOrder sets it, and RunOrder returns null until then.
	/// </summary>
	string? m_Customer;

	/// <summary>
	/// NoInlining keeps each accessor a separate call instead of folding it into callers.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool ForgotOrder()
	{
		return _Template;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SelectOrder(bool @as)
	{
		_Template = @as;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool CalculateOrder()
	{
		return _Account;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ResolveOrder(bool @as)
	{
		_Account = @as;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string? RunOrder()
	{
		return m_Customer;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SortOrder(string? @as)
	{
		m_Customer = @as;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool TestGetter()
	{
		return m_Schema;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void CustomizeGetter(bool @as)
	{
		m_Schema = @as;
	}

	internal static bool EnableDescriptor()
	{
		return true;
	}

	internal static bool ResetDescriptor()
	{
		return false;
	}
}
