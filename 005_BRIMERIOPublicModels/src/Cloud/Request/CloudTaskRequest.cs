/*
 * Holds one task of a cloud request as a record built on CloudBaseRequest, pairing planned and
 * real values for location, times, operator and work group with result and amount data. Data
 * annotations set the validation limits, and enums travel as JSON strings. The parameterless
 * constructor fills in defaults, and the protected copy constructor, which `with` expressions
 * call, copies every property after the base part.
 */
using BRIMERIO.PublicModels.Enums;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace BRIMERIO.PublicModels.Cloud.Request;

public record CloudTaskRequest : CloudBaseRequest
{
    public int Position { get; set; }

    /// <summary>
    /// Required rejects null and, by default, empty strings, so the empty default set in the
    /// constructor fails until a value of 2 to 100 characters is assigned; PlannedOperator and
    /// TaskDescription follow the same rule.
    /// </summary>
    [Required]
    [StringLength(100, MinimumLength = 2)]
    public string PlannedLocation { get; set; }

    public string RealLocation { get; set; }

    public DateTime PlannedStartTime { get; set; }

    public DateTime RealStartTime { get; set; }

    public DateTime PlannedEndTime { get; set; }

    public DateTime RealEndTime { get; set; }

    [Required]
    [StringLength(100, MinimumLength = 2)]
    public string PlannedOperator { get; set; }

    public string RealOperator { get; set; }

    [Required]
    [StringLength(100, MinimumLength = 2)]
    public string TaskDescription { get; set; }

    /// <summary>
    /// Required never fails on an enum, because a value type cannot be null, so an unset State
    /// holds the enum's zero value; the converter writes and reads it by member name.
    /// </summary>
    [Required]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public OrderState State { get; set; }

    /// <summary>
    /// StringLength skips null but checks any string, so a 36-character value passes while 35 or 39
    /// fails; the next three codes share these limits.
    /// </summary>
    [StringLength(38, MinimumLength = 36)]
    public string PlannedOperatorCode { get; set; }

    [StringLength(38, MinimumLength = 36)]
    public string RealOperatorCode { get; set; }

    [StringLength(38, MinimumLength = 36)]
    public string PlannedWorkGroup { get; set; }

    [StringLength(38, MinimumLength = 36)]
    public string RealWorkGroup { get; set; }

    [StringLength(200, MinimumLength = 0)]
    public string Comment { get; set; }

    [StringLength(64, MinimumLength = 16)]
    public string SecurityToken { get; set; }

    [Required]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ResultCode ResultCode { get; set; }

    [StringLength(1000, MinimumLength = 0)]
    public string ResultText { get; set; }

    public bool PermissionGranted { get; set; }

    public DateTime NextInspection { get; set; }

    /// <summary>
    /// Range bounds are inclusive, so 0 and 1000 pass and 1000.5 fails.
    /// </summary>
    [Required]
    [Range(0, 1000)]
    public double NominalAmount { get; set; }

    [Required]
    [Range(0, 1000)]
    public double ActualAmount { get; set; }

    [StringLength(50, MinimumLength = 0)]
    public string ItemNumber { get; set; }

    [Required]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ItemUnit ItemUnit { get; set; }

    [StringLength(50, MinimumLength = 0)]
    public string GeneralUserId { get; set; }

    [StringLength(50, MinimumLength = 0)]
    public string ExpertiseNumber { get; set; }

    [StringLength(100, MinimumLength = 0)]
    public string ExpertsName { get; set; }

    public IEnumerable<CloudResultRequest> Results { get; set; }

    public CloudTaskRequest() : base()
    {
        PlannedLocation = string.Empty;
        RealLocation = string.Empty;
        // Both start times default to 11 November 1111 at 11:11:11, while the end times and
        // NextInspection keep DateTime's default of 1 January 0001.
        PlannedStartTime = new DateTime(1111, 11, 11, 11, 11, 11);
        RealStartTime = new DateTime(1111, 11, 11, 11, 11, 11);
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
        Results = new List<CloudResultRequest>();
    }

    /// <summary>
    /// Value-typed properties are copied, while the strings and the Results sequence are assigned
    /// by reference, so the copy and the original share one collection instance.
    /// </summary>
    protected CloudTaskRequest(CloudTaskRequest original)
        : base(original)
    {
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
        Results = original.Results;
    }
}
