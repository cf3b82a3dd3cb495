/*
 * One cloud API service; on top of ICloudExport it adds an enabled flag, its CloudApi
 * configuration, async reconfiguration and async close.
 */
using BRIMERIO.Core.Model;
using ErrorOr;

namespace BRIMERIO.Application.PluginInterfaces.Features.Cloud;

public interface ICloudService : ICloudExport
{
    bool Enabled { get; }
    CloudApi Configuration { get; }
    Task<ErrorOr<Success>> ReconfigureAsync(CloudApi cloudApi);
    Task Close();
}
