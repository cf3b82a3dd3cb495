using BRIMERIO.PublicModels.Cloud.Request;

namespace BRIMERIO.Application.PluginInterfaces.Features.Cloud;

/// <summary>
/// A queued PUT to the cloud. Without an Endpoint the path follows the request type; FileName is
/// the result file sent along with a result request.
/// </summary>
public record CloudPutAction(
    CloudBaseRequest CloudRequest,
    string Endpoint,
    string OrderNumber,
    string FileName)
{
    public CloudPutAction(CloudBaseRequest cloudRequest)
        : this(cloudRequest, string.Empty, string.Empty, string.Empty)
    {
    }

    /// <summary>
    /// The second value is the result file for a result request, else the order number the
    /// request belongs to.
    /// </summary>
    public CloudPutAction(CloudBaseRequest cloudRequest, string orderNumberOrFile)
        : this(cloudRequest, string.Empty,
            cloudRequest is CloudResultRequest or CloudUnassignedResultRequest ? string.Empty : orderNumberOrFile,
            cloudRequest is CloudResultRequest or CloudUnassignedResultRequest ? orderNumberOrFile : string.Empty)
    {
    }

    public CloudPutAction(string endpoint, CloudBaseRequest cloudRequest)
        : this(cloudRequest, endpoint, string.Empty, string.Empty)
    {
    }
}
