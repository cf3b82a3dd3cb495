/*
 * Plugin entry point for cloud integration: it lists cloud APIs, returns a service by id, syncs
 * with settings, saves settings and closes.
 */
using ErrorOr;
using BRIMERIO.Core.Model;

namespace BRIMERIO.Application.PluginInterfaces.Features.Cloud;

public interface ICloudConnector
{
    Task<IEnumerable<CloudApi>> GetCloudApis();
    Task<ICloudService> GetService(string id);
    Task<ErrorOr<Success>> SyncWithSettings();
    Task SaveSettings();
    void Close();
}
