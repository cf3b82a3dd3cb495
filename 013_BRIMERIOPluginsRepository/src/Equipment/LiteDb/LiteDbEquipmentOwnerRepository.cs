using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

public class LiteDbEquipmentOwnerRepository(LiteDatabase liteDatabase)
    : LiteDbGenericRepository<OwnerModel>(liteDatabase), IEquipmentOwnerRepository
{
}
