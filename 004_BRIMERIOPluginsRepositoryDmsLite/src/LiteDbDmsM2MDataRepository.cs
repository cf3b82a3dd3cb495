/*
 * Stores M2M data records in the "m2mdata" collection and answers per-product queries, including
 * finding the newest record for a product by LastModified.
 */
using System.Linq.Expressions;
using ErrorOr;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public class LiteDbDmsM2MDataRepository : LiteDbGenericRepository<M2MDataModel>, IDmsM2MDataRepository
{
    public LiteDbDmsM2MDataRepository(LiteDatabase liteDatabase) : base(liteDatabase, "m2mdata")
    {
        // Adds a non-unique index on LastModified alongside the unique Id index from the base.
        Data.EnsureIndex(x => x.LastModified);
    }

    public Task<ErrorOr<Created>> CreateAsync(M2MDataModel model)
    {
        // Unlike the base CreateAsync, this overload neither checks for an existing id nor stamps
        // LastModified. A blank or whitespace Id is replaced with a new GUID string.
        if (string.IsNullOrWhiteSpace(model.Id))
        {
            model.Id = Guid.NewGuid().ToString();
        }

        Data.Insert(model);
        return Task.FromResult((ErrorOr<Created>)Result.Created);
    }

    public Task<IEnumerable<M2MDataModel>> GetByM2MIdAsync(string productId)
    {
        return Task.FromResult(Data.Find(x => x.M2MId == productId));
    }

    public Task<ErrorOr<M2MDataModel>> GetLatestByM2MIdAsync(string productId)
    {
        // Sorting happens in memory after Find, so every record for the product is read to pick
        // the latest one.
        var model = Data.Find(x => x.M2MId == productId).OrderByDescending(x => x.LastModified).FirstOrDefault();
        if (model is null)
        {
            return Task.FromResult(
                (ErrorOr<M2MDataModel>)Error.NotFound("General.NotFound", "No M2M data for product '" + productId + "'"));
        }

        return Task.FromResult((ErrorOr<M2MDataModel>)model);
    }
}
