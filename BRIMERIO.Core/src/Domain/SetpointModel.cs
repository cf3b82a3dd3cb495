namespace BRIMERIO.Core.Domain;

/// <summary>
/// Emission setpoint of one vehicle. Id is the VIN.
/// </summary>
public class SetpointModel : BaseModel
{
    public string LicensePlate { get; set; } = string.Empty;
    public string XmlContent { get; set; } = string.Empty;
}
