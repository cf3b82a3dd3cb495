using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using ErrorOr;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Application.Validation;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using TaskModel = BRIMERIO.Core.Domain.TaskModel;
using VehicleModel = BRIMERIO.Core.Domain.VehicleModel;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Cloud.Response;


namespace BRIMERIO.Plugins.CloudConnector;

public partial class CloudService: ICloudService
{
    /// <summary>
    /// Updates an existing vehicle in the local DMS repository with the incoming data
    /// and lets the workshop connector know about the change.
    /// </summary>
    /// <param name="existing">The vehicle currently stored in the repository.</param>
    /// <param name="incoming">The vehicle data received from the cloud, which may contain new or updated information.</param>
    /// <returns>
    /// A task representing the asynchronous operation. The task result contains an <see cref="ErrorOr{T}"/> object,
    /// indicating either a successful update or an error if the operation failed.
    /// </returns>
    private async Task<ErrorOr<Success>> HandleUpdateVehicleCoreAsync(VehicleModel existing, VehicleModel incoming)
    {
        // Every field except the identity is taken from incoming. Id is never assigned, so the
        // update targets the stored record. A property added to VehicleModel must also be copied
        // here, or it keeps its stored value. Each assignment is unconditional, so a null or
        // default value in incoming overwrites the stored one.
        VehicleModel vehicle = existing;
        vehicle.LastModified = incoming.LastModified;
        vehicle.OwnerId = incoming.OwnerId;
        vehicle.LicensePlate = incoming.LicensePlate;
        vehicle.Vin = incoming.Vin;
        vehicle.KbaNumber = incoming.KbaNumber;
        vehicle.Manufacturer = incoming.Manufacturer;
        vehicle.Model = incoming.Model;
        vehicle.Mileage = incoming.Mileage;
        vehicle.LastVisitDate = incoming.LastVisitDate;
        vehicle.Volume = incoming.Volume;
        vehicle.Power = incoming.Power;
        vehicle.Fuel = incoming.Fuel;
        vehicle.HasCatalyst = incoming.HasCatalyst;
        vehicle.HasTurboCharger = incoming.HasTurboCharger;
        vehicle.MaxRpm = incoming.MaxRpm;
        vehicle.MotorCode = incoming.MotorCode;
        vehicle.IgnitionSystem = incoming.IgnitionSystem;
        vehicle.GearCode = incoming.GearCode;
        vehicle.DateOfFirstRegistration = incoming.DateOfFirstRegistration;
        vehicle.DateOfLastRegistration = incoming.DateOfLastRegistration;
        vehicle.FirstYearOfProduction = incoming.FirstYearOfProduction;
        vehicle.LastYearOfProduction = incoming.LastYearOfProduction;
        vehicle.Weight = incoming.Weight;
        vehicle.BrakingSystem = incoming.BrakingSystem;
        vehicle.ServiceBrake = incoming.ServiceBrake;
        vehicle.SecondaryBrake = incoming.SecondaryBrake;
        vehicle.ParkingBrake = incoming.ParkingBrake;
        vehicle.ParkingBrakeControl = incoming.ParkingBrakeControl;
        vehicle.ParkingBrakeAxle = incoming.ParkingBrakeAxle;
        vehicle.HasFourWheelDrive = incoming.HasFourWheelDrive;
        vehicle.NoiseTestRpm = incoming.NoiseTestRpm;
        vehicle.NoiseLevel = incoming.NoiseLevel;
        vehicle.Tyres = incoming.Tyres;
        vehicle.Symptoms = incoming.Symptoms;
        vehicle.Category = incoming.Category;
        vehicle.EmissionKey = incoming.EmissionKey;
        vehicle.TypeKey = incoming.TypeKey;
        vehicle.TecDocKey = incoming.TecDocKey;
        vehicle.CountryId = incoming.CountryId;
        vehicle.VerbalDescription = incoming.VerbalDescription;
        vehicle.HasDieselEdc = incoming.HasDieselEdc;
        vehicle.MaxPermissibleWeight = incoming.MaxPermissibleWeight;
        vehicle.TechnicalPermissibleWeight = incoming.TechnicalPermissibleWeight;
        vehicle.TrailingLoad = incoming.TrailingLoad;
        vehicle.WeightUnit = incoming.WeightUnit;
        vehicle.NumberOfExhaustTracts = incoming.NumberOfExhaustTracts;
        vehicle.VehicleUse = incoming.VehicleUse;
        vehicle.MotorIdentificationNumber = incoming.MotorIdentificationNumber;
        vehicle.YearOfConstruction = incoming.YearOfConstruction;
        vehicle.NumberOfAxles = incoming.NumberOfAxles;
        vehicle.Transmission = incoming.Transmission;
        vehicle.GovernmentId = incoming.GovernmentId;
        vehicle.OemKey1 = incoming.OemKey1;
        vehicle.OemProvider1 = incoming.OemProvider1;
        vehicle.OemKey2 = incoming.OemKey2;
        vehicle.OemProvider2 = incoming.OemProvider2;
        vehicle.OemKey3 = incoming.OemKey3;
        vehicle.OemProvider3 = incoming.OemProvider3;
        vehicle.Location = incoming.Location;
        vehicle.Color = incoming.Color;
        vehicle.FleetNumber = incoming.FleetNumber;
        vehicle.DateOfDeRegistration = incoming.DateOfDeRegistration;
        vehicle.IsRegistered = incoming.IsRegistered;
        vehicle.HasEmissionKey = incoming.HasEmissionKey;
        vehicle.NominalEngineSpeed = incoming.NominalEngineSpeed;
        
        // Update to current repository
        var res = await _dmsRepository.DmsVehicleRepository.UpdateAsync(vehicle, false);
        if (res.IsError)
        {
            _logger.LogError("Failed to update vehicle '{vehicleId}': {error}", vehicle.Id, res.FirstError.Description);
            return Error.Failure(description: $"Failed to update vehicle '{vehicle.Id}'");
        }
        
        // Instruct the workshop.Net to update vehicle
        if (_dmsConnector is not null)
        {
            // The outcome of this call is not inspected, so the method reports success whenever
            // the repository update succeeded.
            await _dmsConnector.UpdateAwnVehicle(vehicle.Id);
        }
        
        // log and return
        _logger.LogInformation("Successfully updated vehicle {vehicleId}",  vehicle.Id);
        return Result.Success;
    }
    
    /// <summary>
    /// Aborts a task/position in the order.
    /// </summary>
    /// <param name="orderNumber">The Number of the Order</param>
    /// <param name="position">The position of the task in the order</param>
    /// <param name="abortedTask">The aborted task which is used to update the finished task to the repository</param>
    /// <returns>The pre-check result and the result of the task finish</returns>
    private async Task<ErrorOr<Success>> AbortTask(string orderNumber, int position, CloudTaskResponse abortedTask)
    {
        // Order of steps: load, pre-check, write the Aborted state, then tell the device. The
        // repository is written before the connector check, so when the connector is missing or
        // refuses, the method returns an error with the task already stored as Aborted.
        var task = await GetTaskFromRepository(orderNumber, position);
        if (task.IsError)
        {
            _logger.LogError(task.FirstError.Description);
            return task.FirstError;
        }

        // perform checks before updating and printing
        var preCheckResult = TaskChangeValidation.PreChecksInActiveState(task.Value, abortedTask.RealLocation, 
            abortedTask.Id, abortedTask.State.ToString());
        if (preCheckResult.IsError)
        {
            _logger.LogError(preCheckResult.FirstError.Description);
            return preCheckResult.FirstError;
        }
        
        //prepare for update to repo
        task.Value.State = BRIMERIO.Core.Enums.OrderState.Aborted;
        // Local time is used, not UTC. The two DateTime.Now reads can differ by a few ticks, so
        // LastModified and RealEndTime are not guaranteed to be equal.
        task.Value.LastModified = DateTime.Now;
        // An abort stores ResultCode.Default, while a finish stores Done. Only the result code and
        // the final state tell the two outcomes apart in the repository.
        task.Value.ResultCode = BRIMERIO.Core.Enums.ResultCode.Default;
        task.Value.ResultText = abortedTask.ResultText;
        // RealEndTime is set on abort as well, so a set end time does not by itself mean the task
        // finished.
        task.Value.RealEndTime = DateTime.Now;
        
        // Update to current repository
        _logger.LogInformation("Aborting task {orderNumber}/{position}", orderNumber, position);
        // The position is written back under the given order number. If the update fails, the
        // device is never contacted.
        var res = await _repository.EquipmentOrderRepository.UpdatePositionAsync(orderNumber, task.Value);
        if (res.IsError)
        {
            _logger.LogError(res.FirstError.Description);
            return res.FirstError;
        }
        
        // Let the device abort the task
        if (_equipmentConnector is null)
        {
            _logger.LogError("EquipmentConnector not available!");
            return Error.Unexpected(description: "EquipmentConnector is not available!");
        }
        
        // The pre-check variable is reused for the device result, so from here on an error comes
        // from the equipment connector, not from validation.
        preCheckResult = await _equipmentConnector.AbortTask(orderNumber, position);
        if (preCheckResult.IsError)
        {
            _logger.LogError(preCheckResult.FirstError.Description);
            return preCheckResult.FirstError;
        }
        
        _logger.LogDebug("Task aborted successfully");
        return Result.Success;
    }

    /// <summary>
    /// Ends a task/position in the order
    /// </summary>
    /// <param name="orderNumber"></param>
    /// <param name="response"></param>
    /// <param name="task"></param>
    /// <returns>The error when the pre-check of the task didn't work</returns>
    private async Task<ErrorOr<Success>> EndTaskUpdate(string orderNumber, CloudTaskResponse response, TaskModel task)
    {
        // perform checks before updating and printing in msg Box
        var preCheckResult = TaskChangeValidation.PreChecksInActiveState(task, response.RealLocation, response.Id, 
            response.State.ToString());
        if (preCheckResult.IsError)
        {
            _logger.LogError(preCheckResult.FirstError.Description);
            return preCheckResult.FirstError;
        }
        
        // Ending only pauses the task. No result code, result text or end time is written, so the
        // position can be started again later. Finishing sets all of these.
        task.State = OrderState.Paused;
        task.LastModified = DateTime.Now;

        // The position comes from response.Position, not from a separate argument. The task is
        // supplied by the caller and not reloaded here, so the caller must pass the record that
        // matches this order and index.
        _logger.LogInformation("Ending task for order {orderNumber}/{position}", orderNumber, response.Position);
        var res = await _repository.EquipmentOrderRepository.UpdatePositionAsync(orderNumber, task);
        if (res.IsError)
        {
            _logger.LogError(res.FirstError.Description);
            return res.FirstError;
        }
        
        // As in AbortTask, the paused state is already stored when this check fails.
        if (_equipmentConnector is null)
        {
            _logger.LogError("EquipmentConnector not available!");
            return Error.Unexpected(description: "EquipmentConnector is not available!");
        }
        
        // The same deactivation call as in FinishTask. The device is not told whether the task was
        // paused or finished; that difference exists only in the stored state.
        preCheckResult = await _equipmentConnector.DeactivateTask(orderNumber, response.Position);
        if (preCheckResult.IsError)
        {
            _logger.LogError(preCheckResult.FirstError.Description);
            return preCheckResult.FirstError;
        }
        
        _logger.LogDebug("Task ended successfully");
        return Result.Success;
    }
    
    #region HELPERS

    /// <summary>
    /// Asynchronously retrieves a cloud task response for the specified task ID from the cloud order tasks endpoint.
    /// </summary>
    /// <remarks>The returned error may include details about authentication failures, network issues, or
    /// service errors. Handle the error code and description to determine the appropriate action.</remarks>
    /// <param name="id">The unique identifier of the task to retrieve. Must not be null or empty.</param>
    /// <param name="pos">The position index of the task to retrieve.</param>
    /// <returns>An ErrorOr containing the CloudTaskResponse for the specified task ID if the request succeeds; otherwise, an
    /// error describing the failure.</returns>
    private async Task<ErrorOr<CloudTaskResponse>> GetTaskAsync(string id, int pos)
    {
        try
        {
            // The position is part of the path, so each call fetches exactly one position of the
            // order.
            var task = await _httpClient.GetFromJsonAsync<CloudTaskResponse>($"brimerio/orders/{id}/positions/{pos}", _options);
            
            if (task == null)
            {
                _logger.LogWarning("Got no response for task with order {id}, position {pos}", id, pos);
                return Error.Unexpected(description: "No response");
            }
        
            _logger.LogDebug("Received task update for id {id}/{pos} - {state}", id, pos, task.State);
            return task;
        }
        catch (Exception e)
        {
            // Only the order id is logged, not the position. Repeated failures for different
            // positions of one order therefore produce identical messages.
            _logger.LogWarning(e, "Got unexpected error '{message}' for task {id}", e.Message, id);
            return Error.Unexpected(description: e.Message);
        }
    }

    
    /// <summary>
    /// Asynchronously retrieves the cloud-based order that matches the specified DMS order ID.
    /// </summary>
    /// <remarks>Logging is performed for all failure scenarios, including missing responses and unexpected
    /// errors.</remarks>
    /// <param name="orderId">The identifier of the order to retrieve.</param>
    /// <returns>An ErrorOr containing the CloudOrderResponse with the corresponding order details if the order is found;
    /// otherwise, an ErrorOr containing an error that describes the failure.</returns>
    private async Task<ErrorOr<CloudOrderResponse>> GetOrderFromCloudAsync(string orderId)
    {
        try
        {
            var order = await _httpClient.GetFromJsonAsync<CloudOrderResponse>($"brimerio/orders/{orderId}", _options);

            if (order == null)
            {
                _logger.LogWarning("Got no response for order id '{orderId}'", orderId);
                return Error.Unexpected(description: "No response");
            }
        
            _logger.LogDebug("Received order update from Cloud DMS for id {orderId}", orderId);
            return order;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Got unexpected error '{message}' for order {orderId}", e.Message, orderId);
            return Error.Unexpected(description: e.Message);
        }
    }

    /// <summary>
    /// Asynchronously retrieves all orders from the Cloud DMS.
    /// </summary>
    /// <returns>An <see cref="ErrorOr{T}"/> containing a list of <see cref="CloudOrderResponse"/> objects.</returns>
    private async Task<ErrorOr<List<CloudOrderResponse>>> GetAllOrdersFromCloudAsync()
    {
        try
        {
            // Only a JSON null counts as "no response". An empty array is returned as a successful
            // empty list.
            var orders = await _httpClient.GetFromJsonAsync<List<CloudOrderResponse>>("brimerio/orders", _options);

            if (orders == null)
            {
                _logger.LogWarning("Got no response for all orders");
                return Error.Unexpected(description: "No response");
            }

            _logger.LogDebug("Received {count} orders from Cloud DMS", orders.Count);
            return orders;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Got unexpected error for all orders: '{message}'", e.Message);
            return Error.Unexpected(description: e.Message);
        }
    }

    /// <summary>
    /// Asynchronously retrieves all vehicle information from the cloud.
    /// </summary>
    /// <remarks>Logging is performed for both successful retrieval and error conditions. If no vehicles are
    /// found, the method returns an error indicating no response was received.</remarks>
    /// <returns>An ErrorOr containing a list of CloudVehicleResponse objects representing the vehicles available in the
    /// cloud. If the retrieval fails, the returned ErrorOr contains an error describing the failure.</returns>
    private async Task<ErrorOr<List<CloudVehicleResponse>>> GetAllVehiclesFromCloudAsync()
    {
        try
        {
            // An empty array is a success with zero vehicles. Only a JSON null body produces the
            // "No response" error.
            var vehicles = await _httpClient.GetFromJsonAsync<List<CloudVehicleResponse>>("brimerio/vehicles", _options);

            if (vehicles == null)
            {
                _logger.LogWarning("Got no response for all vehicles");
                return Error.Unexpected(description: "No response");
            }

            _logger.LogDebug("Received {count} vehicles from Cloud DMS", vehicles.Count);
            return vehicles;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Got unexpected error for all vehicles: '{message}'", e.Message);
            return Error.Unexpected(description: e.Message);
        }
    }
    
    /// <summary>
    /// Asynchronously retrieves vehicle information from the cloud by its unique identifier.
    /// </summary>
    /// <remarks>Logging is performed for both successful retrieval and error conditions. If the vehicle is not
    /// found or an error occurs during retrieval, the returned ErrorOr contains an appropriate error
    /// description.</remarks>
    /// <param name="vehicleId">The unique identifier of the vehicle to retrieve. Cannot be null or empty.</param>
    /// <returns>An ErrorOr containing a CloudVehicleResponse with the vehicle's details if found; otherwise, an error
    /// describing the failure.</returns>
    private async Task<ErrorOr<CloudVehicleResponse>> GetVehicleFromCloudAsync(string vehicleId)
    {
        try
        {
            var vehicle = await _httpClient.GetFromJsonAsync<CloudVehicleResponse>("brimerio/vehicles/" + vehicleId, _options);

            if (vehicle == null)
            {
                _logger.LogWarning("Got no response for vehicle id '{vehicleId}'", vehicleId);
                return Error.Unexpected(description: "No response");
            }
        
            _logger.LogDebug("Received vehicle update from Cloud DMS for id {vehicleId}", vehicleId);
            return vehicle;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Got unexpected error '{message}' for vehicle {vehicleId}", e.Message, vehicleId);
            return Error.Unexpected(description: e.Message);
        }
    }
    
    /// <summary>
    /// Asynchronously retrieves the owner information from the cloud for the specified owner identifier.
    /// </summary>
    /// <remarks>Logging is performed for both successful retrieval and error conditions. If the owner is not
    /// found or an error occurs during retrieval, an error is returned in the ErrorOr result.</remarks>
    /// <param name="ownerId">The unique identifier of the owner to retrieve. Must not be null or empty.</param>
    /// <returns>An ErrorOr containing a CloudOwnerResponse with the owner's details if the request succeeds; otherwise, an
    /// error describing the failure.</returns>
    private async Task<ErrorOr<CloudOwnerResponse>> GetOwnerFromCloudAsync(string ownerId)
    {
        try
        {
            var owner = await _httpClient.GetFromJsonAsync<CloudOwnerResponse>("brimerio/owners/" + ownerId, _options);

            if (owner == null)
            {
                _logger.LogWarning("Got no response for owner id '{ownerId}'", ownerId);
                return Error.Unexpected(description: "No response");
            }
        
            _logger.LogDebug("Received owner update from Cloud DMS for id {ownerId}", ownerId);
            return owner;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Got unexpected error '{message}' for owner {ownerId}", e.Message, ownerId);
            return Error.Unexpected(description: e.Message);
        }
    }
    
    /// <summary>
    /// Asynchronously retrieves all owner records from the cloud service.
    /// </summary>
    /// <remarks>Logging is performed at various stages to aid in diagnostics. If the cloud service does not
    /// return any owners, or if an error occurs during retrieval, the returned ErrorOr object will contain details
    /// about the failure.</remarks>
    /// <returns>An ErrorOr containing a list of CloudOwnerResponse objects if the retrieval is successful; otherwise, an error
    /// describing the failure.</returns>
    private async Task<ErrorOr<List<CloudOwnerResponse>>> GetAllOwnersFromCloudAsync()
    {
        try
        {
            // An empty array is returned as a successful empty list. Only a JSON null body is an
            // error.
            var owners = await _httpClient.GetFromJsonAsync<List<CloudOwnerResponse>>("brimerio/owners", _options);
            
            if (owners == null)
            {
                _logger.LogWarning("Got no response for all owners");
                return Error.Unexpected(description: "No response");
            }
            
            _logger.LogDebug("Received {count} owners from Cloud DMS", owners.Count);
            return owners;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Got unexpected error for all owners: '{message}'", e.Message);
            return Error.Unexpected(description: e.Message);
        }
    }

    #endregion
}
