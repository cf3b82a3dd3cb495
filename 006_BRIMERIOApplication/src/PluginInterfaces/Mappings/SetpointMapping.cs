/*
 * Maps a stored setpoint to its public response, exposing the model's Id under the name Vin, with
 * the XML content and timestamp copied unchanged.
 */
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.PluginInterfaces.Mappings
{
    public static class SetpointMapping
    {
        public static SetpointResponse ToResponse(this SetpointModel model)
        {
            return new SetpointResponse
            {
                Vin = model.Id,
                XmlContent = model.XmlContent,
                LastModified = model.LastModified
            };
        }
    }
}
