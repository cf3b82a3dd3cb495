using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.License;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Plugins.Authentication;

/// <summary>
/// Licence service that REFUSES EVERY LICENCE. The real licence check needs the maker's keys, which
/// this source does not hold, so no login is ever accepted here and no token is ever issued;
/// a null response is the callers' failure signal.
/// </summary>
public class LicenseService : ILicenseService
{
    private readonly ILogger<LicenseService> _logger;

    public LicenseService(ILogger<LicenseService> logger)
    {
        _logger = logger;
    }

    public LoginResponse Authenticate(LoginRequest login) => Refuse<LoginResponse>();

    public EquipmentLoginResponse Authenticate(EquipmentLoginRequest login) => Refuse<EquipmentLoginResponse>();

    public LprCameraLoginResponse Authenticate(LprCameraLoginRequest login) => Refuse<LprCameraLoginResponse>();

    public DateTime? IsValidUntil(ref string type, string ld, string name, bool isDms, bool isEquipment, bool isCamera)
    {
        _logger.LogWarning("Licence {name} refused: no licence check available", name);
        return null;
    }

    private T Refuse<T>() where T : class
    {
        _logger.LogWarning("Login refused: no licence check available");
        return null!;
    }
}
