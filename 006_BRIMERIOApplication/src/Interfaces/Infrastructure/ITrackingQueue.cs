/*
 * A queue of SignalREvent items where producers call Enqueue and consumers call Dequeue with a
 * cancellation token.
 */
using BRIMERIO.PublicModels.Notification;
using System.Threading;

namespace BRIMERIO.Application.Interfaces.Infrastructure;

public interface ITrackingQueue
{
    void Enqueue(SignalREvent tracking);
    SignalREvent Dequeue(CancellationToken cancellationToken);
}
