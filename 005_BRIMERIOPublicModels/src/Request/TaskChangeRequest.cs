using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// The real side of a task as the equipment reports it when it starts, interrupts, aborts or
/// finishes the task.
/// </summary>
public record TaskChangeRequest
{
    public string TaskId { get; init; } = string.Empty;
    public string? RealLocation { get; init; }
    public string? RealOperator { get; init; }
    public string? RealWorkGroup { get; init; }
    public string? RealOperatorCode { get; init; }
    public ResultCode ResultCode { get; init; }
    public string? ResultText { get; init; }
    public DateTime NextInspection { get; init; }
    public string? ItemNumber { get; init; }
    public ItemUnit ItemUnit { get; init; }
    public string? ExpertiseNumber { get; init; }
    public string? ExpertsName { get; init; }
}
