using ErrorOr;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.UseCase.History;

/// <summary>
/// History queries for results, through the history connector. Age is in months back from now.
/// </summary>
public class ApiHistoryResults
{
    private readonly ICyletorHistoryConnector _historyConnector;

    public ApiHistoryResults(ICyletorHistoryConnector historyConnector)
    {
        _historyConnector = historyConnector;
    }

    public Task<ErrorOr<IEnumerable<HistoryResultResponse>>> GetAll(string id, int age) =>
        _historyConnector.SendAwnAllResultQuery(id, DateTime.Now.AddMonths(-age));

    public Task<ErrorOr<IEnumerable<ResultResponse>>> GetByLicensePlate(string registration, string id, int age) =>
        _historyConnector.SendAwnResultQuery(registration, string.Empty, id, DateTime.Now.AddMonths(-age));

    public Task<ErrorOr<IEnumerable<ResultResponse>>> GetByVin(string vin, string id, int age) =>
        _historyConnector.SendAwnResultQuery(string.Empty, vin, id, DateTime.Now.AddMonths(-age));
}
