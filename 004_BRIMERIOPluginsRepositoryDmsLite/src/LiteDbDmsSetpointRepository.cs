using LiteDB;

using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public class LiteDbDmsSetpointRepository : LiteDbGenericRepository<SetpointModel>, IDmsSetpointRepository
{
    public LiteDbDmsSetpointRepository(LiteDatabase liteDatabase) : base(liteDatabase, "setpoints")
    {
    }
}
