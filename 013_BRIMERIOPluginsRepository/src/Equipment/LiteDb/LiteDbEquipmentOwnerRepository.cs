/*
 * Adds a lookup of an owner by email on top of the generic repository. When no document matches,
 * it returns a NotFound error that names the email instead of null.
 */
using ErrorOr;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

public class LiteDbEquipmentOwnerRepository(LiteDatabase liteDatabase)
    : LiteDbGenericRepository<OwnerModel>(liteDatabase), IEquipmentOwnerRepository
{
    public Task<ErrorOr<OwnerModel>> GetOwnerByEmail(string email)
    {
        var model = Data.FindOne(x => x.Email == email);
        return model is null
            ? Task.FromResult<ErrorOr<OwnerModel>>(Error.NotFound("General.NotFound", $"Owner with email {email} not found"))
            : Task.FromResult<ErrorOr<OwnerModel>>(model);
    }
}
