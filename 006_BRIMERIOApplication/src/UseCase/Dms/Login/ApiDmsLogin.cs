using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.UseCase.Dms.Login;

/// <summary>
/// The DMS clients that logged in lately, for the status page.
/// </summary>
public class ApiDmsLogin
{
    private readonly IDmsRepository _dmsRepository;

    public ApiDmsLogin(IDmsRepository dmsRepository)
    {
        _dmsRepository = dmsRepository;
    }

    public Task<IEnumerable<LoginModel>> GetLastLogins() => _dmsRepository.DmsLoginRepository.GetLastLoggedInAsync();
}
