using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.Tests.Device;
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

    private async Task SeedEquipmentAsync()
    {
        var store = _host.EquipmentStore;
        await store.EquipmentVehicleRepository.CreateAsync(new VehicleModel { Id = "V1", LicensePlate = "P-1", Vin = "VIN1" });
        await store.EquipmentOrderRepository.CreateAsync(new OrderModel { Id = "E1", VehicleId = "V1" });
        await store.EquipmentOrderRepository.CreatePositionAsync("E1", new TaskModel { Position = 1, TaskId = "AWNTXEM070", State = OrderState.Inactive });
    }
}
