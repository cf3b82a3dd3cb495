/*
 * Declares history queries that return results received after a given time. One filters by plate,
 * VIN and task id, and the other by task id alone.
 */
using ErrorOr;

using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

public interface ICyletorHistoryConnector
{
    Task<ErrorOr<IEnumerable<ResultResponse>>> SendAwnResultQuery(string licensePlate, string vin, string taskId, DateTime receivedAfter);
    Task<ErrorOr<IEnumerable<HistoryResultResponse>>> SendAwnAllResultQuery(string taskId, DateTime receivedAfter);
}
