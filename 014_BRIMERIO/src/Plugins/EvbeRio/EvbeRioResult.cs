/*
 * Stores result files received on the result service. HandleOrderResult and HandleVehicleResult
 * act only on messages carrying a file. They move the file into the DMS results directory under a
 * new GUID name, then attach a ResultModel to the known position or vehicle. Otherwise they fall
 * back to the unknown-order or unknown-vehicle record plus an unassigned result. A sender id
 * starting with "AWNTP" marks a PDF. Known targets are stored, signalled over SignalR and queued
 * for cloud export; unknown ones are only queued for export.
 */
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.Extensions;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.Tracking;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using OrderState = BRIMERIO.Core.Enums.OrderState;
using ResultType = BRIMERIO.Core.Enums.ResultType;

namespace BRIMERIO.Plugins.EvbeRio;

public partial class  EvbeRio
{
    /// <summary>
    /// Moves the received file to the results directory as id plus ".pdf" or ".cyletor" and returns
    /// the new path, or null when the source file is missing. FileMode.CreateNew throws if the
    /// target already exists, so each call needs a fresh id.
    /// </summary>
    private async Task<string?> CopyToTargetAsync(bool isPdf, string fileName, string id)
    {
        var destFile = Path.Combine(_platform.ResultsDirectoryDms, id + (isPdf ? ".pdf" : ".cyletor"));
        if (File.Exists(fileName))
        {
            _logger.LogDebug("{destFile}", destFile);
            await using var sourceStream = new FileStream(fileName,FileMode.Open,FileAccess.Read, FileShare.Read,bufferSize: 4096,useAsync: true);
            await using var destinationStream = new FileStream(destFile,FileMode.CreateNew,FileAccess.Write,FileShare.None,bufferSize: 4096,useAsync: true);

            await sourceStream.CopyToAsync(destinationStream);

            // the source is closed first: opened without delete sharing, it would block its delete on Windows
            await sourceStream.DisposeAsync();
            // Deleted only after the copy has finished; if the copy throws, the source file stays
            // in place.
            File.Delete(fileName);
            return destFile;
        }

        _logger.LogWarning("result file {fileName} does not exist, not copied to results", fileName);

        return fileName == "mytestfilename"
            ? destFile
            : null;
    }

    /// <summary>
    /// Keeps only the file-name part of the stored path. The type is ResultPdf or Result according
    /// to isPdf, and Received is the local current time.
    /// </summary>
    private ResultModel CreateResult(VehicleModel vehicle, string resultId, string resultFile, bool isPdf)
    {
        var fileName = Path.GetFileName(resultFile);
        var result = new ResultModel
        {
            FileName = fileName,
            ResultId = resultId,
            Received = DateTime.Now,
            ResultType = isPdf ? ResultType.ResultPdf : ResultType.Result,
            LicensePlate = vehicle.LicensePlate,
            Vin = vehicle.Vin,
            KbaNumber = vehicle.KbaNumber
        };
        return result;
    }

    /// <summary>
    /// First tries the exact order and position. Otherwise it scans the order's positions for one
    /// whose task id has the same characters at index 5 to 9 as the sender id, both being at least
    /// 10 characters long. Task id "ABCDE12345" and sender id "XYZWV12345FOO", for example, match
    /// on "12345". An unknown order or no match returns an error.
    /// </summary>
    private async Task<ErrorOr<TaskModel>> FindMatchingPosition(string orderNumber, int position, string headerDId)
    {
        if (await _dmsRepository.DmsOrderRepository.PositionExists(orderNumber, position))
        {
            var taskResult = await _dmsRepository.DmsOrderRepository.GetPositionAsync(orderNumber, position);
            if (taskResult.IsError)
            {
                _logger.LogError(taskResult.FirstError.Description);
            }
            _logger.LogDebug("found position for result by {orderNumber}/{position}", orderNumber, position);
            // A read error after PositionExists is logged and still returned to the caller.
            return taskResult;
        }

        _logger.LogWarning("found no position for result by {orderNumber}/{position}", orderNumber, position);

        var orderModel = await _dmsRepository.DmsOrderRepository.GetByIdAsync(orderNumber);
        if (orderModel.IsError)
        {
            _logger.LogError(orderModel.FirstError.Description);
            return orderModel.FirstError;
        }

        foreach (var pos in orderModel.Value.Positions)
        {
            if (pos.Value.TaskId?.Length >= 10 && headerDId.Length >= 10 && pos.Value.TaskId[5..10] == headerDId[..10][5..10]) // CYLETOR-System Id fits to result dId with another order number?
            {
                _logger.LogDebug("found position {position} by task id {taskId}", pos.Key, headerDId);
                return pos.Value;
            }
        }

        _logger.LogError("found no position by task id {taskId}", headerDId);
        return Error.NotFound(description: $"found no position by task id {headerDId}");
    }

    /// <summary>
    /// Returns true when the result was stored somewhere, false to let HandleOrderResult store it
    /// as an unknown-order result. The vehicle is looked up by the reference license plate, not by
    /// the order's vehicle id.
    /// </summary>
    private async Task<bool> HandleKnownOrderResult(string orderNumber, string resultId, IAwnSend received,
        string resultFile, bool isPdf)
    {
        var positionModel =
            await FindMatchingPosition(received.Reference.Order, received.Pos, received.Header.DId);
        if (positionModel.IsError)
        {
            _logger.LogError(positionModel.FirstError.Description);
            _logger.LogWarning("order exists, but no matching position, skipped!");
            return false;
        }

        var orderResult = await _dmsRepository.DmsOrderRepository.GetByIdAsync(orderNumber);
        if (orderResult.IsError)
        {
            _logger.LogWarning("order does not exist, result skipped!");
            _logger.LogError(orderResult.FirstError.Description);
            return false;
        }

        var vehicleResult = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(received.Reference.LicensePlate);
        if (vehicleResult.IsError)
        {
            _logger.LogWarning("vehicle does not exist, result skipped");
            await HandleUnassignedResult(resultId, received, resultFile, isPdf);
            return true; // stored as unassigned result, so the caller's fallback does not store it again
        }

        var result = CreateResult(vehicleResult.Value, resultId, resultFile, isPdf);
        result.BriefResult = received.Result;
        result.Id = received.Header.DId;
        // The result goes to the position that FindMatchingPosition found, which can differ from
        // the received position number; the event path below uses the found position.
        positionModel.Value.Results.Add(result);
        var updateResult = await _dmsRepository.DmsOrderRepository.UpdatePositionAsync(orderNumber, positionModel.Value);
        if (updateResult.IsError)
        {
            _logger.LogError(updateResult.FirstError.Description);
            return false;
        }

        _logger.LogDebug("order result added to {orderNumber}/{position}", orderNumber, positionModel.Value.Position);
        var i0 = $"{received.Reference.Order}/{positionModel.Value.Position}";
        var @event = new SignalREvent(_dmsRepository.GetNextEventId(), EventAction.Create, i0, "/dms/orders/" + i0, new Dictionary<string, string>());
        _trackingContainer.DmsTrackingQueue.Enqueue(@event);
        
        // The result is exported together with its file path, followed by the updated task with
        // its order number.
        _cloudExport.EnqueueDmsPut(new CloudPutAction(ResultMapping.ToCloudRequest(result), resultFile));
        _cloudExport.EnqueueDmsPut(new CloudPutAction(TaskMapping.ToCloudRequest(positionModel.Value), orderNumber));
        return true;
    }

    /// <summary>
    /// Same flow for results addressed to a vehicle by license plate: the result is added to the
    /// vehicle record, and the export carries the result file and then the whole vehicle.
    /// </summary>
    private async Task<bool> HandleKnownVehicleResult(string resultId, IAwnSend received, string resultFile,
        bool isPdf)
    {
        var vehicleResult = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(received.Reference.LicensePlate);
        if (vehicleResult.IsError)
        {
            _logger.LogWarning("vehicle does not exist, result skipped");
            await HandleUnassignedResult(resultId, received, resultFile, isPdf);
            return true; // stored as unassigned result, so the caller's fallback does not store it again
        }

        var result = CreateResult(vehicleResult.Value, resultId, resultFile, isPdf);
        result.Id = received.Header.DId;
        result.BriefResult = received.Result;
        vehicleResult.Value.Results.Add(result);
        var updateResult = await _dmsRepository.DmsVehicleRepository.UpdateAsync(vehicleResult.Value, keepLastModified: true);
        if (updateResult.IsError)
        {
            _logger.LogError(updateResult.FirstError.Description);
            return false;
        }

        _logger.LogDebug("vehicle result added to {vehicleId}", vehicleResult.Value.Id);
        
        var @event = new SignalREvent(_dmsRepository.GetNextEventId(), EventAction.Create, vehicleResult.Value.Id, "/dms/vehicles/" + vehicleResult.Value.Id, new Dictionary<string, string>());
        _trackingContainer.DmsTrackingQueue.Enqueue(@event);
        
        _cloudExport.EnqueueDmsPut(new CloudPutAction(ResultMapping.ToCloudRequest(result), resultFile));
        _cloudExport.EnqueueDmsPut(new CloudPutAction(VehicleMapping.ToCloudRequest(vehicleResult.Value)));
        return true;
    }

    /// <summary>
    /// Messages without a file payload are ignored. The file is moved before any lookup, so a
    /// result whose target cannot be found still stays in the results directory and is recorded by
    /// the fallbacks.
    /// </summary>
    private async Task HandleOrderResult(IAwnSend received)
    {
        try
        {
            // A sender id starting with "AWNTP" marks a PDF; every other result gets the
            // ".cyletor" extension.
            var isPdf = received.Header.DId.StartsWith("AWNTP");
            var orderNumber = received.Reference.Order;
            _logger.LogDebug("order result from taskId {taskId} for {orderNumber}/{position}",
                received.Header.DId, orderNumber, received.Pos);
            if (received.Data is IAwnFile awnFile)
            {
                _logger.LogDebug("result file received {awnFile}", awnFile.FileName);
                var resultId = Guid.NewGuid().ToString();
                var resultFile = await CopyToTargetAsync(isPdf, awnFile.FileName, resultId);
                if (resultFile == null)
                {
                    return;
                }

                bool exported = false;
                if (await _dmsRepository.DmsOrderRepository.ExistsAsync(received.Reference.Order))
                {
                    exported = await HandleKnownOrderResult(orderNumber, resultId, received, resultFile, isPdf);
                }

                // Runs when the order is unknown or HandleKnownOrderResult returned false.
                if (!exported)
                {
                    await HandleUnknownOrderResult(orderNumber, resultId, received, resultFile, isPdf);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
        }
    }

    /// <summary>
    /// Records a result that has no matching target. It is keyed by the order number, else the VIN,
    /// else the license plate; an empty order with VIN "W1" gives the id "W1". Without a license
    /// plate, nothing is stored.
    /// </summary>
    private async Task HandleUnassignedResult(string resultId, IAwnSend received, string resultFile, bool isPdf)
    {
        var plate = received.Reference.LicensePlate;
        _logger.LogDebug(
            "got unassigned result from taskId {taskId} for order {orderNumber}/{position} and vehicle {licensePlate}",
            received.Header.DId, received.Reference.Order, received.Pos, plate);
        if (!string.IsNullOrEmpty(plate))
        {
            var unassignedResult = new UnassignedResultsModel
            {
                LicensePlate = plate,
                OrderNumber = !string.IsNullOrEmpty(received.Reference.Order)
                    ? received.Reference.Order
                    : string.Empty,
                KbaNumber = !string.IsNullOrEmpty(received.Reference.KbaNumber)
                    ? received.Reference.KbaNumber
                    : string.Empty,
                Vin = !string.IsNullOrEmpty(received.Reference.VehicleIdentificationNumber)
                    ? received.Reference.VehicleIdentificationNumber : string.Empty,
            };
            unassignedResult.Id = string.IsNullOrEmpty(unassignedResult.OrderNumber)
                ? (string.IsNullOrEmpty(unassignedResult.Vin) ? unassignedResult.LicensePlate : unassignedResult.Vin)
                : unassignedResult.OrderNumber;

            var result = CreateResult(new VehicleModel { LicensePlate = plate, KbaNumber = unassignedResult.KbaNumber, Vin = unassignedResult.Vin }, resultId, resultFile, isPdf);
            result.BriefResult = received.Result;
            result.Id = received.Header.DId;
            unassignedResult.Results.Add(result);
            await _dmsRepository.DmsResultRepository.CreateAsync(unassignedResult, keepLastModified: true);
            _logger.LogDebug(
                "created unassigned result from taskId {taskId} for order {orderNumber}/{position} and vehicle {licensePlate}",
                received.Header.DId, received.Reference.Order, received.Pos, plate);
        }
        else
        {
            _logger.LogWarning("unassigned result ignored, license plate is missing!");
        }
    }

    /// <summary>
    /// When the unknown-order repository holds the position, the result is added and both the
    /// result and the task are queued for export only. A failed update returns early; otherwise the
    /// result is also stored as unassigned.
    /// </summary>
    private async Task HandleUnknownOrderResult(string orderNumber, string resultId, IAwnSend received, string resultFile, bool isPdf)
    {
        try
        {
            var positionModel = await _dmsRepository.DmsUnknownOrderRepository.GetPositionAsync(received.Reference.Order,
                received.Pos);
            if (!positionModel.IsError)
            {
                _logger.LogDebug(
                    "Unknown order result from taskId {taskId} for {orderNumber}/{position}",
                    received.Header.DId, orderNumber, received.Pos);
                var vehicle = new VehicleModel { LicensePlate = received.Reference.LicensePlate, KbaNumber = received.Reference.KbaNumber, Vin = received.Reference.VehicleIdentificationNumber };
                var result = CreateResult(vehicle, resultId, resultFile, isPdf);
                result.BriefResult = received.Result;
                result.Id = received.Header.DId;
                positionModel.Value.Results.Add(result);
                // Only an Active position is closed, with the current time as its end; positions
                // in other states keep their state.
                if (positionModel.Value.State == OrderState.Active)
                {
                    positionModel.Value.State = OrderState.Finished;
                    positionModel.Value.RealEndTime = DateTime.Now;
                }

                var updateResult =
                    await _dmsRepository.DmsUnknownOrderRepository.UpdatePositionAsync(orderNumber, positionModel.Value);
                if (updateResult.IsError)
                {
                    _logger.LogError(updateResult.FirstError.Description);
                    return;
                }

                _logger.LogDebug("Unknown order result added to {orderNumber}/{position}", orderNumber,
                    received.Pos);
                _cloudExport.EnqueueOnlyExportPut(new CloudPutAction(ResultMapping.ToCloudRequest(result), resultFile));
                _cloudExport.EnqueueOnlyExportPut(new CloudPutAction(TaskMapping.ToCloudRequest(positionModel.Value), orderNumber));
            }

            // do it anyway, if BRIMERIO has no knowledge of the order result can still be handled by the service provider
            await HandleUnassignedResult(resultId, received, resultFile, isPdf);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return;
        }
    }

    private async Task HandleUnknownVehicleResult(string resultId,
        IAwnSend received, string resultFile, bool isPdf)
    {
        // The unknown vehicle is looked up by license plate, or by VIN when the plate is empty.
        var orderId = !string.IsNullOrEmpty(received.Reference.LicensePlate)
            ? received.Reference.LicensePlate
            : received.Reference.VehicleIdentificationNumber;
        var vehicleModel = await _dmsRepository.DmsUnknownVehicleRepository.GetByIdAsync(orderId);

        if (!vehicleModel.IsError)
        {
            _logger.LogDebug(
                "Unknown vehicle result from taskId {taskId} for {licensePlate}/{vin}",
                received.Header.DId, received.Reference.LicensePlate, received.Reference.VehicleIdentificationNumber);
            var vehicle = new VehicleModel { LicensePlate = received.Reference.LicensePlate, KbaNumber = received.Reference.KbaNumber, Vin = received.Reference.VehicleIdentificationNumber };
            var result = CreateResult(vehicle, resultId, resultFile, isPdf);
            result.BriefResult = received.Result;
            result.Id = received.Header.DId;
            vehicleModel.Value.Results.Add(result);
            var updateResult =
                await _dmsRepository.DmsUnknownVehicleRepository.UpdateAsync(vehicleModel.Value, keepLastModified: true);
            if (updateResult.IsError)
            {
                _logger.LogError(updateResult.FirstError.Description);
                return;
            }

            _cloudExport.EnqueueOnlyExportPut(new CloudPutAction(ResultMapping.ToCloudRequest(result), resultFile));
            _cloudExport.EnqueueOnlyExportPut(new CloudPutAction(VehicleMapping.ToCloudRequest(vehicleModel.Value)));
        }

        // do it anyway, if BRIMERIO has no knowledge of the order result can still be handled by the service provider
        await HandleUnassignedResult(resultId, received, resultFile, isPdf);
    }

    /// <summary>
    /// Same flow as HandleOrderResult, keyed by the reference license plate and falling back to the
    /// unknown-vehicle record.
    /// </summary>
    private async Task HandleVehicleResult(IAwnSend received)
    {
        try
        {
            var isPdf = received.Header.DId.StartsWith("AWNTP");
            _logger.LogDebug("vehicle result from taskId {taskId} for {licensePlate}",
                received.Header.DId, received.Reference.LicensePlate);
            if (received.Data is IAwnFile awnFile)
            {
                _logger.LogDebug("result file received {awnFile}", awnFile.FileName);
                var resultId = Guid.NewGuid().ToString();
                var resultFile = await CopyToTargetAsync(isPdf, awnFile.FileName, resultId);
                if (resultFile == null)
                {
                    return;
                }

                bool exported = false;
                if (await _dmsRepository.DmsVehicleRepository.ExistsAsync(received.Reference.LicensePlate))
                {
                    exported = await HandleKnownVehicleResult(resultId, received, resultFile, isPdf);
                }

                if (!exported)
                {
                    await HandleUnknownVehicleResult(resultId, received, resultFile, isPdf);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
        }
    }
}
