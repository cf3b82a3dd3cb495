using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Extensions;
using BRIMERIO.Application.Tracking;
using BRIMERIO.Application.TrackingModel;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Enums;
using OrderState = BRIMERIO.Core.Enums.OrderState;
using ResultCode = BRIMERIO.Core.Enums.ResultCode;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector;

public partial class CyletorEquipmentConnector
{
    public Task<ErrorOr<Success>> StartTask(string orderNumber, int position) =>
        ChangeTask(orderNumber, position, OrderState.Active, null, AwnOperation.OprUpdate);

    public Task<ErrorOr<Success>> AbortTask(string orderNumber, int position) =>
        ChangeTask(orderNumber, position, OrderState.Aborted, null, AwnOperation.OprUpdate);

    public Task<ErrorOr<Success>> FinishTask(string orderNumber, int position) =>
        ChangeTask(orderNumber, position, OrderState.Finished, ResultCode.Done, AwnOperation.OprUpdate);

    public Task<ErrorOr<Success>> FinishTaskNotSolved(string orderNumber, int position) =>
        ChangeTask(orderNumber, position, OrderState.Finished, ResultCode.NotSolved, AwnOperation.OprUpdate);

    /// <summary>
    /// An interrupted or paused task is given back: the position is deleted towards NETMAN, which
    /// the DMS takes as a reset of its active position, so the task can be started again.
    /// </summary>
    public Task<ErrorOr<Success>> InterruptTask(string orderNumber, int position) =>
        ChangeTask(orderNumber, position, OrderState.InterruptedTask, null, AwnOperation.OprDelete);

    public Task<ErrorOr<Success>> DeactivateTask(string orderNumber, int position) =>
        ChangeTask(orderNumber, position, OrderState.Paused, null, AwnOperation.OprDelete);

    /// <summary>
    /// Each task logs in once with its task id as DId at the given DLoc, so NETMAN knows it.
    /// </summary>
    public async Task<ErrorOr<Success>> AnnounceTasks(IEnumerable<string> tasks, string dLoc)
    {
        foreach (var task in tasks)
        {
            var service = _serviceFactory.CreateEquipmentResultService(task, dLoc);
            try
            {
                if (!await service.ConnectAsync(CancellationToken.None))
                {
                    _logger.LogError("task {task} could not connect to NETMAN on {NetmanAddress}", task, service.Address);
                    return Error.Failure("Announce.Connect", "Connection to NETMAN failed");
                }

                await service.LoginAsync(CancellationToken.None);
                _logger.LogDebug("task {task} announced at {dLoc}", task, dLoc);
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
        }

        return Result.Success;
    }

    public async Task<ErrorOr<Updated>> UpdateVehicle(string id)
    {
        var vehicle = await _equipmentRepository.EquipmentVehicleRepository.GetByIdAsync(id);
        if (vehicle.IsError)
        {
            return vehicle.Errors.ToErrorOr<Updated>();
        }

        var sendObject = vehicle.Value.ToAwnSend();
        sendObject.Reference.KbaNumber = vehicle.Value.KbaNumber;
        sendObject.Reference.VehicleIdentificationNumber = vehicle.Value.Vin;
        sendObject.Reference.CustomerNumber = vehicle.Value.OwnerId;
        sendObject.Operation = AwnOperation.OprUpdate;
        try
        {
            _logger.LogDebug("Sending vehicle {id} update {vin}/{licensePlate} into weltelin",
                vehicle.Value.Id, vehicle.Value.Vin, vehicle.Value.LicensePlate);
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
    /// The owner travels with the orders: every position of the owner's vehicles is sent again.
    /// </summary>
    public async Task<ErrorOr<Updated>> UpdateOwner(string id)
    {
        var owner = await _equipmentRepository.EquipmentOwnerRepository.GetByIdAsync(id);
        if (owner.IsError)
        {
            return owner.Errors.ToErrorOr<Updated>();
        }

        foreach (var vehicle in await _equipmentRepository.EquipmentVehicleRepository.GetByOwnerIdAsync(id))
        {
            foreach (var order in await _equipmentRepository.EquipmentOrderRepository.GetByVehicleIdAsync(vehicle.Id))
            {
                foreach (var task in order.Positions.Values)
                {
                    var sent = await SendAwnOrderUpdate(order, task);
                    if (sent.IsError)
                    {
                        return sent.Errors.ToErrorOr<Updated>();
                    }
                }
            }
        }

        return Result.Updated;
    }

    /// <summary>
    /// Sets the task's state (and result code) in the store, queues the change for the equipment
    /// clients, and tells NETMAN.
    /// </summary>
    private async Task<ErrorOr<Success>> ChangeTask(string orderNumber, int position, OrderState state,
        ResultCode? resultCode, AwnOperation operation)
    {
        var orderModel = await _equipmentRepository.EquipmentOrderRepository.GetByIdAsync(orderNumber);
        if (orderModel.IsError)
        {
            return orderModel.Errors.ToErrorOr<Success>();
        }

        var taskModel = await _equipmentRepository.EquipmentOrderRepository.GetPositionAsync(orderNumber, position);
        if (taskModel.IsError)
        {
            return taskModel.Errors.ToErrorOr<Success>();
        }

        var model = new TrackingTaskModel();
        model.SetModel(taskModel.Value);
        var tracker = new EquipmentTaskTracker(_equipmentRepository.GetNextEventId(), EventAction.UpdateTask,
            orderNumber, position, model);
        tracker.StartTracking();
        model.State = state;
        model.ResultCode = resultCode ?? model.ResultCode;
        tracker.StopTracking();

        if (tracker.SignalREvent.Changes.Count > 0)
        {
            taskModel.Value.LastModified = DateTime.Now;
            var updated = await _equipmentRepository.EquipmentOrderRepository.UpdatePositionAsync(orderNumber, taskModel.Value);
            if (updated.IsError)
            {
                _logger.LogError("{errorMessage}", updated.FirstError.Description);
                return updated.Errors.ToErrorOr<Success>();
            }

            _trackingContainer.EquipmentTrackingQueue.Enqueue(tracker.SignalREvent);
        }

        return operation == AwnOperation.OprDelete
            ? await SendAwnOrderDelete(orderNumber, position)
            : await SendAwnOrderUpdate(orderModel.Value, taskModel.Value);
    }

    private async Task<ErrorOr<Success>> SendAwnOrderDelete(string orderNumber, int position)
    {
        var sendObject = AwnFactory.CreateAwnSend();
        sendObject.Reference.SetIdAndReference(AwnReferenceId.RefOrder, orderNumber);
        sendObject.Data = AwnFactory.CreateAwnOrder();
        sendObject.Pos = position;
        sendObject.Operation = AwnOperation.OprDelete;
        try
        {
            _logger.LogDebug("Giving back task {order}/{pos}", orderNumber, position);
            await _orderService.SendAsync(sendObject);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }

        return Result.Success;
    }

    private async Task<ErrorOr<Success>> SendAwnOrderUpdate(OrderModel order, TaskModel task)
    {
        var vehicle = await _equipmentRepository.EquipmentVehicleRepository.GetByIdAsync(order.VehicleId);
        if (vehicle.IsError)
        {
            return vehicle.Errors.ToErrorOr<Success>();
        }

        var sendObject = TaskModelExtension.ToAwnSend(task, order);
        sendObject.AddVehicleModel(vehicle.Value);
        if (!string.IsNullOrEmpty(vehicle.Value.OwnerId))
        {
            var owner = await _equipmentRepository.EquipmentOwnerRepository.GetByIdAsync(vehicle.Value.OwnerId);
            if (!owner.IsError)
            {
                owner.Value.AddToAwnSend(sendObject);
                sendObject.Reference.CustomerNumber = owner.Value.Id;
            }
        }

        if (sendObject.Data is IAwnOrder awnOrder)
        {
            awnOrder.OrderState = ToDeviceOrderState(task);
        }

        sendObject.Operation = AwnOperation.OprUpdate;
        sendObject.Reference.KbaNumber = vehicle.Value.KbaNumber;
        sendObject.Reference.VehicleIdentificationNumber = vehicle.Value.Vin;
        sendObject.Reference.LicensePlate = vehicle.Value.LicensePlate;
        try
        {
            _logger.LogDebug("Sending task update {order}/{position}, state {state} to weltelin",
                order.Id, task.Position, task.State);
            await _orderService.SendAsync(sendObject);
        }
        catch (Exception ex)
        {
            _logger.LogError("{ex}", ex.ToString());
            return Error.Failure(description: ex.Message);
        }

        return Result.Success;
    }

    /// <summary>
    /// The state a device reports for its task, in the network states the DMS reads back (Activated
    /// = running, Terminated = finished, Error = finished but not solved); others as ToAwnOrderState.
    /// </summary>
    private static AwnOrderState ToDeviceOrderState(TaskModel task) => task.State switch
    {
        OrderState.Active => AwnOrderState.Activated,
        OrderState.Aborted => AwnOrderState.Cancelled,
        OrderState.Finished => task.ResultCode == ResultCode.NotSolved ? AwnOrderState.Error : AwnOrderState.Terminated,
        _ => task.State.ToAwnOrderState()
    };
}
