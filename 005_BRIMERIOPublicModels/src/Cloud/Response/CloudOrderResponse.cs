namespace BRIMERIO.PublicModels.Cloud.Response;

/// <summary>
/// An order as the cloud returns it; its tasks are fetched on their own.
/// </summary>
public record CloudOrderResponse : CloudBaseResponse
{
    public string VehicleId { get; set; } = string.Empty;
}
