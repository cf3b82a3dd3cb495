namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// One capture of a licence plate by a camera.
/// </summary>
public record LprCaptureResponse
{
    /// <summary>
    /// The time of the capture.
    /// </summary>
    public DateTime Time { get; set; }

    /// <summary>
    /// The direction the vehicle passed in, when the camera reports one.
    /// </summary>
    public string? Direction { get; set; }

    /// <summary>
    /// The location of the camera that made the capture.
    /// </summary>
    public string Location { get; set; } = string.Empty;

    /// <summary>
    /// The recognition probability as sent by the camera, for example "85%".
    /// </summary>
    public string? Probability { get; set; }

    /// <summary>
    /// The image of the capture as sent by the camera.
    /// </summary>
    public string? Image { get; set; }
}
