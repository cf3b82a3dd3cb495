using System.Collections.Concurrent;

namespace BRIMERIO.Core.Domain;

/// <summary>
/// An order: Id is the order number, Positions holds its tasks keyed by position.
/// </summary>
public class OrderModel : BaseModel
{
    public string VehicleId { get; set; } = string.Empty;
    public ConcurrentDictionary<int, TaskModel> Positions { get; set; } = new();
}
