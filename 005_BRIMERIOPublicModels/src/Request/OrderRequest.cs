namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// A new order; a missing order number or vehicle ID becomes an empty string in the model.
/// </summary>
public record OrderRequest
{
    public string? OrderNumber { get; init; }
    public string? VehicleId { get; init; }
}
