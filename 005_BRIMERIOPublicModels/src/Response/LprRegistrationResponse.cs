namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// A licence plate with its captures.
/// </summary>
public record LprRegistrationResponse
{
    /// <summary>
    /// The licence plate.
    /// </summary>
    public string Registration { get; set; } = string.Empty;

    /// <summary>
    /// The captures of this plate; starts as an empty list.
    /// </summary>
    public List<LprCaptureResponse> Capture { get; set; } = new();
}
