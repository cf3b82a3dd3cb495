using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Application.Tracking;
using BRIMERIO.Application.TrackingModel;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Enums;
using OrderState = BRIMERIO.Core.Enums.OrderState;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector;

/// <summary>
/// Orders and vehicles that NETMAN sends to the equipment order service are kept in the equipment
/// store, as the DMS connector keeps its own: each change goes to the equipment clients.
/// </summary>
public partial class CyletorEquipmentConnector
{
    private async Task HandleOrderFromAwn(IAwnSend received)
    {
        // results travel under the order reference too, with a file instead of an order record
        if (received.Data is not IAwnOrder awnOrder)
        {
            _logger.LogDebug("Received {ref}/{pos} without an order record, ignored", received.Reference.ToString(), received.Pos);
            return;
        }

        _logger.LogInformation("Received {ref}/{pos} with operation {operation}, state {state} from {did}/{dloc}", received.Reference.ToString(),
            received.Pos, received.Operation, awnOrder.OrderState, received.Header.DId, received.Header.DLoc);
        switch (received.Operation)
        {
            case AwnOperation.OprInsert or AwnOperation.OprUpdate or AwnOperation.OprEditEnd:
                await UpdateFromAwnOrder(received, awnOrder);
                break;
            case AwnOperation.OprDelete:
                await ResetPosition(received.Reference.Order, received.Pos);
                break;
        }
    }

    /// <summary>
    /// The owner, the vehicle and the position an order record carries are created or updated.
    /// </summary>
    private async Task UpdateFromAwnOrder(IAwnSend received, IAwnOrder awnOrder)
    {
        var ownerId = awnOrder.CustomerNumber;
        if (!string.IsNullOrEmpty(ownerId))
        {
            var owner = await _equipmentRepository.EquipmentOwnerRepository.GetByIdAsync(ownerId);
            var ownerModel = new TrackingOwnerModel();
            ownerModel.SetModel(owner.IsError ? new OwnerModel { Id = ownerId } : owner.Value);
            await StoreTracked(_equipmentRepository.EquipmentOwnerRepository, ownerModel.GetModel(), owner.IsError,
                new EquipmentOwnerTracker(_equipmentRepository.GetNextEventId(), owner.IsError ? EventAction.CreateOwner : EventAction.UpdateOwner, ownerId, ownerModel),
                () => ownerModel.UpdateFromAwnSend(awnOrder));
        }

        var vehicleId = string.IsNullOrEmpty(awnOrder.VehicleDBNumber) ? awnOrder.VehicleIdentificationNumber : awnOrder.VehicleDBNumber;
        if (!string.IsNullOrEmpty(vehicleId))
        {
            await UpdateVehicleFromAwn(vehicleId, ownerId, awnOrder, true);
        }

        var orderNumber = received.Reference.Order;
        var position = received.Pos;
        var order = await _equipmentRepository.EquipmentOrderRepository.GetByIdAsync(orderNumber);
        var orderModel = order.IsError ? new OrderModel { Id = orderNumber, VehicleId = vehicleId } : order.Value;
        var isNewPosition = !orderModel.Positions.TryGetValue(position, out var task);
        task ??= new TaskModel { Position = position, State = OrderState.Inactive };
        orderModel.Positions[position] = task;

        var model = new TrackingTaskModel();
        model.SetModel(task);
        var action = isNewPosition ? EventAction.CreateTask : EventAction.UpdateTask;
        // a new order comes with its first position
        TrackerBase tracker = order.IsError
            ? new EquipmentOrderTracker(_equipmentRepository.GetNextEventId(), action, orderNumber, model)
            : new EquipmentTaskTracker(_equipmentRepository.GetNextEventId(), action, orderNumber, position, model);
        await StoreTracked(_equipmentRepository.EquipmentOrderRepository, orderModel, order.IsError, tracker, () =>
        {
            model.UpdateFromAwnSend(awnOrder);
            model.ResultText = received.Result;
            task.LastModified = DateTime.Now;
        });
    }

    private async Task HandleVehicleFromAwn(IAwnSend received)
    {
        if (received.Operation is not (AwnOperation.OprUpdate or AwnOperation.OprEditEnd) || received.Data is not IAwnVehicle awnVehicle)
        {
            _logger.LogDebug("Received {ref} with operation {operation}, ignored", received.Reference.ToString(), received.Operation);
            return;
        }

        var vehicleId = await _equipmentRepository.EquipmentVehicleRepository.ExistsAsync(awnVehicle.IdentificationNumber)
            ? awnVehicle.IdentificationNumber
            : awnVehicle.LicensePlate;
        await UpdateVehicleFromAwn(vehicleId, received.Reference.CustomerNumber, awnVehicle, false);
    }

    /// <summary>
    /// An order creates its vehicle; a vehicle record alone only updates a known one.
    /// </summary>
    private async Task UpdateVehicleFromAwn(string vehicleId, string ownerId, IAwnVehicle awnVehicle, bool create)
    {
        var vehicle = await _equipmentRepository.EquipmentVehicleRepository.GetByIdAsync(vehicleId);
        if (vehicle.IsError && !create)
        {
            _logger.LogWarning("Vehicle {id} not found in the equipment store, ignored", vehicleId);
            return;
        }

        var model = new TrackingVehicleModel();
        model.SetModel(vehicle.IsError ? new VehicleModel { Id = vehicleId } : vehicle.Value);
        await StoreTracked(_equipmentRepository.EquipmentVehicleRepository, model.GetModel(), vehicle.IsError,
            new EquipmentVehicleTracker(_equipmentRepository.GetNextEventId(), vehicle.IsError ? EventAction.CreateVehicle : EventAction.UpdateVehicle, vehicleId, model),
            () =>
            {
                model.UpdateFromAwnVehicle(awnVehicle);
                if (!string.IsNullOrEmpty(ownerId))
                {
                    model.OwnerId = ownerId;
                }
            });
    }

    /// <summary>
    /// A position given back while active is reset, as the DMS does; any other is removed.
    /// </summary>
    private async Task ResetPosition(string orderNumber, int position)
    {
        var task = await _equipmentRepository.EquipmentOrderRepository.GetPositionAsync(orderNumber, position);
        if (task.IsError)
        {
            _logger.LogDebug("{errorMessage}", task.FirstError.Description);
            return;
        }

        var model = new TrackingTaskModel();
        model.SetModel(task.Value);
        var reset = task.Value.State == OrderState.Active;
        var tracker = new EquipmentTaskTracker(_equipmentRepository.GetNextEventId(), reset ? EventAction.ResetOrder : EventAction.DeleteTask,
            orderNumber, position, model);
        tracker.StartTracking();
        if (reset)
        {
            model.Reset();
        }
        else
        {
            model.State = OrderState.Deleted;
        }
        tracker.StopTracking();

        var stored = reset
            ? (IErrorOr)await _equipmentRepository.EquipmentOrderRepository.UpdatePositionAsync(orderNumber, task.Value)
            : await _equipmentRepository.EquipmentOrderRepository.DeletePositionAsync(orderNumber, position);
        if (stored.IsError)
        {
            _logger.LogError("{errorMessage}", stored.Errors![0].Description);
            return;
        }

        _trackingContainer.EquipmentTrackingQueue.Enqueue(tracker.SignalREvent);
    }

    /// <summary>
    /// Applies the change under the tracker; a new record, or one the change changed, is created or
    /// updated and the tracker's event queued for the equipment clients.
    /// </summary>
    private async Task StoreTracked<T>(IGenericRepository<T> repository, T entity, bool isNew, TrackerBase tracker, Action change)
        where T : BaseModel
    {
        tracker.StartTracking();
        change();
        tracker.StopTracking();
        if (!isNew && tracker.SignalREvent.Changes.Count == 0)
        {
            return;
        }

        var stored = isNew ? (IErrorOr)await repository.CreateAsync(entity) : await repository.UpdateAsync(entity);
        if (stored.IsError)
        {
            _logger.LogError("{errorMessage}", stored.Errors![0].Description);
            return;
        }

        _trackingContainer.EquipmentTrackingQueue.Enqueue(tracker.SignalREvent);
    }
}
