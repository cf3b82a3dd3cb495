/*
 * Bounded first-in-first-out queue of SignalR events passed from producers to consumers.
 */
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.PublicModels.Notification;
using System.Collections.Concurrent;

namespace BRIMERIO.Application.Tracking;

public class TrackingQueue : ITrackingQueue
{
   /// <summary>
   /// Holds at most 100 events; Enqueue blocks until a Dequeue frees room.
   /// </summary>
   private readonly BlockingCollection<SignalREvent> _changeTracking = new(new ConcurrentQueue<SignalREvent>(), 100);

   /// <summary>
   /// Waits while empty; cancelling ct throws OperationCanceledException.
   /// </summary>
   public SignalREvent Dequeue(CancellationToken ct) =>
      _changeTracking.Take(ct);

   public void Enqueue(SignalREvent tracking) =>
      _changeTracking.Add(tracking);
}
