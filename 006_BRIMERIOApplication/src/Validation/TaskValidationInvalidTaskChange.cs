/*
 * Decides whether a task action may go ahead on the current task and returns ErrorOr results whose
 * codes and messages come from Server.CreateWrapper. PreChecksInActiveState runs its checks in a
 * fixed order and returns the first failure. IsInvalidTaskIdChange returns true when switching
 * between two task ids is not allowed: ids whose first seven characters differ are always
 * rejected, and depending on the id's prefix it hands off to one of two rule methods. All other
 * ids must match exactly.
 */
using ErrorOr;
using BRIMERIO.Application.Internal;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Validation;

public static class TaskValidationInvalidTaskChange
{
    /// <summary>
    /// The order is state, then an empty location, then a location mismatch, then a task id
    /// mismatch; only the first failing check is reported.
    /// </summary>
    public static ErrorOr<Success> PreChecksInActiveState(
        TaskModel current, string requestedLocation, string newTaskId, string taskActionName)
    {
        if (current.State != OrderState.Active)
        {
            return ErrorOr.Error.Forbidden(Server.CreateWrapper(0), $"{Server.CreateWrapper(38)}{current.State}{Server.CreateWrapper(88)}{taskActionName}{Server.CreateWrapper(118)}");
        }

        if (string.IsNullOrEmpty(requestedLocation))
            return ErrorOr.Error.Forbidden(Server.CreateWrapper(0), $"{Server.CreateWrapper(148)}{taskActionName}");

        // Mismatches are reported as Conflict, whereas a wrong state or a missing location is
        // Forbidden.
        if (current.RealLocation != requestedLocation)
            return Error.Conflict(Server.CreateWrapper(234), $"{Server.CreateWrapper(270)}{current.RealLocation}");

        if (current.TaskId != newTaskId)
        {
            return Error.Conflict(Server.CreateWrapper(234), $"{Server.CreateWrapper(388)}{current.TaskId}{Server.CreateWrapper(446)}{newTaskId}");
        }

        return Result.Success;
    }

    public static bool IsInvalidTaskIdChange(string txn, string current)
    {
        // Both ids must be at least seven characters long, or Substring throws
        // ArgumentOutOfRangeException.
        if (txn.Substring(0, 7) != current.Substring(0, 7))
            return true;

        if (txn.StartsWith(Server.CreateWrapper(458)))
            return InvokeRule(txn, current);

        if (txn.StartsWith(Server.CreateWrapper(476)))
            return PrintRule(txn, current);

        return txn != current;
    }
    
    private static bool PrintRule(string txn, string current)
    {
        // When txn ends with the suffix, the change is rejected only if current has the same
        // suffix; otherwise the ids must be equal.
        return txn.EndsWith(Server.CreateWrapper(494)) ? current.EndsWith(Server.CreateWrapper(494)) : txn != current;
    }

    private static bool InvokeRule(string txn, string current)
    {
        if (txn.EndsWith(Server.CreateWrapper(494)))
            return current.EndsWith(Server.CreateWrapper(494));

        // These suffixes compare only the first nine characters, so both ids need at least nine; a
        // change is also rejected when current ends with the suffix from 534.
        if (txn.EndsWith(Server.CreateWrapper(504)) || txn.EndsWith(Server.CreateWrapper(514)) || txn.EndsWith(Server.CreateWrapper(524)))
            return txn.Substring(0, 9) != current.Substring(0, 9) || current.EndsWith(Server.CreateWrapper(534));

        if (txn.EndsWith(Server.CreateWrapper(540)) || txn.EndsWith(Server.CreateWrapper(550)) || txn.EndsWith(Server.CreateWrapper(560))
            || txn.EndsWith(Server.CreateWrapper(570)) || txn.EndsWith(Server.CreateWrapper(580)))
            return txn.Substring(0, 9) != current.Substring(0, 9);

        // Any other suffix requires an exact match.
        return txn != current;
    }
}
