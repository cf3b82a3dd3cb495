using System.Text.Json;
using ErrorOr;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.PluginInterfaces.Mappings
{
    /// <summary>
    /// Extension methods for the NETMAN location and trigger record, which the equipment side
    /// reads from NETMAN as JSON ({"location": {...}, "triggers": [{"name", "cycles", "period"}]}).
    /// </summary>
    public static class M2MLocationTriggerMapping
    {
        private static readonly JsonSerializerOptions Options = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Text that is no JSON record of that shape gives a validation error.
        /// </summary>
        public static ErrorOr<M2MLocationTriggerResponse> ToLocationTriggerResponse(this string locationTriggerInfo)
        {
            try
            {
                var response = JsonSerializer.Deserialize<M2MLocationTriggerResponse>(locationTriggerInfo, Options);
                if (response is null)
                    return Error.Validation("General.Validation", "NETMAN location trigger info is empty");
                return response;
            }
            catch (JsonException ex)
            {
                return Error.Validation("General.Validation", $"NETMAN location trigger info is not valid: {ex.Message}");
            }
        }

        public static CloudM2MLocationTriggerRequest ToCloudRequest(this M2MLocationTriggerResponse response)
        {
            return new CloudM2MLocationTriggerRequest
            {
                Location = response.Location,
                Triggers = response.Triggers
            };
        }
    }
}
