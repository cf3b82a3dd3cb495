namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// A result from the history service. A history query by task alone returns results of many
/// vehicles, so each one also names the vehicle it was measured on.
/// </summary>
public record HistoryResultResponse : ResultResponse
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
}
