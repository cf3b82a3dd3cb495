namespace BRIMERIO.PublicModels.Cloud.Response;

/// <summary>
/// What the cloud tells a device in create mode: the tasks it announces and its location.
/// </summary>
public record CloudDeviceInfoResponse
{
    /// <summary>
    /// Starts as an empty list; an empty list fails the cloud check.
    /// </summary>
    public IEnumerable<string> Tasks { get; set; } = new List<string>();

    public string DeviceLocation { get; set; } = string.Empty;
}
