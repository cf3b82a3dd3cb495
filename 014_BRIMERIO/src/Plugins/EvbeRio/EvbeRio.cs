/*
 * Keeps five long-lived NETMAN connections (order, result, setpoint, notification and inventory)
 * alive on background tasks and exposes the operations that push orders, vehicles and config
 * queries through the order service. Each loop connects, logs in, raises its connection flag and
 * then blocks in ReceiveAsync under a two-minute token. When that token fires, the loop renews it
 * and, except for notifications, sends the shared echo message. Received messages are dispatched
 * by reference id to handlers in the other partial files. A timer and notification messages run
 * CheckForClassicDms, which sets _hasClassicDms. Close cancels the shared lifetime token.
 */
using AxoNet.AwnCore;
using AxoNet.AwnCore.Exceptions;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Events;
using DotNext.Threading;
using BRIMERIO.Application.Extensions;
using BRIMERIO.Application.Helper;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.Tracking;
using BRIMERIO.Application.TrackingModel;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using MvvmGen.Events;

namespace BRIMERIO.Plugins.EvbeRio;

public partial class EvbeRio : IEvbeRio
{
    /// <summary>
    /// Written by HandleConfigFromAwn on the order receive task and read by GetConfigInternal on
    /// the caller's task; volatile makes the write visible across threads.
    /// </summary>
    private volatile string? _configResult;
    /// <summary>
    /// Lifetime of each short-time token source. When it runs out, the receive loops send an echo;
    /// the notification loop only renews it.
    /// </summary>
    private const int WaitForEchoMilliSeconds = 2 * 60 * 1000; // TWO MINUTES
    /// <summary>
    /// Pause of 20 000 ms between reconnect attempts in every receive loop, also applied after a
    /// clean logout.
    /// </summary>
    private const int WaitForReconnectMilliSeconds = 20 * 1000; // TWENTY SECONDS
    private readonly ICloudExport _cloudExport;
    private readonly IDmsRepository _dmsRepository;
    /// <summary>
    /// Built once in the constructor with the echo reference and the update operation, then reused
    /// for every keepalive on every service.
    /// </summary>
    private readonly IAwnSend _echo;
    private readonly IEventAggregator? _eventAggregator;
    private readonly ILogger<EvbeRio> _logger;
    private readonly IAwnAsyncService _notificationService;
    private readonly IAwnAsyncService _orderService;
    private readonly ISystemPlatform _platform;
    private readonly IAwnAsyncService _privateKeyService;
    private readonly IAwnAsyncService _publicKeyService;
    private readonly IAwnAsyncService _inventoryService;
    private readonly IAwnAsyncService _resultService;
    private readonly IAwnAsyncService _setpointService;
    private readonly System.Threading.Timer _timer;
    private readonly ITrackingContainer _trackingContainer;
    /// <summary>
    /// Auto-reset: each Set releases one pending WaitAsync, or the next one if nobody is waiting
    /// yet. Pairs HandleConfigFromAwn with GetConfigInternal.
    /// </summary>
    private readonly AsyncAutoResetEvent _waiter;
    private bool _dmsIsConnected;
    /// <summary>
    /// True after CheckForClassicDms finds another matching service in the active config, or after
    /// a known order arrives with an insert operation. While it is set, SendQueryResult sends no
    /// reply for empty query results.
    /// </summary>
    private bool _hasClassicDms;
    /// <summary>
    /// Created in InitTasks and cancelled by Close; every receive loop and its reconnect delay
    /// observe this token.
    /// </summary>
    private CancellationTokenSource? _lifeTimeTokenSource;
    private bool _notificationIsConnected;
    private CancellationTokenSource _notificationShortTimeTokenSource = null!;
    /// <summary>
    /// Replaced by a new source each time it fires and never reset. Its countdown therefore runs
    /// from creation, not from the last message received.
    /// </summary>
    private CancellationTokenSource _orderShortTimeTokenSource = null!;
    private bool _resultIsConnected;
    private CancellationTokenSource _resultShortTimeTokenSource = null!;
    private bool _setpointIsConnected;
    private CancellationTokenSource _setpointShortTimeTokenSource = null!;
    private bool _inventoryIsConnected;
    private CancellationTokenSource _inventoryShortTimeTokenSource = null!;

    /// <summary>
    /// Creates each service client from the factory, registers this instance with the cloud export,
    /// prepares the echo message and the short-time token sources, schedules the timer and starts
    /// the receive loops last. This order means the loops start only after every field they use has
    /// been assigned.
    /// </summary>
    public EvbeRio(ILogger<EvbeRio> logger, ITrackingContainer trackingContainer, IDmsRepository dmsRepository,
        IServiceFactory serviceFactory, ISystemPlatform platform, ICloudExport cloudExport, IEventAggregator eventAggregator)
    {
        _logger = logger;
        _dmsRepository = dmsRepository;
        _orderService = serviceFactory.CreateDmsOrderService();
        _resultService = serviceFactory.CreateDmsResultService();
        _setpointService = serviceFactory.CreateDmsSetpointService();
        _notificationService = serviceFactory.CreateNotificationService();
        _privateKeyService = serviceFactory.CreateDmsNetmanPrivateKeyService();
        _publicKeyService = serviceFactory.CreateDmsNetmanPublicKeyService();
        _inventoryService = serviceFactory.CreateDmsM2MInventoryService();
        _platform = platform;
        _cloudExport = cloudExport;
        _cloudExport.RegisterDmsConnector(this);
        _eventAggregator = eventAggregator;
        _waiter = new AsyncAutoResetEvent(false);
        // These countdowns start here, so each loop's first echo is due two minutes after
        // construction, not two minutes after login.
        _orderShortTimeTokenSource = new(WaitForEchoMilliSeconds);
        _resultShortTimeTokenSource = new(WaitForEchoMilliSeconds);
        _setpointShortTimeTokenSource = new(WaitForEchoMilliSeconds);
        _notificationShortTimeTokenSource = new(WaitForEchoMilliSeconds);
        _inventoryShortTimeTokenSource = new(WaitForEchoMilliSeconds);
        _trackingContainer = trackingContainer;
        // The echo needs only a reference id and an operation; no data payload is attached.
        _echo = AwnFactory.CreateAwnSend();
        _echo.Reference.Id = AwnReferenceId.RefEcho;
        _echo.Operation = AwnOperation.OprUpdate;
        // First run after 20 seconds, then every 300 seconds. The callback queries only while the
        // order service is connected.
        _timer = new System.Threading.Timer(InitialCheckForClassicDms, null, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(300));
        InitTasks();
    }

    /// <summary>
    /// StateChangedEvent is published only on a real change, so the loops setting the same value
    /// repeatedly do not flood subscribers. The other connection flags follow the same pattern.
    /// </summary>
    public bool DmsIsConnected
    {
        get => _dmsIsConnected;
        private set
        {
            if (_dmsIsConnected != value)
            {
                _dmsIsConnected = value;
                _eventAggregator?.Publish(new StateChangedEvent());
            }
        }
    }

    public bool ResultIsConnected
    {
        get => _resultIsConnected;
        private set
        {
            if (_resultIsConnected != value)
            {
                _resultIsConnected = value;
                _eventAggregator?.Publish(new StateChangedEvent());
            }
        }
    }

    public bool SetpointIsConnected
    {
        get => _setpointIsConnected;
        private set
        {
            if (_setpointIsConnected != value)
            {
                _setpointIsConnected = value;
                _eventAggregator?.Publish(new StateChangedEvent());
            }
        }
    }

    /// <summary>
    /// Disposes the timer and cancels the lifetime token first, so the loops stop reconnecting. It
    /// then starts logout and disconnect for the five long-running services without awaiting them.
    /// The key services in EvbeRioNetkey open and close within each call and are not touched here.
    /// </summary>
    public void Close()
    {
        _timer?.Dispose();
        _lifeTimeTokenSource?.Cancel();

        _orderService.LogoutAsync();
        _resultService.LogoutAsync();
        _setpointService.LogoutAsync();
        _inventoryService.LogoutAsync();
        _notificationService.LogoutAsync();

        _orderService.DisconnectAsync();
        _resultService.DisconnectAsync();
        _setpointService.DisconnectAsync();
        _inventoryService.DisconnectAsync();
        _notificationService.DisconnectAsync();
    }

    /// <summary>
    /// Loads the order and the requested position and passes both to CreateAwnOrderInternal.
    /// Repository errors are passed through unchanged as the result.
    /// </summary>
    public async Task<ErrorOr<Created>> CreateAwnOrder(string orderNumber, int position)
    {
        var orderModel = await _dmsRepository.DmsOrderRepository.GetByIdAsync(orderNumber);
        if (orderModel.IsError)
        {
            return orderModel.Errors.ToErrorOr<Created>();
        }

        var task = await _dmsRepository.DmsOrderRepository.GetPositionAsync(orderNumber, position);
        if (task.IsError)
        {
            return task.Errors.ToErrorOr<Created>();
        }

        return await CreateAwnOrderInternal(orderModel.Value, task.Value);
    }

    /// <summary>
    /// No repository lookup is needed: DeleteOrderPosInternal builds the delete from the order
    /// number and position alone.
    /// </summary>
    public async Task<ErrorOr<Deleted>> DeleteAwnOrder(string orderNumber, int position)
    {
        return await DeleteOrderPosInternal(orderNumber, position);
    }

    /// <summary>
    /// The vehicle is loaded only to get its license plate, which keys the delete message.
    /// </summary>
    public async Task<ErrorOr<Deleted>> DeleteAwnVehicle(string vehicleId)
    {
        var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(vehicleId);
        if (vehicle.IsError)
        {
            return vehicle.Errors.ToErrorOr<Deleted>();
        }

        return await DeleteVehicleInternal(vehicle.Value);
    }

    public async Task<string?> GetConfig(bool allKnownServices)
    {
        return await GetConfigInternal(allKnownServices);
    }

    /// <summary>
    /// Called for each message from the order receive loop. Config replies wake GetConfig, echoes
    /// are only logged, and any other reference is logged at information level and dropped.
    /// </summary>
    public async Task OrderServiceReceived(IAwnSend received)
    {
        switch (received.Reference.Id)
        {
            case AwnReferenceId.RefOrder:
                await HandleOrderFromAwn(received);
                break;

            case AwnReferenceId.RefVehicleId:
                await HandleVehicleFromAwn(received);
                break;

            case AwnReferenceId.RefEcho:
                _logger.LogDebug("{ref}", received.Reference.Id);
                break;

            case AwnReferenceId.RefConfigFull or AwnReferenceId.RefConfigActive:
                await HandleConfigFromAwn(received);
                break;

            default:
                _logger.LogInformation("unhandled reference {ref}",
                    received.Reference.ToString());
                break;
        }
    }

    /// <summary>
    /// Reached only for messages whose sender id passed the prefix filter in ResultTask.
    /// </summary>
    public async Task ResultServiceReceived(IAwnSend received)
    {
        switch (received.Reference.Id)
        {
            case AwnReferenceId.RefVehicleId:
                await HandleVehicleResult(received);
                break;
            case AwnReferenceId.RefOrder:
                await HandleOrderResult(received);
                break;
            case AwnReferenceId.RefEcho:
                _logger.LogDebug("{ref}", received.Reference.Id);
                break;
            default:
                _logger.LogInformation("unhandled reference {ref}",
                    received.Reference.ToString());
                break;
        }
    }

    /// <summary>
    /// Makes the same two lookups as CreateAwnOrder, but SendAwnOrderUpdate sends the message with
    /// the update operation.
    /// </summary>
    public async Task<ErrorOr<Updated>> UpdateAwnOrder(string orderNumber, int position)
    {
        var orderModel = await _dmsRepository.DmsOrderRepository.GetByIdAsync(orderNumber);
        if (orderModel.IsError)
        {
            return orderModel.Errors.ToErrorOr<Updated>();
        }

        var task = await _dmsRepository.DmsOrderRepository.GetPositionAsync(orderNumber, position);
        if (task.IsError)
        {
            return task.Errors.ToErrorOr<Updated>();
        }

        return await SendAwnOrderUpdate(orderModel.Value, task.Value);
    }

    public async Task<ErrorOr<Updated>> UpdateAwnVehicle(string vehicleId)
    {
        var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(vehicleId);
        if (vehicle.IsError)
        {
            return vehicle.Errors.ToErrorOr<Updated>();
        }

        return await SendAwnVehicleUpdate(vehicle.Value);
    }

    /// <summary>
    /// Changes _hasClassicDms, and logs, only when the detected state differs. While the order
    /// service is disconnected, the flag keeps its last value.
    /// </summary>
    private async Task CheckForClassicDms()
    {
        if (DmsIsConnected)
        {
            var foundDms = await HasClassicDms();
            if (_hasClassicDms != foundDms)
            {
                _hasClassicDms = foundDms;
                _logger.LogInformation("Another classic dms detected: {state}", foundDms);
            }
        }
        else
        {
            _logger.LogError("can't check for classic dms, dms service is not connected");
        }
    }

    /// <summary>
    /// Requests the active config only and scans the parsed services. A null config from a timeout
    /// or failed query counts as none found, which clears the flag in CheckForClassicDms.
    /// </summary>
    private async Task<bool> HasClassicDms()
    {
        _logger.LogInformation("Checking for classic DMS via config");
        string? config = await GetConfig(allKnownServices: false);
        if (config != null)
        {
            var activeServices = new ConfigParser().ParseActiveConfigIntoList(config);
            foreach (var activeService in activeServices)
            {
                // A service matches when its id ends in "00000", is not "NGID_00000" and has
                // priority 0. A matching id with priority 1 is skipped, and the first match ends
                // the scan.
                if (activeService.ServiceId.EndsWith("00000") && activeService.ServiceId != "NGID_00000" && activeService.Priority == 0)
                {
                    _logger.LogInformation("Found another classic dms {did}/{dloc}", activeService.ServiceId, activeService.ServiceLocation);
                    return true;
                }
            }
        }
        _logger.LogDebug("Found no other classic dms");
        return false;
    }

    /// <summary>
    /// Timer callbacks return void, so this is async void and the timer does not wait for the check
    /// to finish.
    /// </summary>
    private async void InitialCheckForClassicDms(object? state)
    {
        _logger.LogDebug("check for other classic dms");
        await CheckForClassicDms();
    }

    /// <summary>
    /// Each loop runs on the thread pool and is not awaited. All five share the lifetime token
    /// created here, so the single Cancel in Close ends them all.
    /// </summary>
    private void InitTasks()
    {
        _logger.LogDebug("Dms API is enabled, starting connection to WelteLin");
        _lifeTimeTokenSource = new CancellationTokenSource();
        _ = Task.Run(() => OrderTask(_lifeTimeTokenSource.Token));
        _ = Task.Run(() => ResultTask(_lifeTimeTokenSource.Token));
        _ = Task.Run(() => SetpointTask(_lifeTimeTokenSource.Token));
        _ = Task.Run(() => NotificationTask(_lifeTimeTokenSource.Token));
        _ = Task.Run(() => InventoryTask(_lifeTimeTokenSource.Token));
        _logger.LogDebug("Connection to WelteLin initialized");
    }

    /// <summary>
    /// Logs each field change recorded by a tracker event at debug level; callers use it just
    /// before queueing the event.
    /// </summary>
    private void LogTracking(SignalREvent tracking)
    {
        if (tracking.Changes.Count > 0)
        {
            foreach (var change in tracking.Changes)
            {
                _logger.LogDebug("  - {key} {value}", change.Key, change.Value);
            }
        }
        else
        {
            _logger.LogDebug("  - no changes");
        }
    }

    /// <summary>
    /// Follows the same connect, receive and reconnect shape as OrderTask, but sends no echo when
    /// the short token fires. A message with the notification reference whose body contains "00000"
    /// but not "BRIMERIO" triggers a classic-DMS check.
    /// </summary>
    private async Task NotificationTask(CancellationToken liveTimeToken)
    {
        // Unlike the other loops, this one also stops when the service field is null.
        while (!liveTimeToken.IsCancellationRequested && _notificationService is not null)
        {
            int sleepSeconds = 0;
            try
            {
                _logger.LogTrace("Starting to connect notification service to NETMAN on {NetmanAddress}", _notificationService.Address);
                var notificationConnected = await _notificationService.ConnectAsync(liveTimeToken);
                if (notificationConnected)
                {
                    _logger.LogDebug("Dms notification service connected to NETMAN on {NetmanAddress}", _notificationService.Address);
                    // Login runs before the flag is raised, so _notificationIsConnected means
                    // connected and logged in.
                    await _notificationService.LoginAsync(liveTimeToken);
                    _notificationIsConnected = true;

                    while (!liveTimeToken.IsCancellationRequested)
                    {
                        try
                        {
                            // Waits only until the current short-time token fires. Messages with
                            // any other reference id are ignored.
                            var received = await _notificationService.ReceiveAsync(true, _notificationShortTimeTokenSource.Token);
                            if (received != null && received.Reference?.Id == AwnReferenceId.RefNotification)
                            {
                                var body = received.Data.Data;
                                _logger.LogDebug(body);
                                if (body.Contains("00000") && !body.Contains("BRIMERIO"))
                                {
                                    await CheckForClassicDms();
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Only the short token firing is handled here, by renewing it. Any
                            // other cancellation, normally the lifetime token, is rethrown to the
                            // outer catch.
                            if (_notificationShortTimeTokenSource.IsCancellationRequested)
                            {
                                _notificationShortTimeTokenSource = new(WaitForEchoMilliSeconds);
                                continue;
                            }
                            throw;
                        }
                    }
                }

                // Reached when the while condition sees the lifetime token cancelled between
                // receives. Logout and disconnect use CancellationToken.None so that they still
                // run after that cancellation.
                if (_notificationIsConnected)
                {
                    await _notificationService.LogoutAsync(CancellationToken.None);
                    await _notificationService.DisconnectAsync(CancellationToken.None);
                    _logger.LogInformation("dsm notification service disconnected from NETMAN (1)");
                    _notificationIsConnected = false;
                }
            }
            catch (AwnNotConnectedException)
            {
                // Marks the connection as lost; the switch below then disconnects, without logging
                // out, if the flag is still set.
                sleepSeconds = 1;
            }
            catch (OperationCanceledException ex)
            {
                // Usually the lifetime token cancelled by Close. The Task.Delay below then throws
                // immediately and ends the task.
                _notificationIsConnected = false;
                _logger.LogInformation("stopped: {oce}", ex.Message);
            }
            catch (Exception ex)
            {
                _notificationIsConnected = false;
                // Any other failure clears the flag, and the loop tries to reconnect after the
                // delay.
                _logger.LogError("failed: {ex}", ex.ToString());
            }

            // Only the value 1, set by AwnNotConnectedException, has a case. It disconnects
            // without logging out first.
            switch (sleepSeconds)
            {
                case 1:
                {
                    if (_notificationIsConnected)
                    {
                        await _notificationService.DisconnectAsync(CancellationToken.None);
                        _logger.LogInformation("Dsm notification service disconnected from NETMAN (2)");
                        _notificationIsConnected = false;
                    }
                    break;
                }
            }

            // Waits 20 seconds before reconnecting, also after ConnectAsync returned false. Once
            // the lifetime token is cancelled, Task.Delay throws, which ends this fire-and-forget
            // task.
            await Task.Delay(WaitForReconnectMilliSeconds, liveTimeToken);
        }
    }

    /// <summary>
    /// Drives DmsIsConnected and feeds OrderServiceReceived, which also delivers the config replies
    /// that GetConfig waits for. While DmsIsConnected is false, CheckForClassicDms does nothing.
    /// </summary>
    private async Task OrderTask(CancellationToken liveTimeToken)
    {
        while (!liveTimeToken.IsCancellationRequested)
        {
            int sleepSeconds = 0;
            try
            {
                _logger.LogTrace("Starting to connect dms order service to NETMAN on {NetmanAddress}", _orderService.Address);
                var dmsConnected = await _orderService.ConnectAsync(liveTimeToken);
                if (dmsConnected)
                {
                    _logger.LogDebug("Dms order service connected to NETMAN on {NetmanAddress}", _orderService.Address);
                    await _orderService.LoginAsync(liveTimeToken);
                    // Raised only after a successful login. Setting it publishes
                    // StateChangedEvent.
                    DmsIsConnected = true;

                    while (!liveTimeToken.IsCancellationRequested)
                    {
                        try
                        {
                            // Messages are handled one at a time on this task, so a slow handler
                            // delays both the next receive and the echo.
                            var received = await _orderService.ReceiveAsync(true, _orderShortTimeTokenSource.Token);
                            if (received != null)
                            {
                                await OrderServiceReceived(received);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // The short token fired: it is renewed for another two minutes and the
                            // echo is sent under the lifetime token. Because the token is not
                            // reset when messages arrive, an echo goes out about every two minutes
                            // even under traffic.
                            if (_orderShortTimeTokenSource.IsCancellationRequested)
                            {
                                _orderShortTimeTokenSource = new(WaitForEchoMilliSeconds);
                                _logger.LogDebug("ECHO");
                                await _orderService.SendAsync(_echo, liveTimeToken);
                            }
                            else
                            {
                                // Any other cancellation, in practice the lifetime token, leaves
                                // the inner loop through the outer catch.
                                throw;
                            }
                        }
                    }
                }

                // Reached when the lifetime token is seen between receives. Clearing
                // DmsIsConnected afterwards makes the classic-DMS timer skip its check.
                if (DmsIsConnected)
                {
                    await _orderService.LogoutAsync(CancellationToken.None);
                    await _orderService.DisconnectAsync(CancellationToken.None);
                    _logger.LogInformation("dsm order service disconnected from NETMAN (1)");
                    DmsIsConnected = false;
                }
            }
            catch (AwnNotConnectedException)
            {
                sleepSeconds = 1;
            }
            catch (OperationCanceledException ex)
            {
                // Clearing the flag raises StateChangedEvent, and the following delay throws if
                // the lifetime token caused this exception.
                DmsIsConnected = false;
                _logger.LogInformation("stopped: {oce}", ex.Message);
            }
            catch (Exception ex)
            {
                DmsIsConnected = false;
                _logger.LogError("failed: {ex}", ex.ToString());
            }

            switch (sleepSeconds)
            {
                case 1:
                {
                    if (DmsIsConnected)
                    {
                        await _orderService.DisconnectAsync(CancellationToken.None);
                        _logger.LogInformation("Dsm order service disconnected from NETMAN (2)");
                        DmsIsConnected = false;
                    }
                    break;
                }
            }

            await Task.Delay(WaitForReconnectMilliSeconds, liveTimeToken);
        }
    }

    /// <summary>
    /// Same loop shape as OrderTask, driving ResultIsConnected and feeding ResultServiceReceived.
    /// </summary>
    private async Task ResultTask(CancellationToken liveTimeToken)
    {
        while (!liveTimeToken.IsCancellationRequested)
        {
            int sleepSeconds = 0;
            try
            {
                _logger.LogTrace("Starting to connect dms result service to NETMAN on {NetmanAddress}", _resultService.Address);
                var resultConnected = await _resultService.ConnectAsync(liveTimeToken);
                if (resultConnected)
                {
                    _logger.LogInformation("Dms result service connected to NETMAN on {NetmanAddress}", _resultService.Address);
                    await _resultService.LoginAsync(liveTimeToken);
                    ResultIsConnected = true;

                    while (!liveTimeToken.IsCancellationRequested)
                    {
                        try
                        {
                            var received = await _resultService.ReceiveAsync(true, _resultShortTimeTokenSource.Token);
                            if (received != null)
                            {
                                // Only messages whose sender id starts with "AWNT" or "NGID_*****"
                                // reach ResultServiceReceived; all others are dropped without a
                                // log.
                                if (received.Header.DId.StartsWith("AWNT") || received.Header.DId.StartsWith("NGID_*****"))
                                {
                                    await ResultServiceReceived(received);
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            if (_resultShortTimeTokenSource.IsCancellationRequested)
                            {
                                // Same renewal and echo as in OrderTask, sent on the result
                                // service.
                                _resultShortTimeTokenSource = new(WaitForEchoMilliSeconds);
                                _logger.LogDebug("ECHO");
                                await _resultService.SendAsync(_echo, liveTimeToken);
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

                if (ResultIsConnected)
                {
                    await _resultService.LogoutAsync(CancellationToken.None);
                    await _resultService.DisconnectAsync(CancellationToken.None);
                    _logger.LogInformation("Dsm result service disconnected from NETMAN (1)");
                    ResultIsConnected = false;
                }
            }
            catch (AwnNotConnectedException)
            {
                sleepSeconds = 1;
            }
            catch (OperationCanceledException ex)
            {
                ResultIsConnected = false;
                _logger.LogInformation("stopped: {oce}", ex.Message);
            }
            catch (Exception ex)
            {
                ResultIsConnected = false;
                _logger.LogError("failed: {ex}", ex.ToString());
            }

            switch (sleepSeconds)
            {
                case 1:
                {
                    if (ResultIsConnected)
                    {
                        await _resultService.DisconnectAsync(CancellationToken.None);
                        _logger.LogInformation("Dsm result service disconnected from NETMAN (2)");
                        ResultIsConnected = false;
                    }
                    break;
                }
            }

            await Task.Delay(WaitForReconnectMilliSeconds, liveTimeToken);
        }
    }

    /// <summary>
    /// Same loop shape as OrderTask, driving SetpointIsConnected; SetpointServiceReceived only logs
    /// what arrives.
    /// </summary>
    private async Task SetpointTask(CancellationToken liveTimeToken)
    {
        while (!liveTimeToken.IsCancellationRequested)
        {
            int sleepSeconds = 0;

            try
            {
                _logger.LogTrace("Starting to connect dms setpoint service to NETMAN on {NetmanAddress}", _setpointService.Address);
                var setpointConnected = await _setpointService.ConnectAsync(liveTimeToken);
                if (setpointConnected)
                {
                    _logger.LogDebug("Dms setpoint service connected to NETMAN on {NetmanAddress}", _setpointService.Address);
                    await _setpointService.LoginAsync(liveTimeToken);
                    SetpointIsConnected = true;

                    while (!liveTimeToken.IsCancellationRequested)
                    {
                        try
                        {
                            var received = await _setpointService.ReceiveAsync(true, _setpointShortTimeTokenSource.Token);
                            if (received != null)
                            {
                                await SetpointServiceReceived(received);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            if (_setpointShortTimeTokenSource.IsCancellationRequested)
                            {
                                // Same renewal and echo as in OrderTask, sent on the setpoint
                                // service.
                                _setpointShortTimeTokenSource = new(WaitForEchoMilliSeconds);
                                _logger.LogDebug("ECHO");
                                await _setpointService.SendAsync(_echo, liveTimeToken);
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }
                if (SetpointIsConnected)
                {
                    await _setpointService.LogoutAsync(CancellationToken.None);
                    await _setpointService.DisconnectAsync(CancellationToken.None);
                    _logger.LogInformation("Dms setpoint service disconnected from NETMAN (1)");
                    SetpointIsConnected = false;
                }
            }
            catch (AwnNotConnectedException)
            {
                sleepSeconds = 1;
            }
            catch (OperationCanceledException ex)
            {
                SetpointIsConnected = false;
                _logger.LogInformation("stopped: {oce}", ex.Message);
            }
            catch (Exception ex)
            {
                SetpointIsConnected = false;
                _logger.LogError("failed: {ex}", ex.ToString());
            }

            switch (sleepSeconds)
            {
                case 1:
                {
                    if (SetpointIsConnected)
                    {
                        await _setpointService.DisconnectAsync(CancellationToken.None);
                        _logger.LogInformation("Dms setpoint service disconnected from NETMAN (2)");
                        SetpointIsConnected = false;
                    }

                    break;
                }
            }

            await Task.Delay(WaitForReconnectMilliSeconds, liveTimeToken);
        }
    }

    /// <summary>
    /// Only logs the message; nothing is stored and no reply is sent.
    /// </summary>
    public Task SetpointServiceReceived(IAwnSend received)
    {
        _logger.LogDebug("Setpoint service received: {ref}, operation {op} from {did}/{dloc}",
            received.Reference.ToString(), received.Operation, received.Header.DId, received.Header.DLoc);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Publishes StateChangedEvent only on a real change, like DmsIsConnected.
    /// </summary>
    public bool InventoryIsConnected
    {
        get => _inventoryIsConnected;
        private set
        {
            if (_inventoryIsConnected != value)
            {
                _inventoryIsConnected = value;
                _eventAggregator?.Publish(new StateChangedEvent());
            }
        }
    }

    /// <summary>
    /// M2M data goes to HandleM2MData, echoes are logged, and anything else is logged at
    /// information level and dropped.
    /// </summary>
    public async Task InventoryServiceReceived(IAwnSend received)
    {
        switch (received.Reference.Id)
        {
            case AwnReferenceId.RefEcho:
                _logger.LogDebug("{ref}", received.Reference.Id);
                break;

            case AwnReferenceId.RefM2MData:
                await HandleM2MData(received);
                break;

            default:
                _logger.LogInformation("unhandled reference {ref}",
                    received.Reference.ToString());
                break;
        }
    }

    /// <summary>
    /// Checks the message before storing it. A blank product id, a payload that is not
    /// IAwnEncryptedMemory, or an empty payload each log a warning and complete without storing.
    /// </summary>
    private Task HandleM2MData(IAwnSend received)
    {
        // The null-forgiving operator only silences the compiler; IsNullOrWhiteSpace below also
        // catches null.
        string productId = received.Reference.M2mProductId!;
        if (string.IsNullOrWhiteSpace(productId))
        {
            _logger.LogWarning("received M2M data without product id");
            return Task.CompletedTask;
        }

        if (received.Data is not IAwnEncryptedMemory encrypted)
        {
            _logger.LogWarning("received M2M data is not IAwnEncryptedMemory but {DataType}", received.Data.GetType().Name);
            return Task.CompletedTask;
        }

        string sessionKey = encrypted.EncryptedSessionKey;
        // The raw memory bytes are Base64-encoded. An empty buffer gives "" and is rejected below;
        // three bytes, for example, become four characters.
        string payload = Convert.ToBase64String(encrypted.MemoryData.ToArray());
        if (string.IsNullOrWhiteSpace(payload))
        {
            _logger.LogWarning("received M2M data for {productId} has empty payload", productId);
            return Task.CompletedTask;
        }

        DateTime time = received.Header.Time.Time;
        return StoreM2MData(productId, time, sessionKey, payload);
    }

    /// <summary>
    /// Each call creates a record with its own new GUID id. Tracking and cloud export happen only
    /// after the repository write succeeds; a failed write is logged and ends the method.
    /// </summary>
    private async Task StoreM2MData(string productId, DateTime time, string sessionKey, string payload)
    {
        var model = new M2MDataModel
        {
            Id = Guid.NewGuid().ToString(),
            M2MId = productId,
            LastModified = time,
            EncryptedSessionKey = sessionKey,
            Data = payload
        };

        var createResult = await _dmsRepository.DmsM2MDataRepository.CreateAsync(model);
        if (createResult.IsError)
        {
            _logger.LogError("failed to store M2M data for {productId}: {error}", productId, createResult.FirstError.Description);
            return;
        }

        // The SignalR event carries no change entries, only the action and the path
        // "/dms/m2m/data/" followed by the product id.
        var signalREvent = new SignalREvent(_dmsRepository.GetNextEventId(), EventAction.M2MDataReceived, productId,
            "/dms/m2m/data/" + productId, new Dictionary<string, string>());
        _trackingContainer.DmsTrackingQueue.Enqueue(signalREvent);

        _cloudExport.EnqueueDmsPut(new CloudPutAction(M2MDataMapping.ToCloudRequest(model)));
        _logger.LogDebug("stored M2M data for {productId} at {time}", productId, time);
    }

    /// <summary>
    /// Same loop shape as OrderTask, driving InventoryIsConnected and dispatching to
    /// InventoryServiceReceived.
    /// </summary>
    private async Task InventoryTask(CancellationToken liveTimeToken)
    {
        while (!liveTimeToken.IsCancellationRequested)
        {
            int sleepSeconds = 0;
            try
            {
                _logger.LogTrace("Starting to connect inventory service to NETMAN on {NetmanAddress}", _inventoryService.Address);
                var inventoryConnected = await _inventoryService.ConnectAsync(liveTimeToken);
                if (inventoryConnected)
                {
                    _logger.LogInformation("Inventory service connected to NETMAN on {NetmanAddress}", _inventoryService.Address);
                    await _inventoryService.LoginAsync(liveTimeToken);
                    InventoryIsConnected = true;

                    while (!liveTimeToken.IsCancellationRequested)
                    {
                        try
                        {
                            var received = await _inventoryService.ReceiveAsync(true, _inventoryShortTimeTokenSource.Token);
                            if (received != null)
                            {
                                await InventoryServiceReceived(received);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            if (_inventoryShortTimeTokenSource.IsCancellationRequested)
                            {
                                // Same renewal and echo as in OrderTask, sent on the inventory
                                // service.
                                _inventoryShortTimeTokenSource = new(WaitForEchoMilliSeconds);
                                _logger.LogDebug("ECHO");
                                await _inventoryService.SendAsync(_echo, liveTimeToken);
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

                if (InventoryIsConnected)
                {
                    await _inventoryService.LogoutAsync(CancellationToken.None);
                    await _inventoryService.DisconnectAsync(CancellationToken.None);
                    _logger.LogInformation("Inventory service disconnected from NETMAN (1)");
                    InventoryIsConnected = false;
                }
            }
            catch (AwnNotConnectedException)
            {
                sleepSeconds = 1;
            }
            catch (OperationCanceledException ex)
            {
                InventoryIsConnected = false;
                _logger.LogInformation("stopped: {oce}", ex.Message);
            }
            catch (Exception ex)
            {
                InventoryIsConnected = false;
                _logger.LogError("failed: {ex}", ex.ToString());
            }

            // Same cleanup as the switch in the other loops: a lost connection is disconnected
            // without logout.
            if (sleepSeconds == 1 && InventoryIsConnected)
            {
                await _inventoryService.DisconnectAsync(CancellationToken.None);
                _logger.LogInformation("Inventory service disconnected from NETMAN (2)");
                InventoryIsConnected = false;
            }

            await Task.Delay(WaitForReconnectMilliSeconds, liveTimeToken);
        }
    }
}
