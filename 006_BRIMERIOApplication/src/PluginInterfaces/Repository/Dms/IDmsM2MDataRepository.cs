/*
 * Stores M2M data records outside the generic repository. It supports create, list all, list by
 * M2M id, fetch the latest for an id, and delete by record id.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Dms;

public interface IDmsM2MDataRepository
{
    Task<ErrorOr<Created>> CreateAsync(M2MDataModel model);
    Task<IEnumerable<M2MDataModel>> GetAsync();
    Task<IEnumerable<M2MDataModel>> GetByM2MIdAsync(string productId);
    Task<ErrorOr<M2MDataModel>> GetLatestByM2MIdAsync(string productId);
    Task<ErrorOr<Deleted>> DeleteByIdAsync(string id);
}
