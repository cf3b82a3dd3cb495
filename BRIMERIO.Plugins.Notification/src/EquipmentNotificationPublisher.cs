using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;

namespace BRIMERIO.Plugins.Notification;

public class EquipmentNotificationPublisher : NotificationPublisher<EquipmentHub>, IEquipmentNotificationPublisher
{
    public EquipmentNotificationPublisher(IHubContext<EquipmentHub> hubContext, ITrackingContainer trackingContainer, IEquipmentRepository equipmentRepository,
        IServiceProvider serviceProvider, ILogger<EquipmentNotificationPublisher> logger)
        : base(hubContext, trackingContainer.EquipmentTrackingQueue, () => equipmentRepository.EquipmentLoginRepository.GetEnabledLoginsAsync(), serviceProvider, logger)
    {
    }
}
