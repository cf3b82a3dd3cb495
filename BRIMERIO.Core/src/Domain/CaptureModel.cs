namespace BRIMERIO.Core.Domain;

/// <summary>
/// One licence plate capture. Probability is kept as sent, e.g. "92%".
/// </summary>
public class CaptureModel
{
    public DateTime Time { get; set; }
    public string? Direction { get; set; }
    public string Location { get; set; } = string.Empty;
    public string? Probability { get; set; }
    public string? Image { get; set; }
}
