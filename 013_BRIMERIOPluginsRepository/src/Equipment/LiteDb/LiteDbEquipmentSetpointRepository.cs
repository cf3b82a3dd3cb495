/*
 * Setpoint storage in the "setpoints" collection. The name is given explicitly because the generic
 * type-name mapping has no keyword matching setpoints and would throw. Lookups by vehicle go
 * through the document Id, and lookups by license plate use FindOne and return NotFound when
 * nothing matches.
 */
using ErrorOr;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

public class LiteDbEquipmentSetpointRepository : LiteDbGenericRepository<SetpointModel>, IEquipmentSetpointRepository
{
    public LiteDbEquipmentSetpointRepository(LiteDatabase liteDatabase) : base(liteDatabase, "setpoints")
    {
    }

    // The setpoint Id is the VIN
    public Task<ErrorOr<SetpointModel>> GetByVehicleAsync(string vin)
    {
        // Delegates to the generic Id lookup, so the VIN must equal the stored document Id.
        return GetByIdAsync(vin);
    }

    public Task<ErrorOr<SetpointModel>> GetByLicensePlateAsync(string licensePlate)
    {
        var model = Data.FindOne(x => x.LicensePlate == licensePlate);
        return model is null
            ? Task.FromResult<ErrorOr<SetpointModel>>(Error.NotFound("General.NotFound", $"Setpoint with license plate {licensePlate} not found"))
            : Task.FromResult<ErrorOr<SetpointModel>>(model);
    }
}
