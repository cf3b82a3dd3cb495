using System.ComponentModel.DataAnnotations;

namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// M2M inventory in plain text; it is encrypted before it leaves this server.
/// </summary>
public record M2MPlainTextRequest
{
    /// <summary>
    /// The M2M pocket ID.
    /// </summary>
    [Required]
    public string Id { get; init; }

    /// <summary>
    /// The inventory of the agent.
    /// </summary>
    [Required]
    public M2MInventoryRequest Inventory { get; init; }
}
