/*
 * Holds a result identifier, its short text and a ResultType as a record extending
 * CloudBaseRequest.
 */
using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Cloud.Request;

public record CloudResultRequest : CloudBaseRequest
{
    public string? ResultId { get; set; } = string.Empty;

    public string? BriefResult { get; set; } = string.Empty;

    public ResultType ResultType { get; set; }
}
