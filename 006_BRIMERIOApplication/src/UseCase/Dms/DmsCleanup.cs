using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;

namespace BRIMERIO.Application.UseCase.Dms;

/// <summary>
/// Removes what the DMS side keeps longer than the settings allow: orders (known and unknown)
/// last modified more than CleanupDaysOrders ago, unassigned results and result files received
/// more than CleanupDaysResults ago, and M2M data stored more than CleanupDaysM2M ago.
/// </summary>
public class DmsCleanup
{
    private readonly IDmsRepository _dmsRepository;
    private readonly IRuntimeSettings _settings;
    private readonly ISystemPlatform _platform;
    private readonly ILogger<DmsCleanup> _logger;

    public DmsCleanup(IDmsRepository dmsRepository, IRuntimeSettings settings, ISystemPlatform platform, ILogger<DmsCleanup> logger)
    {
        _dmsRepository = dmsRepository;
        _settings = settings;
        _platform = platform;
        _logger = logger;
    }

    public async Task RunCleanup()
    {
        var now = DateTime.Now;
        var ordersCutoff = now.AddDays(-_settings.CleanupDaysOrders);
        var resultsCutoff = now.AddDays(-_settings.CleanupDaysResults);

        var orders = await OrderCleanup.DeleteOlderThan(_dmsRepository.DmsOrderRepository, ordersCutoff)
                     + await OrderCleanup.DeleteOlderThan(_dmsRepository.DmsUnknownOrderRepository, ordersCutoff);

        var results = 0;
        foreach (var unassigned in await _dmsRepository.DmsResultRepository.GetAsync())
        {
            var outdated = unassigned.Results.Where(r => r.Received < resultsCutoff).ToList();
            if (outdated.Count == 0)
            {
                continue;
            }

            results += outdated.Count;
            if (outdated.Count == unassigned.Results.Count)
            {
                await _dmsRepository.DmsResultRepository.DeleteByIdAsync(unassigned.LicensePlate);
            }
            else
            {
                foreach (var result in outdated)
                {
                    unassigned.Results.Remove(result);
                }

                await _dmsRepository.DmsResultRepository.UpdateAsync(unassigned, keepLastModified: true);
            }
        }

        var files = ResultFileCleanup.DeleteOlderThan(_platform.ResultsDirectoryDms, resultsCutoff, _logger);

        var m2mCutoff = now.AddDays(-_settings.CleanupDaysM2M);
        var m2m = 0;
        foreach (var record in (await _dmsRepository.DmsM2MDataRepository.GetAsync()).Where(x => x.LastModified < m2mCutoff).ToList())
        {
            if (!(await _dmsRepository.DmsM2MDataRepository.DeleteByIdAsync(record.Id)).IsError)
            {
                m2m++;
            }
        }

        _logger.LogInformation("DMS cleanup removed {orders} orders, {results} unassigned results, {files} result files, {m2m} M2M records",
            orders, results, files, m2m);
    }
}
