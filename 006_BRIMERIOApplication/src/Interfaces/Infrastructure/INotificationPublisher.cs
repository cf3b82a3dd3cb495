/*
 * A notification publisher whose only member, Close, shuts the publisher down.
 */
using BRIMERIO.PublicModels.Notification;

namespace BRIMERIO.Application.Interfaces.Infrastructure;

public interface INotificationPublisher
{
    void Close();
}
