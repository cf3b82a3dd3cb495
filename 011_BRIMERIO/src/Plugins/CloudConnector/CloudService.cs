/*
 * Applies Cloud change events to the local DMS repository. Create handlers fetch the changed
 * record from the Cloud and map it to a domain model. They then insert it, or pass it to an update
 * routine when a local copy already exists. Delete handlers work from the local copy: they remove
 * local records and pass matching CloudDeleteAction entries to EnqueueDelete. When _dmsConnector
 * is set, changes are also forwarded to it through the UpdateAwn and DeleteAwn calls; when it is
 * null that step is skipped. Deleting an order can cascade to its vehicle, and deleting a vehicle
 * can cascade to its owner, each only when no other record still references it.
 */
using System.Net.Http.Json;
using System.Text.Json;
using ErrorOr;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Notification;

namespace BRIMERIO.Plugins.CloudConnector;

/// <summary>
/// CloudService is responsible for managing the connection and data retrieval from the Cloud.
/// It applies Cloud change notifications to the local DMS repository.
/// </summary>
public partial class CloudService : ICloudService, ICloudExport, IDisposable
{
    #region ==================== Handlers ====================

    /// <summary>
    /// Upsert for a vehicle. It fetches the vehicle by ChangeId from the Cloud and maps it. If the
    /// repository returns a non-null vehicle for the mapped Id, the change is routed to
    /// HandleUpdateVehicleCoreAsync instead of creating a second record. A lookup that errors is
    /// treated the same as "not found", so the method falls through to CreateAsync.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleCreateVehicleAsync(CloudEvent notification)
    {
        var vehicleResult = await GetVehicleFromCloudAsync(notification.ChangeId);
        if (vehicleResult.IsError)
        {
            _logger.LogError("Failed to fetch vehicle '{vehicleId}' from Cloud DMS: {error}", notification.ChangeId, vehicleResult.FirstError.Description);
            return Error.Failure(description: $"Failed to fetch vehicle '{notification.ChangeId}'");
        }
        VehicleModel vehicle = VehicleMapping.FromCloudResponse(vehicleResult.Value);
        // The local lookup and the create both use the mapped model's Id, not the event's
        // ChangeId.
        var existingVehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(vehicle.Id);
        if (!existingVehicle.IsError && existingVehicle.Value != null)
        {
            return await HandleUpdateVehicleCoreAsync(existingVehicle.Value, vehicle);
        }
        var vehCreateResult = await _dmsRepository.DmsVehicleRepository.CreateAsync(vehicle);
        if (vehCreateResult.IsError)
        {
            _logger.LogError("Failed to create vehicle '{vehicleId}': {error}", vehicle.Id, vehCreateResult.FirstError.Description);
            return Error.Failure(description: $"Failed to create vehicle '{vehicle.Id}'");
        }
        // The connector is notified only after the local insert succeeded, so a failed create
        // never reaches it.
        if(_dmsConnector != null)
        { 
            await _dmsConnector.UpdateAwnVehicle(vehicle.Id);
        }
        _logger.LogInformation("Successfully created vehicle {vehicleId}", vehicle.Id);
        return Result.Success;
    }

    /// <summary>
    /// Same upsert pattern as vehicle creation. A local owner that already exists is overwritten
    /// field by field in HandleUpdateOwnerCoreAsync. No connector call is made for owners.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleCreateOwnerAsync(CloudEvent notification)
    {
        var ownerResult = await GetOwnerFromCloudAsync(notification.ChangeId);
        if (ownerResult.IsError)
        {
            _logger.LogError("Failed to fetch owner '{ownerId}' from Cloud DMS: {error}", notification.ChangeId, ownerResult.FirstError.Description);
            return Error.Failure(description: $"Failed to fetch owner '{notification.ChangeId}'");
        }
        OwnerModel owner = OwnerMapping.FromCloudResponse(ownerResult.Value);
        var existingOwner = await _dmsRepository.DmsOwnerRepository.GetByIdAsync(owner.Id);
        if (!existingOwner.IsError && existingOwner.Value != null)
        {
            return await HandleUpdateOwnerCoreAsync(existingOwner.Value, owner);
        }
        var ownerCreateResult = await _dmsRepository.DmsOwnerRepository.CreateAsync(owner);
        if (ownerCreateResult.IsError)
        {
            _logger.LogError("Failed to create owner '{ownerId}': {error}", owner.Id, ownerCreateResult.FirstError.Description);
            return Error.Failure(description: $"Failed to create owner '{owner.Id}'");
        }
        _logger.LogInformation("Successfully created owner {ownerId}", owner.Id);
        return Result.Success;
    }

    /// <summary>
    /// ParseChangeId splits the ChangeId into an order id and a position key, and the task is
    /// fetched with both. A task is stored inside its parent order's Positions dictionary rather
    /// than on its own. The method either creates the parent order from the Cloud copy with this
    /// task at its key, or replaces the entry in the local order and saves the whole order.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleCreateTaskAsync(CloudEvent notification)
    {
        var (orderId, position) = ParseChangeId(notification.ChangeId);
        var taskResult = await GetTaskAsync(orderId, position);
        if (taskResult.IsError)
        {
            _logger.LogError("Failed to fetch task at '{orderNumber}/{position}' from Cloud DMS: {error}", orderId, position, taskResult.FirstError.Description);
            return Error.Failure(description: $"Failed to fetch task '{notification.ChangeId}'");
        }
        TaskModel task = TaskMapping.FromCloudResponse(taskResult.Value);
        
            
        // Logs the raw Cloud start and end times next to the mapped values, so mapping differences
        // show up side by side in debug output.
        _logger.LogDebug("OrderRealStart:{start}, OrderRealEnd:{end}",taskResult.Value.RealStartTime, taskResult.Value.RealEndTime);
        _logger.LogDebug("mapped: OrderRealStart:{start}, OrderRealEnd:{end}",task.RealStartTime, task.RealEndTime);
        
        var orderResult = await _dmsRepository.DmsOrderRepository.GetByIdAsync(orderId);
        // A repository error and a null result both mean there is no local parent order, so the
        // order is built from its Cloud copy.
        if(orderResult.IsError || orderResult.Value is null)
        {
            //parent order not available create it

            var orderFromCloud = await GetOrderFromCloudAsync(orderId);
            if(orderFromCloud.IsError)
            {
                _logger.LogError("Failed to fetch parent order '{orderId}' from Cloud DMS: {error}", orderId, orderFromCloud.FirstError.Description);
                return Error.Failure(description: $"Failed to fetch parent order '{orderId}'");
            }
            var order = OrderMapping.FromCloudResponse(orderFromCloud.Value);
            // Puts the freshly fetched task at its key, replacing any entry the order mapping
            // produced for the same position.
            order.Positions[position] = task;
            var orderCreateResult = await _dmsRepository.DmsOrderRepository.CreateAsync(order);
            if (orderCreateResult.IsError)
            {
                _logger.LogError("Failed to create order '{orderId}' with new task: {error}", orderId, orderCreateResult.FirstError.Description);
                return Error.Failure(description: $"Failed to create order '{orderId}'");
            }
            if (_dmsConnector != null)
            {
                // The connector is told about the single position, not the whole order, and only
                // after the order was stored.
                await _dmsConnector.UpdateAwnOrder(orderId, position);
            }
            _logger.LogInformation("Successfully created task at {orderNumber}/{position}", orderId, position);
            return Result.Success;
        }
        OrderModel existingOrder = orderResult.Value;
        // Validation runs only when the position already exists locally. A brand-new position is
        // added without it. A failed validation returns before anything is written.
        if (existingOrder.Positions.TryGetValue(position, out var existingTask))
        {
            var validationResult = ValidateTaskUpdate(orderId, position, existingTask, task);
            if(validationResult.IsError)
                return validationResult;            
        }
        // Indexer assignment adds a new position or replaces an existing one; for example, key 3
        // is overwritten with the mapped task.
        existingOrder.Positions[position] = task;

        var updateOrderResult = await _dmsRepository.DmsOrderRepository.UpdateAsync(existingOrder);
            
        if (updateOrderResult.IsError)
        {
            _logger.LogError("Failed to update order '{orderId}' with new task: {error}", orderId, updateOrderResult.FirstError.Description);
            return Error.Failure(description: $"Failed to update order '{orderId}'");
        }
        if(_dmsConnector != null)
        {
            await _dmsConnector.UpdateAwnOrder(orderId, position);
        }
        _logger.LogInformation("Successfully created task at {orderNumber}/{position}", orderId, position);
        return Result.Success;
    }
    
    /// <summary>
    /// Works only from the local copy. An owner missing locally (or a lookup error) returns
    /// NotFound, and nothing is queued for the Cloud.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleDeleteOwnerAsync(CloudEvent notification)
    {
        var ownerResult = await _dmsRepository.DmsOwnerRepository.GetByIdAsync(notification.ChangeId);
        if (ownerResult.IsError || ownerResult.Value == null)
        {
            _logger.LogInformation("Owner '{ownerId}' not found locally", notification.ChangeId);
            return Error.NotFound(description: $"Owner '{notification.ChangeId}' not synced to BRIMERIO");
        }

        var deleteResult = await _dmsRepository.DmsOwnerRepository.DeleteByIdAsync(notification.ChangeId);
        if (deleteResult.IsError)
        {
            _logger.LogError("Failed to delete owner '{ownerId}' locally: {error}", notification.ChangeId, deleteResult.FirstError.Description);
            return Error.Failure(description: $"Failed to delete owner '{notification.ChangeId}' locally");
        }
        // The Cloud delete is queued only after the local delete succeeded, with resource
        // "brimerio/owners" and the owner id as key.
        EnqueueDelete(new CloudDeleteAction("brimerio/owners", notification.ChangeId));
        _logger.LogInformation("Successfully deleted owner {ownerId} from Cloud DMS", notification.ChangeId);
        return Result.Success;
    }

    /// <summary>
    /// Deletes a vehicle, then removes its owner when no other vehicle still points to that owner.
    /// The order of steps is: connector, then local vehicle, then Cloud queue, then the owner
    /// cascade.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleDeleteVehicleAsync(CloudEvent notification)
    {
        var vehicleId = notification.ChangeId;

        var vehicleResult = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(vehicleId);
        if (vehicleResult.IsError || vehicleResult.Value == null)
        {
            _logger.LogInformation("Vehicle '{vehicleId}' not found locally", vehicleId);
            return Error.NotFound(description: $"Vehicle '{vehicleId}' not synced to BRIMERIO");
        }

        // The owner id is captured before deletion because the vehicle record no longer exists
        // afterwards.
        string ownerId = vehicleResult.Value.OwnerId;

        // Prüfe vor dem Löschen ob der Owner referenziert wird
        var allVehicles = await _dmsRepository.DmsVehicleRepository.GetAsync();
        // Example: deleting V1 with owner O1 while V2 also has owner O1 gives true, so O1 is kept.
        bool isOwnerReferencedByOtherVehicle = allVehicles.Any(x => x.Id != vehicleId && x.OwnerId == ownerId);
        
        ErrorOr<Deleted> result ;
        // The connector delete runs first. If it fails, the method returns before the local record
        // is touched, and no Cloud delete is queued.
        if (_dmsConnector != null)
        {
            result = await _dmsConnector.DeleteAwnVehicle(vehicleId);
            if (result.IsError)
            {
                return result.Errors.ToErrorOr<Success>();  
            }
        }

        result = await _dmsRepository.DmsVehicleRepository.DeleteByIdAsync(vehicleId);
        if (result.IsError)
        {
            _logger.LogError("Failed to delete vehicle '{vehicleId}' locally: {error}", vehicleId, result.FirstError.Description);
            return Error.Failure(description: $"Failed to delete vehicle '{vehicleId}' locally");
        }
        EnqueueDelete(new CloudDeleteAction("brimerio/vehicles", vehicleId));

        // Lösche den Owner wenn er nicht mehr von anderen Vehicles referenziert wird
        if (!isOwnerReferencedByOtherVehicle && !string.IsNullOrEmpty(ownerId))
        {
            bool ownerExists = await _dmsRepository.DmsOwnerRepository.ExistsAsync(ownerId);
            if (ownerExists)
            {
                _logger.LogDebug("Owner {ownerId} no longer used for another vehicle, deleting...", ownerId);
                result = await _dmsRepository.DmsOwnerRepository.DeleteByIdAsync(ownerId);
                if (result.IsError)
                {
                    return result.Errors.ToErrorOr<Success>();
                }
                EnqueueDelete(new CloudDeleteAction("brimerio/owners", ownerId));
            }
        }

        _logger.LogInformation("Successfully deleted vehicle {vehicleId} from Cloud DMS", vehicleId);
        return Result.Success;
    }

    /// <summary>
    /// Deletes an order with all its positions, then cascades to the vehicle when no remaining
    /// order uses it. A missing local order returns NotFound without queuing anything.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleDeleteOrderAsync(CloudEvent notification)
    {
        var orderId = notification.ChangeId;

        var orderResult = await _dmsRepository.DmsOrderRepository.GetByIdAsync(orderId);
        if (orderResult.IsError || orderResult.Value == null)
        {
            _logger.LogInformation("Order '{orderId}' not found locally", orderId);
            return Error.NotFound(description: $"Order '{orderId}' not synced to BRIMERIO");
        }
        var order = orderResult.Value;
        // The vehicle id is read before deletion, for the cascade check after the order row is
        // gone.
        string vehicleId = order.VehicleId;

        // Prüfe vor dem Löschen
        foreach (var position in order.Positions)
        {
            // This guard loop checks every position before anything is deleted. A single Active
            // task blocks the whole order and leaves it untouched.
            if (position.Value.State == OrderState.Active)
            {
                _logger.LogWarning("Can't delete order {orderId} because task {pos} is in state Active", orderId,
                    position.Key);
                return Error.Forbidden(
                    description:
                    $"can't delete order {orderId} because task {position.Key} is in state Active, please set to finished first");
            }
        }
        // Each position gets its own queued cloud delete under the order's positions path. For
        // order "4711" and key 2 the resource is "brimerio/orders/4711/positions" and the id is
        // "2".
        foreach (var position in order.Positions)
        {
            _logger.LogDebug("Deleting order/position {order}/{position}", orderId, position.Key);
            EnqueueDelete(new CloudDeleteAction("brimerio/orders/" + orderId + "/positions", position.Key.ToString()));
            if(_dmsConnector != null)
            {
                // The connector and repository calls use the task's own Position value, while the
                // queued Cloud delete uses the dictionary key.
                await _dmsConnector.DeleteAwnOrder(orderId, position.Value.Position);
            }
            await _dmsRepository.DmsOrderRepository.DeletePositionAsync(orderId, position.Value.Position);
        }
      
        // The order row is removed after its positions. Its own Cloud delete is queued only if
        // this succeeds.
        var result = await _dmsRepository.DmsOrderRepository.DeleteByIdAsync(orderId);
        if (result.IsError)
        {
            _logger.LogError("Failed to delete order '{orderId}' locally: {error}", orderId, result.FirstError.Description);
            return Error.Failure(description: $"Failed to delete order '{orderId}' locally");
        }
        EnqueueDelete(new CloudDeleteAction("brimerio/orders", orderId));

        // Prüfe ob andere Orders das Vehicle noch nutzen
        var allOrders = await _dmsRepository.DmsOrderRepository.GetAsync();
        // The flag is true when none of the remaining orders uses vehicleId. Example: the
        // remaining orders use V2 and V3 while the deleted order used V1, so the flag is true and
        // V1 is cascade-deleted. With no orders left at all, All also yields true.
        bool isVehicleReferencedByOtherOrder = allOrders.All(x => x.VehicleId != vehicleId);
        if (isVehicleReferencedByOtherOrder)
        {
            _logger.LogDebug("Vehicle {vehicleId} no longer used for another order, deleting...", vehicleId);
            // A failure here returns an error even though the order itself is already deleted and
            // its Cloud deletes are queued.
            var vehicleDeleteResult = await DeleteVehicleFromOrderDeleteAsync(vehicleId);
            if (vehicleDeleteResult.IsError)
            {
                return vehicleDeleteResult.Errors.ToErrorOr<Success>();
            }
        }

        _logger.LogInformation("Successfully deleted order {orderId} from Cloud DMS", orderId);
        return Result.Success;
    }
    /// <summary>
    /// Cascade variant of HandleDeleteVehicleAsync used after an order delete. It follows the same
    /// connector-then-local order and the same owner cleanup, but returns ErrorOr&lt;Deleted&gt;. A
    /// vehicle missing locally yields NotFound, which the caller passes on.
    /// </summary>
    private async Task<ErrorOr<Deleted>> DeleteVehicleFromOrderDeleteAsync(string vehicleId)
    {
        _logger.LogDebug("Deleting vehicle with id {id}",vehicleId);
        // Lade Vehicle um OwnerId zu ermitteln
        var vehicleResult = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(vehicleId);
        if (vehicleResult.IsError || vehicleResult.Value == null)
        {
            return Error.NotFound(description: $"Vehicle '{vehicleId}' not found for cascade delete");
        }

        string ownerId = vehicleResult.Value.OwnerId;
        
        // Prüfe vor dem Löschen ob der Owner referenziert wird
        var allVehicles = await _dmsRepository.DmsVehicleRepository.GetAsync();
        // Computed before the vehicle delete, from the full vehicle list, and excludes the vehicle
        // itself; e.g. a lone vehicle with owner O1 gives false, so O1 becomes a deletion
        // candidate.
        bool isOwnerReferencedByOtherVehicle = allVehicles.Any(x => x.Id != vehicleId && x.OwnerId == ownerId);
        
        ErrorOr<Deleted> deleted;
        if (_dmsConnector != null)
        {
            deleted = await _dmsConnector.DeleteAwnVehicle(vehicleId);
            if (deleted.IsError)
            {
                return deleted.Errors.ToErrorOr<Deleted>();
            }
        }
        deleted = await _dmsRepository.DmsVehicleRepository.DeleteByIdAsync(vehicleId);
        if (deleted.IsError)
        {
            // The local delete error is returned unchanged, after the connector has already
            // removed the vehicle.
            return deleted;
        }
        EnqueueDelete(new CloudDeleteAction("brimerio/vehicles", vehicleId));

        // Lösche den Owner wenn er nicht mehr von anderen Vehicles referenziert wird
        if (!isOwnerReferencedByOtherVehicle && !string.IsNullOrEmpty(ownerId))
        {
            bool ownerExists = await _dmsRepository.DmsOwnerRepository.ExistsAsync(ownerId);
            if (ownerExists)
            {
                _logger.LogDebug("Owner {ownerId} no longer used for another vehicle, deleting...", ownerId);
                deleted = await _dmsRepository.DmsOwnerRepository.DeleteByIdAsync(ownerId);
                if (deleted.IsError)
                {
                    return deleted.Errors.ToErrorOr<Deleted>();
                }
                EnqueueDelete(new CloudDeleteAction("brimerio/owners", ownerId));
            }
        }
        _logger.LogDebug("Deleted vehicle with id {id}",vehicleId);
        // Returns the last assigned result: the owner delete's result when the owner was removed,
        // otherwise the vehicle delete's result.
        return deleted;
    }
    /// <summary>
    /// Deletes a single task addressed by the parsed order id and position. Only a position found
    /// locally in state Active blocks deletion. If GetPositionAsync errors or returns null, the
    /// guard does not apply, and the outcome of DeletePositionAsync decides.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleDeleteTaskAsync(CloudEvent notification)
    {
        
        var (orderId, position) = ParseChangeId(notification.ChangeId);
        // Prüfe Task-Status vor dem Löschen
        var positionResult = await _dmsRepository.DmsOrderRepository.GetPositionAsync(orderId, position);
        if (!positionResult.IsError && positionResult.Value != null && positionResult.Value.State == OrderState.Active)
        {
            _logger.LogWarning("Can't delete task {order}/{position} because it is in state Active", orderId, position);
            return Error.Forbidden(
                description: $"can't delete task {position} in state {positionResult.Value.State}, please set to finished first");
        }

        var deletePositionResult = await _dmsRepository.DmsOrderRepository.DeletePositionAsync(orderId, position);
        if (deletePositionResult.IsError)
        {
            _logger.LogError("Failed to delete task at {orderNumber}/{position} locally: {error}", orderId, position, deletePositionResult.FirstError.Description);
            return Error.Failure(description: $"Failed to delete task '{notification.ChangeId}' locally");
        }

        // After the position is removed locally, the connector gets UpdateAwnOrder for that order
        // and position, not a delete call.
        if (_dmsConnector != null)
        {
            await _dmsConnector.UpdateAwnOrder(orderId, position);
        }

        // The queue key is the parsed position as text, under the order's positions resource, the
        // same scheme used when a whole order is deleted.
        EnqueueDelete(new CloudDeleteAction("brimerio/orders/" + orderId + "/positions", position.ToString()));
        _logger.LogInformation("Successfully deleted task at {orderNumber}/{position} from Cloud DMS", orderId, position);
        return Result.Success;
    }

    #endregion  
    
    
    
    #region DMS Actions

    /// <summary>
    /// owner is the same reference as existing, so the local instance is mutated in place and then
    /// saved. Id and any field not assigned below keep their local values; every listed field,
    /// including null or empty ones, takes the incoming Cloud value.
    /// </summary>
    private async Task<ErrorOr<Success>> HandleUpdateOwnerCoreAsync(OwnerModel existing, OwnerModel incoming)
    {
        var owner = existing;
        owner.LastModified = incoming.LastModified;
        owner.LastName = incoming.LastName;
        owner.FirstName = incoming.FirstName;
        owner.Address = incoming.Address;
        owner.ZipCode = incoming.ZipCode;
        owner.City = incoming.City;
        owner.Telephone = incoming.Telephone;
        owner.Fax = incoming.Fax;
        owner.Comment = incoming.Comment;
        owner.Company = incoming.Company;
        owner.Title = incoming.Title;
        owner.Mobile = incoming.Mobile;
        owner.State = incoming.State;
        owner.TelOffice = incoming.TelOffice;
        owner.Email = incoming.Email;
        owner.SocialAccount = incoming.SocialAccount;
        owner.SocialProvider = incoming.SocialProvider;
        owner.VoIPAccount = incoming.VoIPAccount;
        owner.VoIPProvider = incoming.VoIPProvider;
        owner.ConsentGranted = incoming.ConsentGranted;

        // If the update fails, the error is logged and Failure is returned; the in-memory changes
        // to existing are not rolled back.
        var result = await _dmsRepository.DmsOwnerRepository.UpdateAsync(owner);
        if (result.IsError)
        {
            _logger.LogError("Failed to update owner '{ownerId}': {error}", owner.Id, result.FirstError.Description);
            return Error.Failure(description: $"Failed to update owner '{owner.Id}'");
        }

        _logger.LogInformation("Successfully updated owner {ownerId}", owner.Id);
        return Result.Success;
    }
    #endregion
}
