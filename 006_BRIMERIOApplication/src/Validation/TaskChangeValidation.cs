/*
 * Decides whether a task may move to a requested state and whether its task id may change,
 * returning either Success or the first Forbidden or Conflict error hit. Checks run in a fixed
 * order and stop at the first failure. The non-active pre-check passes id checks to
 * IsValidTaskIdChange, which uses the shared seven-character prefix to pick the oil or emission
 * rules and otherwise requires an exact match. The active pre-check does not use those rules and
 * requires the id to be unchanged.
 */
using ErrorOr;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Validation;

public static class TaskChangeValidation {
    /// <summary>
    /// An active task must stay at its location: a missing location is Forbidden, but a different
    /// stored RealLocation is reported as a Conflict. The id must also match exactly, so no
    /// generic-to-specific narrowing is allowed here.
    /// </summary>
    public static ErrorOr<Success> PreChecksInActiveState(TaskModel task, string requestedLocation, string requestedTaskId, string targetState) {

        if (task.State != OrderState.Active)
            return Error.Forbidden($"General.Forbidden", $"Task is not Active (is {task.State}), change to {targetState} not possible");

        if (string.IsNullOrEmpty(requestedLocation))
            return Error.Forbidden($"General.Forbidden", $"Real location is required to set task to {targetState}");

        if (task.RealLocation != requestedLocation)
            return Error.Conflict($"General.Conflict", $"Task is already handled by another service with location {task.RealLocation}");

        if (task.TaskId != requestedTaskId)
            return Error.Forbidden($"General.Forbidden", $"Invalid taskId change from {task.TaskId} to {requestedTaskId}");

        return Result.Success;
    }

    /// <summary>
    /// Checks before a task is started, in order: state not active, then location present, then a
    /// valid task id change. The first failure wins.
    /// </summary>
    public static ErrorOr<Success> PreChecksNotInActiveState(TaskModel task, string requestedLocation, string requestedTaskId, string targetState) {

        if (task.State == OrderState.Active)
            return Error.Forbidden($"General.Forbidden", $"Task is already Active, change to {targetState} not possible");

        if (string.IsNullOrEmpty(requestedLocation))
            return Error.Forbidden($"General.Forbidden", $"Real location is required to set task to {targetState}");

        return IsValidTaskIdChange(task.TaskId, requestedTaskId);
    }

    public static ErrorOr<Success> IsValidTaskIdChange(string existingTaskId, string requestTaskId) {

        // Ids with different seven-character prefixes are rejected before any family rule; for
        // example "AWNTXOM011" against "AWNTXEM060". Substring throws if either id is shorter than
        // seven characters.
        if (existingTaskId.Substring(0, 7) != requestTaskId.Substring(0, 7))
            return Error.Forbidden($"General.Forbidden", $"Task {existingTaskId} can not change to {requestTaskId}");

        if (existingTaskId.StartsWith("AWNTXOM"))
            return IsValidIdChangeOil(existingTaskId, requestTaskId);

        if (existingTaskId.StartsWith("AWNTXEM"))
            return IsInvalidIdChangeEmission(existingTaskId, requestTaskId);

        // Ids of any other prefix must match exactly.
        if (existingTaskId != requestTaskId)
            return Error.Forbidden($"General.Forbidden", $"Invalid taskId change from {existingTaskId} to {requestTaskId}");

        return Result.Success;
    }

    /// <summary>
    /// A generic id ending "000" may become any id not ending "000". Every other emission id must
    /// stay exactly as it is.
    /// </summary>
    static ErrorOr<Success> IsInvalidIdChangeEmission(string existingTaskId, string requestTaskId) {

        // generic task can change to a more specific task, not vice versa (client sends task id that was first received)
        if (existingTaskId.EndsWith("000")) {
            if (requestTaskId.EndsWith("000"))
                return Error.Forbidden($"General.Forbidden", $"Emission test requires change from generic {existingTaskId} to a more specific task like AWNTXEM060");
        }

        else {
            if (existingTaskId != requestTaskId)
                return Error.Forbidden($"General.Forbidden", $"Invalid taskId change from {existingTaskId} to {requestTaskId}");
        }

        return Result.Success;
    }

    static ErrorOr<Success> IsValidIdChangeOil(string existingTaskId, string requestTaskId) {


        // Example: generic "AWNTXOM000" may become "AWNTXOM011", but not "AWNTXOM010" (a group) or
        // another id ending "000".
        if (existingTaskId.EndsWith("000")) {
            // generic task can change from group to specific task, not vice versa (client sends task id that was first received)
            if (requestTaskId.EndsWith("000"))
                return Error.Forbidden($"General.Forbidden", $"Oil/fluid dispense: Generic task {existingTaskId} must change to a more specific task like AWNTXOM011");

            else if (requestTaskId.EndsWith("010") || requestTaskId.EndsWith("020") || requestTaskId.EndsWith("030"))
                return Error.Forbidden($"General.Forbidden", $"Oil/fluid dispense: Generic task {existingTaskId} can not change to group {requestTaskId}, must change to a more specific task like AWNTXOM011");
        }

        else {

            // group tasks can only change to specific tasks within the same group, not vice versa or from one group to another
            if (existingTaskId.EndsWith("010") || existingTaskId.EndsWith("020") || existingTaskId.EndsWith("030"))
                if (existingTaskId[..9] == requestTaskId[..9]) {

                    // Equal first nine characters mean the same group, so "AWNTXOM010" may become
                    // "AWNTXOM011" but not itself. A request for a different group skips this
                    // block and fails the exact-match check below.
                    if (requestTaskId.EndsWith("0"))
                        return Error.Forbidden($"General.Forbidden", $"Oil/fluid dispense: Group task {existingTaskId} must change to a more specific task like AWNTXOM011");

                    else
                        return Result.Success;
                }

            // specific task can only change within the same group
            if (existingTaskId.EndsWith("040") || existingTaskId.EndsWith("050") || existingTaskId.EndsWith("060") || existingTaskId.EndsWith("070") || existingTaskId.EndsWith("080")) {
                // Ids ending 040 to 080 may change to any id with the same first nine characters,
                // so "AWNTXOM040" may become "AWNTXOM045" but not "AWNTXOM011". The range slice
                // throws if an id is shorter than nine characters.
                if (existingTaskId[..9] != requestTaskId[..9])
                    return Error.Forbidden($"General.Forbidden", $"Oil/fluid dispense: Can not change group from {existingTaskId} to {requestTaskId}");

                else
                    return Result.Success;
            }

            // Remaining ids, such as the specific "AWNTXOM011", must stay exactly the same.
            if (existingTaskId != requestTaskId)
                return Error.Forbidden($"General.Forbidden", $"Oil/fluid dispense: Invalid taskId change from {existingTaskId} to {requestTaskId}");
        }

        return Result.Success;
    }
}
