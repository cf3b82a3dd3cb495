/*
 * Stores entities of one BaseModel-derived type in a LiteDB collection and exposes create, read,
 * update and delete as already-completed Tasks. Failures come back as ErrorOr errors rather than
 * exceptions. The constructor picks the collection name, either the override or one derived from
 * the type's full name, and indexes Id as unique. Create and update stamp LastModified with local
 * time unless told to keep it. Error messages use a display name derived from the same type name.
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
    /// Protected so subclasses can query the same collection directly.
    /// </summary>
    protected readonly ILiteCollection<T> Data;

    /// <summary>
    /// Without overrideName, GetDbName throws for a type whose full name matches none of its
    /// keywords, so construction fails.
    /// </summary>
    protected LiteDbGenericRepository(LiteDatabase liteDatabase, string? overrideName = null)
    {
        Data = liteDatabase.GetCollection<T>(overrideName ?? GetDbName(typeof(T).ToString()));
        // A unique Id index makes LiteDB itself reject a second document with the same Id,
        // alongside the Exists check in CreateAsync.
        Data.EnsureIndex(x => x.Id, unique: true);
    }

    public virtual Task<ErrorOr<Created>> CreateAsync(T entity, bool keepLastModified = false) {
        // Checked before inserting so a duplicate Id becomes a Conflict error instead of reaching
        // Insert.
        if (Exists(entity.Id)) {
            return Task.FromResult<ErrorOr<Created>>(
                Error.Conflict("General.Conflict", $"{GetModelName(typeof(T).ToString())} with id {entity.Id} already exists!")
            );
        }

        // keepLastModified lets a caller preserve the timestamp already on the entity.
        if (!keepLastModified) {
            entity.LastModified = DateTime.Now;
        }

        Data.Insert(entity);
        return Task.FromResult(Result.Created);
    }

    /// <summary>
    /// Only the entity's Id is used; its other fields play no part in the delete.
    /// </summary>
    public Task<ErrorOr<Deleted>> DeleteAsync(T entity) {
        if (!Exists(entity.Id)) {
            return Task.FromResult<ErrorOr<Deleted>>(
                Error.NotFound("General.NotFound", $"{GetModelName(typeof(T).ToString())} with id {entity.Id} not found")
            );
        }

        Data.Delete(entity.Id);
        return Task.FromResult(Result.Deleted);
    }

    public virtual Task<ErrorOr<Deleted>> DeleteByIdAsync(string id) {
        // Delete returns false when no document has this id, which maps straight to NotFound
        // without a separate lookup.
        if (!Data.Delete(id)) {
            return Task.FromResult<ErrorOr<Deleted>>(
                Error.NotFound("General.NotFound", $"{GetModelName(typeof(T).ToString())} with id {id} not found")
            );
        }

        return Task.FromResult(Result.Deleted);
    }

    public virtual Task<bool> ExistsAsync(string id) {
        return Task.FromResult(Data.Exists(x => x.Id == id));
    }

    public Task<IEnumerable<T>> GetAsync() {
        // ToArray runs the query now, so callers get a snapshot rather than a lazy cursor over the
        // collection.
        return Task.FromResult(Data.FindAll().ToArray().AsEnumerable());
    }

    public virtual Task<ErrorOr<T>> GetByIdAsync(string id) {
        var result = Data.FindById(id);
        if (result is null) {
            return Task.FromResult<ErrorOr<T>>(
                Error.NotFound("General.NotFound", $"{GetModelName(typeof(T).ToString())} with id {id} not found")
            );
        }

        return Task.FromResult<ErrorOr<T>>(result);
    }

    public virtual Task<ErrorOr<Updated>> UpdateAsync(T entity, bool keepLastModified = false) {
        if (!keepLastModified) {
            entity.LastModified = DateTime.Now;
        }
        
        // Update matches by Id and returns false when nothing matches; it never inserts, so a
        // missing entity becomes NotFound. The caller's object already carries the new
        // LastModified by then.
        bool updated = Data.Update(entity);
        if (!updated) {
            return Task.FromResult<ErrorOr<Updated>>(
                Error.NotFound("General.NotFound", $"{GetModelName(typeof(T).ToString())} with id {entity.Id} not found")
            );
        }
        return Task.FromResult(Result.Updated);
    }

    // ---------------------------------------------------------

    protected string GetModelName(string name) {
        // Keywords are tested in this order against the full type name, namespace included, and
        // the first hit wins. A name containing both order and owner yields Order. A name with no
        // match is returned unchanged.
        if(name.Contains("login", StringComparison.InvariantCultureIgnoreCase)) return "Login";
        if(name.Contains("order", StringComparison.InvariantCultureIgnoreCase)) return "Order";
        if(name.Contains("owner", StringComparison.InvariantCultureIgnoreCase)) return "Owner";
        if(name.Contains("vehicle", StringComparison.InvariantCultureIgnoreCase)) return "Vehicle";
        if(name.Contains("result", StringComparison.InvariantCultureIgnoreCase)) return "Result";
        if(name.Contains("m2m", StringComparison.InvariantCultureIgnoreCase)) return "M2MData";
        return name;
    }
    
    /// <summary>
    /// Uses the same keyword order as GetModelName but yields collection names; for example, a full
    /// name ending in VehicleModel gives vehicles. Unlike GetModelName, it throws when nothing
    /// matches.
    /// </summary>
    private string GetDbName(string name) {
        if(name.Contains("login", StringComparison.InvariantCultureIgnoreCase)) return "logins";
        if(name.Contains("order", StringComparison.InvariantCultureIgnoreCase)) return "orders";
        if(name.Contains("owner", StringComparison.InvariantCultureIgnoreCase)) return "owners";
        if(name.Contains("vehicle", StringComparison.InvariantCultureIgnoreCase)) return "vehicles";
        if(name.Contains("result", StringComparison.InvariantCultureIgnoreCase)) return "results";
        if(name.Contains("m2m", StringComparison.InvariantCultureIgnoreCase)) return "m2mdata";
        throw new Exception("Unknown database name");
    }

    /// <summary>
    /// Shared by CreateAsync and DeleteAsync; ExistsAsync runs the same query for outside callers.
    /// </summary>
    private bool Exists(string id) {
        return Data.Exists(x => x.Id == id);
    }
}
