using ErrorOr;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.UseCase.Equipment.M2M;

/// <summary>
/// M2M agent calls, answered through the equipment connector.
/// </summary>
public class ApiEquipmentM2M
{
    private readonly ICyletorEquipmentConnector _equipmentConnector;

    public ApiEquipmentM2M(ICyletorEquipmentConnector equipmentConnector)
    {
        _equipmentConnector = equipmentConnector;
    }

    public bool IsConnected => _equipmentConnector.EquipmentIsConnected;

    public async Task<ErrorOr<M2MLocationTriggerResponse>> GetLocationTriggerInfo()
    {
        var info = await _equipmentConnector.GetNetmanLocationTriggerInfo();
        if (info.IsError)
        {
            return info.Errors;
        }

        return M2MLocationTriggerMapping.ToLocationTriggerResponse(info.Value);
    }

    public Task<ErrorOr<M2MPublicKeyModel>> GetM2MPublicKey() => _equipmentConnector.GetM2MPublicKey();

    public Task<ErrorOr<Success>> ProcessPlainText(M2MPlainTextModel model) =>
        _equipmentConnector.ProcessM2MPlainTextData(model.Id, model.PlainTextData);

    public Task<ErrorOr<Success>> SendAlreadyEncrypted(M2MAlreadyEncryptedModel model) =>
        _equipmentConnector.SendM2MAlreadyEncryptedData(model.Id, model.EncryptedSessionKey, model.Data);
}
