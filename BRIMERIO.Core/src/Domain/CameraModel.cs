namespace BRIMERIO.Core.Domain;

public class CameraModel
{
    public string Id { get; set; } = string.Empty;
    public string Identifier { get; set; } = string.Empty;
    public string ServiceId { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public string CameraName { get; set; } = string.Empty;
    public string Manufacturer { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public DateTime FirstLogin { get; set; }
    public DateTime LastLogin { get; set; }
    public DateTime LastModified { get; set; }
}
