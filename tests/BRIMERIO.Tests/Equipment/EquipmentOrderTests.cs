using System.Collections.Concurrent;
using System.Net.Http.Json;
using System.Text.Json;
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Model;
using BRIMERIO.Model;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using BRIMERIO.Tests.Cloud;
using BRIMERIO.Tests.Device;
using BRIMERIO.Tests.Host;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using static BRIMERIO.Tests.Cloud.CloudConnectorTests;

namespace BRIMERIO.Tests.Equipment;

/// <summary>
/// The running program with the cloud stand-in in equipment mode in its settings, a device on its
/// NETMAN and a client of /equipment/signalr.
/// </summary>
[Collection("Host")]
public sealed class EquipmentOrderTests : IDisposable
{
    private readonly ProgramEnvironment _environment = new();

    public void Dispose() => _environment.Dispose();

    [Fact]
    public async Task OrderFromNetman_IsKeptForTheEquipment_SoTheCloudStartsFinishesAndRefreshesIt()
    {
        await using var server = await StartCloudAsync("--CloudServer:Mode", nameof(CloudMode.CloudEquipment));
        using var cloud = new HttpClient { BaseAddress = new Uri(Address(server)) };
        Directory.CreateDirectory(_environment.AppDirectory);
        await File.WriteAllTextAsync(Path.Combine(_environment.AppDirectory, "brimerio.settings"), JsonSerializer.Serialize(
            new RuntimeSettings { CloudApis = [new CloudApi { Id = "c1", Url = Address(server) }] }, new JsonSerializerOptions(JsonSerializerDefaults.Web)));
        await using var factory = ProgramEnvironment.CreateFactory();
        factory.CreateClient().Dispose();
        var events = new ConcurrentQueue<SignalREvent>();
        await using var hub = new HubConnectionBuilder().WithUrl(new Uri(factory.Server.BaseAddress, "equipment/signalr"), o =>
        {
            o.Transports = HttpTransportType.LongPolling;
            o.HttpMessageHandlerFactory = _ => factory.Server.CreateHandler();
        }).Build();
        hub.On<SignalREvent>("ReceiveEvent", events.Enqueue);
        await hub.StartAsync();
        var dms = factory.Services.GetRequiredService<IEvbeRio>();
        var equipment = factory.Services.GetRequiredService<ICyletorEquipmentConnector>();
        await DeviceHost.WaitUntil(() => dms.DmsIsConnected && equipment.EquipmentIsConnected && cloud.GetFromJsonAsync<int>("devices").Result == 1, 30);
        var device = await DeviceHost.LoginAsync(_environment.NetmanAddress, "AWNTP00001", "WKSTAT_001");

        // the cloud creates owner, vehicle and task: the DMS stores them and sends the order to NETMAN
        await cloud.PutAsJsonAsync("brimerio/owners/O1", new CloudOwnerResponse { Id = "O1", LastName = "Doe" });
        await cloud.PutAsJsonAsync("brimerio/vehicles/V1", new CloudVehicleResponse { Id = "V1", LicensePlate = "P-1", OwnerId = "O1" });
        await cloud.PutAsJsonAsync("brimerio/orders/ORD", new CloudOrderResponse { Id = "ORD", VehicleId = "V1" });
        var task = new CloudTaskResponse { Id = "AWNTXEM060", Position = 1, RealLocation = "WKSTAT_001" };
        await cloud.PutAsJsonAsync("brimerio/orders/ORD/positions/1", task);
        Assert.Equal(200, (await PushAsync(cloud, CloudAction.CreateOwner, "O1")).Status);
        Assert.Equal(200, (await PushAsync(cloud, CloudAction.CreateVehicle, "V1")).Status);
        Assert.Equal(200, (await PushAsync(cloud, CloudAction.CreateTask, "ORD/1")).Status);
        var orders = factory.Services.GetRequiredService<IEquipmentRepository>().EquipmentOrderRepository;
        await DeviceHost.WaitUntil(() => orders.PositionExists("ORD", 1).Result);

        Assert.Equal(200, (await PushAsync(cloud, CloudAction.StartTask, "ORD/1")).Status);
        var started = await DeviceHost.ReceiveAsync(device, m => m.Header.DId == "NGID_00E01" && m.Reference.Order == "ORD");
        Assert.Equal(AwnOrderState.Activated, ((IAwnOrder)started.Data).OrderState);
        // the DMS takes the start and sends its position back, without a device state
        await DeviceHost.ReceiveAsync(device, m => m.Header.DId == "NGID_00000" && m.Reference.Order == "ORD");
        await Task.Delay(500); // the equipment has taken it too

        await cloud.PutAsJsonAsync("brimerio/orders/ORD/positions/1", task with { State = OrderState.Finished });
        Assert.Equal(200, (await PushAsync(cloud, CloudAction.FinishTask, "ORD/1")).Status);
        Assert.Equal(Core.Enums.OrderState.Finished, (await orders.GetPositionAsync("ORD", 1)).Value.State);
        await DeviceHost.WaitUntil(() => events.Any(e => e is { ChangeId: "ORD", Action: EventAction.CreateTask })
            && events.Any(e => e is { ChangeId: "V1", Action: EventAction.CreateVehicle }));

        // the cloud asks for the equipment's data again
        await cloud.DeleteAsync("brimerio/orders/ORD");
        Assert.Equal(200, (await PushAsync(cloud, CloudAction.RefreshOrderData, "*")).Status);
        Assert.Equal("V1", (await cloud.GetFromJsonAsync<CloudOrderResponse>("brimerio/orders/ORD"))!.VehicleId);
        // reads the uploaded position; its first check is the task's state, whether or not the DMS's reset has arrived
        var refinish = await PushAsync(cloud, CloudAction.FinishTask, "ORD/1");
        Assert.Equal(403, refinish.Status);
        Assert.Equal("Task is not Active (is Finished), change to Finished not possible", refinish.Error);
        await device.DisconnectAsync();
    }
}
