using System.Text;
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector;

public partial class CyletorEquipmentConnector
{
    private const int SetpointTimeoutMilliSeconds = 10_000;

    public async Task<ErrorOr<Success>> SendResult(string orderNumber, int position, ResultType resultType, string filePath)
    {
        var orderModel = await _equipmentRepository.EquipmentOrderRepository.GetByIdAsync(orderNumber);
        if (orderModel.IsError)
        {
            return orderModel.Errors.ToErrorOr<Success>();
        }

        var task = await _equipmentRepository.EquipmentOrderRepository.GetPositionAsync(orderNumber, position);
        if (task.IsError)
        {
            return task.Errors.ToErrorOr<Success>();
        }

        var vehicle = await _equipmentRepository.EquipmentVehicleRepository.GetByIdAsync(orderModel.Value.VehicleId);
        if (vehicle.IsError)
        {
            return vehicle.Errors.ToErrorOr<Success>();
        }

        var send = AwnFactory.CreateAwnSend(new AwnFile { FileName = filePath });
        send.Reference.SetIdAndReference(AwnReferenceId.RefOrder, orderNumber);
        send.Reference.LicensePlate = vehicle.Value.LicensePlate;
        send.Reference.VehicleIdentificationNumber = vehicle.Value.Vin;
        send.Reference.KbaNumber = vehicle.Value.KbaNumber;
        send.Pos = position;
        send.Result = task.Value.ResultText;
        send.Operation = AwnOperation.OprUpdate;
        return await SendResultFile(send, task.Value.TaskId, resultType,
            string.IsNullOrEmpty(task.Value.RealLocation) ? null : task.Value.RealLocation);
    }

    public async Task<ErrorOr<Success>> SendUnassignedResult(string taskId, ResultType resultType, string licensePlate,
        string vin, string kbaNumber, string briefResult, string filePath)
    {
        var send = AwnFactory.CreateAwnSend(new AwnFile { FileName = filePath });
        send.Reference.SetIdAndReference(AwnReferenceId.RefVehicleId, licensePlate);
        send.Reference.VehicleIdentificationNumber = vin;
        send.Reference.KbaNumber = kbaNumber;
        send.Result = briefResult;
        send.Operation = AwnOperation.OprUpdate;
        return await SendResultFile(send, taskId, resultType, null);
    }

    /// <summary>
    /// A NETMAN setpoint answer for the VIN (its XML as memory), or NotFound when NETMAN has none.
    /// </summary>
    public async Task<ErrorOr<SetpointModel>> QuerySetpoint(string vin)
    {
        var query = new TaskCompletionSource<IAwnSend>(TaskCreationOptions.RunContinuationsAsynchronously);
        _setpointQueries[vin] = query;
        try
        {
            await _setpointService.DoSimpleQueryAsync(AwnReferenceId.RefSetpoint, vin, AwnDateTime.NotUsed, 0);
            var received = await query.Task.WaitAsync(TimeSpan.FromMilliseconds(SetpointTimeoutMilliSeconds));
            if ((received.Operation != AwnOperation.OprUpdate && received.Operation != AwnOperation.OprEditEnd)
                || received.Data is not IAwnMemory memory)
            {
                _logger.LogDebug("setpoint query for {vin} returned operation {operation}", vin, received.Operation);
                return Error.NotFound("Setpoint.Missing", $"NETMAN has no setpoint for VIN {vin}");
            }

            return new SetpointModel
            {
                Id = vin,
                LicensePlate = received.Reference.LicensePlate,
                LastModified = received.Header.Time.Time,
                XmlContent = Encoding.UTF8.GetString(memory.MemoryData.ToArray())
            };
        }
        catch (Exception ex)
        {
            _logger.LogError("setpoint query for {vin} failed: {ex}", vin, ex.Message);
            return Error.Failure(description: ex.Message);
        }
        finally
        {
            _setpointQueries.TryRemove(new KeyValuePair<string, TaskCompletionSource<IAwnSend>>(vin, query));
        }
    }

    /// <summary>
    /// Sends a result file with a result service of its own whose DId is the task id; a PDF goes out
    /// as AWNTP plus the rest of the task id, since the receivers tell PDFs by that prefix and match
    /// the task by the characters after it.
    /// </summary>
    private async Task<ErrorOr<Success>> SendResultFile(IAwnSend send, string taskId, ResultType resultType, string? resultDLoc)
    {
        var resultDId = resultType == ResultType.Pdf && taskId.Length > 5 ? "AWNTP" + taskId[5..] : taskId;
        var service = _serviceFactory.CreateEquipmentResultService(resultDId, resultDLoc);
        try
        {
            if (!await service.ConnectAsync(CancellationToken.None))
            {
                _logger.LogError("result service {did} could not connect to NETMAN on {NetmanAddress}", resultDId, service.Address);
                return Error.Failure("Result.Connect", "Connection to NETMAN failed");
            }

            await service.LoginAsync(CancellationToken.None);
            _logger.LogDebug("Sending result {ref}/{pos} from {did} into weltelin", send.Reference.ToString(), send.Pos, resultDId);
            await service.SendAsync(send, true);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }
        finally
        {
            await service.LogoutAsync();
            await service.DisconnectAsync();
        }

        return Result.Success;
    }
}
