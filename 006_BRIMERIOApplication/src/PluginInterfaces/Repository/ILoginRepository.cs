/*
 * Generic login store with queries for enabled and last-logged-in logins, the same pair that the
 * DMS and equipment login stores declare.
 */
using BRIMERIO.Core.Domain;



namespace BRIMERIO.Application.PluginInterfaces.Repository;

public interface ILoginRepository : IGenericRepository<LoginModel>
{
    Task<IEnumerable<LoginModel>> GetEnabledLoginsAsync();
    Task<IEnumerable<LoginModel>> GetLastLoggedInAsync();
}
