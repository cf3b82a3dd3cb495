using Microsoft.AspNetCore.SignalR;

namespace BRIMERIO.Plugins.Notification;

/// <summary>
/// Clients of /dms/signalr receive every DMS tracking event as "ReceiveEvent".
/// </summary>
public class DmsHub : Hub
{
}
