/*
 * Applies cloud reports that a task at an order position has ended or has started. Both methods
 * load the position with GetTaskFromRepository, check the reported change, set fields on the
 * loaded entity, persist it with UpdatePositionAsync and only then notify the equipment connector.
 * Because the repository is written before the connector is called, a missing or failing connector
 * returns an error even though the new state is already stored. Each failing step returns its
 * first ErrorOr error, and most of them are logged first.
 */
using System.Text.Json;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.Validation;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels;
using BRIMERIO.PublicModels.Cloud;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Enums;
using OrderState = BRIMERIO.Core.Enums.OrderState;
using CoreEnums = BRIMERIO.Core.Enums;
using ResultCode = BRIMERIO.Core.Enums.ResultCode;

namespace BRIMERIO.Plugins.CloudConnector;

public partial class CloudService : ICloudService, ICloudExport, IDisposable
{
    /// <summary>
    /// Accepts only the three terminal public states and maps them to core states: Interrupted
    /// becomes InterruptedTask, Terminated becomes CancelledTask and Finished becomes FinishedTask.
    /// For example, a Terminated report ends with the connector's FinishTaskNotSolved.
    /// </summary>
    private async Task<ErrorOr<Success>> FinishTask(string orderNumber, int position,
        CloudTaskResponse finishedTask)
    {
        // Any other reported state returns Forbidden before the repository is read, so nothing is
        // changed.
        if (finishedTask.State != BRIMERIO.PublicModels.Enums.OrderState.Interrupted &&
            finishedTask.State != BRIMERIO.PublicModels.Enums.OrderState.Terminated &&
            finishedTask.State != BRIMERIO.PublicModels.Enums.OrderState.Finished)
        {
            _logger.LogError("Finish task called with wrong state {state}, ignored!", finishedTask.State);
            return Error.Forbidden("General.Forbidden",
                $"Finish task called with wrong state {finishedTask.State}, ignored!");
        }

        var taskResult = await GetTaskFromRepository(orderNumber, position);
        if (taskResult.IsError)
        {
            _logger.LogError(taskResult.FirstError.Description);
            return taskResult.FirstError;
        }


        // Validation runs before EndTaskUpdate, so a rejected report leaves the stored position
        // untouched. The public state is passed as its enum name.
        var checks = TaskChangeValidation
            .PreChecksInActiveState(taskResult.Value, finishedTask.RealLocation, finishedTask.Id,
                finishedTask.State.ToString());
        if (checks.IsError)
        {
            _logger.LogError(checks.FirstError.Description);
            return checks.FirstError;
        }

        //update statuses
        var posChanges = await EndTaskUpdate(orderNumber, finishedTask, taskResult.Value);
        // posChanges holds the EndTaskUpdate result here; the same variable is reused below for
        // the connector result.
        if (posChanges.IsError)
        {
            _logger.LogError(posChanges.FirstError.Description);
            return posChanges.FirstError;
        }

        // Only the three terminal states can reach this point.
        taskResult.Value.State = finishedTask.State switch
        {
            BRIMERIO.PublicModels.Enums.OrderState.Interrupted => OrderState.InterruptedTask,
            BRIMERIO.PublicModels.Enums.OrderState.Terminated => OrderState.CancelledTask,
            _ => OrderState.FinishedTask
        };
        // At this point the new state exists only on the in-memory entity; it becomes stored in
        // the UpdatePositionAsync call below.
        _logger.LogInformation("Setting task {orderNumber}/{position} to {action}, result {resultCode}",
            orderNumber, position, taskResult.Value.State.ToString(), taskResult.Value.ResultCode);

        var result = await _repository.EquipmentOrderRepository.UpdatePositionAsync(orderNumber, taskResult.Value);
        if (result.IsError)
        {
            return result.FirstError;
        }

        // This check comes after the repository update, so without a connector the stored task is
        // already terminal while the caller receives Unexpected.
        if (_equipmentConnector is null)
        {
            _logger.LogError("EquipmentConnector not available!");
            return Error.Unexpected("General.Unexpected", "EquipmentConnector is not available!");
        }

        // The three branches cover every state the switch above can produce, so posChanges is
        // always replaced by a connector result before it is checked.
        if (taskResult.Value.State == OrderState.FinishedTask)
        {
            //didn't call before because not want to raise to fast
            posChanges = await _equipmentConnector.FinishTask(orderNumber, position);
        }
        else if (taskResult.Value.State == OrderState.InterruptedTask)
        {
            posChanges = await _equipmentConnector.InterruptTask(orderNumber, position);
        }
        else if (taskResult.Value.State == OrderState.CancelledTask)
        {
            posChanges = await _equipmentConnector.FinishTaskNotSolved(orderNumber, position);
        }

        if (posChanges.IsError)
        {
            _logger.LogError(posChanges.FirstError.Description);
            return posChanges.FirstError;
        }

        _logger.LogDebug("Task changed successfully to {state}", taskResult.Value.State);

        return Result.Success;
    }


    /// <summary>
    /// Moves a pending or interrupted position to ActiveTask for the reported location, resets its
    /// result fields and then starts the task on the equipment connector. A repeated start from the
    /// same location succeeds without writing anything.
    /// </summary>
    private async Task<ErrorOr<Success>> StartCollaborationTask(string orderNumber, int position,
        CloudTaskResponse startedTask)
    {
        var taskResult = await GetTaskFromRepository(orderNumber, position);
        if (taskResult.IsError)
        {
            _logger.LogError(taskResult.FirstError.Description);
            return taskResult.FirstError;
        }

        // Checked after loading, so a missing position is reported before a missing location.
        if (string.IsNullOrEmpty(startedTask.RealLocation))
        {
            _logger.LogError("Real location is required to start a task");
            return Error.Validation("General.Validation", "Real location is required to start a task");
        }

        // Example: stored ActiveTask at location "A". A report from "A" returns Success with no
        // write, while a report from "B" returns Conflict.
        if (taskResult.Value.State == OrderState.ActiveTask)
        {
            if (taskResult.Value.RealLocation == startedTask.RealLocation)
            {
                _logger.LogWarning("Task is already active, ignored");
                return Result.Success;
            }

            _logger.LogError("Error, task is already handled by another service with location {RealLocation}",
                taskResult.Value.RealLocation);

            return Error.Conflict("General.Conflict",
                $"Error, task is already handled by another service with location {taskResult.Value.RealLocation}");
        }

        // Finished and cancelled tasks cannot be restarted. An interrupted task can be resumed.
        if (taskResult.Value.State is not (OrderState.PendingTask or OrderState.InterruptedTask))
        {
            _logger.LogError("Error, task is in wrong state {State}, can't be started", taskResult.Value.State);

            return Error.Conflict("General.Conflict",
                $"Error, task is in wrong state {taskResult.Value.State}, can't be started");
        }

        //validate new values
        var check = TaskChangeValidation.IsValidTaskIdChange(taskResult.Value.TaskId, startedTask.Id);
        if (check.IsError)
        {
            _logger.LogError("Invalid taskId change from {oldTaskId} to {newTaskId}", taskResult.Value.TaskId,
                startedTask.Id);
            return check.FirstError;
        }

        // Fields are assigned only after every check has passed, so a rejected start leaves the
        // entity unchanged.
        taskResult.Value.TaskId = startedTask.Id;
        taskResult.Value.State = OrderState.ActiveTask;
        taskResult.Value.LastModified = DateTime.Now;
        taskResult.Value.RealLocation = startedTask.RealLocation;

        //set to default values
        taskResult.Value.ResultCode = ResultCode.NotSolved;
        // Clearing the result text and code means a resumed interrupted task carries no result
        // from its earlier run.
        taskResult.Value.ResultText = string.Empty;
        taskResult.Value.RealStartTime = DateTime.Now;
        taskResult.Value.RealOperator = startedTask.RealOperator;
        taskResult.Value.RealOperatorCode = startedTask.RealOperatorCode;
        taskResult.Value.RealWorkGroup = startedTask.RealWorkGroup;
        // RealEndTime is overwritten with a fixed date, so an end time left by an earlier
        // interrupted run is discarded.
        taskResult.Value.RealEndTime = new DateTime(1111, 11, 11, 11, 11, 11);

        // The cast converts by numeric value between the public and core ItemUnit enums, so their
        // underlying numbers must match.
        taskResult.Value.ItemUnit = (CoreEnums.ItemUnit)startedTask.ItemUnit;
        taskResult.Value.ActualAmount = startedTask.ActualAmount;
        taskResult.Value.ItemNumber = startedTask.ItemNumber;
        taskResult.Value.ExpertiseNumber = startedTask.ExpertiseNumber;
        taskResult.Value.ExpertsName = startedTask.ExpertsName;

        _logger.LogInformation("Starting task {orderNumber}/{position}", orderNumber, position);

        var result =
            await _repository.EquipmentOrderRepository.UpdatePositionAsync(orderNumber, taskResult.Value);
        if (result.IsError)
        {
            return result.FirstError;
        }

        if (_equipmentConnector is null)
        {
            _logger.LogError("EquipmentConnector is not available!");
            return Error.Unexpected("General.Unexpected", "EquipmentConnector is not available!");
        }


        // The connector is started only after the repository write has succeeded.
        var startEquimentTask = await _equipmentConnector.StartTask(orderNumber, position);
        if (startEquimentTask.IsError)
        {
            _logger.LogError(startEquimentTask.FirstError.Description);
            return startEquimentTask.FirstError;
        }

        _logger.LogDebug("Task changed successfully to {state}", taskResult.Value.State);

        return Result.Success;
    }
}
