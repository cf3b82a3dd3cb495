/*
 * Holds two independent tracking queues, DMS and equipment, each created once with the container.
 */
using BRIMERIO.Application.Interfaces.Infrastructure;

namespace BRIMERIO.Application.Tracking;

public class TrackingContainer : ITrackingContainer
{
   public ITrackingQueue DmsTrackingQueue { get; } = new TrackingQueue();
   public ITrackingQueue EquipmentTrackingQueue { get; } = new TrackingQueue();
}
