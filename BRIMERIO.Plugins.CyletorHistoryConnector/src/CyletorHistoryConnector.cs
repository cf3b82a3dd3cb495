using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Plugins.CyletorHistoryConnector;

/// <summary>
/// Asks NETMAN for the results it holds, through the history service: by plate or VIN as vehicle
/// results, or all order and vehicle results. The files of the answers are kept in the history
/// results directory, the answers mapped to the responses.
/// </summary>
public class CyletorHistoryConnector : ICyletorHistoryConnector
{
    private const string AllOrders = "**********";
    private const string AllVehicles = "***************";
    private const int HistoryTimeoutMilliSeconds = 10_000;
    private readonly SemaphoreSlim _historyGate = new(1, 1);
    private readonly IAwnAsyncService _historyService;
    private readonly ILogger<CyletorHistoryConnector> _logger;
    private readonly ISystemPlatform _platform;

    public CyletorHistoryConnector(ILogger<CyletorHistoryConnector> logger, IServiceFactory serviceFactory, ISystemPlatform platform)
    {
        _logger = logger;
        _historyService = serviceFactory.CreateHistoryService();
        _platform = platform;
    }

    public async Task<ErrorOr<IEnumerable<ResultResponse>>> SendAwnResultQuery(string licensePlate, string vin, string taskId, DateTime receivedAfter)
    {
        var vehicle = string.IsNullOrEmpty(licensePlate) ? vin : licensePlate;
        var results = await QueryResults(taskId, receivedAfter, (AwnReferenceId.RefVehicleId, vehicle));
        if (results.IsError)
        {
            return results.Errors;
        }

        return results.Value.Select(result => result.ToResponse()).ToList();
    }

    public async Task<ErrorOr<IEnumerable<HistoryResultResponse>>> SendAwnAllResultQuery(string taskId, DateTime receivedAfter)
    {
        var results = await QueryResults(taskId, receivedAfter,
            (AwnReferenceId.RefOrder, AllOrders), (AwnReferenceId.RefVehicleId, AllVehicles));
        if (results.IsError)
        {
            return results.Errors;
        }

        return results.Value.Select(ToHistoryResponse).ToList();
    }

    private static HistoryResultResponse ToHistoryResponse(ResultModel result)
    {
        var response = result.ToResponse();
        return new HistoryResultResponse
        {
            TaskId = response.TaskId,
            ResultId = response.ResultId,
            BriefResult = response.BriefResult,
            Received = response.Received,
            ResultUrl = response.ResultUrl,
            ResultType = response.ResultType,
            LicensePlate = result.LicensePlate,
            Vin = result.Vin,
            KbaNumber = result.KbaNumber
        };
    }

    /// <summary>
    /// A result is the task's when its sender is the task id, or for a PDF AWNTP plus the rest of
    /// the task id; an empty task id takes all.
    /// </summary>
    private static bool IsFromTask(string dId, string taskId) =>
        string.IsNullOrEmpty(taskId) || dId == taskId || (taskId.Length > 5 && dId == "AWNTP" + taskId[5..]);

    private async Task<ErrorOr<List<ResultModel>>> QueryResults(string taskId, DateTime receivedAfter,
        params (AwnReferenceId Id, string Reference)[] queries)
    {
        using var cts = new CancellationTokenSource(HistoryTimeoutMilliSeconds);
        var token = cts.Token;

        try
        {
            await _historyGate.WaitAsync(token);
        }
        catch (OperationCanceledException)
        {
            _logger.LogWarning("timeout while waiting for history service to become available");
            return Error.Failure("History.Busy", "History query timed out while waiting for a previous request");
        }

        try
        {
            if (!await _historyService.ConnectAsync(token))
            {
                _logger.LogError("history service could not connect to NETMAN on {NetmanAddress}", _historyService.Address);
                return Error.Failure("History.Connect", "Connection to NETMAN failed");
            }

            await _historyService.LoginAsync(token);
            var results = new List<ResultModel>();
            foreach (var (id, reference) in queries)
            {
                _logger.LogDebug("querying results {ref} {reference} after {after}", id, reference, receivedAfter);
                await _historyService.DoSimpleQueryAsync(id, reference, new AwnDateTime(receivedAfter), 0, token);
                while (true)
                {
                    var received = await _historyService.ReceiveAsync(true, token);
                    if (received == null || received.Reference.Id != id)
                    {
                        continue;
                    }

                    // NETMAN sends the query back as delete when it holds no result
                    if (received.Operation == AwnOperation.OprDelete)
                    {
                        break;
                    }

                    if (received.Data is IAwnFile awnFile)
                    {
                        if (IsFromTask(received.Header.DId, taskId))
                        {
                            results.Add(CreateResult(received, awnFile));
                        }
                        else
                        {
                            File.Delete(awnFile.FileName);
                        }
                    }

                    if (received.Operation == AwnOperation.OprEditEnd)
                    {
                        break;
                    }
                }
            }

            _logger.LogDebug("history query found {count} results", results.Count);
            return results;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "error while querying results from NETMAN: {error}", ex.Message);
            return Error.Unexpected();
        }
        finally
        {
            try
            {
                if (_historyService.IsConnected)
                {
                    await _historyService.LogoutAsync(CancellationToken.None);
                    await _historyService.DisconnectAsync(CancellationToken.None);
                }
            }
            finally
            {
                _historyGate.Release();
            }
        }
    }

    /// <summary>
    /// Moves the answer's file to ResultsDirectoryHistory/{guid}.pdf|.cyletor (AWNTP sender = PDF).
    /// </summary>
    private ResultModel CreateResult(IAwnSend received, IAwnFile awnFile)
    {
        var isPdf = received.Header.DId.StartsWith("AWNTP");
        var resultId = Guid.NewGuid().ToString();
        var destFile = Path.Combine(_platform.ResultsDirectoryHistory, resultId + (isPdf ? ".pdf" : ".cyletor"));
        File.Move(awnFile.FileName, destFile);
        return new ResultModel
        {
            Id = received.Header.DId,
            ResultId = resultId,
            BriefResult = received.Result,
            FileName = Path.GetFileName(destFile),
            LicensePlate = received.Reference.LicensePlate,
            Vin = received.Reference.VehicleIdentificationNumber,
            KbaNumber = received.Reference.KbaNumber,
            Received = received.Header.Time.Time,
            ResultType = isPdf ? ResultType.ResultPdf : ResultType.Result
        };
    }
}
