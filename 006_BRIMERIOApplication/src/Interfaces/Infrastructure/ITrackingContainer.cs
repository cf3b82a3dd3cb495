/*
 * Gives access to two separate tracking queues, one for Dms events and one for equipment events.
 */
namespace BRIMERIO.Application.Interfaces.Infrastructure;

public interface ITrackingContainer
{
    ITrackingQueue DmsTrackingQueue { get; }
    ITrackingQueue EquipmentTrackingQueue { get; }
}
