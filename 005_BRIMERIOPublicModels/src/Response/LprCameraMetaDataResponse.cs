namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// Display data of a camera that has logged in; the service ID is not part of it.
/// </summary>
public record LprCameraMetaDataResponse
{
    /// <summary>
    /// The identifier the camera logs in with.
    /// </summary>
    public string CameraId { get; set; } = string.Empty;

    /// <summary>
    /// The name of the camera.
    /// </summary>
    public string CameraName { get; set; } = string.Empty;

    /// <summary>
    /// The manufacturer of the camera.
    /// </summary>
    public string Manufacturer { get; set; } = string.Empty;

    /// <summary>
    /// The model of the camera.
    /// </summary>
    public string Model { get; set; } = string.Empty;

    /// <summary>
    /// The software version of the camera.
    /// </summary>
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// The location the camera is placed at.
    /// </summary>
    public string Location { get; set; } = string.Empty;

    /// <summary>
    /// The time of the first successful login.
    /// </summary>
    public DateTime FirstLogin { get; set; }

    /// <summary>
    /// The time of the last successful login.
    /// </summary>
    public DateTime LastLogin { get; set; }
}
