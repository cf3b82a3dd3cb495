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
        // a message in hand is finished before the stores close
        Task.WaitAny([_loops], TimeSpan.FromSeconds(10));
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

            case AwnReferenceId.RefOrder:
                await HandleOrderFromAwn(received);
                break;

            case AwnReferenceId.RefVehicleId:
                await HandleVehicleFromAwn(received);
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
            Task.Run(() => ServiceTask(_orderService, "order", OrderServiceReceived,
                () => EquipmentIsConnected, value => EquipmentIsConnected = value, _lifeTimeTokenSource.Token)),
            Task.Run(() => ServiceTask(_setpointService, "setpoint", SetpointServiceReceived,
                () => SetpointIsConnected, value => SetpointIsConnected = value, _lifeTimeTokenSource.Token)));
        _logger.LogDebug("Connection to WelteLin initialized");
    }

    /// <summary>
    /// Keeps one service connected until the lifetime ends: connect, login, receive (an echo after
    /// two minutes without a message), and after a lost link a new try twenty seconds later.
    /// </summary>
    private async Task ServiceTask(IAwnAsyncService service, string name, Func<IAwnSend, Task> serviceReceived,
        Func<bool> isConnected, Action<bool> setConnected, CancellationToken liveTimeToken)
    {
        var shortTimeTokenSource = new CancellationTokenSource(WaitForEchoMilliSeconds);
        while (!liveTimeToken.IsCancellationRequested)
        {
            int sleepSeconds = 0;
            try
            {
                _logger.LogTrace("Starting to connect equipment {service} service to NETMAN on {NetmanAddress}", name, service.Address);
                var connected = await service.ConnectAsync(liveTimeToken);
                if (connected)
                {
                    _logger.LogDebug("Equipment {service} service connected to NETMAN on {NetmanAddress}", name, service.Address);
                    await service.LoginAsync(liveTimeToken);
                    setConnected(true);

                    while (!liveTimeToken.IsCancellationRequested)
                    {
                        try
                        {
                            var received = await service.ReceiveAsync(true, shortTimeTokenSource.Token);
                            if (received != null)
                            {
                                await serviceReceived(received);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            if (shortTimeTokenSource.IsCancellationRequested)
                            {
                                shortTimeTokenSource = new(WaitForEchoMilliSeconds);
                                _logger.LogDebug("ECHO");
                                await service.SendAsync(_echo, liveTimeToken);
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

                if (isConnected())
                {
                    await service.LogoutAsync(CancellationToken.None);
                    await service.DisconnectAsync(CancellationToken.None);
                    _logger.LogInformation("Equipment {service} service disconnected from NETMAN (1)", name);
                    setConnected(false);
                }
            }
            catch (AwnNotConnectedException)
            {
                sleepSeconds = 1;
            }
            catch (OperationCanceledException ex)
            {
                setConnected(false);
                _logger.LogInformation("stopped: {oce}", ex.Message);
            }
            catch (Exception ex)
            {
                setConnected(false);
                _logger.LogError("failed: {ex}", ex.ToString());
            }

            if (sleepSeconds == 1 && isConnected())
            {
                await service.DisconnectAsync(CancellationToken.None);
                _logger.LogInformation("Equipment {service} service disconnected from NETMAN (2)", name);
                setConnected(false);
            }

            await Task.Delay(WaitForReconnectMilliSeconds, liveTimeToken);
        }
    }
}
