namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// Results that belong to no order, grouped by the vehicle they were measured on.
/// </summary>
public record UnassignedResultsResponse
{
    /// <summary>
    /// The licence plate of the vehicle.
    /// </summary>
    public string LicensePlate { get; set; } = string.Empty;

    /// <summary>
    /// The VIN of the vehicle.
    /// </summary>
    public string Vin { get; set; } = string.Empty;

    /// <summary>
    /// The KBA number of the vehicle.
    /// </summary>
    public string KbaNumber { get; set; } = string.Empty;

    /// <summary>
    /// The order number given with the results, if any.
    /// </summary>
    public string OrderNumber { get; set; } = string.Empty;

    /// <summary>
    /// The results; starts as an empty list.
    /// </summary>
    public IEnumerable<ResultResponse> Results { get; set; } = new List<ResultResponse>();
}
