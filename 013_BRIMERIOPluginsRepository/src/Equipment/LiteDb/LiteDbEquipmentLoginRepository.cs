/*
 * Login queries over the shared LiteDB collection: logins with notifications enabled, and logins
 * whose LastModified falls within the last 24 hours. Each result is materialized with ToArray
 * before it is wrapped in a completed task, so the query runs right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

public class LiteDbEquipmentLoginRepository(LiteDatabase liteDatabase)
    : LiteDbGenericRepository<LoginModel>(liteDatabase), IEquipmentLoginRepository
{
    public Task<IEnumerable<LoginModel>> GetEnabledLoginsAsync()
    {
        return Task.FromResult(Data.Find(x => x.NotificationIsEnabled).ToArray().AsEnumerable());
    }

    public Task<IEnumerable<LoginModel>> GetLastLoggedInAsync()
    {
        // The cutoff uses local time, matching the DateTime.Now stamps written by the generic
        // repository.
        var last24Hours = DateTime.Now.AddDays(-1);
        return Task.FromResult(Data.Find(x => x.LastModified > last24Hours).ToArray().AsEnumerable());
    }
}
