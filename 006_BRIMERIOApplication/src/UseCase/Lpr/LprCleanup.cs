using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Repository.Lpr;

namespace BRIMERIO.Application.UseCase.Lpr;

/// <summary>
/// Removes the licence plate registrations the LPR store finds older than CleanupDaysLpr.
/// </summary>
public class LprCleanup
{
    private readonly ILprRepository _lprRepository;
    private readonly IRuntimeSettings _settings;
    private readonly ILogger<LprCleanup> _logger;

    public LprCleanup(ILprRepository lprRepository, IRuntimeSettings settings, ILogger<LprCleanup> logger)
    {
        _lprRepository = lprRepository;
        _settings = settings;
        _logger = logger;
    }

    public async Task RunCleanup()
    {
        var deleted = 0;
        foreach (var registration in await _lprRepository.GetOutdatedAsync(_settings.CleanupDaysLpr))
        {
            if (!(await _lprRepository.DeleteByRegistrationAsync(registration.Id)).IsError)
            {
                deleted++;
            }
        }

        _logger.LogInformation("LPR cleanup removed {registrations} registrations", deleted);
    }
}
