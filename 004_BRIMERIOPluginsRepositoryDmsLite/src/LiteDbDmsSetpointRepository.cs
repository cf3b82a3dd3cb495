/*
 * Stores setpoints in the setpoints collection, keyed by VIN through the generic base, with an
 * extra lookup by license plate.
 */
using ErrorOr;

using LiteDB;

using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public class LiteDbDmsSetpointRepository : LiteDbGenericRepository<SetpointModel>, IDmsSetpointRepository
{
    public LiteDbDmsSetpointRepository(LiteDatabase liteDatabase) : base(liteDatabase, "setpoints")
    {
    }

    /// <summary>
    /// The setpoint Id is the VIN.
    /// </summary>
    public Task<ErrorOr<SetpointModel>> GetByVehicleAsync(string vin)
    {
        return GetByIdAsync(vin);
    }

    public Task<ErrorOr<SetpointModel>> GetByLicensePlateAsync(string licensePlate)
    {
        // Returns the first setpoint with this plate, or a NotFound error that names the plate.
        var model = Data.FindOne(x => x.LicensePlate == licensePlate);
        if (model is null)
        {
            return Task.FromResult<ErrorOr<SetpointModel>>(
                Error.NotFound("General.NotFound", $"{nameof(SetpointModel)} with license plate {licensePlate} not found"));
        }

        return Task.FromResult<ErrorOr<SetpointModel>>(model);
    }
}
