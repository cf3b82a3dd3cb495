/*
 * Adds listing of vehicles by owner id to the equipment vehicle store.
 */
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Equipment;

public interface IEquipmentVehicleRepository : IGenericRepository<VehicleModel>
{
    Task<IEnumerable<VehicleModel>> GetByOwnerIdAsync(string ownerId);

}
