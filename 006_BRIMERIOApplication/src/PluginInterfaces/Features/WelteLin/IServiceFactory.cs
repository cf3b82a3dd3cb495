/*
 * Creates an IAwnAsyncService for each message channel. The channels split into DMS-facing ones
 * (order, result, setpoint, Netman keys, M2M inventory) and equipment-facing ones (order,
 * setpoint, result, Netman location and public key, M2M inventory, license), plus history,
 * notification and LPR registration.
 */
using AxoNet.AwnCore.Interfaces;

namespace BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

public interface IServiceFactory
{
    IAwnAsyncService CreateDmsOrderService();
    IAwnAsyncService CreateDmsResultService();
    IAwnAsyncService CreateDmsSetpointService();
    IAwnAsyncService CreateEquipmentOrderService();
    IAwnAsyncService CreateEquipmentSetpointService();
    /// <summary>
    /// This is the only factory method with parameters: resultDId is required, and resultDLoc is
    /// optional and defaults to null.
    /// </summary>
    IAwnAsyncService CreateEquipmentResultService(string resultDId, string? resultDLoc = null);
    IAwnAsyncService CreateHistoryService();
    IAwnAsyncService CreateNotificationService();
    IAwnAsyncService CreateDmsNetmanPrivateKeyService();
    IAwnAsyncService CreateDmsNetmanPublicKeyService();
    IAwnAsyncService CreateDmsM2MInventoryService();
    IAwnAsyncService CreateEquipmentNetmanLocationService();
    IAwnAsyncService CreateEquipmentNetmanPublicKeyService();
    IAwnAsyncService CreateEquipmentM2MInventoryService();
    IAwnAsyncService CreateEquipmentLicenseService();
    IAwnAsyncService CreateLprRegistrationService();
}
