/*
 * Provides shared create, read, update and delete operations over one LiteDB collection per model
 * type. Missing or duplicate ids come back as ErrorOr errors rather than exceptions. The
 * constructor chooses the collection name, either from a caller's override or by matching keywords
 * in the type name, and adds a unique index on Id. Every method runs synchronously and returns an
 * already completed task. Subclasses add their own queries through the protected Data field, and
 * GetModelName supplies the model name used in error messages.
 */
using System.Linq.Expressions;
using ErrorOr;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Plugins.Repository.LiteDb;

public class LiteDbGenericRepository<T> : IGenericRepository<T> where T : BaseModel
{
    /// <summary>
    /// The typed collection is set once in the constructor, and derived repositories query it
    /// directly.
    /// </summary>
    protected readonly LiteCollection<T> Data;

    protected LiteDbGenericRepository(LiteDatabase liteDatabase, string? overrideName = null)
    {
        // Without an override, GetDbName matches on the namespace-qualified type name and throws
        // if no keyword matches, so such types must pass overrideName.
        Data = (LiteCollection<T>)liteDatabase.GetCollection<T>(overrideName ?? GetDbName(typeof(T).ToString()));
        Data.EnsureIndex(x => x.Id, true);
    }

    public virtual Task<ErrorOr<Created>> CreateAsync(T entity, bool keepLastModified = false)
    {
        if (Exists(entity.Id))
        {
            return Task.FromResult(
                (ErrorOr<Created>)Error.Conflict("General.Conflict",
                    GetModelName(typeof(T).ToString()) + " with id " + entity.Id + " already exists!"));
        }

        if (!keepLastModified)
        {
            // Uses local time. Pass keepLastModified when the entity's existing timestamp must be
            // kept.
            entity.LastModified = DateTime.Now;
        }

        Data.Insert(entity);
        return Task.FromResult((ErrorOr<Created>)Result.Created);
    }

    public Task<ErrorOr<Deleted>> DeleteAsync(T entity)
    {
        if (!Exists(entity.Id))
        {
            return Task.FromResult(
                (ErrorOr<Deleted>)Error.NotFound("General.NotFound",
                    GetModelName(typeof(T).ToString()) + " with id " + entity.Id + " not found"));
        }

        Data.Delete(entity.Id);
        return Task.FromResult((ErrorOr<Deleted>)Result.Deleted);
    }

    public virtual Task<ErrorOr<Deleted>> DeleteByIdAsync(string id)
    {
        // Relies on the boolean that Delete returns instead of a separate lookup.
        if (!Data.Delete(id))
        {
            return Task.FromResult(
                (ErrorOr<Deleted>)Error.NotFound("General.NotFound",
                    GetModelName(typeof(T).ToString()) + " with id " + id + " not found"));
        }

        return Task.FromResult((ErrorOr<Deleted>)Result.Deleted);
    }

    public virtual Task<bool> ExistsAsync(string id)
    {
        return Task.FromResult(Data.Exists(x => x.Id == id));
    }

    public Task<IEnumerable<T>> GetAsync()
    {
        // ToArray reads the whole collection before returning, so callers enumerate an in-memory
        // copy.
        return Task.FromResult(Data.FindAll().ToArray().AsEnumerable());
    }

    public virtual Task<ErrorOr<T>> GetByIdAsync(string id)
    {
        var item = Data.FindById(id);
        if (item is null)
        {
            return Task.FromResult((ErrorOr<T>)Error.NotFound("General.NotFound",
                GetModelName(typeof(T).ToString()) + " with id " + id + " not found"));
        }

        return Task.FromResult((ErrorOr<T>)item);
    }

    public virtual Task<ErrorOr<Updated>> UpdateAsync(T entity, bool keepLastModified = false)
    {
        if (!keepLastModified)
        {
            // The entity is stamped before the update is tried, so it carries the new time even
            // when NotFound is returned.
            entity.LastModified = DateTime.Now;
        }

        if (!Data.Update(entity))
        {
            return Task.FromResult(
                (ErrorOr<Updated>)Error.NotFound("General.NotFound",
                    GetModelName(typeof(T).ToString()) + " with id " + entity.Id + " not found"));
        }

        return Task.FromResult((ErrorOr<Updated>)Result.Updated);
    }

    protected string GetModelName(string name)
    {
        // The checks run in a fixed order and the first match wins, so a name containing both
        // "owner" and "order" yields "Order". A name with no match is returned unchanged.
        if (name.Contains("login", StringComparison.InvariantCultureIgnoreCase))
        {
            return "Login";
        }

        if (name.Contains("order", StringComparison.InvariantCultureIgnoreCase))
        {
            return "Order";
        }

        if (name.Contains("owner", StringComparison.InvariantCultureIgnoreCase))
        {
            return "Owner";
        }

        if (name.Contains("vehicle", StringComparison.InvariantCultureIgnoreCase))
        {
            return "Vehicle";
        }

        // Matches "result" as GetDbName does, so every type stored in "results" is named "Result"
        // in messages.
        if (name.Contains("result", StringComparison.InvariantCultureIgnoreCase))
        {
            return "Result";
        }

        if (name.Contains("m2m", StringComparison.InvariantCultureIgnoreCase))
        {
            return "M2MData";
        }

        return name;
    }

    private string GetDbName(string name)
    {
        // Uses the same keyword order as GetModelName, so a type's collection name and message
        // name come from the same match. Unknown names throw, which aborts construction.
        if (name.Contains("login", StringComparison.InvariantCultureIgnoreCase))
        {
            return "logins";
        }

        if (name.Contains("order", StringComparison.InvariantCultureIgnoreCase))
        {
            return "orders";
        }

        if (name.Contains("owner", StringComparison.InvariantCultureIgnoreCase))
        {
            return "owners";
        }

        if (name.Contains("vehicle", StringComparison.InvariantCultureIgnoreCase))
        {
            return "vehicles";
        }

        if (name.Contains("result", StringComparison.InvariantCultureIgnoreCase))
        {
            return "results";
        }

        if (name.Contains("m2m", StringComparison.InvariantCultureIgnoreCase))
        {
            return "m2mdata";
        }

        throw new Exception("Unknown database name");
    }

    /// <summary>
    /// Private helper for CreateAsync and DeleteAsync. It runs the same query as ExistsAsync.
    /// </summary>
    private bool Exists(string id)
    {
        return Data.Exists(x => x.Id == id);
    }
}
