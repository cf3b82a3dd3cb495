/*
 * Equipment service factory that reports itself as fake and supplies no services, since its order,
 * result and notification properties and both creation methods return null. Constructing it runs
 * CheckAvailability, then TryInitialize, then CreateService.
 */
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector;

/// <summary>
/// Фабрика для обработки оборудования.
/// </summary>
public class EquipmentServiceFactory : IEquipmentServiceFactory, IServiceFactory
{
    private readonly IAwnAsyncService? _service;
    private readonly IAwnAsyncService? _fallbackService;

    /// <summary>
    /// Runs once, before the first instance is built or a static member is used.
    /// </summary>
    static EquipmentServiceFactory()
    {
        BRIMERIO.Internal.Customer.StopThread();
    }

    public EquipmentServiceFactory()
    {
        if (!CheckAvailability()) return;
        var env = TryInitialize();
        var idps = CreateService();
    }

    private IAwnAsyncService? CreateService()
    {
        return null;
    }

    /// <summary>
    /// Ignores both arguments and returns null.
    /// </summary>
    public IAwnAsyncService? CreateResultService(string s, string? resultDLoc = null)
    {
        return null;
    }

    /// <summary>
    /// Always true, matching the null services the factory returns.
    /// </summary>
    public bool IsFake => true;

    public IAwnAsyncService? OrderService => null;

    public IAwnAsyncService? ResultService => null;

    public IAwnAsyncService? NotificationService => null;

    internal static bool CheckAvailability()
    {
        return true;
    }

    internal static bool TryInitialize()
    {
        return true;
    }
}
