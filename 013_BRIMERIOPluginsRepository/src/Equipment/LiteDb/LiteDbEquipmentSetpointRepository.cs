using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

public class LiteDbEquipmentSetpointRepository : LiteDbGenericRepository<SetpointModel>, IEquipmentSetpointRepository
{
    public LiteDbEquipmentSetpointRepository(LiteDatabase liteDatabase) : base(liteDatabase, "setpoints")
    {
    }
}
