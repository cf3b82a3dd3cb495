using BRIMERIO.PublicModels.Cloud.Request;

namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// The NETMAN location and its triggers, which the M2M agent posts to the location endpoint. Same
/// shape as <see cref="CloudM2MLocationTriggerRequest"/>, so it maps over one to one.
/// </summary>
public class M2MLocationTriggerResponse
{
    /// <summary>
    /// The address of the NETMAN location.
    /// </summary>
    public CloudM2MAddressRequest Location { get; set; } = new();

    /// <summary>
    /// The triggers of the location; starts as an empty list.
    /// </summary>
    public IEnumerable<CloudM2MTriggerRequest> Triggers { get; set; } = new List<CloudM2MTriggerRequest>();
}
