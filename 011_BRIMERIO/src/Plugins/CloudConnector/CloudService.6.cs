using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Channels;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Application.Validation;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.Core.Model;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using OrderState = BRIMERIO.Core.Enums.OrderState;

namespace BRIMERIO.Plugins.CloudConnector;

/// <summary>
/// One service per cloud: polls the cloud's health, keeps the event websocket open while the cloud
/// is healthy, answers each CloudEvent, and sends the queued puts and deletes in order.
/// </summary>
public partial class CloudService : ICloudService, ICloudExport, IDisposable
{
    /// <summary>
    /// Paths the code does not name elsewhere; the cloud stand-in (stubs/CloudServer) serves them.
    /// </summary>
    private const string EventsPath = "brimerio/events";
    private const string M2MPlainTextPath = "brimerio/m2m/plaintext/";
    private const string M2MDataPath = "brimerio/m2m/data/";
    private const string M2MPrivateKeyPath = "brimerio/m2m/keys/private/pem";

    private static readonly TimeSpan HealthInterval = TimeSpan.FromSeconds(30);

    private readonly HttpClient _httpClient;
    private readonly ICloudSupport _cloudSupport;
    private readonly IDmsRepository _dmsRepository;
    private readonly IEquipmentRepository _repository;
    private readonly ISystemPlatform _platform;
    private readonly ILogger<CloudService> _logger;
    // cloud answers carry enums by name or number; a request is written as its model says (PutAsync)
    private readonly JsonSerializerOptions _options = new(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };
    private readonly Channel<object> _queue = Channel.CreateUnbounded<object>(new UnboundedChannelOptions { SingleReader = true });
    private readonly CancellationTokenSource _cts = new();
    private readonly SemaphoreSlim _socketLock = new(1, 1);
    private readonly Task _queueWorker;
    private Task? _healthLoop;
    private ClientWebSocket? _webSocket;
    private Task? _receiveLoop;
    private IEvbeRio? _dmsConnector;
    private ICyletorEquipmentConnector? _equipmentConnector;

    public CloudService(CloudApi cloudApi, HttpClient httpClient, ICloudSupport cloudSupport, IDmsRepository dmsRepository,
        IEquipmentRepository repository, ISystemPlatform platform, ILogger<CloudService> logger)
    {
        Configuration = cloudApi;
        _httpClient = httpClient;
        _cloudSupport = cloudSupport;
        _dmsRepository = dmsRepository;
        _repository = repository;
        _platform = platform;
        _logger = logger;
        _queueWorker = Task.Run(QueueWorkerAsync);
    }

    public bool Enabled => !_cts.IsCancellationRequested && Configuration.State == CloudState.Ok;

    public CloudApi Configuration { get; private set; }

    /// <summary>
    /// Takes the (new) settings entry, checks the cloud's health at once and connects the event
    /// websocket when the cloud is healthy; from then on the health is polled.
    /// </summary>
    public async Task<ErrorOr<Success>> ReconfigureAsync(CloudApi cloudApi)
    {
        Configuration = cloudApi;
        await DisconnectWebSocket();

        var result = await CheckHealthAndConnectAsync();
        _healthLoop ??= Task.Run(HealthLoopAsync);
        return result;
    }

    public async Task Close()
    {
        if (_cts.IsCancellationRequested)
            return;

        // The queue is closed first, so what was queued is still sent before the socket goes.
        _queue.Writer.TryComplete();
        await _queueWorker;
        // The health loop stops first, so it cannot connect again after the socket is closed.
        await _cts.CancelAsync();
        if (_healthLoop is not null)
            await _healthLoop;
        await DisconnectWebSocket();
        _logger.LogInformation("{url}: cloud service closed", Configuration.Url);
    }

    public void Dispose()
    {
        Close().Wait(TimeSpan.FromSeconds(10));
        _httpClient.Dispose();
        _cts.Dispose();
    }

    #region Queues

    public void EnqueueDelete(CloudDeleteAction action) => _queue.Writer.TryWrite(action);

    public void EnqueuePut(CloudPutAction action) => EnqueueIfWanted(action, true);

    public void EnqueueEquipmentPut(CloudPutAction action) => EnqueueIfWanted(action, Configuration.Mode == CloudMode.CloudEquipment);

    public void EnqueueDmsPut(CloudPutAction action) => EnqueueIfWanted(action, Configuration.Mode != CloudMode.CloudEquipment);

    public void EnqueueOnlyExportPut(CloudPutAction action) => EnqueueIfWanted(action, Configuration.Mode == CloudMode.OnlyExport);

    /// <summary>
    /// A put goes to this cloud when its mode takes the kind of data and its data setting takes
    /// results or order data.
    /// </summary>
    private void EnqueueIfWanted(CloudPutAction action, bool modeWanted)
    {
        var isResult = action.CloudRequest is CloudResultRequest or CloudUnassignedResultRequest;
        var dataWanted = Configuration.Data == CloudData.All || (Configuration.Data == CloudData.ResultData) == isResult;
        if (modeWanted && dataWanted)
            _queue.Writer.TryWrite(action);
    }

    public void RegisterEquipmentConnector(ICyletorEquipmentConnector connector) => _equipmentConnector = connector;

    public void RegisterDmsConnector(IEvbeRio connector) => _dmsConnector = connector;

    private async Task QueueWorkerAsync()
    {
        await foreach (var item in _queue.Reader.ReadAllAsync())
        {
            var result = item switch
            {
                CloudPutAction put => await PutAsync(put),
                CloudDeleteAction delete => await DeleteAsync(delete),
                _ => Result.Success
            };
            if (result.IsError)
                _logger.LogWarning("{url}: queued cloud call failed: {error}", Configuration.Url, result.FirstError.Description);
        }
    }

    /// <summary>
    /// PUT of the request to its endpoint. Without an endpoint the path follows the request type; a
    /// result goes as multipart form with its file.
    /// </summary>
    private async Task<ErrorOr<Success>> PutAsync(CloudPutAction action)
    {
        var path = !string.IsNullOrEmpty(action.Endpoint) ? action.Endpoint : action.CloudRequest switch
        {
            CloudOwnerRequest r => $"brimerio/owners/{r.Id}",
            CloudVehicleRequest r => $"brimerio/vehicles/{r.Id}",
            CloudOrderRequest r => $"brimerio/orders/{r.Id}",
            CloudTaskRequest r => $"brimerio/orders/{action.OrderNumber}/positions/{r.Position}",
            CloudResultRequest r => $"brimerio/results/{r.ResultId}",
            CloudUnassignedResultRequest r => $"brimerio/unassignedresults/{r.Id}",
            CloudM2MDataRequest r => $"{M2MDataPath}{r.Id}",
            var r => $"brimerio/{r.GetType().Name}/{r.Id}"
        };

        try
        {
            HttpContent content = JsonContent.Create(action.CloudRequest, action.CloudRequest.GetType(), options: JsonSerializerOptions.Web);
            if (!string.IsNullOrEmpty(action.FileName))
            {
                content = new MultipartFormDataContent
                {
                    { content, "request" },
                    { new ByteArrayContent(await File.ReadAllBytesAsync(action.FileName)), "file", Path.GetFileName(action.FileName) }
                };
            }

            using var response = await _httpClient.PutAsync(path, content);
            if (!response.IsSuccessStatusCode)
                return Error.Failure(description: $"PUT {path} answered {(int)response.StatusCode}");

            _logger.LogDebug("{url}: PUT {path}", Configuration.Url, path);
            return Result.Success;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "{url}: PUT {path} failed", Configuration.Url, path);
            return Error.Unexpected(description: e.Message);
        }
    }

    private async Task<ErrorOr<Success>> DeleteAsync(CloudDeleteAction action)
    {
        var path = $"{action.ResourcePath}/{action.Id}";
        try
        {
            using var response = await _httpClient.DeleteAsync(path);
            if (!response.IsSuccessStatusCode)
                return Error.Failure(description: $"DELETE {path} answered {(int)response.StatusCode}");

            _logger.LogDebug("{url}: DELETE {path}", Configuration.Url, path);
            return Result.Success;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "{url}: DELETE {path} failed", Configuration.Url, path);
            return Error.Unexpected(description: e.Message);
        }
    }

    #endregion

    #region Health and websocket

    private async Task HealthLoopAsync()
    {
        while (!_cts.IsCancellationRequested)
        {
            try
            {
                await Task.Delay(HealthInterval, _cts.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            await CheckHealthAndConnectAsync();
        }
    }

    private async Task<ErrorOr<Success>> CheckHealthAndConnectAsync()
    {
        var result = await UpdateHealthAsync();
        if (Configuration.State != CloudState.Ok)
            await DisconnectWebSocket();
        else if (_webSocket is not { State: WebSocketState.Open })
            await ConnectWebSocket();
        return result;
    }

    private async Task ConnectWebSocket()
    {
        await _socketLock.WaitAsync();
        try
        {
            if (_cts.IsCancellationRequested)
                return;

            var uri = new UriBuilder(new Uri(_httpClient.BaseAddress!, EventsPath));
            uri.Scheme = uri.Scheme == Uri.UriSchemeHttps ? "wss" : "ws";
            var webSocket = new ClientWebSocket();
            if (_httpClient.DefaultRequestHeaders.Authorization is { } authorization)
                webSocket.Options.SetRequestHeader("Authorization", authorization.ToString());

            try
            {
                await webSocket.ConnectAsync(uri.Uri, _cts.Token);
            }
            catch (Exception e)
            {
                _logger.LogWarning("{url}: event websocket not connected: {error}", Configuration.Url, e.Message);
                webSocket.Dispose();
                return;
            }

            _logger.LogInformation("{url}: event websocket connected", Configuration.Url);
            _webSocket = webSocket;
            _receiveLoop = Task.Run(() => ReceiveLoopAsync(webSocket));
        }
        finally
        {
            _socketLock.Release();
        }
    }

    private async Task DisconnectWebSocket()
    {
        await _socketLock.WaitAsync();
        try
        {
            if (_webSocket is null)
                return;

            var webSocket = _webSocket;
            _webSocket = null;
            try
            {
                if (webSocket.State == WebSocketState.Open)
                    await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "closed", CancellationToken.None)
                        .WaitAsync(TimeSpan.FromSeconds(5));
            }
            catch (Exception e)
            {
                _logger.LogDebug("{url}: websocket close: {error}", Configuration.Url, e.Message);
            }

            webSocket.Abort();
            if (_receiveLoop is not null)
                await _receiveLoop;
            webSocket.Dispose();
            _logger.LogInformation("{url}: event websocket disconnected", Configuration.Url);
        }
        finally
        {
            _socketLock.Release();
        }
    }

    /// <summary>
    /// A DMS cloud is mirrored once after connecting; then each CloudEvent is answered in turn.
    /// </summary>
    private async Task ReceiveLoopAsync(ClientWebSocket webSocket)
    {
        if (Configuration.Mode == CloudMode.CloudDms)
            await PerformInitialDataSyncAsync();

        var buffer = new byte[8192];
        while (webSocket.State == WebSocketState.Open)
        {
            using var message = new MemoryStream();
            try
            {
                WebSocketReceiveResult received;
                do
                {
                    received = await webSocket.ReceiveAsync(buffer, CancellationToken.None);
                    if (received.MessageType == WebSocketMessageType.Close)
                        return;
                    message.Write(buffer, 0, received.Count);
                } while (!received.EndOfMessage);
            }
            catch (Exception e) when (e is OperationCanceledException or WebSocketException or ObjectDisposedException)
            {
                return;
            }

            CloudEvent? cloudEvent;
            try
            {
                cloudEvent = JsonSerializer.Deserialize<CloudEvent>(message.ToArray(), _options);
            }
            catch (JsonException e)
            {
                _logger.LogWarning("{url}: invalid cloud event: {error}", Configuration.Url, e.Message);
                continue;
            }

            if (cloudEvent is null)
                continue;

            var response = await HandleCloudEventAsync(cloudEvent);
            try
            {
                await webSocket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(response, _options),
                    WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception e) when (e is OperationCanceledException or WebSocketException or ObjectDisposedException)
            {
                return;
            }
        }
    }

    #endregion

    #region Cloud events

    /// <summary>
    /// Routes the event to its handler; the answer carries status 200 or the error's HTTP status,
    /// and 501 for an action that has no handler.
    /// </summary>
    private async Task<CloudEventResponse> HandleCloudEventAsync(CloudEvent cloudEvent)
    {
        _logger.LogDebug("{url}: cloud event {id} {action} '{changeId}'", Configuration.Url, cloudEvent.EventId,
            cloudEvent.Action, cloudEvent.ChangeId);

        Func<Task<ErrorOr<Success>>>? handler = cloudEvent.Action switch
        {
            CloudAction.CreateVehicle => () => HandleCreateVehicleAsync(cloudEvent),
            CloudAction.CreateOwner => () => HandleCreateOwnerAsync(cloudEvent),
            CloudAction.CreateTask => () => HandleCreateTaskAsync(cloudEvent),
            CloudAction.DeleteOwner => () => HandleDeleteOwnerAsync(cloudEvent),
            CloudAction.DeleteVehicle => () => HandleDeleteVehicleAsync(cloudEvent),
            CloudAction.DeleteOrder => () => HandleDeleteOrderAsync(cloudEvent),
            CloudAction.DeleteTask => () => HandleDeleteTaskAsync(cloudEvent),
            CloudAction.StartTask => () => WithCloudTaskAsync(cloudEvent, StartCollaborationTask),
            CloudAction.FinishTask => () => WithCloudTaskAsync(cloudEvent, FinishTask),
            CloudAction.ResetTask => () => WithCloudTaskAsync(cloudEvent, AbortTask),
            CloudAction.ReceiveResult => () => WithCloudTaskAsync(cloudEvent, ReceiveResultAsync),
            CloudAction.UpdateVehicle => () => UpdateVehicleFromCloudAsync(cloudEvent),
            CloudAction.RefreshOrderData => RefreshOrderDataAsync,
            CloudAction.M2MRetrievePlain => () => HandleM2MRetrievePlainAsync(cloudEvent),
            CloudAction.M2MRetrieveEncrypted => () => HandleM2MRetrieveEncryptedAsync(cloudEvent),
            CloudAction.M2MProvideNetmanLocation => HandleM2MProvideNetmanLocationAsync,
            CloudAction.M2MUpdateData => () => HandleM2MUpdateDataAsync(cloudEvent),
            CloudAction.M2MUpdateDataLatest => () => HandleM2MUpdateDataLatestAsync(cloudEvent),
            CloudAction.M2MCheckPrivateKey => HandleM2MCheckPrivateKeyAsync,
            CloudAction.M2MInitPrivateKey => HandleM2MInitPrivateKeyAsync,
            CloudAction.M2MGetPublicKey => HandleM2MGetPublicKeyAsync,
            _ => null
        };

        if (handler is null)
        {
            _logger.LogWarning("{url}: cloud action {action} is not supported", Configuration.Url, cloudEvent.Action);
            return new CloudEventResponse(cloudEvent.EventId, 501, string.Empty, $"Action {cloudEvent.Action} is not supported");
        }

        ErrorOr<Success> result;
        try
        {
            result = await handler();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "{url}: cloud action {action} failed", Configuration.Url, cloudEvent.Action);
            result = Error.Unexpected(description: e.Message);
        }

        if (!result.IsError)
            return new CloudEventResponse(cloudEvent.EventId, 200, "Success", string.Empty);

        var status = result.FirstError.Type switch
        {
            ErrorType.Validation => 400,
            ErrorType.Unauthorized => 401,
            ErrorType.Forbidden => 403,
            ErrorType.NotFound => 404,
            ErrorType.Conflict => 409,
            _ => 500
        };
        return new CloudEventResponse(cloudEvent.EventId, status, string.Empty, result.FirstError.Description);
    }

    private async Task<ErrorOr<Success>> WithCloudTaskAsync(CloudEvent cloudEvent,
        Func<string, int, CloudTaskResponse, Task<ErrorOr<Success>>> handler)
    {
        var (orderId, position) = ParseChangeId(cloudEvent.ChangeId);
        var task = await GetTaskAsync(orderId, position);
        if (task.IsError)
            return task.FirstError;

        return await handler(orderId, position, task.Value);
    }

    /// <summary>
    /// Stores the results of the cloud task and saves the changed task.
    /// </summary>
    private async Task<ErrorOr<Success>> ReceiveResultAsync(string orderNumber, int position, CloudTaskResponse response)
    {
        var task = await GetTaskFromRepository(orderNumber, position);
        if (task.IsError)
            return task.FirstError;

        var result = await UpdateTaskOnReceiveResult(task.Value, response, orderNumber);
        if (result.IsError)
            return result;

        var updated = await _repository.EquipmentOrderRepository.UpdatePositionAsync(orderNumber, task.Value);
        return updated.IsError ? updated.FirstError : Result.Success;
    }

    private async Task<ErrorOr<Success>> UpdateVehicleFromCloudAsync(CloudEvent cloudEvent)
    {
        var vehicle = await GetVehicleFromCloudAsync(cloudEvent.ChangeId);
        if (vehicle.IsError)
            return vehicle.FirstError;

        return await UpdateVehicle(vehicle.Value);
    }

    private async Task<ErrorOr<Success>> RefreshOrderDataAsync()
    {
        if (Configuration.Mode == CloudMode.CloudEquipment)
            await RefreshEquipmentOrderDataAsync();
        else
            await RefreshDmsOrderDataAsync();
        return Result.Success;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// A task's change id is "orderId/position", as the DMS order tracker writes it.
    /// </summary>
    private static (string orderId, int position) ParseChangeId(string changeId)
    {
        var separator = changeId.LastIndexOf('/');
        if (separator < 0)
            return (changeId, 0);

        _ = int.TryParse(changeId[(separator + 1)..], out var position);
        return (changeId[..separator], position);
    }

    /// <summary>
    /// A cloud change may not replace an active task, nor change its task id other than the task
    /// id rules allow.
    /// </summary>
    private static ErrorOr<Success> ValidateTaskUpdate(string orderId, int position, TaskModel existing, TaskModel incoming)
    {
        if (existing.State == OrderState.Active)
            return Error.Forbidden(description: $"can't change task {orderId}/{position} in state Active, please set to finished first");

        if (!string.IsNullOrEmpty(existing.TaskId) && existing.TaskId != incoming.TaskId)
            return TaskChangeValidation.IsValidTaskIdChange(existing.TaskId, incoming.TaskId);

        return Result.Success;
    }

    private Task<ErrorOr<TaskModel>> GetTaskFromRepository(string orderNumber, int position)
        => _repository.EquipmentOrderRepository.GetPositionAsync(orderNumber, position);

    private Task<ErrorOr<M2MData>> GetM2MPlainTextFromCloudAsync(string productId)
        => GetFromCloudAsync<M2MData>(M2MPlainTextPath + productId);

    private Task<ErrorOr<CloudM2MDataRequest>> GetM2MEncryptedFromCloudAsync(string productId)
        => GetFromCloudAsync<CloudM2MDataRequest>(M2MDataPath + productId);

    private Task<ErrorOr<CloudM2MKeyRequest>> GetM2MPrivateKeyFromCloudAsync()
        => GetFromCloudAsync<CloudM2MKeyRequest>(M2MPrivateKeyPath);

    private async Task<ErrorOr<T>> GetFromCloudAsync<T>(string path)
    {
        try
        {
            var value = await _httpClient.GetFromJsonAsync<T>(path, _options);
            if (value is null)
                return Error.Unexpected(description: "No response");
            return value;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Got unexpected error '{message}' for {path}", e.Message, path);
            return Error.Unexpected(description: e.Message);
        }
    }

    #endregion
}
