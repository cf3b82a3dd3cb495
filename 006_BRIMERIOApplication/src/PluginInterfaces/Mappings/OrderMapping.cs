/*
 * Extension methods that build order domain models from incoming requests and cloud responses, and
 * turn them back into cloud requests and public responses. OrderNumber on the public side carries
 * the value held as Id in the model and cloud types.
 */
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.PluginInterfaces.Mappings
{
    public static class OrderMapping
    {
        public static OrderModel CreateFromRequest(this OrderRequest request)
        {
            // LastModified takes the local clock at creation. A null order number or vehicle id
            // becomes an empty string, so Id and VehicleId are never null from this path.
            return new OrderModel
            {
                LastModified = DateTime.Now,
                Id = request.OrderNumber ?? string.Empty,
                VehicleId = request.VehicleId ?? string.Empty,
            };
        }
        public static CloudOrderRequest ToCloudRequest(this OrderModel model)
        {
            // Positions are not copied, so the cloud request carries only the order header.
            return new CloudOrderRequest
            {
                LastModified = model.LastModified,
                Id = model.Id,
                VehicleId = model.VehicleId,
            };
        }

        public static OrderResponse ToResponse(this OrderModel model)
        {
            return new OrderResponse
            {
                LastModified = model.LastModified,
                OrderNumber = model.Id,
                VehicleId = model.VehicleId,
                Tasks = model.Positions.Values.Select(x => x.ToResponse())
            };
        }

        public static OrderModel FromCloudResponse(this CloudOrderResponse response)
        {
            // Positions are not filled from the cloud response.
            return new OrderModel
            {
                LastModified = response.LastModified,
                Id = response.Id,
                VehicleId = response.VehicleId
            };
        }
    }
}
