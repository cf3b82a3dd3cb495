using BRIMERIO.Application.Tracking;
using BRIMERIO.Application.TrackingModel;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using OrderState = BRIMERIO.Core.Enums.OrderState;
using ResultCode = BRIMERIO.Core.Enums.ResultCode;
using Xunit;

namespace BRIMERIO.Tests.Application;

public class TrackingTests
{
    private static SignalREvent Event(int id) =>
        new(id, EventAction.UpdateOrder, "A7", "/dms/orders/A7/positions/0", new Dictionary<string, string>());

    [Fact]
    public void Container_queues_hand_out_events_in_order_and_apart()
    {
        var container = new TrackingContainer();
        container.DmsTrackingQueue.Enqueue(Event(1));
        container.DmsTrackingQueue.Enqueue(Event(2));

        Assert.Equal(1, container.DmsTrackingQueue.Dequeue(CancellationToken.None).EventId);
        Assert.Equal(2, container.DmsTrackingQueue.Dequeue(CancellationToken.None).EventId);
        Assert.Throws<OperationCanceledException>(() =>
            container.EquipmentTrackingQueue.Dequeue(new CancellationTokenSource(50).Token));
    }

    [Fact]
    public async Task A_full_queue_holds_the_producer_until_an_event_is_taken()
    {
        var queue = new TrackingQueue();
        for (var i = 0; i < 100; i++)
            queue.Enqueue(Event(i));

        var producer = Task.Run(() => queue.Enqueue(Event(100)));
        await Task.Delay(200);
        Assert.False(producer.IsCompleted);

        queue.Dequeue(CancellationToken.None);
        await producer.WaitAsync(TimeSpan.FromSeconds(5));
    }

    [Fact]
    public void Tracker_reports_exactly_the_properties_changed_while_tracking()
    {
        var model = new TrackingTaskModel();
        model.SetModel(new TaskModel { RealLocation = "LOC1", State = OrderState.Active });
        var tracker = new DmsOrderTracker(5, EventAction.UpdateTask, "A7", 3, model);
        model.Comment = "before";

        tracker.StartTracking();
        model.RealLocation = "LOC2";
        model.State = OrderState.Active;
        model.ResultCode = ResultCode.Ok;
        tracker.StopTracking();
        model.Comment = "after";

        Assert.Equal("A7/3", tracker.SignalREvent.ChangeId);
        Assert.Equal(new Dictionary<string, string> { ["RealLocation"] = "LOC2", ["ResultCode"] = "Ok" },
            tracker.SignalREvent.Changes);
    }

    [Fact]
    public void Owner_and_vehicle_trackers_report_updates()
    {
        Assert.Equal(EventAction.UpdateOwner, new DmsOwnersTracker(1, "O1", new TrackingOwnerModel()).SignalREvent.Action);
        Assert.Equal(EventAction.UpdateVehicle, new DmsVehicleTracker(2, "V1", new TrackingVehicleModel()).SignalREvent.Action);
    }
}
