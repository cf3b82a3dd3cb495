/*
 * Pairs one address with the triggers attached to it.
 */
using System.Collections.Generic;

namespace BRIMERIO.PublicModels.Cloud.Request;

public class CloudM2MLocationTriggerRequest
{
    public CloudM2MAddressRequest Location { get; set; }
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public IEnumerable<CloudM2MTriggerRequest> Triggers { get; set; } = new List<CloudM2MTriggerRequest>();
}
