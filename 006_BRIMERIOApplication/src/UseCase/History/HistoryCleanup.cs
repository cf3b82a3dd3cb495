using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Platform;

namespace BRIMERIO.Application.UseCase.History;

/// <summary>
/// Removes history result files written more than CleanupDaysResults ago.
/// </summary>
public class HistoryCleanup
{
    private readonly IRuntimeSettings _settings;
    private readonly ISystemPlatform _platform;
    private readonly ILogger<HistoryCleanup> _logger;

    public HistoryCleanup(IRuntimeSettings settings, ISystemPlatform platform, ILogger<HistoryCleanup> logger)
    {
        _settings = settings;
        _platform = platform;
        _logger = logger;
    }

    public Task RunCleanup()
    {
        var files = ResultFileCleanup.DeleteOlderThan(_platform.ResultsDirectoryHistory, DateTime.Now.AddDays(-_settings.CleanupDaysResults), _logger);
        _logger.LogInformation("History cleanup removed {files} result files", files);
        return Task.CompletedTask;
    }
}
