namespace BRIMERIO.Application.Interfaces.Infrastructure;

/// <summary>
/// Publishes the DMS tracking events.
/// </summary>
public interface IDmsNotificationPublisher : INotificationPublisher
{
}
