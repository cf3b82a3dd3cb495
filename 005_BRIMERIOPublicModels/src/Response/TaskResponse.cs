using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// A task (one position of an order) with its planned and real data and its results.
/// </summary>
public record TaskResponse
{
    public DateTime LastModified { get; set; }
    public int Position { get; set; }
    public string TaskId { get; set; } = string.Empty;
    public string PlannedLocation { get; set; } = string.Empty;
    public string RealLocation { get; set; } = string.Empty;
    public DateTime PlannedStartTime { get; set; }
    public DateTime RealStartTime { get; set; }
    public DateTime PlannedEndTime { get; set; }
    public DateTime RealEndTime { get; set; }
    public string PlannedOperator { get; set; } = string.Empty;
    public string RealOperator { get; set; } = string.Empty;
    public string TaskDescription { get; set; } = string.Empty;
    public OrderState State { get; set; }
    public string PlannedOperatorCode { get; set; } = string.Empty;
    public string RealOperatorCode { get; set; } = string.Empty;
    public string PlannedWorkGroup { get; set; } = string.Empty;
    public string RealWorkGroup { get; set; } = string.Empty;
    public string Comment { get; set; } = string.Empty;
    public string SecurityToken { get; set; } = string.Empty;
    public ResultCode ResultCode { get; set; }
    public string ResultText { get; set; } = string.Empty;
    public bool PermissionGranted { get; set; }
    public DateTime NextInspection { get; set; }
    public double NominalAmount { get; set; }
    public double ActualAmount { get; set; }
    public string ItemNumber { get; set; } = string.Empty;
    public ItemUnit ItemUnit { get; set; }
    public string GeneralUserId { get; set; } = string.Empty;
    public string ExpertiseNumber { get; set; } = string.Empty;
    public string ExpertsName { get; set; } = string.Empty;

    /// <summary>
    /// The results of the task; starts as an empty list.
    /// </summary>
    public IEnumerable<ResultResponse> Results { get; set; } = new List<ResultResponse>();
}
