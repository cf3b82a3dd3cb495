namespace BRIMERIO.Core.Enums;

/// <summary>
/// State of a task inside the application. Names shared with PublicModels.Enums.OrderState keep
/// its numbers; a second name callers use for the same state is an alias of the first.
/// </summary>
public enum OrderState
{
    Active = 1,
    Finished = 2,
    Created = 7,
    Done = 8,
    Inactive,
    Error,
    InTransit,
    InPreparation,
    OutOfOrder,
    Accepted,
    Cancelled,
    Completed,
    Deleted,
    Initiated,
    NotProcessed,
    Aborted,
    Paused,
    ActiveTask = Active,
    FinishedTask = Finished,
    PendingTask = Inactive,
    InterruptedTask = Paused,
    CancelledTask = Cancelled
}
