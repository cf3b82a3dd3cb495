using ErrorOr;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.UseCase.Dms.Setpoints;

/// <summary>
/// Emission setpoints by VIN: kept in the DMS store and sent to (or deleted from) WelteLin through
/// the setpoint service of the DMS connector.
/// </summary>
public class ApiDmsSetpoints
{
    private readonly IDmsRepository _dmsRepository;
    private readonly IEvbeRio _evbeRio;

    public ApiDmsSetpoints(IDmsRepository dmsRepository, IEvbeRio evbeRio)
    {
        _dmsRepository = dmsRepository;
        _evbeRio = evbeRio;
    }

    public bool IsConnected => _evbeRio.SetpointIsConnected;

    public async Task<IEnumerable<SetpointResponse>> GetAllSetpoints()
    {
        var setpoints = await _dmsRepository.DmsSetpointRepository.GetAsync();
        return setpoints.Select(x => x.ToResponse()).ToList();
    }

    public async Task<ErrorOr<SetpointResponse>> GetSetpoint(string vin)
    {
        var setpoint = await _dmsRepository.DmsSetpointRepository.GetByIdAsync(vin);
        if (setpoint.IsError)
        {
            return setpoint.Errors;
        }

        return setpoint.Value.ToResponse();
    }

    /// <summary>
    /// Stores the setpoint first, since the connector sends what the store holds for the VIN.
    /// </summary>
    public async Task<ErrorOr<Created>> SaveSetpoint(string vin, string xmlContent)
    {
        var repository = _dmsRepository.DmsSetpointRepository;
        var existing = await repository.GetByIdAsync(vin);
        if (existing.IsError)
        {
            var created = await repository.CreateAsync(new SetpointModel { Id = vin, XmlContent = xmlContent });
            if (created.IsError)
            {
                return created.Errors;
            }
        }
        else
        {
            existing.Value.XmlContent = xmlContent;
            var updated = await repository.UpdateAsync(existing.Value);
            if (updated.IsError)
            {
                return updated.Errors;
            }
        }

        var sent = await _evbeRio.UpdateAwnSetpoint(vin);
        if (sent.IsError)
        {
            return sent.Errors;
        }

        return Result.Created;
    }

    /// <summary>
    /// Deletes at WelteLin first, since the connector reads the stored setpoint for it; the stored
    /// one is removed only when that worked.
    /// </summary>
    public async Task<ErrorOr<Deleted>> DeleteSetpoint(string vin)
    {
        var sent = await _evbeRio.DeleteAwnSetpoint(vin);
        if (sent.IsError)
        {
            return sent.Errors;
        }

        return await _dmsRepository.DmsSetpointRepository.DeleteByIdAsync(vin);
    }
}
