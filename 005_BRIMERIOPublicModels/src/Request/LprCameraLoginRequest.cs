namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// Login of a licence plate camera. A null optional field keeps what is stored for a known camera.
/// </summary>
public record LprCameraLoginRequest
{
    /// <summary>
    /// The identifier of the camera; the camera is stored under it.
    /// </summary>
    public string CameraId { get; init; } = string.Empty;

    /// <summary>
    /// The service ID the camera logs in with.
    /// </summary>
    public string ServiceId { get; init; } = string.Empty;

    /// <summary>
    /// The location of the camera; captures are accepted only from a known camera location.
    /// </summary>
    public string Location { get; init; } = string.Empty;

    public string? CameraName { get; init; }
    public string? Manufacturer { get; init; }
    public string? Model { get; init; }
    public string? Version { get; init; }
}
