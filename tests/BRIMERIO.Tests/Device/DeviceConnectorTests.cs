using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using static BRIMERIO.Tests.Device.DeviceHost;

namespace BRIMERIO.Tests.Device;

/// <summary>
/// The DMS connector (EvbeRio), the LPR connector and the licence relay against the NETMAN stand-in,
/// with the test playing a device on the same NETMAN.
/// </summary>
[Collection("LiteDb")]
public sealed class DeviceConnectorTests : IAsyncLifetime
{
    private readonly DeviceHost _host = new();
    private AwnAsyncService _device = null!;

    public async Task InitializeAsync() => _device = await _host.StartWithDeviceAsync();

    public async Task DisposeAsync()
    {
        await _device.DisconnectAsync();
        await _host.DisposeAsync();
    }

    [Fact]
    public void Connectors_ConnectAndPublishStateChanged()
    {
        Assert.True(_host.StateChanges >= 3);
    }

    [Fact]
    public async Task OrderWithVehicleAndOwner_FromDevice_IsStoredAndTracked()
    {
        await SeedOrderAsync();
        var order = AwnFactory.CreateAwnOrder();
        order.VehicleDBNumber = "V1";
        order.CustomerNumber = "O1";
        order.CustomerCity = "Town";
        order.OrderState = AwnOrderState.Active;
        order.OrderRealWorker = "Bob";
        order.LicensePlate = "P-1";
        order.IdentificationNumber = "VIN1";
        order.Mileage = "1234";
        await _device.SendAsync(OrderSend(order, "A1", 1, AwnOperation.OprUpdate), CancellationToken.None);

        await ReceiveAsync(_device, m => m.Reference.Order == "A1" && m.Header.DId == "NGID_00000");
        Assert.Equal("Bob", (await _host.Dms.DmsOrderRepository.GetPositionAsync("A1", 1)).Value.RealOperator);
        Assert.Equal("Town", (await _host.Dms.DmsOwnerRepository.GetByIdAsync("O1")).Value.City);
        Assert.Equal("1234", (await _host.Dms.DmsVehicleRepository.GetByIdAsync("V1")).Value.Mileage);
        var events = new[] { _host.NextTrackingEvent(), _host.NextTrackingEvent(), _host.NextTrackingEvent() };
        Assert.Contains(events, e => e.ChangeId == "A1/1" && e.Changes.ContainsKey("RealOperator"));
    }

    [Fact]
    public async Task ResultFile_IsStoredOnItsPosition_UnknownOneAsUnassigned()
    {
        await SeedOrderAsync();
        await _device.SendAsync(ResultSend("A1", 1, "P-1"), CancellationToken.None);
        await _device.SendAsync(ResultSend("ZZ", 1, "P-9"), CancellationToken.None);

        await WaitUntil(() => _host.Dms.DmsResultRepository.ExistsAsync("P-9").Result);
        var result = Assert.Single((await _host.Dms.DmsOrderRepository.GetPositionAsync("A1", 1)).Value.Results!);
        Assert.Equal(ResultType.ResultPdf, result.ResultType);
        Assert.True(File.Exists(Path.Combine(_host.Platform.ResultsDirectoryDms, result.FileName)));
        Assert.Equal("A1/1", _host.NextTrackingEvent().ChangeId);
    }

    [Fact]
    public async Task ResultForOrderWithMissingVehicle_IsOneUnassignedResult()
    {
        await SeedOrderAsync();
        await _device.SendAsync(ResultSend("A1", 1, "P-7"), CancellationToken.None);
        await _device.SendAsync(ResultSend("ZZ", 1, "P-9"), CancellationToken.None);

        // results are handled in turn: once the second is stored, the first is done
        await WaitUntil(() => _host.Dms.DmsResultRepository.ExistsAsync("P-9").Result);
        Assert.Single((await _host.Dms.DmsResultRepository.GetByIdAsync("A1")).Value.Results);
    }

    [Fact]
    public async Task ResultForMissingPosition_IsStoredOnThePositionOfItsTaskId_PastShortTaskIds()
    {
        await SeedOrderAsync();
        await _host.Dms.DmsOrderRepository.CreatePositionAsync("A1", new TaskModel { Position = 2, TaskId = "CYLTP12345" });
        var send = ResultSend("A1", 7, "P-1");
        send.Header.DId = "AWNTP12345";
        await _device.SendAsync(send, CancellationToken.None);

        Assert.Equal("A1/2", _host.NextTrackingEvent().ChangeId);
        Assert.Single((await _host.Dms.DmsOrderRepository.GetPositionAsync("A1", 2)).Value.Results!);
    }

    [Fact]
    public async Task DeviceQuery_IsAnsweredFromTheStore_OrEmpty()
    {
        await SeedOrderAsync();
        await _device.SendAsync(OrderSend(AwnFactory.CreateAwnOrder(), "**********", -5, AwnOperation.OprQuery), CancellationToken.None);
        var answer = await ReceiveAsync(_device, m => m.Reference.Order == "A1");
        Assert.Equal((AwnOperation.OprEditEnd, 1, "P-1"), (answer.Operation, answer.Pos, ((IAwnOrder)answer.Data).LicensePlate));

        await _device.SendAsync(OrderSend(AwnFactory.CreateAwnOrder(), "ZZ", 1, AwnOperation.OprQuery), CancellationToken.None);
        var empty = await ReceiveAsync(_device, m => m.Reference.Order == "ZZ" && m.Header.DId == "NGID_00000");
        Assert.Equal(AwnOperation.OprDelete, empty.Operation);
    }

    [Fact]
    public async Task LostConnection_IsReconnected()
    {
        var evbeRio = _host.EvbeRio;
        AwnNetman.SetDown(_host.Address, true);
        await WaitUntil(() => !evbeRio.DmsIsConnected);
        AwnNetman.SetDown(_host.Address, false);
        await WaitUntil(() => evbeRio.DmsIsConnected, 40);
    }

    [Fact]
    public async Task LprCaptureAndDelete_ReachTheDevice()
    {
        Assert.False((await _host.Lpr.SendLprCapture("P-1", new CaptureModel { Time = DateTime.Now, Location = "gate" })).IsError);
        var capture = await ReceiveAsync(_device, m => m.Reference.Id == AwnReferenceId.Attribute);
        Assert.Equal((AwnOperation.Update, "P-1", AwnHeaderId.Lpr), (capture.Operation, capture.Reference.LicensePlate, capture.Header.Id));
        Assert.Contains("gate", capture.Data.Data);

        Assert.False((await _host.Lpr.DeleteLprRegistration("P-1", DateTime.Now)).IsError);
        var delete = await ReceiveAsync(_device, m => m.Reference.Id == AwnReferenceId.Attribute);
        Assert.Equal((AwnOperation.Delete, "P-1"), (delete.Operation, delete.Reference.LicensePlate));
    }

    [Fact]
    public async Task LprClose_WhileConnected_EndsLoggedOutOfNetman()
    {
        var lpr = _host.Lpr;
        lpr.Close();

        Assert.False(lpr.LprIsConnected);
        Assert.DoesNotContain("NGID_00L01", await _host.EvbeRio.GetConfig(allKnownServices: false));
    }

    [Fact]
    public async Task Relay_SendsTheManufacturer()
    {
        Assert.False((await _host.Relay.RelayLicenseAsync("ACME")).IsError);
        var relayed = await ReceiveAsync(_device, m => m.Reference.Id == AwnReferenceId.Netman);
        Assert.Equal((AwnOperation.Manufacturer, "ACME"), (relayed.Operation, relayed.Data.Data));
    }

    private async Task SeedOrderAsync()
    {
        await _host.Dms.DmsOwnerRepository.CreateAsync(new OwnerModel { Id = "O1", City = "Old" });
        await _host.Dms.DmsVehicleRepository.CreateAsync(new VehicleModel { Id = "V1", LicensePlate = "P-1", Vin = "VIN1", OwnerId = "O1" });
        await _host.Dms.DmsOrderRepository.CreateAsync(new OrderModel { Id = "A1", VehicleId = "V1" });
        await _host.Dms.DmsOrderRepository.CreatePositionAsync("A1", new TaskModel { Position = 1, TaskId = "T1", State = OrderState.Inactive });
    }

    private static IAwnSend OrderSend(IAwnOrder order, string orderNumber, int pos, AwnOperation operation)
    {
        var send = AwnFactory.CreateAwnSend(order);
        send.Reference.SetIdAndReference(AwnReferenceId.RefOrder, orderNumber);
        send.Pos = pos;
        send.Operation = operation;
        return send;
    }

    private static IAwnSend ResultSend(string orderNumber, int pos, string plate)
    {
        var send = AwnFactory.CreateAwnSend(new AwnFile { FileName = ResultFile() });
        send.Reference.SetIdAndReference(AwnReferenceId.RefOrder, orderNumber);
        send.Reference.LicensePlate = plate;
        send.Pos = pos;
        send.Operation = AwnOperation.OprUpdate;
        send.Result = "OK";
        return send;
    }
}
