using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;

namespace BRIMERIO.Application.UseCase.Equipment;

/// <summary>
/// Removes equipment orders last modified more than CleanupDaysOrders ago and equipment result
/// files written more than CleanupDaysResults ago.
/// </summary>
public class EquipmentCleanup
{
    private readonly IEquipmentRepository _equipmentRepository;
    private readonly IRuntimeSettings _settings;
    private readonly ISystemPlatform _platform;
    private readonly ILogger<EquipmentCleanup> _logger;

    public EquipmentCleanup(IEquipmentRepository equipmentRepository, IRuntimeSettings settings, ISystemPlatform platform, ILogger<EquipmentCleanup> logger)
    {
        _equipmentRepository = equipmentRepository;
        _settings = settings;
        _platform = platform;
        _logger = logger;
    }

    public async Task RunCleanup()
    {
        var now = DateTime.Now;
        var ordersCutoff = now.AddDays(-_settings.CleanupDaysOrders);

        var orders = await OrderCleanup.DeleteOlderThan(_equipmentRepository.EquipmentOrderRepository, ordersCutoff);

        var files = ResultFileCleanup.DeleteOlderThan(_platform.ResultsDirectoryEquipment, now.AddDays(-_settings.CleanupDaysResults), _logger);

        _logger.LogInformation("Equipment cleanup removed {orders} orders, {files} result files", orders, files);
    }
}
