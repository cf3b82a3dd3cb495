/*
 * Holds one cloud task response as a record: planned versus actual location, times, operator, work
 * group and amounts, plus state, result details and a collection of result entries. The public
 * constructor gives every string and the result collection a non-null empty value. The protected
 * copy constructor is chained to the base record's copy constructor and is what `with` expressions
 * use to clone an instance.
 */
using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Cloud.Response;

/// <summary>
///     Ответ для работы с задачами
/// </summary>
public record CloudTaskResponse : CloudBaseResponse
{
    /// <inheritdoc />
    public CloudTaskResponse()
    {
        // Only the string properties and Results are set here. DateTime members stay at
        // DateTime.MinValue, numbers at zero, PermissionGranted at false and enums at their zero
        // value.
        PlannedLocation = string.Empty;
        RealLocation = string.Empty;
        PlannedOperator = string.Empty;
        RealOperator = string.Empty;
        TaskDescription = string.Empty;
        PlannedOperatorCode = string.Empty;
        RealOperatorCode = string.Empty;
        PlannedWorkGroup = string.Empty;
        RealWorkGroup = string.Empty;
        Comment = string.Empty;
        SecurityToken = string.Empty;
        ResultText = string.Empty;
        ItemNumber = string.Empty;
        GeneralUserId = string.Empty;
        ExpertiseNumber = string.Empty;
        ExpertsName = string.Empty;
        Results = new List<CloudResultResponse>();
    }

    /// <inheritdoc />
    protected CloudTaskResponse(CloudTaskResponse original) : base(original)
    {
        // Every property must be copied by hand here. A property added to the record but not here
        // comes out of a `with` copy at its default value.
        Position = original.Position;
        PlannedLocation = original.PlannedLocation;
        RealLocation = original.RealLocation;
        PlannedStartTime = original.PlannedStartTime;
        RealStartTime = original.RealStartTime;
        PlannedEndTime = original.PlannedEndTime;
        RealEndTime = original.RealEndTime;
        PlannedOperator = original.PlannedOperator;
        RealOperator = original.RealOperator;
        TaskDescription = original.TaskDescription;
        State = original.State;
        PlannedOperatorCode = original.PlannedOperatorCode;
        RealOperatorCode = original.RealOperatorCode;
        PlannedWorkGroup = original.PlannedWorkGroup;
        RealWorkGroup = original.RealWorkGroup;
        Comment = original.Comment;
        SecurityToken = original.SecurityToken;
        ResultCode = original.ResultCode;
        ResultText = original.ResultText;
        PermissionGranted = original.PermissionGranted;
        NextInspection = original.NextInspection;
        NominalAmount = original.NominalAmount;
        ActualAmount = original.ActualAmount;
        ItemNumber = original.ItemNumber;
        ItemUnit = original.ItemUnit;
        GeneralUserId = original.GeneralUserId;
        ExpertiseNumber = original.ExpertiseNumber;
        ExpertsName = original.ExpertsName;
        // Results is copied by reference, so the copy and the original share one collection
        // instance, and changes to that collection are seen through both.
        Results = original.Results;
    }

    public int Position { get; set; }
    public string PlannedLocation { get; set; }
    public string RealLocation { get; set; }
    public DateTime PlannedStartTime { get; set; }
    public DateTime RealStartTime { get; set; }
    public DateTime PlannedEndTime { get; set; }
    public DateTime RealEndTime { get; set; }
    public string PlannedOperator { get; set; }
    public string RealOperator { get; set; }
    public string TaskDescription { get; set; }
    public OrderState State { get; set; }
    public string PlannedOperatorCode { get; set; }
    public string RealOperatorCode { get; set; }
    public string PlannedWorkGroup { get; set; }
    public string RealWorkGroup { get; set; }
    public string Comment { get; set; }
    public string SecurityToken { get; set; }
    public ResultCode ResultCode { get; set; }
    public string ResultText { get; set; }
    public bool PermissionGranted { get; set; }
    public DateTime NextInspection { get; set; }
    public double NominalAmount { get; set; }
    public double ActualAmount { get; set; }
    public string ItemNumber { get; set; }
    public ItemUnit ItemUnit { get; set; }
    public string GeneralUserId { get; set; }
    public string ExpertiseNumber { get; set; }
    public string ExpertsName { get; set; }
    /// <summary>
    /// Declared as IEnumerable, so callers can only enumerate it without casting. The default
    /// constructor supplies an empty List.
    /// </summary>
    public IEnumerable<CloudResultResponse> Results { get; set; }
}
