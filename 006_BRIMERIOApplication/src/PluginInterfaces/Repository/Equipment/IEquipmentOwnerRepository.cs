/*
 * Equipment-side owner store with the same email lookup as the DMS owner store.
 */
using BRIMERIO.Core.Domain;

using ErrorOr;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Equipment;

public interface IEquipmentOwnerRepository : IGenericRepository<OwnerModel>
{
    Task<ErrorOr<OwnerModel>> GetOwnerByEmail(string email);
}
