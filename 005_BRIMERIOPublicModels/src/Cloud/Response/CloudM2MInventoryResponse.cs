using System.Text.Json;
using System.Text.Json.Serialization;

namespace BRIMERIO.PublicModels.Cloud.Response;

/// <summary>
/// The plain-text M2M inventory the cloud returns. This server reads none of its fields, it only
/// passes the inventory on; every JSON member is kept as received and written out again unchanged.
/// </summary>
public class CloudM2MInventoryResponse
{
    /// <summary>
    /// All members of the inventory, as received.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Members { get; set; } = new();
}
