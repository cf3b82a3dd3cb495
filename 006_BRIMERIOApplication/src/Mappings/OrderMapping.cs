/*
 * Converts orders between the incoming request, the domain model, the API response and the cloud
 * request, using extension methods. Only the request-to-model step stamps the server's local time
 * and turns a null order number or vehicle id into an empty string.
 */
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.Mappings;

public static class OrderMapping
{
    public static OrderModel CreateFromRequest(this OrderRequest r) =>
        new()
        {
            LastModified = DateTime.Now,
            Id = r.OrderNumber ?? string.Empty,
            VehicleId = r.VehicleId ?? string.Empty
        };

    /// <summary>
    /// Tasks is a deferred LINQ Select over Positions.Values, so positions are mapped only when the
    /// caller enumerates it, and later changes to Positions show up in the result.
    /// </summary>
    public static OrderResponse ToResponse(this OrderModel m) =>
        new()
        {
            LastModified = m.LastModified,
            OrderNumber = m.Id,
            VehicleId = m.VehicleId,
            Tasks = m.Positions.Values.Select(x => x.ToResponse())
        };

    /// <summary>
    /// Only the header fields go to the cloud; positions are not included.
    /// </summary>
    public static CloudOrderRequest ToCloudRequest(this OrderModel m) =>
        new()
        {
            LastModified = m.LastModified,
            Id = m.Id,
            VehicleId = m.VehicleId
        };
}
