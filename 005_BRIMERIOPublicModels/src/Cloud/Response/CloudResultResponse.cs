using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Cloud.Response;

/// <summary>
/// A result the cloud holds for a task or vehicle; the file itself is fetched from ResultUrl.
/// </summary>
public record CloudResultResponse : CloudBaseResponse
{
    public string ResultId { get; set; } = string.Empty;

    public string BriefResult { get; set; } = string.Empty;

    /// <summary>
    /// Where the result file can be fetched; empty when the cloud gave none.
    /// </summary>
    public string ResultUrl { get; set; } = string.Empty;

    /// <summary>
    /// Left unset, this holds the zero value of ResultType rather than marking absence.
    /// </summary>
    public ResultType ResultType { get; set; }
}
