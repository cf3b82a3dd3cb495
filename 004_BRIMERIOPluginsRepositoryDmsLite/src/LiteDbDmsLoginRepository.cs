/*
 * Adds login queries on top of the shared repository, over the "logins" collection chosen by the
 * base constructor.
 */
using System.Linq.Expressions;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public class LiteDbDmsLoginRepository : LiteDbGenericRepository<LoginModel>, IDmsLoginRepository
{
    public LiteDbDmsLoginRepository(LiteDatabase liteDatabase) : base(liteDatabase) { }
    
    public Task<IEnumerable<LoginModel>> GetEnabledLoginsAsync()
    {
        return Task.FromResult(Data.Find(x => x.NotificationIsEnabled));
    }

    public Task<IEnumerable<LoginModel>> GetLastLoggedInAsync()
    {
        // The comparison is strict: at 12:00, a login modified at 12:01 yesterday qualifies, but
        // one modified at exactly 12:00 yesterday does not.
        var last24Hours = DateTime.Now.AddDays(-1);
        return Task.FromResult(Data.Find(x => x.LastModified > last24Hours));
    }
}
