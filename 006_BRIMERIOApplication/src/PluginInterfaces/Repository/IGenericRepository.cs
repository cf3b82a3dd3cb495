/*
 * Basic async store for any BaseModel type. Create and update take a keepLastModified flag that
 * defaults to false. Writes and id lookups return ErrorOr, while ExistsAsync and GetAsync return
 * plain values.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;



namespace BRIMERIO.Application.PluginInterfaces.Repository;

public interface IGenericRepository<T> where T : BaseModel
{
    Task<ErrorOr<Created>> CreateAsync(T entity, bool keepLastModified = false);
    Task<ErrorOr<Deleted>> DeleteAsync(T entity);
    Task<ErrorOr<Deleted>> DeleteByIdAsync(string id);
    Task<bool> ExistsAsync(string id);
    Task<IEnumerable<T>> GetAsync();
    Task<ErrorOr<T>> GetByIdAsync(string id);
    Task<ErrorOr<Updated>> UpdateAsync(T entity, bool keepLastModified = false);

}
