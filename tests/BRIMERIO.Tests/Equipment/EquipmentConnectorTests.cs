using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using EventAction = BRIMERIO.PublicModels.Enums.EventAction;
using BRIMERIO.PublicModels.Notification;
using BRIMERIO.Tests.Device;
using Microsoft.Extensions.DependencyInjection;
using static BRIMERIO.Tests.Device.DeviceHost;

namespace BRIMERIO.Tests.Equipment;

/// <summary>
/// The equipment connector and the history connector against the NETMAN stand-in, with the DMS
/// connector and a device (played by the test) on the same NETMAN.
/// </summary>
[Collection("LiteDb")]
public sealed class EquipmentConnectorTests : IAsyncLifetime
{
    private readonly DeviceHost _host = new();
    private AwnAsyncService _device = null!;

    public async Task InitializeAsync()
    {
        var equipment = _host.Equipment;
        _device = await _host.StartWithDeviceAsync();
        await WaitUntil(() => equipment is { EquipmentIsConnected: true, SetpointIsConnected: true });
    }

    public async Task DisposeAsync()
    {
        _host.Equipment.Close();
        _host.EquipmentStore.Close();
        await _device.DisconnectAsync();
        await _host.DisposeAsync();
    }

    [Theory]
    [InlineData("Start", OrderState.Active, AwnOperation.OprUpdate, AwnOrderState.Activated)]
    [InlineData("Abort", OrderState.Aborted, AwnOperation.OprUpdate, AwnOrderState.Cancelled)]
    [InlineData("Finish", OrderState.Finished, AwnOperation.OprUpdate, AwnOrderState.Terminated)]
    [InlineData("FinishNotSolved", OrderState.Finished, AwnOperation.OprUpdate, AwnOrderState.Error)]
    [InlineData("Interrupt", OrderState.Paused, AwnOperation.OprDelete, AwnOrderState.Undefined)]
    [InlineData("Deactivate", OrderState.Paused, AwnOperation.OprDelete, AwnOrderState.Undefined)]
    public async Task TaskCall_ChangesTheStoredTask_AndSendsTheOrder(string call, OrderState state, AwnOperation operation, AwnOrderState sent)
    {
        await SeedEquipmentAsync();
        var equipment = _host.Equipment;
        var result = call switch
        {
            "Start" => await equipment.StartTask("E1", 1),
            "Abort" => await equipment.AbortTask("E1", 1),
            "Finish" => await equipment.FinishTask("E1", 1),
            "FinishNotSolved" => await equipment.FinishTaskNotSolved("E1", 1),
            "Interrupt" => await equipment.InterruptTask("E1", 1),
            _ => await equipment.DeactivateTask("E1", 1)
        };

        Assert.False(result.IsError);
        Assert.Equal(state, (await _host.EquipmentStore.EquipmentOrderRepository.GetPositionAsync("E1", 1)).Value.State);
        var message = await ReceiveAsync(_device, m => m.Reference.Id == AwnReferenceId.RefOrder && m.Reference.Order == "E1");
        Assert.Equal((operation, 1), (message.Operation, message.Pos));
        if (operation == AwnOperation.OprUpdate)
            Assert.Equal((sent, "P-1"), (((IAwnOrder)message.Data).OrderState, message.Reference.LicensePlate));
    }

    [Theory]
    [InlineData(OrderState.Active, EventAction.ResetOrder, OrderState.Inactive)]
    [InlineData(OrderState.Inactive, EventAction.DeleteTask, OrderState.Deleted)]
    public async Task OrderDelete_FromNetman_ResetsAnActivePosition_AndRemovesAnyOther(OrderState state, EventAction action, OrderState tracked)
    {
        await SeedEquipmentAsync();
        var orders = _host.EquipmentStore.EquipmentOrderRepository;
        var task = (await orders.GetPositionAsync("E1", 1)).Value;
        task.State = state;
        task.RealLocation = "WKSTAT_001";
        await orders.UpdatePositionAsync("E1", task);
        var delete = AwnFactory.CreateAwnSend(AwnFactory.CreateAwnOrder());
        delete.Reference.SetIdAndReference(AwnReferenceId.RefOrder, "E1");
        delete.Pos = 1;
        delete.Operation = AwnOperation.OprDelete;

        await _device.SendAsync(delete, CancellationToken.None);

        var trackingEvent = NextEquipmentEvent();
        Assert.Equal(("E1/1", action, tracked.ToString()), (trackingEvent.ChangeId, trackingEvent.Action, trackingEvent.Changes["State"]));
        var stored = await orders.GetPositionAsync("E1", 1);
        Assert.Equal(state == OrderState.Active ? "" : null, stored.IsError ? null : stored.Value.RealLocation);
    }

    [Fact]
    public async Task VehicleUpdate_FromNetman_ChangesAKnownVehicle_AndNoUnknownOne()
    {
        var vehicles = _host.EquipmentStore.EquipmentVehicleRepository;
        await vehicles.CreateAsync(new VehicleModel { Id = "VIN2", LicensePlate = "P-2", Vin = "VIN2" });
        foreach (var (vin, plate) in new[] { ("VIN9", "P-9"), ("VIN2", "P-2") })
        {
            var vehicle = AwnFactory.CreateAwnVehicle();
            vehicle.IdentificationNumber = vin;
            vehicle.LicensePlate = plate;
            vehicle.Mileage = "4321";
            var send = AwnFactory.CreateAwnSend(vehicle);
            send.Reference.SetIdAndReference(AwnReferenceId.RefVehicleId, plate);
            send.Operation = AwnOperation.OprUpdate;
            await _device.SendAsync(send, CancellationToken.None);
        }

        var trackingEvent = NextEquipmentEvent();
        Assert.Equal(("VIN2", EventAction.UpdateVehicle, "4321"), (trackingEvent.ChangeId, trackingEvent.Action, trackingEvent.Changes["Mileage"]));
        Assert.Equal("4321", (await vehicles.GetByIdAsync("VIN2")).Value.Mileage);
        Assert.False(await vehicles.ExistsAsync("VIN9"));
    }

    [Fact]
    public async Task Result_SentByTheEquipment_IsStoredByTheDmsOnItsPosition()
    {
        await SeedEquipmentAsync();
        await _host.Dms.DmsVehicleRepository.CreateAsync(new VehicleModel { Id = "V1", LicensePlate = "P-1", Vin = "VIN1" });
        await _host.Dms.DmsOrderRepository.CreateAsync(new OrderModel { Id = "E1", VehicleId = "V1" });
        await _host.Dms.DmsOrderRepository.CreatePositionAsync("E1", new TaskModel { Position = 1, TaskId = "AWNTXEM070" });

        Assert.False((await _host.Equipment.SendResult("E1", 1, ResultType.Pdf, ResultFile())).IsError);

        await WaitUntil(() => _host.Dms.DmsOrderRepository.GetPositionAsync("E1", 1).Result.Value.Results!.Count == 1);
        var result = (await _host.Dms.DmsOrderRepository.GetPositionAsync("E1", 1)).Value.Results![0];
        Assert.Equal(("AWNTPEM070", ResultType.ResultPdf), (result.Id, result.ResultType));
        Assert.True(File.Exists(Path.Combine(_host.Platform.ResultsDirectoryDms, result.FileName)));
    }

    [Fact]
    public async Task History_ReturnsTheResultsSentBefore_AndNoneForAnUnknownPlate()
    {
        var since = DateTime.Now.AddMinutes(-1);
        Assert.False((await _host.Equipment.SendUnassignedResult("AWNTXEM070", ResultType.Xml, "P-7", "VIN7", "KBA7", "OK", ResultFile())).IsError);

        var byPlate = Assert.Single((await _host.History.SendAwnResultQuery("P-7", string.Empty, string.Empty, since)).Value);
        Assert.Equal(("AWNTXEM070", "OK"), (byPlate.TaskId, byPlate.BriefResult));
        var all = Assert.Single((await _host.History.SendAwnAllResultQuery("AWNTXEM070", since)).Value);
        Assert.Equal(("P-7", "VIN7"), (all.LicensePlate, all.Vin));
        Assert.Empty((await _host.History.SendAwnResultQuery("P-0", string.Empty, string.Empty, since)).Value);
    }

    private SignalREvent NextEquipmentEvent()
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        return _host.Services.GetRequiredService<ITrackingContainer>().EquipmentTrackingQueue.Dequeue(timeout.Token);
    }

    private async Task SeedEquipmentAsync()
    {
        var store = _host.EquipmentStore;
        await store.EquipmentVehicleRepository.CreateAsync(new VehicleModel { Id = "V1", LicensePlate = "P-1", Vin = "VIN1" });
        await store.EquipmentOrderRepository.CreateAsync(new OrderModel { Id = "E1", VehicleId = "V1" });
        await store.EquipmentOrderRepository.CreatePositionAsync("E1", new TaskModel { Position = 1, TaskId = "AWNTXEM070", State = OrderState.Inactive });
    }
}
