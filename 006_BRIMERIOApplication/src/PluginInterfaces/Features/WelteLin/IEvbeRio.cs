/*
 * Declares the DMS-side connection: three connection flags, closing, config, and create, update
 * and delete of orders (by number and position), vehicles and setpoints (by VIN). Three handlers
 * take incoming IAwnSend messages for the order, result and inventory services. The Netman members
 * query, send and exchange private and public keys.
 */
using AxoNet.AwnCore.Interfaces;

using ErrorOr;

using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Response;



namespace BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

public interface IEvbeRio
{
    bool DmsIsConnected { get; }
    bool ResultIsConnected { get; }
    bool SetpointIsConnected { get; }
    void Close();
    Task<string> GetConfig(bool allKnownServices);
    Task<ErrorOr<Created>> CreateAwnOrder(string orderNumber, int pos);
    Task<ErrorOr<Deleted>> DeleteAwnOrder(string orderNumber, int pos);
    Task<ErrorOr<Updated>> UpdateAwnOrder(string orderNumber, int pos);
    Task<ErrorOr<Deleted>> DeleteAwnVehicle(string vehicleId);
    Task<ErrorOr<Updated>> UpdateAwnVehicle(string vehicleId);
    Task<ErrorOr<Updated>> UpdateAwnSetpoint(string vin);
    Task<ErrorOr<Deleted>> DeleteAwnSetpoint(string vin);
    /// <summary>
    /// These three handlers return a plain Task, so they carry no ErrorOr value back to the caller.
    /// </summary>
    Task OrderServiceReceived(IAwnSend received);
    Task ResultServiceReceived(IAwnSend received);
    Task InventoryServiceReceived(IAwnSend received);

    // Netman Service
    Task<ErrorOr<M2MPrivateKeyModel>> HasNetmanPrivateKey();
    Task<ErrorOr<Created>> SendNetmanPrivateKey(string privateKey);
    Task<ErrorOr<M2MPublicKeyModel>> GetM2MPublicKey();
    Task<ErrorOr<Success>> SendM2MPublicKey(string securePublicKey);
}
