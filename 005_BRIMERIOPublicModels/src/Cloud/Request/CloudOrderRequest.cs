/*
 * Adds a VehicleId string to the inherited request members; record equality compares it too.
 */
namespace BRIMERIO.PublicModels.Cloud.Request;

public record CloudOrderRequest : CloudBaseRequest
{
    private string _vehicleId;

    public string VehicleId
    {
        get => _vehicleId;
        set => _vehicleId = value;
    }
}
