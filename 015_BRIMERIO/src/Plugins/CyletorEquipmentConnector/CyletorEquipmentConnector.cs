using System.Collections.Concurrent;
using System.Text;
using AxoNet.AwnCore;
using AxoNet.AwnCore.Exceptions;
using AxoNet.AwnCore.Interfaces;
using DotNext.Threading;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Events;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using MvvmGen.Events;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector;

/// <summary>
/// The equipment side towards NETMAN: the order and setpoint services are kept connected (connect,
/// login, receive loop, echo, reconnect), like the DMS connector does with its services; results,
/// M2M data and NETMAN queries use their services for one call each.
/// </summary>
public partial class CyletorEquipmentConnector : ICyletorEquipmentConnector
{
    private volatile string? _configResult;
    private const int WaitForEchoMilliSeconds = 2 * 60 * 1000; // TWO MINUTES
    private const int WaitForReconnectMilliSeconds = 20 * 1000; // TWENTY SECONDS
    private readonly IEquipmentRepository _equipmentRepository;
    private readonly IAwnSend _echo;
    private readonly IEventAggregator? _eventAggregator;
    private readonly ILogger<CyletorEquipmentConnector> _logger;
    private readonly IAwnAsyncService _locationService;
    private readonly IAwnAsyncService _publicKeyService;
    private readonly IAwnAsyncService _inventoryService;
    private readonly IServiceFactory _serviceFactory;
    private readonly ConcurrentDictionary<string, TaskCompletionSource<IAwnSend>> _setpointQueries = new();
    private readonly ITrackingContainer _trackingContainer;
    private readonly AsyncAutoResetEvent _waiter;
    private IAwnAsyncService _orderService;
    private IAwnAsyncService _setpointService;
    private bool _equipmentIsConnected;
    private bool _setpointIsConnected;
    private CancellationTokenSource? _lifeTimeTokenSource;
    private Task _loops = Task.CompletedTask;
    private CancellationTokenSource _orderShortTimeTokenSource;
    private CancellationTokenSource _setpointShortTimeTokenSource;

    public CyletorEquipmentConnector(ILogger<CyletorEquipmentConnector> logger, ITrackingContainer trackingContainer,
        IEquipmentRepository equipmentRepository, IServiceFactory serviceFactory, ICloudExport cloudExport,
        IEventAggregator eventAggregator)
    {
        _logger = logger;
        _equipmentRepository = equipmentRepository;
        _serviceFactory = serviceFactory;
        _orderService = serviceFactory.CreateEquipmentOrderService();
        _setpointService = serviceFactory.CreateEquipmentSetpointService();
        _locationService = serviceFactory.CreateEquipmentNetmanLocationService();
        _publicKeyService = serviceFactory.CreateEquipmentNetmanPublicKeyService();
        _inventoryService = serviceFactory.CreateEquipmentM2MInventoryService();
        cloudExport.RegisterEquipmentConnector(this);
        _eventAggregator = eventAggregator;
        _waiter = new AsyncAutoResetEvent(false);
        _orderShortTimeTokenSource = new(WaitForEchoMilliSeconds);
        _setpointShortTimeTokenSource = new(WaitForEchoMilliSeconds);
        _trackingContainer = trackingContainer;
        _echo = AwnFactory.CreateAwnSend();
        _echo.Reference.Id = AwnReferenceId.RefEcho;
        _echo.Operation = AwnOperation.OprUpdate;
        InitTasks();
    }

    public bool EquipmentIsConnected
    {
        get => _equipmentIsConnected;
        private set
        {
            if (_equipmentIsConnected != value)
            {
                _equipmentIsConnected = value;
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

    public void Close()
    {
        _lifeTimeTokenSource?.Cancel();

        _orderService.LogoutAsync();
        _setpointService.LogoutAsync();

        _orderService.DisconnectAsync();
        _setpointService.DisconnectAsync();
    }

    /// <summary>
    /// Drops the links and, once the loops have stopped, starts again with services made anew, so
    /// changed NETMAN settings apply.
    /// </summary>
    public void Reconfigure()
    {
        var loops = _loops;
        Close();
        _ = loops.ContinueWith(_ =>
        {
            _orderService = _serviceFactory.CreateEquipmentOrderService();
            _setpointService = _serviceFactory.CreateEquipmentSetpointService();
            InitTasks();
        }, TaskScheduler.Default);
    }

    public async Task<string> GetConfig(bool allKnownServices)
    {
        _configResult = null;
        try
        {
            await _orderService.DoSimpleQueryAsync(allKnownServices ? AwnReferenceId.RefConfigFull : AwnReferenceId.RefConfigActive, string.Empty, AwnDateTime.NotUsed, 0);
        }
        catch (Exception ex)
        {
            _logger.LogError("query for config failed: {ex}", ex.Message);
            return string.Empty;
        }

        _logger.LogDebug("waiting for config");
        if (await _waiter.WaitAsync(TimeSpan.FromSeconds(5)))
        {
            _logger.LogDebug("waiting done, config received");
            return _configResult ?? string.Empty;
        }

        _logger.LogError("timeout waiting for config");
        return string.Empty;
    }

    private async Task OrderServiceReceived(IAwnSend received)
    {
        switch (received.Reference.Id)
        {
            case AwnReferenceId.RefEcho:
                _logger.LogDebug("{ref}", received.Reference.Id);
                break;

            case AwnReferenceId.RefConfigFull or AwnReferenceId.RefConfigActive:
                await HandleConfigFromAwn(received);
                break;

            default:
                _logger.LogDebug("Equipment order service received {ref}/{pos}, operation {op} from {did}/{dloc}",
                    received.Reference.ToString(), received.Pos, received.Operation, received.Header.DId, received.Header.DLoc);
                break;
        }
    }

    private async Task HandleConfigFromAwn(IAwnSend receive)
    {
        if (receive.Data is IAwnFile awnFile)
        {
            if (File.Exists(awnFile.FileName))
            {
                var config = await File.ReadAllTextAsync(awnFile.FileName, Encoding.Unicode);
                _configResult = config;
                _logger.LogDebug("ReadFromFile {num} characters from {fileName}",
                    _configResult.Length, awnFile.FileName);
                File.Delete(awnFile.FileName);
            }
        }
        _logger.LogDebug("config received, set waiter");
        _waiter.Set();
    }

    /// <summary>
    /// A setpoint that answers a pending QuerySetpoint goes to it; any other is only logged.
    /// </summary>
    private Task SetpointServiceReceived(IAwnSend received)
    {
        if (received.Reference.Id == AwnReferenceId.RefSetpoint
            && _setpointQueries.TryRemove(received.Reference.VehicleIdentificationNumber, out var query))
        {
            query.TrySetResult(received);
            return Task.CompletedTask;
        }

        _logger.LogDebug("Equipment setpoint service received: {ref}, operation {op} from {did}/{dloc}",
            received.Reference.ToString(), received.Operation, received.Header.DId, received.Header.DLoc);
        return Task.CompletedTask;
    }

    private void InitTasks()
    {
        _logger.LogDebug("Equipment API is enabled, starting connection to WelteLin");
        _lifeTimeTokenSource = new CancellationTokenSource();
        _loops = Task.WhenAll(
            Task.Run(() => OrderTask(_orderService, _lifeTimeTokenSource.Token)),
            Task.Run(() => SetpointTask(_setpointService, _lifeTimeTokenSource.Token)));
        _logger.LogDebug("Connection to WelteLin initialized");
    }

    private async Task OrderTask(IAwnAsyncService orderService, CancellationToken liveTimeToken)
    {
        while (!liveTimeToken.IsCancellationRequested)
        {
            int sleepSeconds = 0;
            try
            {
                _logger.LogTrace("Starting to connect equipment order service to NETMAN on {NetmanAddress}", orderService.Address);
                var equipmentConnected = await orderService.ConnectAsync(liveTimeToken);
                if (equipmentConnected)
                {
                    _logger.LogDebug("Equipment order service connected to NETMAN on {NetmanAddress}", orderService.Address);
                    await orderService.LoginAsync(liveTimeToken);
                    EquipmentIsConnected = true;

                    while (!liveTimeToken.IsCancellationRequested)
                    {
                        try
                        {
                            var received = await orderService.ReceiveAsync(true, _orderShortTimeTokenSource.Token);
                            if (received != null)
                            {
                                await OrderServiceReceived(received);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            if (_orderShortTimeTokenSource.IsCancellationRequested)
                            {
                                _orderShortTimeTokenSource = new(WaitForEchoMilliSeconds);
                                _logger.LogDebug("ECHO");
                                await orderService.SendAsync(_echo, liveTimeToken);
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

                if (EquipmentIsConnected)
                {
                    await orderService.LogoutAsync(CancellationToken.None);
                    await orderService.DisconnectAsync(CancellationToken.None);
                    _logger.LogInformation("Equipment order service disconnected from NETMAN (1)");
                    EquipmentIsConnected = false;
                }
            }
            catch (AwnNotConnectedException)
            {
                sleepSeconds = 1;
            }
            catch (OperationCanceledException ex)
            {
                EquipmentIsConnected = false;
                _logger.LogInformation("stopped: {oce}", ex.Message);
            }
            catch (Exception ex)
            {
                EquipmentIsConnected = false;
                _logger.LogError("failed: {ex}", ex.ToString());
            }

            if (sleepSeconds == 1 && EquipmentIsConnected)
            {
                await orderService.DisconnectAsync(CancellationToken.None);
                _logger.LogInformation("Equipment order service disconnected from NETMAN (2)");
                EquipmentIsConnected = false;
            }

            await Task.Delay(WaitForReconnectMilliSeconds, liveTimeToken);
        }
    }

    private async Task SetpointTask(IAwnAsyncService setpointService, CancellationToken liveTimeToken)
    {
        while (!liveTimeToken.IsCancellationRequested)
        {
            int sleepSeconds = 0;
            try
            {
                _logger.LogTrace("Starting to connect equipment setpoint service to NETMAN on {NetmanAddress}", setpointService.Address);
                var setpointConnected = await setpointService.ConnectAsync(liveTimeToken);
                if (setpointConnected)
                {
                    _logger.LogDebug("Equipment setpoint service connected to NETMAN on {NetmanAddress}", setpointService.Address);
                    await setpointService.LoginAsync(liveTimeToken);
                    SetpointIsConnected = true;

                    while (!liveTimeToken.IsCancellationRequested)
                    {
                        try
                        {
                            var received = await setpointService.ReceiveAsync(true, _setpointShortTimeTokenSource.Token);
                            if (received != null)
                            {
                                await SetpointServiceReceived(received);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            if (_setpointShortTimeTokenSource.IsCancellationRequested)
                            {
                                _setpointShortTimeTokenSource = new(WaitForEchoMilliSeconds);
                                _logger.LogDebug("ECHO");
                                await setpointService.SendAsync(_echo, liveTimeToken);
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
                    await setpointService.LogoutAsync(CancellationToken.None);
                    await setpointService.DisconnectAsync(CancellationToken.None);
                    _logger.LogInformation("Equipment setpoint service disconnected from NETMAN (1)");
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

            if (sleepSeconds == 1 && SetpointIsConnected)
            {
                await setpointService.DisconnectAsync(CancellationToken.None);
                _logger.LogInformation("Equipment setpoint service disconnected from NETMAN (2)");
                SetpointIsConnected = false;
            }

            await Task.Delay(WaitForReconnectMilliSeconds, liveTimeToken);
        }
    }
}
