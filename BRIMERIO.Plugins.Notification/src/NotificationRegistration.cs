using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.Tracking;

namespace BRIMERIO.Plugins.Notification;

public static class NotificationRegistration
{
    /// <summary>
    /// The hubs need AddSignalR and the publishers the IWebhookSender typed client, both added by
    /// the host.
    /// </summary>
    public static IServiceCollection AddNotificationServices(this IServiceCollection services)
    {
        services.TryAddSingleton<ITrackingContainer, TrackingContainer>();
        services.TryAddSingleton<IDmsNotificationPublisher, DmsNotificationPublisher>();
        services.TryAddSingleton<IEquipmentNotificationPublisher, EquipmentNotificationPublisher>();

        return services;
    }
}
