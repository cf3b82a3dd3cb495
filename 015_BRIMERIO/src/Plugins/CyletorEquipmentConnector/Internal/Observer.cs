/*
 * Holds a static flag and offers an empty static KeepAlive method and an empty constructor, both
 * marked not to be inlined.
 */
using BRIMERIO.Plugins.CyletorEquipmentConnector.Internal;
using System.Runtime.CompilerServices;


namespace BRIMERIO.Plugins.CyletorEquipmentConnector.Internal;

internal class Observer
{
	static bool m_Publisher;

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	internal static void KeepAlive()
	{

	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	public Observer()
	{
	}
}
