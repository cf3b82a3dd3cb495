/*
 * Each class is a tracker whose constructor hands the INotifyPropertyChanged model to TrackerBase
 * and then sets SignalREvent from four values: the event id, an action, an owner string and a
 * resource path. Every argument dictionary is empty. The DMS owner and DMS vehicle trackers fix
 * the action themselves. All the other trackers take the action from the caller. The classes
 * differ only in how they build the owner and the path from the id and, for order positions, from
 * pos.
 */
using System.ComponentModel;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;

namespace BRIMERIO.Application.Tracking;

/// <summary>
/// Tracker for DMS order events.
/// </summary>
public class DmsOrderTracker : TrackerBase
{
    public DmsOrderTracker(int eventId, EventAction trackingType, string id, int pos, INotifyPropertyChanged model)
        : base(model)
    {
        var args = new Dictionary<string, string> { };
        // With pos 0 the owner is the bare id; otherwise id "A7" and pos 3 give "A7/3". The path
        // always carries the position, so pos 0 still yields "/dms/orders/A7/positions/0".
        var owner = pos == 0 ? id : $"{id}/{pos}";
        SignalREvent = new SignalREvent(eventId, trackingType, owner, $"/dms/orders/{id}/positions/{pos}", args);
    }
}

/// <summary>
/// Tracker for DMS owner events.
/// </summary>
public class DmsOwnersTracker : TrackerBase
{
    public DmsOwnersTracker(int eventId, string id, INotifyPropertyChanged model)
        : base(model)
    {
        var args = new Dictionary<string, string> { };
        // The action is always UpdateOwner here, whereas EquipmentOwnerTracker lets the caller
        // pass it.
        SignalREvent = new SignalREvent(eventId, EventAction.UpdateOwner, id, "/dms/owners/" + id, args);
    }
}

/// <summary>
/// Tracker for DMS vehicle events.
/// </summary>
public class DmsVehicleTracker : TrackerBase
{
    public DmsVehicleTracker(int eventId, string id, INotifyPropertyChanged model)
        : base(model)
    {
        var args = new Dictionary<string, string> { };
        // The action is always UpdateVehicle, unlike EquipmentVehicleTracker.
        SignalREvent = new SignalREvent(eventId, EventAction.UpdateVehicle, id, "/dms/vehicles/" + id, args);
    }
}

/// <summary>
/// Tracker for Equipment order events.
/// </summary>
public class EquipmentOrderTracker : TrackerBase
{
    public EquipmentOrderTracker(int eventId, EventAction trackingType, string id, INotifyPropertyChanged model)
        : base(model)
    {
        var args = new Dictionary<string, string> { };
        // The id follows "positions/" directly with no order segment, so this path differs from
        // the one EquipmentTaskTracker builds for the same id.
        SignalREvent = new SignalREvent(eventId, trackingType, id, "/equipment/orders/positions/" + id, args);
    }
}

/// <summary>
/// Tracker for Equipment owner events.
/// </summary>
public class EquipmentOwnerTracker : TrackerBase
{
    public EquipmentOwnerTracker(int eventId, EventAction trackingType, string id, INotifyPropertyChanged model)
        : base(model)
    {
        var args = new Dictionary<string, string> { };
        SignalREvent = new SignalREvent(eventId, trackingType, id, "/equipment/owners/" + id, args);
    }
}

/// <summary>
/// Tracker for Equipment task/position events.
/// </summary>
public class EquipmentTaskTracker : TrackerBase
{
    public EquipmentTaskTracker(int eventId, EventAction trackingType, string id, int pos, INotifyPropertyChanged model)
        : base(model)
    {
        var args = new Dictionary<string, string> { };
        // Same owner rule as DmsOrderTracker: pos 0 keeps the bare id, any other pos appends
        // "/pos".
        var owner = pos == 0 ? id : $"{id}/{pos}";
        SignalREvent = new SignalREvent(eventId, trackingType, owner, $"/equipment/orders/{id}/positions/{pos}", args);
    }
}

/// <summary>
/// Tracker for Equipment vehicle events.
/// </summary>
public class EquipmentVehicleTracker : TrackerBase
{
    public EquipmentVehicleTracker(int eventId, EventAction trackingType, string id, INotifyPropertyChanged model)
        : base(model)
    {
        var args = new Dictionary<string, string> { };
        SignalREvent = new SignalREvent(eventId, trackingType, id, "/equipment/vehicles/" + id, args);
    }
}
