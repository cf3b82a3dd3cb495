using System.Text;
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using Microsoft.Extensions.Configuration;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

namespace BRIMERIO.Plugins.EvbeRio;

/// <summary>
/// Makes a new NETMAN service for every call. Address, licence (Base64) and info come from the
/// "Netman" section of the host's settings and are shared by all roles; each role takes its DId and
/// DLoc from its own sub-section (e.g. "Netman:DmsOrder:DId"). Order roles use exactly-once delivery
/// with priority 0, result roles at-least-once/at-most-once with priority 5, all others the
/// notification qualities with priority 9.
/// </summary>
public class ServiceFactory : IServiceFactory
{
    private readonly IConfiguration _netman;

    public ServiceFactory(IConfiguration configuration)
    {
        _netman = configuration.GetSection("Netman");
    }

    public IAwnAsyncService CreateDmsOrderService() => CreateOrderService("DmsOrder");

    public IAwnAsyncService CreateDmsResultService() => CreateResultService("DmsResult");

    public IAwnAsyncService CreateDmsSetpointService() => CreateNotificationService("DmsSetpoint");

    public IAwnAsyncService CreateEquipmentOrderService() => CreateOrderService("EquipmentOrder");

    public IAwnAsyncService CreateEquipmentSetpointService() => CreateNotificationService("EquipmentSetpoint");

    public IAwnAsyncService CreateEquipmentResultService(string resultDId, string? resultDLoc = null) =>
        CreateResultService("EquipmentResult", resultDId, resultDLoc);

    public IAwnAsyncService CreateHistoryService() => CreateResultService("History");

    public IAwnAsyncService CreateNotificationService() => CreateNotificationService("Notification");

    public IAwnAsyncService CreateDmsNetmanPrivateKeyService() => CreateNotificationService("DmsNetmanPrivateKey");

    public IAwnAsyncService CreateDmsNetmanPublicKeyService() => CreateNotificationService("DmsNetmanPublicKey");

    public IAwnAsyncService CreateDmsM2MInventoryService() => CreateResultService("DmsM2MInventory");

    public IAwnAsyncService CreateEquipmentNetmanLocationService() => CreateNotificationService("EquipmentNetmanLocation");

    public IAwnAsyncService CreateEquipmentNetmanPublicKeyService() => CreateNotificationService("EquipmentNetmanPublicKey");

    public IAwnAsyncService CreateEquipmentM2MInventoryService() => CreateResultService("EquipmentM2MInventory");

    public IAwnAsyncService CreateEquipmentLicenseService() => CreateNotificationService("EquipmentLicense");

    public IAwnAsyncService CreateLprRegistrationService() => CreateResultService("LprRegistration");

    private IAwnAsyncService CreateOrderService(string role) =>
        Create(role, AwnDIQuality.ExactlyOnce, AwnDOQuality.ExactlyOnce, 0);

    private IAwnAsyncService CreateResultService(string role, string? dId = null, string? dLoc = null) =>
        Create(role, AwnDIQuality.AtLeastOnce, AwnDOQuality.AtMostOnce, 5, dId, dLoc);

    private IAwnAsyncService CreateNotificationService(string role) =>
        Create(role, AwnDIQuality.AtLeastOnce, AwnDOQuality.AtMostOnce, 9);

    /// <summary>
    /// The licence is decoded from Base64 as UTF-8, so a setting that is no Base64 makes creation
    /// fail instead of returning a service without a licence.
    /// </summary>
    private IAwnAsyncService Create(string role, AwnDIQuality diQuality, AwnDOQuality doQuality, int priority,
        string? dId = null, string? dLoc = null) => new AwnAsyncService
    {
        Address       = _netman["Address"] ?? string.Empty,
        Debug         = false,
        UseBroadcasts = false,
        DId           = dId ?? _netman[$"{role}:DId"] ?? string.Empty,
        DLoc          = dLoc ?? _netman[$"{role}:DLoc"] ?? string.Empty,
        DIQuality     = diQuality,
        DOQuality     = doQuality,
        Priority      = priority,
        License       = Encoding.UTF8.GetString(Convert.FromBase64String(_netman["License"] ?? string.Empty)),
        Info          = _netman["Info"] ?? string.Empty
    };
}
