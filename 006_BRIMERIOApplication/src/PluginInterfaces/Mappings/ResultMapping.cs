/*
 * Maps a result model to the API response and the cloud request. The static ResultUrlPrefix is
 * shared by every call, so it must be set before results are mapped. A response gets a download
 * URL only once the result has been received.
 */
using BRIMERIO.Application.Internal;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.PluginInterfaces.Mappings;

public static class ResultMapping
{
    /// <summary>
    /// Address prefix of the result files, taken from the settings at start.
    /// </summary>
    public static string ResultUrlPrefix { get; set; } = string.Empty;

    public static ResultResponse ToResponse(this ResultModel m)
    {
        // ResultType is cast between the two enums by numeric value, so both enums must keep
        // matching underlying numbers.
        var response = new ResultResponse { TaskId = m.Id, ResultId = m.ResultId, BriefResult = m.BriefResult, Received = m.Received, ResultUrl = string.Empty, ResultType = (PublicModels.Enums.ResultType)m.ResultType };
        // A Received value still at DateTime.MinValue leaves ResultUrl empty; otherwise prefix
        // "files/" and FileName "Report.PDF" give "files/report.pdf".
        if (m.Received > DateTime.MinValue)
            response.ResultUrl = string.Concat(ResultUrlPrefix, m.FileName.ToLower());
        return response;
    }

    /// <summary>
    /// The cloud request uses Received as its LastModified.
    /// </summary>
    public static CloudResultRequest ToCloudRequest(this ResultModel m) =>
        new()
        {
            LastModified = m.Received,
            Id = m.Id,
            ResultId = m.ResultId,
            BriefResult = m.BriefResult,
            ResultType = (PublicModels.Enums.ResultType)m.ResultType
        };
}
