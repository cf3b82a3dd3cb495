namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// An order with its tasks.
/// </summary>
public record OrderResponse
{
    /// <summary>
    /// The time the order was last modified.
    /// </summary>
    public DateTime LastModified { get; set; }

    /// <summary>
    /// The order number.
    /// </summary>
    public string OrderNumber { get; set; } = string.Empty;

    /// <summary>
    /// The ID of the vehicle of the order.
    /// </summary>
    public string VehicleId { get; set; } = string.Empty;

    /// <summary>
    /// The tasks (positions) of the order; starts as an empty list.
    /// </summary>
    public IEnumerable<TaskResponse> Tasks { get; set; } = new List<TaskResponse>();
}
