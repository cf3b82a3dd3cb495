/*
 * Translates between local orders and WelteLin order messages on the order service. On the way
 * out, CreateAwnOrderInternal and SendAwnOrderUpdate combine a task, its order, the vehicle and,
 * where present, the owner into one message, while DeleteOrderPosInternal sends a bare delete. On
 * the way in, HandleOrderFromAwn routes by operation. Inserts and updates reach
 * UpdateFromAwnOrder, which applies owner, position and vehicle changes through trackers, stores
 * them, queues SignalR events and sends the result back and to the cloud export. Deletes reset an
 * active position, and queries go to the query handlers. Orders not in the repository are kept for
 * later result export.
 */
using AxoNet.AwnCore;
using AxoNet.AwnCore.Exceptions;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Extensions;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.Tracking;
using BRIMERIO.Application.TrackingModel;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using OrderState = BRIMERIO.Core.Enums.OrderState;
using AwnSend = AxoNet.AwnCore.AwnSend;

namespace BRIMERIO.Plugins.EvbeRio;

public partial class EvbeRio
{
    /// <summary>
    /// Maps a received order state to the tracker action: Active and Error give Finish, Terminated
    /// gives Delete, and every other state gives Update.
    /// </summary>
    private EventAction ActionFromOrderState(AwnOrderState state)
    {
        switch (state)
        {
            case AwnOrderState.Active:
            case AwnOrderState.Error:
                return EventAction.Finish;
            case AwnOrderState.Terminated:
                return EventAction.Delete;
            default:
                return EventAction.Update;
        }
    }

    /// <summary>
    /// Looks up the vehicle to find its owner. Owner data and the customer number are added only
    /// when the vehicle has an owner id that exists in the owner repository. The vehicle id goes
    /// into the order payload whenever it is an IAwnOrder, even without an owner. A missing vehicle
    /// or a failed owner read returns the error.
    /// </summary>
    private async Task<ErrorOr<Success>> AddOwnerToAwnOrder(IAwnSend send, string vehicleId)
    {
        var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(vehicleId);
        if (vehicle.IsError)
        {
            return vehicle.Errors.ToErrorOr<Success>();
        }

        if (!string.IsNullOrEmpty(vehicle.Value.OwnerId) && await _dmsRepository.DmsOwnerRepository.ExistsAsync(vehicle.Value.OwnerId))
        {
            var ownerModel = await _dmsRepository.DmsOwnerRepository.GetByIdAsync(vehicle.Value.OwnerId);
            if (ownerModel.IsError)
            {
                return ownerModel.Errors.ToErrorOr<Success>();
            }

            ownerModel.Value.AddToAwnSend(send);
            send.Reference.CustomerNumber = vehicle.Value.OwnerId;
        }

        if (send.Data is IAwnOrder bOrder)
        {
            bOrder.VehicleDBNumber = vehicleId;
        }

        return Result.Success;
    }

    /// <summary>
    /// Builds the order from the task, merges the vehicle message into it and adds the owner. It
    /// then marks both messages as inserts and copies KBA number, VIN and license plate from the
    /// vehicle reference, using "" where they are null.
    /// </summary>
    private async Task<ErrorOr<Created>> CreateAwnOrderInternal(OrderModel order, TaskModel task)
    {
        var sendObject = TaskModelExtension.ToAwnSend(task, order);
        var vehicleAwnSend = await GetAwnVehicle(order);
        if (vehicleAwnSend.IsError)
        {
            return vehicleAwnSend.Errors.ToErrorOr<Created>();
        }

        sendObject.AddAwnVehicle(vehicleAwnSend.Value);
        var result = await AddOwnerToAwnOrder(sendObject, order.VehicleId);
        if (result.IsError)
        {
            return result.Errors.ToErrorOr<Created>();
        }

        // Chained assignment: the order message and the vehicle message both get the insert
        // operation.
        sendObject.Operation = vehicleAwnSend.Value.Operation = AwnOperation.OprInsert;
        sendObject.Reference.KbaNumber = vehicleAwnSend.Value.Reference?.KbaNumber ?? string.Empty;
        sendObject.Reference.VehicleIdentificationNumber = vehicleAwnSend.Value.Reference?.VehicleIdentificationNumber ?? string.Empty;
        sendObject.Reference.LicensePlate = vehicleAwnSend.Value.Reference?.LicensePlate ?? string.Empty;
        try
        {
            _logger.LogDebug("Sending vehicle {licensePlate} and order {order}/{pos} into weltelin",
                vehicleAwnSend.Value.Reference?.LicensePlate, sendObject.Reference.Order, sendObject.Pos);

            // The order is sent first, then the vehicle. If the order send throws, the vehicle is
            // not sent. If only the vehicle send throws, the method reports failure although the
            // order has already gone out.
            await _orderService.SendAsync(sendObject);
            await _orderService.SendAsync(vehicleAwnSend.Value);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }
        return Result.Created;
    }

    /// <summary>
    /// While the order service is not connected, nothing is sent and the result is still Deleted.
    /// </summary>
    private async Task<ErrorOr<Deleted>> DeleteOrderPosInternal(string orderNumber, int pos)
    {
        if (_orderService.IsConnected)
        {
            var sendObject = AwnFactory.CreateAwnSend();
            sendObject.Reference.SetIdAndReference(AwnReferenceId.RefOrder, orderNumber);
            sendObject.Data = AwnFactory.CreateAwnOrder();
            sendObject.Pos = pos;
            sendObject.Operation = AwnOperation.OprDelete;
            try
            {
                _logger.LogDebug("Deleting order {order}/{pos}", orderNumber, pos);
                await _orderService.SendAsync(sendObject);
            }
            catch (Exception ex)
            {
                _logger.LogError("{ex}", ex.ToString());
                return Error.Failure(description: ex.Message);
            }
        }

        return Result.Deleted;
    }

    /// <summary>
    /// Builds the vehicle message with the vehicle reference id and an empty order field. The
    /// explicit cast throws InvalidCastException if ToAwnSend returns another IAwnSend
    /// implementation.
    /// </summary>
    private async Task<ErrorOr<AwnSend>> GetAwnVehicle(OrderModel request)
    {
        var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(request.VehicleId);
        if (vehicle.IsError)
        {
            return vehicle.Errors.ToErrorOr<AwnSend>();
        }

        var sendObject = vehicle.Value.ToAwnSend();
        sendObject.Reference.Id = AwnReferenceId.RefVehicleId;
        sendObject.Reference.KbaNumber = vehicle.Value.KbaNumber;
        sendObject.Reference.LicensePlate = vehicle.Value.LicensePlate;
        sendObject.Reference.VehicleIdentificationNumber = vehicle.Value.Vin;
        sendObject.Reference.CustomerNumber = vehicle.Value.OwnerId;
        sendObject.Reference.Order = string.Empty;
        return (AwnSend)sendObject;
    }

    /// <summary>
    /// Insert and update both go to UpdateFromAwnOrder; edit-end is treated as an update with a
    /// warning. Delete resets the position and query builds a reply. Any operation not listed is
    /// ignored without a log.
    /// </summary>
    private async Task HandleOrderFromAwn(IAwnSend received)
    {
        var sender = received.Header.DId + "/" + received.Header.DLoc;
        switch (received.Operation)
        {
            case AwnOperation.OprNop:
            {
                _logger.LogError("Received {ref}/{pos} with invalid operation from {sender}",
                    received.Reference.ToString(), received.Pos, sender);
                break;
            }
            case AwnOperation.OprInsert:
                await UpdateFromAwnOrder(received);
                break;

            case AwnOperation.OprUpdate:
                await UpdateFromAwnOrder(received);
                break;

            case AwnOperation.OprEditEnd:
            {
                _logger.LogWarning("Received {ref}/{pos} with update end operation from {sender}, treating as update!",
                    received.Reference.ToString(), received.Pos, sender);
                await UpdateFromAwnOrder(received);
                break;
            }
            case AwnOperation.OprDelete:
            {
                _logger.LogInformation("Received {ref}/{pos} with delete operation from {sender}",
                    received.Reference.ToString(), received.Pos, sender);
                await ResetPosition(received);
                break;
            }
            case AwnOperation.OprQuery:
                _logger.LogInformation("Received {ref}/{pos} with query operation from {sender}",
                    received.Reference.ToString(), received.Pos, sender);
                await HandleQueryForOrderPositions(received);
                break;
        }
    }

    /// <summary>
    /// Only an Active position can be reset. The reset runs between StartTracking and StopTracking
    /// so the tracker records what changed. The update goes to WelteLin, and the position is stored
    /// and the event queued only when something changed. A position in any other state, or an
    /// active one without recorded changes, ends in the wrong-state error log.
    /// </summary>
    private async Task ResetPosition(IAwnSend received)
    {
        var orderNumber = received.Reference.Order;
        var pos = received.Pos;
        var taskModel = await _dmsRepository.DmsOrderRepository.GetPositionAsync(orderNumber, pos);
        // An unknown order or position is logged at debug level only, and no reply is sent.
        if (taskModel.IsError)
        {
            _logger.LogDebug("{Type} {Code} {errorMessage}", taskModel.FirstError.Type, taskModel.FirstError.Code, taskModel.FirstError.Description);
            return;
        }

        var trackingTaskModel = new TrackingTaskModel();
        trackingTaskModel.SetModel(taskModel.Value);
        if (trackingTaskModel.State == OrderState.Active)
        {
            var tracker = new DmsOrderTracker(_dmsRepository.GetNextEventId(), EventAction.Delete, orderNumber, pos, trackingTaskModel);
            try
            {
                _logger.LogDebug("Position is active, reset possible");
                tracker.StartTracking();
                trackingTaskModel.Reset();
                tracker.StopTracking();

                var orderModel = await _dmsRepository.DmsOrderRepository.GetByIdAsync(orderNumber);
                if (orderModel.IsError)
                {
                    _logger.LogError("{errorMessage}", orderModel.FirstError.Description);
                    return;
                }

                await SendAwnOrderUpdate(orderModel.Value, taskModel.Value);
            }
            catch (Exception ex)
            {
                _logger.LogError("{errorMessage}", ex.ToString());
            }

            // The catch above only logs, so this check still runs after an exception, and whatever
            // the tracker recorded is stored.
            if (tracker.SignalREvent.Changes.Count > 0)
            {
                trackingTaskModel.LastModified = DateTime.Now;
                var model = trackingTaskModel.GetModel();
                await _dmsRepository.DmsOrderRepository.UpdatePositionAsync(orderNumber, model);
                await _dmsRepository.DmsOrderRepository.UpdatePositionAsync(orderNumber, model);

                LogTracking(tracker.SignalREvent);
                _trackingContainer.DmsTrackingQueue.Enqueue(tracker.SignalREvent);
                return;
            }
        }

        _logger.LogError("Can't reset task in wrong state {state}", trackingTaskModel.State);
    }

    /// <summary>
    /// Builds the same message as CreateAwnOrderInternal, but with the update operation and without
    /// the separate vehicle message. The result of AddOwnerToAwnOrder is not checked, so a failed
    /// owner read still sends the update without owner data.
    /// </summary>
    private async Task<ErrorOr<Updated>> SendAwnOrderUpdate(OrderModel order, TaskModel task)
    {
        var sendObject = TaskModelExtension.ToAwnSend(task, order);
        var vehicleAwnSend = await GetAwnVehicle(order);
        if (vehicleAwnSend.IsError)
        {
            return vehicleAwnSend.Errors.ToErrorOr<Updated>();
        }

        sendObject.AddAwnVehicle(vehicleAwnSend.Value);
        await AddOwnerToAwnOrder(sendObject, order.VehicleId);
        sendObject.Operation = AwnOperation.OprUpdate;
        sendObject.Reference.KbaNumber = vehicleAwnSend.Value.Reference?.KbaNumber ?? string.Empty;
        sendObject.Reference.VehicleIdentificationNumber = vehicleAwnSend.Value.Reference?.VehicleIdentificationNumber ?? string.Empty;
        sendObject.Reference.LicensePlate = vehicleAwnSend.Value.Reference?.LicensePlate ?? string.Empty;
        try
        {
            _logger.LogDebug("Sending order update {order}/{position}, state {state} to weltelin",
                order.Id, task.Position, task.State);
            await _orderService.SendAsync(sendObject);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }
        return Result.Updated;
    }

    /// <summary>
    /// Handles an incoming order message in a fixed order. The owner is updated first, then the
    /// position, then the vehicle, and then the freshly read order and position are sent back. If
    /// the owner changed, the other positions of the order are resent as well. Finally the task, a
    /// changed vehicle and a changed owner are queued for cloud export. Any step that fails ends
    /// the method after its log.
    /// </summary>
    private async Task UpdateFromAwnOrder(IAwnSend received)
    {
        var orderNumber = received.Reference.Order;
        var position = received.Pos;

        // Messages whose payload is not an order are dropped after an error log.
        if (received.Data is not IAwnOrder awnOrder)
        {
            _logger.LogError("Received data is not of type IAwnOrder");
            return;
        }

        // An unknown order number is stored through HandleUnknownOrder, and nothing is sent back.
        if (!await _dmsRepository.DmsOrderRepository.ExistsAsync(orderNumber))
        {
            await HandleUnknownOrder(received, awnOrder);
            return;
        }

        _logger.LogInformation("Received {ref}/{pos} with operation {operation}, state {state} from {ReceiverDId}/{receiverDLoc}", received.Reference.ToString(),
            received.Pos, received.Operation, awnOrder.OrderState, received.Header.DId, received.Header.DLoc);

        // An insert for an order that already exists here is only taken as a sign of another
        // classic DMS; no data is applied. The flag makes SendQueryResult stay silent on empty
        // results.
        if (received.Operation == AwnOperation.OprInsert)
        {
            // if the WelteLin would use AWN 2.1 Spec, we would use this to check for classic dms for real
            if (!_hasClassicDms)
            {
                _logger.LogDebug("Another classic dms detected?");
                _hasClassicDms = true;
            }
            return;
        }

        var ownerChanged = await UpdateOwnerFromAwnOrder(awnOrder);
        // A position missing from the repository ends processing here, although the owner change
        // above has already been stored.
        var result = await UpdateOrderFromAwnOrder(orderNumber, position, awnOrder, received.Result);
        if (result.IsError)
        {
            return;
        }

        // Returns the vehicle only when fields changed, so the vehicle is sent and exported below
        // only after a real change.
        var vehicleModel = await UpdateVehicleFromAwnOrder(awnOrder);
        var orderModel = await _dmsRepository.DmsOrderRepository.GetByIdAsync(orderNumber);
        if (orderModel.IsError)
        {
            _logger.LogError("{errorMessage}", orderModel.FirstError.Description);
            return;
        }

        // Read again after UpdateOrderFromAwnOrder has stored its changes, so the reply carries
        // the stored state.
        var task = await _dmsRepository.DmsOrderRepository.GetPositionAsync(received.Reference.Order, received.Pos);
        if (task.IsError)
        {
            _logger.LogError("{errorMessage}", task.FirstError.Description);
            return;
        }

        var updateResult = await SendAwnOrderUpdate(orderModel.Value, task.Value);
        if (updateResult.IsError)
        {
            return;
        }

        // if the owner is changed, WWS will overwrite this data with old data if we don't resend them for all positions
        if (ownerChanged)
        {
            foreach (var pos in orderModel.Value.Positions)
            {
                var taskData = await _dmsRepository.DmsOrderRepository.GetPositionAsync(orderNumber, pos.Key);
                if (taskData.IsError)
                {
                    _logger.LogError("{errorMessage}", taskData.FirstError.Description);
                    return;
                }

                // The received position was already sent above, so it is skipped here. A read
                // error on any position stops the loop and also skips the cloud export below.
                if (pos.Key != position)
                {
                    updateResult = await SendAwnOrderUpdate(orderModel.Value, taskData.Value);
                    if (updateResult.IsError)
                    {
                        return;
                    }
                }
            }
        }

        if (vehicleModel.Value is not null)
        {
            await SendAwnVehicleUpdate(vehicleModel.Value);
        }

        // The task is exported with its order number even when the position had no changes.
        _cloudExport.EnqueueDmsPut(new CloudPutAction(TaskMapping.ToCloudRequest(task.Value), orderNumber));
        
        if (vehicleModel.Value is not null)
        {
            _cloudExport.EnqueueDmsPut(new CloudPutAction(VehicleMapping.ToCloudRequest(vehicleModel.Value)));
        }
        
        if (ownerChanged)
        {
            var ownerId = awnOrder.CustomerNumber;
            if (!string.IsNullOrEmpty(ownerId))
            {
                var ownerResult = await _dmsRepository.DmsOwnerRepository.GetByIdAsync(ownerId);
                if (ownerResult.IsError == false)
                {
                    _cloudExport.EnqueueDmsPut(new CloudPutAction(OwnerMapping.ToCloudRequest(ownerResult.Value)));
                }
            }
        }
    }

    /// <summary>
    /// Keeps only positions in the Activated, Active or Error state; other states are dropped
    /// without a log. On first sight the order is created in the unknown-order repository with the
    /// vehicle id from the message. The position under the received number is then created or
    /// overwritten field by field, and the whole order is saved.
    /// </summary>
    private async Task HandleUnknownOrder(IAwnSend received, IAwnOrder order)
    {
        if (order.OrderState == AwnOrderState.Activated || order.OrderState == AwnOrderState.Active ||
            order.OrderState == AwnOrderState.Error)
        {
            _logger.LogDebug("Unknown order {order} in state {state} will be saved for later cloud result export",
                received.Reference.Order, order.OrderState);

            var unknownOrder = await _dmsRepository.DmsUnknownOrderRepository.GetByIdAsync(received.Reference.Order);
            var model = unknownOrder.IsError ? new OrderModel { Id = received.Reference.Order, VehicleId = order.VehicleDBNumber } : unknownOrder.Value;
            if (unknownOrder.IsError)
            {
                _logger.LogDebug("Creating new unknown order for {id} and vehicle {vehicleId}", model.Id, model.VehicleId);
                await _dmsRepository.DmsUnknownOrderRepository.CreateAsync(model, keepLastModified: true);
            }

            var positionModel = new TaskModel { Position = received.Pos };
            if (model.Positions.TryGetValue(received.Pos, out var existingPosition))
            {
                _logger.LogDebug("Updating exiting position {pos}", received.Pos);
                positionModel = existingPosition;
            }
            else
            {
                _logger.LogDebug("Creating new position {pos}", received.Pos);
            }

            positionModel.LastModified = DateTime.Now;
            positionModel.PlannedLocation = order.OrderPlannedDLoc;
            positionModel.RealLocation = order.OrderRealDLoc;
            // The AWN date values are converted to DateTime by explicit casts.
            positionModel.RealEndTime = (DateTime)order.OrderRealEnd;
            positionModel.RealStartTime = (DateTime)order.OrderRealStart;
            positionModel.RealOperator = order.OrderRealWorker;
            positionModel.RealOperatorCode = order.OrderRealWorkerCode;
            positionModel.RealWorkGroup = order.OrderRealGroup;
            positionModel.State = order.OrderState.ToOrderState();
            positionModel.Comment = order.OrderComment;
            positionModel.ItemNumber = order.ItemNumber;
            positionModel.ItemUnit = order.AmountUnit.ToItemUnit();
            positionModel.NominalAmount = order.NominalAmount;
            positionModel.ActualAmount = order.ActualAmount;
            positionModel.TaskId = order.OrderDId;
            positionModel.ResultCode = order.ResultCode.ToResultCode();
            positionModel.ResultText = received.Result;
            positionModel.PermissionGranted = order.CustomerConsentGranted;
            positionModel.NextInspection = (DateTime)order.NextInspection;
            positionModel.GeneralUserId = order.GeneralUserId;
            positionModel.ExpertiseNumber = order.ExpertiseNumber;
            positionModel.ExpertsName = order.MotorVehicleExpert;
            // Indexer assignment adds or replaces the entry, so repeated messages for one position
            // keep a single entry.
            model.Positions[received.Pos] = positionModel;
            
            await _dmsRepository.DmsUnknownOrderRepository.UpdateAsync(model, keepLastModified: true);
        }
    }

    /// <summary>
    /// Applies the received order to a tracking copy of the stored position and stores it only when
    /// the tracker recorded changes; the tracker action comes from ActionFromOrderState. Returns
    /// NotFound for an unknown position and Failure when applying throws. Success is returned even
    /// when nothing changed.
    /// </summary>
    private async Task<ErrorOr<Success>> UpdateOrderFromAwnOrder(string orderNumber, int position, IAwnOrder awnOrder, string resultText)
    {
        var isKnown = await _dmsRepository.DmsOrderRepository.PositionExists(orderNumber, position);
        if (!isKnown)
        {
            _logger.LogWarning("Order {orderNumber}/{position} not found in dmsRepository, can't handle updates...", orderNumber, position);
            return Error.NotFound(description: $"Order {orderNumber}/{position} not found in dmsRepository, can't handle updates...");
        }

        var taskModel = await _dmsRepository.DmsOrderRepository.GetPositionAsync(orderNumber, position);
        if (taskModel.IsError)
        {
            _logger.LogError("{errorMessage}", taskModel.FirstError.Description);
            return taskModel.Errors.ToErrorOr<Success>();
        }

        var model = new TrackingTaskModel();
        model.SetModel(taskModel.Value);
        var tracker = new DmsOrderTracker(_dmsRepository.GetNextEventId(), ActionFromOrderState(awnOrder.OrderState),
            orderNumber, position, model);
        try
        {
            tracker.StartTracking();
            model.UpdateFromAwnSend(awnOrder);
            model.ResultText = resultText;
            tracker.StopTracking();
            _logger.LogDebug("order updated from weltelin order");
        }
        catch (Exception ex)
        {
            _logger.LogError("{errorMessage}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }

        if (tracker.SignalREvent.Changes.Count > 0)
        {
            taskModel.Value.LastModified = DateTime.Now;
            var task = taskModel.Value;
            await _dmsRepository.DmsOrderRepository.UpdatePositionAsync(orderNumber, task);
            LogTracking(tracker.SignalREvent);
            _trackingContainer.DmsTrackingQueue.Enqueue(tracker.SignalREvent);
        }

        return Result.Success;
    }

    /// <summary>
    /// Finds the vehicle by VehicleDBNumber, or by the VIN when that is empty. Returns the stored
    /// vehicle only when a field changed and null otherwise; an unknown vehicle returns the
    /// repository error.
    /// </summary>
    private async Task<ErrorOr<VehicleModel?>> UpdateVehicleFromAwnOrder(IAwnOrder order)
    {
        var vehicleId = string.IsNullOrEmpty(order.VehicleDBNumber) ? order.VehicleIdentificationNumber : order.VehicleDBNumber;
        var vehicleModel = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(vehicleId);
        if (vehicleModel.IsError)
        {
            _logger.LogWarning("Unknown vehicle {vehicleId}, ignored", vehicleId);
            return vehicleModel.Errors.ToErrorOr<VehicleModel?>();
        }

        var model = new TrackingVehicleModel();
        model.SetModel(vehicleModel.Value);
        var tracker = new DmsVehicleTracker(_dmsRepository.GetNextEventId(), vehicleModel.Value.Id, model);
        try
        {
            tracker.StartTracking();
            model.UpdateFromAwnOrder(order);
            tracker.StopTracking();
            _logger.LogDebug("vehicle updated from weltelin order");
        }
        catch (Exception ex)
        {
            // An exception while applying is only logged; changes recorded up to that point are
            // still stored below.
            _logger.LogError("{errorMessage}", ex.ToString());
        }

        if (tracker.SignalREvent.Changes.Count > 0)
        {
            vehicleModel.Value.LastModified = DateTime.Now;
            var model1 = vehicleModel.Value;
            await _dmsRepository.DmsVehicleRepository.UpdateAsync(model1, keepLastModified: true);
            LogTracking(tracker.SignalREvent);
            _trackingContainer.DmsTrackingQueue.Enqueue(tracker.SignalREvent);
        }

        return tracker.SignalREvent.Changes is { Count: > 0 } ? vehicleModel.Value : null;
    }

    /// <summary>
    /// Applies the customer fields of the order to the stored owner. Returns true only when a
    /// change was recorded and stored. An unknown owner, no changes or a failed store give false,
    /// and only a stored change queues the tracking event.
    /// </summary>
    private async Task<bool> UpdateOwnerFromAwnOrder(IAwnOrder order)
    {
        var ownerId = order.CustomerNumber;
        var result = false;
        var ownerResult = await _dmsRepository.DmsOwnerRepository.GetByIdAsync(ownerId);
        if (ownerResult.IsError)
        {
            _logger.LogWarning("Owner id='{owner}' not found in dmsRepository, can't handle updates...", ownerId);
            _logger.LogError(ownerResult.FirstError.Description);
            return result;
        }

        var model = new TrackingOwnerModel();
        var tracker = new DmsOwnersTracker(_dmsRepository.GetNextEventId(), ownerId, model);
        model.SetModel(ownerResult.Value);
        try
        {
            tracker.StartTracking();
            model.UpdateFromAwnSend(order);
            tracker.StopTracking();
            _logger.LogDebug("owner id='{owner}' updated from weltelin order", ownerId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.ToString());
        }

        if (tracker.SignalREvent.Changes.Count > 0)
        {
            result = true;
            ownerResult.Value.LastModified = DateTime.Now;
            var updateOwnerResult = await _dmsRepository.DmsOwnerRepository.UpdateAsync(ownerResult.Value, keepLastModified: true);
            if (updateOwnerResult.IsError)
            {
                _logger.LogError(updateOwnerResult.FirstError.Description);
                return false;
            }

            LogTracking(tracker.SignalREvent);
            _trackingContainer.DmsTrackingQueue.Enqueue(tracker.SignalREvent);
        }

        return result;
    }
}
