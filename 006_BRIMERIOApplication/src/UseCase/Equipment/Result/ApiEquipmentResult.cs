using ErrorOr;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.UseCase.Equipment.Result;

/// <summary>
/// Result files uploaded by equipment: stored in the equipment results directory under a new
/// ResultId, and later sent to WelteLin as unassigned results through the equipment connector.
/// </summary>
public class ApiEquipmentResult
{
    private readonly ICyletorEquipmentConnector _equipmentConnector;
    private readonly ISystemPlatform _platform;

    public ApiEquipmentResult(ICyletorEquipmentConnector equipmentConnector, ISystemPlatform platform)
    {
        _equipmentConnector = equipmentConnector;
        _platform = platform;
    }

    public bool IsConnected => _equipmentConnector.EquipmentIsConnected;

    /// <summary>
    /// The file is named ResultId plus the extension of its type, so the type is known again when
    /// the result is sent.
    /// </summary>
    public async Task<ErrorOr<UnassignedUploadResponse>> StoreResult(ResultType resultType, MemoryStream content)
    {
        var resultId = Guid.NewGuid().ToString("N");
        var path = Path.Combine(_platform.ResultsDirectoryEquipment, resultId + Extension(resultType));
        try
        {
            Directory.CreateDirectory(_platform.ResultsDirectoryEquipment);
            await File.WriteAllBytesAsync(path, content.ToArray());
        }
        catch (Exception ex)
        {
            return Error.Failure(description: ex.Message);
        }

        return new UnassignedUploadResponse { ResultId = resultId };
    }

    public async Task<ErrorOr<Success>> SendUnassignedResult(CreateUnassignedResultRequest request)
    {
        // Only a bare ResultId names a stored upload; anything with a path in it finds nothing.
        if (Path.GetFileName(request.ResultId) != request.ResultId)
        {
            return Error.NotFound("General.NotFound", "Result " + request.ResultId + " not found");
        }

        foreach (var resultType in new[] { ResultType.Xml, ResultType.Pdf })
        {
            var path = Path.Combine(_platform.ResultsDirectoryEquipment, request.ResultId + Extension(resultType));
            if (File.Exists(path))
            {
                return await _equipmentConnector.SendUnassignedResult(request.TaskId, resultType,
                    request.LicensePlate ?? string.Empty, request.Vin ?? string.Empty,
                    request.KbaNumber ?? string.Empty, request.BriefResult ?? string.Empty, path);
            }
        }

        return Error.NotFound("General.NotFound", "Result " + request.ResultId + " not found");
    }

    private static string Extension(ResultType resultType) => resultType == ResultType.Pdf ? ".pdf" : ".xml";
}
