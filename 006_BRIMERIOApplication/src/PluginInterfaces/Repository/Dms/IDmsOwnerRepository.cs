/*
 * Adds owner lookup by email to the generic owner store, with ErrorOr so that the lookup can fail.
 */
using BRIMERIO.Core.Domain;

using ErrorOr;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Dms;

public interface IDmsOwnerRepository : IGenericRepository<OwnerModel>
{
    Task<ErrorOr<OwnerModel>> GetOwnerByEmail(string email);
}
