/*
 * Pushes local owner, vehicle, order and task records to the cloud, reads the cloud's health into
 * the shared Configuration, and applies cloud updates back to local vehicles and tasks. The
 * refresh methods read each repository and send every mapped record through PutAsync, one awaited
 * call at a time: owners first, then vehicles, then each order followed right away by its tasks.
 * UpdateHealthAsync is the only method here that writes Mode, Data, State, Version and Name on
 * Configuration. Task results are downloaded, written as files under the platform's equipment
 * results directory, recorded on the task, and then forwarded to the equipment connector when one
 * is set.
 */
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Enums;
using CoreEnums = BRIMERIO.Core.Enums;

namespace BRIMERIO.Plugins.CloudConnector;

// Avoid comparing 'ErrorOr<Success>' to 'null'; doing so could never be true
#pragma warning disable CS8073

public partial class CloudService : ICloudService, ICloudExport, IDisposable
{
    public class M2MData
    {
        /// <summary>
        /// Starts as a new empty response, so Inventory is non-null unless a caller sets it to
        /// null.
        /// </summary>
        public CloudM2MInventoryResponse Inventory { get; set; } = new();
    }

    /// <summary>
    /// Each PutAsync is awaited before the next one starts, so owners and vehicles are sent before
    /// any order, and each order's tasks follow directly after that order.
    /// </summary>
    private async Task RefreshEquipmentOrderDataAsync()
    {
        _logger.LogDebug("Refreshing owner data");
        foreach (var model in await _repository.EquipmentOwnerRepository.GetAsync())
        {
            await PutAsync(new CloudPutAction(OwnerMapping.ToCloudRequest(model)));
        }

        _logger.LogDebug("Refreshing vehicle data");
        foreach (var model in await _repository.EquipmentVehicleRepository.GetAsync())
        {
            await PutAsync(new CloudPutAction(VehicleMapping.ToCloudRequest(model)));
        }

        _logger.LogDebug("Refreshing order and task data");
        foreach (var order in await _repository.EquipmentOrderRepository.GetAsync())
        {
            await PutAsync(new CloudPutAction(OrderMapping.ToCloudRequest(order)));

            foreach (var task in order.Positions)
            {
                // Each task put carries the parent order.Id, which is how a task is tied to its
                // order; only the dictionary values are sent, not the keys.
                await PutAsync(new CloudPutAction(TaskMapping.ToCloudRequest(task.Value), order.Id));
            }
        }
    }

    /// <summary>
    /// Same sequence and mappings as RefreshEquipmentOrderDataAsync, but the source is the DMS
    /// repositories.
    /// </summary>
    private async Task RefreshDmsOrderDataAsync()
    {
        _logger.LogDebug("Refreshing DMS owner data");
        foreach (var owner in await _dmsRepository.DmsOwnerRepository.GetAsync())
        {
            await PutAsync(new CloudPutAction(OwnerMapping.ToCloudRequest(owner)));
        }

        _logger.LogDebug("Refreshing DMS vehicle data");
        foreach (var vehicle in await _dmsRepository.DmsVehicleRepository.GetAsync())
        {
            await PutAsync(new CloudPutAction(VehicleMapping.ToCloudRequest(vehicle)));
        }

        _logger.LogDebug("Refreshing DMS order and task data");
        foreach (var order in await _dmsRepository.DmsOrderRepository.GetAsync())
        {
            await PutAsync(new CloudPutAction(OrderMapping.ToCloudRequest(order)));

            foreach (var task in order.Positions)
            {
                await PutAsync(new CloudPutAction(TaskMapping.ToCloudRequest(task.Value), order.Id));
            }
        }
    }

    //
    // Helper methods
    //

    public async Task<ErrorOr<Success>> UpdateHealthAsync()
    {
        var r = await _cloudSupport.CheckHealth(Configuration.Url, _httpClient);
        // A failed health call sets State to Outdated, drops the web socket and returns the first
        // error, leaving Mode, Data, Version and Name at their previous values.
        if (r.IsError)
        {
            Configuration.State = CloudState.Outdated;
            _logger.LogDebug("{url}: update health, error '{error}'", Configuration.Url, r.FirstError);
            await DisconnectWebSocket();
            return r.FirstError;
        }

        // Values outside 0 to 2 are only logged; they are still stored in Configuration below.
        if ((int)r.Value.Mode is < 0 or > 2)
        {
            _logger.LogWarning("{url}: CloudMode value {mode} is out of expected range (0-2)", Configuration.Url, (int)r.Value.Mode);
        }

        if ((int)r.Value.Data is < 0 or > 2)
        {
            _logger.LogWarning("{url}: CloudData value {data} is out of expected range (0-2)", Configuration.Url, (int)r.Value.Data);
        }

        Configuration.Data = r.Value.Data;
        Configuration.Mode = r.Value.Mode;
        // A reachable but unhealthy cloud becomes PermanentlyUnavailable, while Outdated only
        // comes from a failed health call.
        Configuration.State = r.Value.IsHealthy ? CloudState.Ok : CloudState.PermanentlyUnavailable;
        Configuration.Version = r.Value.Version;
        Configuration.Name = r.Value.ProviderName;

        _logger.LogDebug("{url} updated health IsHealthy={IsOperational}, Mode={mode}, Data={data}", 
            Configuration.Url, r.Value.IsHealthy, Configuration.Mode, Configuration.Data);

        // This runs after State is set, so the Broadcast plus Offer combination overrides Ok or
        // PermanentlyUnavailable with WrongConfig, yet the method still returns success.
        if (Configuration is { Mode: CloudMode.Broadcast, Data: CloudData.Offer })
        {
            _logger.LogError("{url}: configuration error, Mode={mode}, Data={data} is not supported", Configuration.Url,
                Configuration.Mode, Configuration.Data);
            Configuration.State = CloudState.WrongConfig;
        }

        return Result.Success;
    }

    /// <summary>
    /// Loads the local vehicle by the cloud id, merges the cloud data into it, saves it, and then
    /// notifies the equipment connector.
    /// </summary>
    private async Task<ErrorOr<Success>> UpdateVehicle(CloudVehicleResponse vehicle)
    {
        if (string.IsNullOrEmpty(vehicle.Id))
        {
            _logger.LogError("Vehicle id is empty or missing");
            return Error.Validation(description: "Vehicle id is empty or missing");
        }

        var model = await _repository.EquipmentVehicleRepository.GetByIdAsync(vehicle.Id);
        if (model.IsError)
        {
            _logger.LogError(model.FirstError.Description);
            return model.FirstError;
        }

        await UpdateVehicleData(model.Value, vehicle);

        var r = await _repository.EquipmentVehicleRepository.UpdateAsync(model.Value);
        if (r.IsError)
        {
            _logger.LogError(r.FirstError.Description);
            return r.FirstError;
        }

        // The repository update has already been saved at this point, so a missing connector
        // returns an error even though the local vehicle has changed.
        if (_equipmentConnector is null)
        {
            _logger.LogError("EquipmentConnector is not available!");
            return Error.Unexpected("General.Unexpected", "EquipmentConnector is not available!");
        }

        r = await _equipmentConnector.UpdateVehicle(vehicle.Id);
        if (r.IsError)
        {
            _logger.LogError(r.FirstError.Description);
            return r.FirstError;
        }

        _logger.LogInformation("Successfully updated vehicle {vehicleId}", vehicle.Id);

        return Result.Success;
    }

    /// <summary>
    /// Task result handler
    /// </summary>
    /// <param name="task">Task record that should be updated</param>
    /// <param name="response">Partial update from the cloud</param>
    /// <param name="orderNumber">Order number for target task</param>
    private async Task<ErrorOr<Success>> UpdateTaskOnReceiveResult(TaskModel task, CloudTaskResponse response, string orderNumber)
    {
        // LastModified and RealEndTime both take the local receive time, not a time from the
        // response.
        task.LastModified = DateTime.Now;
        // The numeric values are cast straight to the core enums with no range check.
        task.ResultCode = (CoreEnums.ResultCode)response.ResultCode;
        task.ResultText = response.ResultText;
        
        task.RealEndTime = DateTime.Now;
        task.RealOperator = response.RealOperator;
        task.RealOperatorCode = response.RealOperatorCode;
        
        task.ItemUnit = (CoreEnums.ItemUnit)response.ItemUnit;
        task.ActualAmount = response.ActualAmount;
        task.ItemNumber = response.ItemNumber;
        task.ExpertiseNumber = response.ExpertiseNumber;
        task.ExpertsName = response.ExpertsName;
        
        // Results whose ResultId is already on the task are skipped, so a repeated update does not
        // download them again. The first failing result ends the loop, but results added in
        // earlier passes stay in task.Results and their files stay on disk.
        foreach (var result in response.Results)
        {
            if (task.Results.FirstOrDefault(r => r.ResultId == result.ResultId) != null)
            {
                _logger.LogDebug("Result '{resultId}' for task {orderNumber}/{pos} already exists", 
                    result.ResultId, orderNumber, task.Position);
                continue;
            }
            
            if (string.IsNullOrEmpty(result.ResultUrl))
            {
                return Error.Failure(description: $"{nameof(result.ResultUrl)} is empty");
            }
            
            if (string.IsNullOrEmpty(result.ResultId))
            {
                return Error.Failure(description: $"{nameof(result.ResultId)} is empty");
            }
            
            var rawData = await GetRawResult(result.ResultUrl);
            if (rawData.IsError)
            {
                _logger.LogError(rawData.FirstError.Description);
                return rawData.FirstError;
            }

            // The name is the ResultId plus the lower-cased enum name of the result type; for
            // example, id "r1" and a type named Xml give "r1.xml".
            var fileName = $"{result.ResultId}.{result.ResultType.ToString().ToLower()}";
            var path = Path.Combine(_platform.ResultsDirectoryEquipment, fileName);
            // ResultId comes from the cloud and may contain separators or ".."; such names are
            // rejected here. This check runs after the download, so the data has already been
            // fetched.
            if (!IsInsideDirectory(_platform.ResultsDirectoryEquipment, path))
            {
                return Error.Failure(description: $"{nameof(result.ResultId)} is not a valid file name");
            }
            
            await File.WriteAllBytesAsync(path, rawData.Value);
            
            _logger.LogDebug("Result data for task {orderNumber}/{pos} written to {path}", 
                orderNumber, task.Position, path);
            
            task.Results.Add(new ResultModel
            {
                Id = result.Id,
                BriefResult = result.BriefResult,
                Received = DateTime.Now,
                ResultType = (CoreEnums.ResultType)result.ResultType,
                FileName = fileName,
                ResultId = result.ResultId,
            });

            // A connector failure is only logged; the result stays recorded and the loop goes on.
            if (_equipmentConnector is not null)
            {
                var r = await _equipmentConnector.SendResult(orderNumber, task.Position, (CoreEnums.ResultType)result.ResultType, path);
                
                if (r.IsError)
                {
                    _logger.LogError(r.FirstError.Description);
                }
            }
        }
        
        return Result.Success;
    }

    /// <summary>
    /// Worked examples with directory "/data/res": "/data/res/r1.xml" gives relative "r1.xml" and
    /// returns true; "/data/res/../x.xml" gives "../x.xml" and returns false; the directory itself
    /// gives "." and returns false. An empty directory resolves to the current directory.
    /// GetRelativePath returns a rooted path when there is no common root, such as a different
    /// drive, and that case is rejected too.
    /// </summary>
    private static bool IsInsideDirectory(string directory, string path)
    {
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
        var relative = Path.GetRelativePath(basePath, Path.GetFullPath(path));
        return relative != "." && relative != ".." && !Path.IsPathRooted(relative)
               && !relative.StartsWith(".." + Path.DirectorySeparatorChar)
               && !relative.StartsWith(".." + Path.AltDirectorySeparatorChar);
    }
}
