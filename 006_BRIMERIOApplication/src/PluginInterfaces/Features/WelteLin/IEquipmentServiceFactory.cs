using AxoNet.AwnCore.Interfaces;

namespace BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

/// <summary>
/// The equipment service factory provides a constructor for a custom AwnAsyncService.
/// </summary>
public interface IEquipmentServiceFactory : IServiceFactory
{
    /// <summary>
    /// Gets the indicator of whether the factory is a fake.
    /// </summary>
    bool IsFake { get; }

    /// <summary>
    /// Creates the end result service.
    /// </summary>
    /// <param name="folderLocation">The folder location.</param>
    /// <returns></returns>
    IAwnAsyncService CreateResultService(string folderLocation,
        string? resultDLoc = default);
}
