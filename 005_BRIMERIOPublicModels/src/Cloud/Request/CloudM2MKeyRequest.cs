/*
 * Carries a single Pem string on top of the members inherited from CloudBaseRequest.
 */
namespace BRIMERIO.PublicModels.Cloud.Request;

public record CloudM2MKeyRequest : CloudBaseRequest
{
    private string _pem;

    public string Pem
    {
        get => _pem;
        set => _pem = value;
    }
}
