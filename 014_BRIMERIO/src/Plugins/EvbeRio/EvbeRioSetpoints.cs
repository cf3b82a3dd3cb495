/*
 * Sends a stored setpoint to WelteLin, or deletes it there, keyed by VIN on the setpoint service.
 * Both messages carry fixed header ids and the stored LastModified as their time. Both return the
 * repository error without sending when the VIN has no stored setpoint.
 */
using AxoNet.AwnCore;
using ErrorOr;
using Microsoft.Extensions.Logging;
using System.Text;

namespace BRIMERIO.Plugins.EvbeRio;

public partial class EvbeRio
{
    public async Task<ErrorOr<Updated>> UpdateAwnSetpoint(string vin)
    {
        var result = await _dmsRepository.DmsSetpointRepository.GetByIdAsync(vin);
        if (result.IsError)
        {
            return result.Errors.ToErrorOr<Updated>();
        }

        var send = AwnFactory.CreateAwnSend();
        send.Reference.SetIdAndReference(AwnReferenceId.RefSetpoint, vin);
        send.Operation = AwnOperation.OprUpdate;
        send.Pos = 0;
        send.Header.DId = "AWNDXEM000";
        send.Header.DLoc = "NGID___DMS";
        send.Header.Time = new AwnDateTime(result.Value.LastModified);
        // The XML content travels as UTF-8 bytes in an AWN memory object; the stream is disposed
        // when the method ends, after the send.
        var xmlBytes = Encoding.UTF8.GetBytes(result.Value.XmlContent);
        await using var memoryStream = new MemoryStream(xmlBytes);
        send.Data = AwnFactory.CreateAwnMemory(memoryStream);
        try
        {
            _logger.LogDebug("Sending setpoint data for VIN {vin} as blob into weltelin", vin);
            // A send exception is logged and returned as a Failure carrying its message.
            await _setpointService.SendAsync(send, true);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }

        return Result.Updated;
    }

    public async Task<ErrorOr<Deleted>> DeleteAwnSetpoint(string vin)
    {
        var result = await _dmsRepository.DmsSetpointRepository.GetByIdAsync(vin);
        if (result.IsError)
        {
            return result.Errors.ToErrorOr<Deleted>();
        }

        var send = AwnFactory.CreateAwnSend();
        send.Reference.SetIdAndReference(AwnReferenceId.RefSetpoint, vin);
        // The delete carries no data, only the reference, position 0 and the header.
        send.Operation = AwnOperation.OprDelete;
        send.Pos = 0;
        send.Header.DId = "AWNDXEM000";
        send.Header.DLoc = "NGID___DMS";
        send.Header.Time = new AwnDateTime(result.Value.LastModified);
        try
        {
            _logger.LogDebug("Deleting setpoint data for VIN {vin} from weltelin", vin);
            await _setpointService.SendAsync(send, true);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }
        return Result.Deleted;
    }
}
