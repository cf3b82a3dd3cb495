using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Application.Events;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Plugins.CloudConnector;
using BRIMERIO.Plugins.CyletorDeviceLicenseRelayService;
using BRIMERIO.Plugins.CyletorEquipmentConnector;
using BRIMERIO.Plugins.CyletorHistoryConnector;
using BRIMERIO.Plugins.CyletorLprConnector;
using BRIMERIO.Plugins.EvbeRio;
using BRIMERIO.Plugins.Repository.Dms.LiteDb;
using BRIMERIO.Plugins.Repository.Equipment.LiteDb;
using BRIMERIO.PublicModels.Notification;
using BRIMERIO.Tests.Repositories;
using BRIMERIO.Tests.UseCases;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MvvmGen.Events;

namespace BRIMERIO.Tests.Device;

/// <summary>
/// The device side as Program.cs wires it (stores, cloud export, AddEvbeRio, AddCyletorLprConnector,
/// AddCyletorDeviceLicenseRelayService, AddCyletorEquipmentConnector, AddCyletorHistoryConnector), its "Netman"
/// settings pointing at an in-process NETMAN of its own.
/// </summary>
internal sealed class DeviceHost : IEventSubscriber<StateChangedEvent>, IAsyncDisposable
{
    private readonly ServiceProvider _provider;
    private int _stateChanges;

    public DeviceHost()
    {
        var netman = new Dictionary<string, string?> { ["Netman:Address"] = Address, ["Netman:Info"] = "BRIMERIO" };
        foreach (var (role, dId) in new[] { ("DmsOrder", "NGID_00000"), ("DmsResult", "NGID_00R01"), ("DmsSetpoint", "NGID_00S01"),
                     ("Notification", "NGID_00N01"), ("DmsNetmanPrivateKey", "NGID_00K01"), ("DmsNetmanPublicKey", "NGID_00K02"),
                     ("DmsM2MInventory", "NGID_00M01"), ("EquipmentLicense", "NGID_00E06"), ("LprRegistration", "NGID_00L01"),
                     ("EquipmentOrder", "NGID_00E01"), ("EquipmentSetpoint", "NGID_00E02"), ("EquipmentResult", ""),
                     ("EquipmentNetmanLocation", "NGID_00E03"), ("EquipmentM2MInventory", "NGID_00E05"), ("History", "NGID_00H01"),
                     // NETMAN keeps the RefHeaderN key per service identity: both sides read the one public key
                     ("EquipmentNetmanPublicKey", "NGID_00K02") })
        {
            netman[$"Netman:{role}:DId"] = dId;
            netman[$"Netman:{role}:DLoc"] = "NGID___DMS";
        }

        var events = new EventAggregator();
        events.RegisterSubscriber(this);
        _provider = Platform.Build(s => s
            .AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(netman).Build())
            .AddSingleton<IEventAggregator>(events)
            .AddSingleton<IRuntimeSettings>(new TestSettings())
            .AddLiteDbDmsRepository()
            .AddLiteDbEquipmentRepository()
            .AddCloudConnector()
            .AddHttpClient<ICloudSupport, CloudSupport>().Services
            .AddEvbeRio()
            .AddCyletorEquipmentConnector()
            .AddCyletorHistoryConnector()
            .AddCyletorLprConnector()
            .AddCyletorDeviceLicenseRelayService());
    }

    public string Address { get; } = "127.0.0.1:" + Guid.NewGuid().ToString("N");
    public TestPlatform Platform { get; } = new();
    public IServiceProvider Services => _provider;
    public int StateChanges => _stateChanges;
    public IEvbeRio EvbeRio => _provider.GetRequiredService<IEvbeRio>();
    public ICyletorLprConnector Lpr => _provider.GetRequiredService<ICyletorLprConnector>();
    public ICyletorDeviceLicenseRelayService Relay => _provider.GetRequiredService<ICyletorDeviceLicenseRelayService>();
    public IDmsRepository Dms => _provider.GetRequiredService<IDmsRepository>();
    public ICyletorEquipmentConnector Equipment => _provider.GetRequiredService<ICyletorEquipmentConnector>();
    public ICyletorHistoryConnector History => _provider.GetRequiredService<ICyletorHistoryConnector>();
    public IEquipmentRepository EquipmentStore => _provider.GetRequiredService<IEquipmentRepository>();

    public void OnEvent(StateChangedEvent eventData) => Interlocked.Increment(ref _stateChanges);

    public SignalREvent NextTrackingEvent()
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        return _provider.GetRequiredService<ITrackingContainer>().DmsTrackingQueue.Dequeue(timeout.Token);
    }

    /// <summary>Starts the connectors and waits until all report connected; then logs in a device.</summary>
    public async Task<AwnAsyncService> StartWithDeviceAsync(string dId = "AWNTP00001")
    {
        var evbeRio = EvbeRio;
        var lpr = Lpr;
        await WaitUntil(() => evbeRio is { DmsIsConnected: true, ResultIsConnected: true, SetpointIsConnected: true } && lpr.LprIsConnected);
        return await LoginAsync(Address, dId, "WKSTAT_001");
    }

    /// <summary>A service of its own (a device, or another identity) logged in to the NETMAN at the address.</summary>
    public static async Task<AwnAsyncService> LoginAsync(string address, string dId, string dLoc)
    {
        var service = new AwnAsyncService { Address = address, DId = dId, DLoc = dLoc };
        Assert.True(await service.ConnectAsync(CancellationToken.None));
        await service.LoginAsync(CancellationToken.None);
        return service;
    }

    public static async Task<IAwnSend> ReceiveAsync(IAwnAsyncService device, Func<IAwnSend, bool> match)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        while (true)
        {
            var received = await device.ReceiveAsync(true, timeout.Token);
            if (received != null && match(received))
                return received;
        }
    }

    /// <summary>A temporary file with a PDF header, for a result to send.</summary>
    public static string ResultFile()
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "%PDF-1.4");
        return file;
    }

    public static async Task WaitUntil(Func<bool> condition, int seconds = 10)
    {
        for (var end = DateTime.Now.AddSeconds(seconds); !condition(); await Task.Delay(50))
            if (DateTime.Now > end)
                throw new TimeoutException();
    }

    public async ValueTask DisposeAsync()
    {
        EvbeRio.Close();
        Lpr.Close();
        // a message in hand is finished before the shared test store is closed on this thread
        await Task.Delay(500);
        Dms.Close();
        await _provider.DisposeAsync();
    }
}
