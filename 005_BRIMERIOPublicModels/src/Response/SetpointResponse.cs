namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// The emission setpoint of one vehicle, keyed by VIN, with its XML content as stored.
/// </summary>
public record SetpointResponse
{
    /// <summary>
    /// The VIN of the vehicle.
    /// </summary>
    public string Vin { get; set; } = string.Empty;

    /// <summary>
    /// The setpoint as XML text.
    /// </summary>
    public string XmlContent { get; set; } = string.Empty;

    /// <summary>
    /// The time the setpoint was stored.
    /// </summary>
    public DateTime LastModified { get; set; }
}
