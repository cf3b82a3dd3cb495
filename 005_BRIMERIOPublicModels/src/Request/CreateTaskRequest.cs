using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// The planned side of a new task. The real side, state and result are not part of it; the task
/// starts with them unset.
/// </summary>
public record CreateTaskRequest
{
    public string TaskId { get; init; } = string.Empty;
    public int Position { get; init; }
    public string? PlannedLocation { get; init; }
    public DateTime PlannedStartTime { get; init; }
    public DateTime PlannedEndTime { get; init; }
    public string? PlannedOperator { get; init; }
    public string? TaskDescription { get; init; }
    public string? PlannedOperatorCode { get; init; }
    public string? PlannedWorkGroup { get; init; }
    public string? Comment { get; init; }
    public string? SecurityToken { get; init; }
    public DateTime NextInspection { get; init; }
    public double NominalAmount { get; init; }
    public string? ItemNumber { get; init; }
    public ItemUnit? ItemUnit { get; init; }
    public string? GeneralUserId { get; init; }
}
