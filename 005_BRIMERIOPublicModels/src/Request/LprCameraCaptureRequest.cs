namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// One capture of a licence plate, sent by a camera.
/// </summary>
public record LprCameraCaptureRequest
{
    /// <summary>
    /// The time of the capture; left unset, the server stamps the time of arrival.
    /// </summary>
    public DateTime Time { get; init; }

    /// <summary>
    /// The direction the vehicle passed in, when the camera reports one.
    /// </summary>
    public string? Direction { get; init; }

    /// <summary>
    /// The location of the camera; it must be the location of a camera that has logged in.
    /// </summary>
    public string Location { get; init; } = string.Empty;

    /// <summary>
    /// The recognition probability, for example "85%".
    /// </summary>
    public string? Probability { get; init; }

    /// <summary>
    /// The image of the capture, as the camera sends it.
    /// </summary>
    public string? Image { get; init; }
}
