/*
 * Base class that binds one LiteDB collection per model type and implements create, read, update
 * and delete on it. Outcomes are wrapped in ErrorOr results inside already completed tasks. The
 * collection name comes from an override or from keywords in the model type's full name, and each
 * collection gets a unique index on Id. Create and update stamp LastModified with local time
 * unless told to keep it, and subclasses query the protected Data collection directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ErrorOr;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Plugins.Repository.LiteDb;

public class LiteDbGenericRepository<T> : IGenericRepository<T>
    where T : BaseModel
{
    protected readonly LiteCollection<T> Data;

    protected LiteDbGenericRepository(LiteDatabase liteDatabase, string? overrideName = null)
    {
        // Matching runs on the full type name, namespace included. A type that matches no keyword
        // throws unless overrideName is given.
        Data = (LiteCollection<T>)liteDatabase.GetCollection<T>(overrideName ?? GetDbName(typeof(T).ToString()));
        Data.EnsureIndex(x => x.Id, true);
    }

    public virtual Task<ErrorOr<Created>> CreateAsync(T entity, bool keepLastModified = false)
    {
        // Checking first turns a duplicate Id into a Conflict result rather than an exception from
        // the unique index on insert.
        if (Exists(entity.Id))
            return Task.FromResult<ErrorOr<Created>>(Error.Conflict("General.Conflict",
                $"{GetModelName(typeof(T).ToString())} with id {entity.Id} already exists!"));

        // keepLastModified preserves a timestamp already set by the caller.
        if (!keepLastModified)
            entity.LastModified = DateTime.Now;

        Data.Insert(entity);
        return Task.FromResult<ErrorOr<Created>>(Result.Created);
    }

    public Task<ErrorOr<Deleted>> DeleteAsync(T entity)
    {
        if (!Exists(entity.Id))
            return Task.FromResult<ErrorOr<Deleted>>(Error.NotFound("General.NotFound",
                $"{GetModelName(typeof(T).ToString())} with id {entity.Id} not found"));

        // Only the entity's Id is used. Its other fields are not compared with the stored
        // document.
        Data.Delete(entity.Id);
        return Task.FromResult<ErrorOr<Deleted>>(Result.Deleted);
    }

    public virtual Task<ErrorOr<Deleted>> DeleteByIdAsync(string id)
    {
        // Relies on the bool that Delete returns, so no separate existence check is needed.
        return !Data.Delete(id)
            ? Task.FromResult<ErrorOr<Deleted>>(Error.NotFound("General.NotFound",
                $"{GetModelName(typeof(T).ToString())} with id {id} not found"))
            : Task.FromResult<ErrorOr<Deleted>>(Result.Deleted);
    }

    public virtual Task<bool> ExistsAsync(string id)
    {
        return Task.FromResult(Data.Exists(x => x.Id == id));
    }

    public Task<IEnumerable<T>> GetAsync()
    {
        // ToArray loads all documents now, so the returned sequence does not depend on an open
        // query.
        return Task.FromResult(Data.FindAll().ToArray().AsEnumerable());
    }

    public virtual Task<ErrorOr<T>> GetByIdAsync(string id) {
        var entity = Data.FindById(id);
        return entity == null
            ? Task.FromResult<ErrorOr<T>>(Error.NotFound("General.NotFound",
                $"{GetModelName(typeof(T).ToString())} with id {id} not found"))
            : Task.FromResult<ErrorOr<T>>(entity);
    }

    public virtual Task<ErrorOr<Updated>> UpdateAsync(T entity, bool keepLastModified = false)
    {
        if (!keepLastModified)
            entity.LastModified = DateTime.Now;

        // Update returns false when no document has this Id, which becomes NotFound. By then
        // LastModified has already been changed on the passed entity.
        return !Data.Update(entity)
            ? Task.FromResult<ErrorOr<Updated>>(Error.NotFound("General.NotFound",
                $"{GetModelName(typeof(T).ToString())} with id {entity.Id} not found"))
            : Task.FromResult<ErrorOr<Updated>>(Result.Updated);
    }

    protected string GetModelName(string name)
    {
        // The checks run in this order, so a name containing both keywords, such as "OwnerOrder",
        // maps to "Order". Unmatched names are returned unchanged.
        if (name.Contains("login", StringComparison.InvariantCultureIgnoreCase)) return "Login";
        if (name.Contains("order", StringComparison.InvariantCultureIgnoreCase)) return "Order";
        if (name.Contains("owner", StringComparison.InvariantCultureIgnoreCase)) return "Owner";
        if (name.Contains("vehicle", StringComparison.InvariantCultureIgnoreCase)) return "Vehicle";
        if (name.Contains("result", StringComparison.InvariantCultureIgnoreCase)) return "Result";
        if (name.Contains("m2m", StringComparison.InvariantCultureIgnoreCase)) return "M2MData";
        return name;
    }

    private string GetDbName(string name)
    {
        // Uses the same keyword order as GetModelName. For example, LoginModel maps to "logins"
        // and VehicleModel to "vehicles".
        if (name.Contains("login", StringComparison.InvariantCultureIgnoreCase)) return "logins";
        if (name.Contains("order", StringComparison.InvariantCultureIgnoreCase)) return "orders";
        if (name.Contains("owner", StringComparison.InvariantCultureIgnoreCase)) return "owners";
        if (name.Contains("vehicle", StringComparison.InvariantCultureIgnoreCase)) return "vehicles";
        if (name.Contains("result", StringComparison.InvariantCultureIgnoreCase)) return "results";
        if (name.Contains("m2m", StringComparison.InvariantCultureIgnoreCase)) return "m2mdata";
        throw new Exception("Unknown database name");
    }

    private bool Exists(string id)
    {
        return Data.Exists(x => x.Id == id);
    }
}
