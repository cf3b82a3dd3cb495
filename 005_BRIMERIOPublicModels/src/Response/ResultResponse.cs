using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// One result of a task. ResultUrl stays empty until the result has been received.
/// </summary>
public record ResultResponse
{
    /// <summary>
    /// The ID of the task the result belongs to.
    /// </summary>
    public string TaskId { get; set; } = string.Empty;

    /// <summary>
    /// The ID of the result.
    /// </summary>
    public string ResultId { get; set; } = string.Empty;

    /// <summary>
    /// The brief result text.
    /// </summary>
    public string BriefResult { get; set; } = string.Empty;

    /// <summary>
    /// The time the result was received.
    /// </summary>
    public DateTime Received { get; set; }

    /// <summary>
    /// Where the result file can be fetched.
    /// </summary>
    public string ResultUrl { get; set; } = string.Empty;

    /// <summary>
    /// The type of the result file.
    /// </summary>
    public ResultType ResultType { get; set; }
}
