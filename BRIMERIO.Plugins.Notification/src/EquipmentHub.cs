using Microsoft.AspNetCore.SignalR;

namespace BRIMERIO.Plugins.Notification;

/// <summary>
/// Clients of /equipment/signalr receive every equipment tracking event as "ReceiveEvent".
/// </summary>
public class EquipmentHub : Hub
{
}
