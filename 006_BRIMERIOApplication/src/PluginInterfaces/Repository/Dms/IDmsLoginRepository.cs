/*
 * Extends the generic login store with queries for enabled logins and last-logged-in logins.
 */
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Dms;

public interface IDmsLoginRepository : IGenericRepository<LoginModel>
{
    Task<IEnumerable<LoginModel>> GetEnabledLoginsAsync();

    Task<IEnumerable<LoginModel>> GetLastLoggedInAsync();
}
