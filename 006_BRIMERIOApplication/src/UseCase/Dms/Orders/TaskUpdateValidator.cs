/*
 * Decides whether a task update request may be applied to the stored task. ValidateStateTransition
 * returns true when the update is allowed, false when the transition is simply not permitted, and
 * a Forbidden error when a specific rule is broken. ValidateTaskIdChange is an independent check
 * that callers run separately.
 */
using ErrorOr;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Request;

namespace BRIMERIO.Application.UseCase.Dms.Orders;

public static class TaskUpdateValidator
{
    public static ErrorOr<bool> ValidateStateTransition(TaskModel existing, TaskRequest request)
    {
        // Request and stored state are different OrderState enums, so they are matched by numeric
        // value. A null request state skips this branch, and the switch below then returns false
        // for InTransit or InPreparation.
        if (request.State != null && (int)request.State == (int)existing.State)
        {
            // Keeping the same state is allowed only if location, start time and end time are all
            // untouched.
            return CheckCriticalFieldsAreUnchanged(existing, request);
        }

        switch (existing.State)
        {
            case OrderState.InTransit:
                // From InTransit, only a move to Done can succeed, and only with valid real times;
                // any other target returns false rather than an error.
                return request.State == PublicModels.Enums.OrderState.Done ? CheckValidTimeStamps(existing, request) : false;
            case OrderState.InPreparation:
                return request.State == PublicModels.Enums.OrderState.Done ? CheckValidTimeStamps(existing, request) : false;
            case OrderState.Created:
            case OrderState.Done:
            case OrderState.OutOfOrder:
                // These states permit no transition at all.
                return false;
            default:
                // Reached only for a stored state outside the listed members.
                return Error.Forbidden("General.Forbidden", $"order state {existing.State} is undefined");
        }
    }

    public static ErrorOr<Success> ValidateTaskIdChange(TaskModel existing, TaskRequest request)
    {
        // The request's state is tested, not the stored one, so asking for Created lets the taskId
        // change whatever the current state is.
        if (request.State != PublicModels.Enums.OrderState.Created && request.TaskId != existing.TaskId)
        {
            return Error.Forbidden("General.Forbidden", $"taskId can't change from {existing.TaskId} to {request.TaskId} in state {existing.State}");
        }

        return Result.Success;
    }

    private static ErrorOr<bool> CheckValidTimeStamps(TaskModel existing, TaskRequest request)
    {
        // Both conditions must hold: end strictly after start, and start after 1 Jan 2020. Equal
        // start and end times fail the check.
        if (request.RealEndTime > request.RealStartTime && request.RealStartTime > new DateTime(2020, 1, 1))
        {
            return true;
        }
        else
        {
            return Error.Forbidden("General.Forbidden", $"state can't change from {existing.State} to {request.State} without valid real start and end time");
        }
    }

    private static ErrorOr<bool> CheckCriticalFieldsAreUnchanged(TaskModel existing, TaskRequest request)
    {
        // Null and empty locations count as equal.
        var existingLocation = existing.RealLocation ?? string.Empty;
        var newLocation = request.RealLocation ?? string.Empty;

        if (newLocation == existingLocation && request.RealStartTime == existing.RealStartTime && request.RealEndTime == existing.RealEndTime)
        {
            return true;
        }
        else if (newLocation != existingLocation)
        {
            return Error.Forbidden("General.Forbidden", $"task update can't change RealLocation from '{existingLocation}' to '{newLocation}'");
        }
        else if (request.RealStartTime != existing.RealStartTime)
        {
            return Error.Forbidden("General.Forbidden", $"task update can't change RealStartTime from {existing.RealStartTime} to {request.RealStartTime}");
        }
        else
        {
            return Error.Forbidden("General.Forbidden", $"task update can't change RealEndTime from {existing.RealEndTime} to {request.RealEndTime}");
        }
    }
}
