/*
 * Equipment-side setpoint store with lookups by VIN and by license plate, matching the DMS
 * setpoint store.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Equipment;

public interface IEquipmentSetpointRepository : IGenericRepository<SetpointModel>
{
    Task<ErrorOr<SetpointModel>> GetByVehicleAsync(string vin);
    Task<ErrorOr<SetpointModel>> GetByLicensePlateAsync(string licensePlate);
}
