/*
 * Extends the shared repository over the "owners" collection with a lookup of one owner by email,
 * returning NotFound when none matches.
 */
using ErrorOr;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public class LiteDbDmsOwnerRepository : LiteDbGenericRepository<OwnerModel>, IDmsOwnerRepository
{
    public LiteDbDmsOwnerRepository(LiteDatabase liteDatabase) : base(liteDatabase) { }

    public Task<ErrorOr<OwnerModel>> GetOwnerByEmail(string email)
    {
        // FindOne returns a single document, so if several owners share the email only one of them
        // is returned.
        var model = Data.FindOne(x => x.Email == email);
        if (model is null)
        {
            return Task.FromResult<ErrorOr<OwnerModel>>(
                Error.NotFound("General.NotFound", $"{nameof(OwnerModel)} with email {email} not found"));
        }

        return Task.FromResult<ErrorOr<OwnerModel>>(model);
    }
}
