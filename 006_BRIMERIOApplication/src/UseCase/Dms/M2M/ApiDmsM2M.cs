using ErrorOr;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.UseCase.Dms.M2M;

/// <summary>
/// M2M keys of this server, held by NETMAN and reached through the DMS connector.
/// </summary>
public class ApiDmsM2M
{
    private readonly IEvbeRio _evbeRio;

    public ApiDmsM2M(IEvbeRio evbeRio)
    {
        _evbeRio = evbeRio;
    }

    public Task<ErrorOr<M2MPrivateKeyModel>> NetmanPrivateKeyExists() => _evbeRio.HasNetmanPrivateKey();

    public Task<ErrorOr<Created>> InitializeNetmanPrivateKey(string pemPrivateKey) => _evbeRio.SendNetmanPrivateKey(pemPrivateKey);

    public Task<ErrorOr<M2MPublicKeyModel>> GetM2MPublicKey() => _evbeRio.GetM2MPublicKey();

    public Task<ErrorOr<Success>> SetM2MPublicKey(string pemSecurePublicKey) => _evbeRio.SendM2MPublicKey(pemSecurePublicKey);
}
