using BRIMERIO.Core.Enums;

namespace BRIMERIO.Core.Domain;

/// <summary>
/// A result file received for a task. Id is the task id (DId) the result belongs to.
/// </summary>
public class ResultModel
{
    public string Id { get; set; } = string.Empty;
    public string ResultId { get; set; } = string.Empty;
    public string BriefResult { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string LicensePlate { get; set; } = string.Empty;
    public string Vin { get; set; } = string.Empty;
    public string KbaNumber { get; set; } = string.Empty;
    public DateTime Received { get; set; }
    public ResultType ResultType { get; set; }
}
