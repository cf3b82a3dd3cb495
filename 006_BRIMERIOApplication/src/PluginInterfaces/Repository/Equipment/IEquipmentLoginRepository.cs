/*
 * Equipment-side login store with the same two queries as the DMS login store: enabled logins and
 * last-logged-in logins.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Equipment;

public interface IEquipmentLoginRepository : IGenericRepository<LoginModel>
{
    Task<IEnumerable<LoginModel>> GetEnabledLoginsAsync();

    Task<IEnumerable<LoginModel>> GetLastLoggedInAsync();
}
