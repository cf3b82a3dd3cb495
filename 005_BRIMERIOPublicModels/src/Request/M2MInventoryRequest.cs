using System.Text.Json;
using System.Text.Json.Serialization;

namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// The inventory of an M2M agent. This server reads none of its fields, it only passes the
/// inventory on; every JSON member is kept as sent and written out again unchanged.
/// </summary>
public class M2MInventoryRequest
{
    /// <summary>
    /// All members of the inventory, as sent.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Members { get; set; } = new();
}
