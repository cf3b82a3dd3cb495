/*
 * Adds setpoint lookup by VIN or by license plate to the generic setpoint store, with each lookup
 * able to fail through ErrorOr.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Dms;

public interface IDmsSetpointRepository : IGenericRepository<SetpointModel>
{
    Task<ErrorOr<SetpointModel>> GetByVehicleAsync(string vin);
    Task<ErrorOr<SetpointModel>> GetByLicensePlateAsync(string licensePlate);
}
