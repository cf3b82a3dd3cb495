using ErrorOr;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.UseCase.Dms.M2M;

/// <summary>
/// M2M message records received by the DMS connector, read from the DMS store.
/// </summary>
public class ApiDmsM2MData
{
    private readonly IDmsRepository _dmsRepository;

    public ApiDmsM2MData(IDmsRepository dmsRepository)
    {
        _dmsRepository = dmsRepository;
    }

    public async Task<IEnumerable<M2MDataResponse>> GetAll()
    {
        var records = await _dmsRepository.DmsM2MDataRepository.GetAsync();
        return records.Select(x => x.ToResponse()).ToList();
    }

    /// <summary>
    /// A pocket ID without any record is NotFound.
    /// </summary>
    public async Task<ErrorOr<IEnumerable<M2MDataResponse>>> GetById(string id)
    {
        var records = (await _dmsRepository.DmsM2MDataRepository.GetByM2MIdAsync(id)).ToList();
        if (records.Count == 0)
        {
            return Error.NotFound("General.NotFound", "No M2M data for product '" + id + "'");
        }

        return records.Select(x => x.ToResponse()).ToList();
    }

    public async Task<ErrorOr<M2MDataResponse>> GetLatest(string id)
    {
        var record = await _dmsRepository.DmsM2MDataRepository.GetLatestByM2MIdAsync(id);
        if (record.IsError)
        {
            return record.Errors;
        }

        return record.Value.ToResponse();
    }
}
