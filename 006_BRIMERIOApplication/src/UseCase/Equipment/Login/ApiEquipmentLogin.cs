using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.UseCase.Equipment.Login;

/// <summary>
/// The equipment clients that logged in lately, for the status page.
/// </summary>
public class ApiEquipmentLogin
{
    private readonly IEquipmentRepository _equipmentRepository;

    public ApiEquipmentLogin(IEquipmentRepository equipmentRepository)
    {
        _equipmentRepository = equipmentRepository;
    }

    public Task<IEnumerable<LoginModel>> GetLastLogins() => _equipmentRepository.EquipmentLoginRepository.GetLastLoggedInAsync();
}
