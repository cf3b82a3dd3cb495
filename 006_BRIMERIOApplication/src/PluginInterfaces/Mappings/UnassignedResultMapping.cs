/*
 * Copies the vehicle and order identifiers into the public response and converts each contained
 * result with its own ToResponse.
 */
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Response;
using System.Linq;

namespace BRIMERIO.Application.PluginInterfaces.Mappings
{
    public static class UnassignedResultMapping
    {
        public static UnassignedResultsResponse ToResponse(this UnassignedResultsModel model)
        {
            return new UnassignedResultsResponse
            {
                LicensePlate = model.LicensePlate,
                Vin = model.Vin,
                KbaNumber = model.KbaNumber,
                OrderNumber = model.OrderNumber,
                Results = model.Results.Select(r => r.ToResponse())
            };
        }
    }
}
