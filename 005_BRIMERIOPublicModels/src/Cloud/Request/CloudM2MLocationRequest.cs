/*
 * Adds one location trigger to the inherited CloudBaseRequest members; the trigger is null until a
 * caller assigns it.
 */
namespace BRIMERIO.PublicModels.Cloud.Request;

public record CloudM2MLocationRequest : CloudBaseRequest
{
    private CloudM2MLocationTriggerRequest _locationTrigger;

    public CloudM2MLocationTriggerRequest LocationTrigger
    {
        get => _locationTrigger;
        set => _locationTrigger = value;
    }
}
