using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

/// <summary>
/// Owners need only the generic operations; the collection is "owners".
/// </summary>
public class LiteDbDmsOwnerRepository : LiteDbGenericRepository<OwnerModel>, IDmsOwnerRepository
{
    public LiteDbDmsOwnerRepository(LiteDatabase liteDatabase) : base(liteDatabase) { }
}
