using ErrorOr;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.UseCase.Equipment.Setpoints;

/// <summary>
/// Emission setpoints for equipment: queried from WelteLin through the equipment connector and
/// kept in the equipment store, which the list is read from.
/// </summary>
public class ApiEquipmentSetpoints
{
    private readonly ICyletorEquipmentConnector _equipmentConnector;
    private readonly IEquipmentRepository _equipmentRepository;

    public ApiEquipmentSetpoints(ICyletorEquipmentConnector equipmentConnector, IEquipmentRepository equipmentRepository)
    {
        _equipmentConnector = equipmentConnector;
        _equipmentRepository = equipmentRepository;
    }

    public bool IsConnected => _equipmentConnector.SetpointIsConnected;

    public async Task<IEnumerable<SetpointResponse>> GetAllSetpoints()
    {
        var setpoints = await _equipmentRepository.EquipmentSetpointRepository.GetAsync();
        return setpoints.Select(x => x.ToResponse()).ToList();
    }

    public async Task<ErrorOr<SetpointResponse>> GetSetpoint(string vin)
    {
        var setpoint = await _equipmentConnector.QuerySetpoint(vin);
        if (setpoint.IsError)
        {
            return setpoint.Errors;
        }

        var repository = _equipmentRepository.EquipmentSetpointRepository;
        var stored = await repository.ExistsAsync(setpoint.Value.Id)
            ? (await repository.UpdateAsync(setpoint.Value, keepLastModified: true)).ErrorsOrEmptyList
            : (await repository.CreateAsync(setpoint.Value, keepLastModified: true)).ErrorsOrEmptyList;
        if (stored.Count > 0)
        {
            return stored;
        }

        return setpoint.Value.ToResponse();
    }
}
