namespace BRIMERIO.Core.Domain;

/// <summary>
/// Puts an M2M inventory under the member name "inventory" before it is serialized, the shape the
/// plain-text M2M path sends on.
/// </summary>
public record InventoryWrapper<T>(T Inventory);
