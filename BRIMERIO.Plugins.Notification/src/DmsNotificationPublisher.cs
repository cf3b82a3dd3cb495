using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;

namespace BRIMERIO.Plugins.Notification;

public class DmsNotificationPublisher : NotificationPublisher<DmsHub>, IDmsNotificationPublisher
{
    public DmsNotificationPublisher(IHubContext<DmsHub> hubContext, ITrackingContainer trackingContainer, IDmsRepository dmsRepository,
        IServiceProvider serviceProvider, ILogger<DmsNotificationPublisher> logger)
        : base(hubContext, trackingContainer.DmsTrackingQueue, () => dmsRepository.DmsLoginRepository.GetEnabledLoginsAsync(), serviceProvider, logger)
    {
    }
}
