namespace BRIMERIO.Application.Interfaces.Infrastructure;

/// <summary>
/// Publishes the equipment tracking events.
/// </summary>
public interface IEquipmentNotificationPublisher : INotificationPublisher
{
}
