/*
 * Adds listing of vehicles by owner id to the generic vehicle store.
 */
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Dms;

public interface IDmsVehicleRepository : IGenericRepository<VehicleModel>
{
    Task<IEnumerable<VehicleModel>> GetByOwnerAsync(string ownerId);

}
