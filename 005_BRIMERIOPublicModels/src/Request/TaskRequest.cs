/*
 * Holds one task's planned and actual values as an immutable record with init-only properties,
 * checked by DataAnnotations attributes when a validator runs over it; the attributes only limit
 * lengths and ranges.
 */
using BRIMERIO.PublicModels.Enums;
using System.ComponentModel.DataAnnotations;

namespace BRIMERIO.PublicModels.Request;

public record TaskRequest
{
    /// <summary>
    /// Position left at its default 0 fails this range, so it must be set to 1–9999.
    /// </summary>
    [Range(1, 9999)]
    public int Position { get; init; }
    /// <summary>
    /// Required plus equal minimum and maximum lengths means exactly 10 characters; the empty
    /// default fails.
    /// </summary>
    [Required]
    [StringLength(10, MinimumLength = 10)]
    public string TaskId { get; init; } = string.Empty;
    /// <summary>
    /// Null passes StringLength, so optional strings may be left out; only given values are
    /// length-checked.
    /// </summary>
    [StringLength(10)]
    public string? PlannedLocation { get; init; }
    [StringLength(10)]
    public string? RealLocation { get; init; }
    /// <summary>
    /// DateTime fields have no validation; omitted ones stay DateTime.MinValue.
    /// </summary>
    public DateTime PlannedStartTime { get; init; }
    public DateTime RealStartTime { get; init; }
    public DateTime PlannedEndTime { get; init; }
    public DateTime RealEndTime { get; init; }	
    [StringLength(30)]
    public string? PlannedOperator { get; init; }
    [StringLength(30)]
    public string? RealOperator { get; init; }
    [StringLength(79)]
    public string? TaskDescription { get; init; }
    /// <summary>
    /// Defaults to Unknown; null appears only when set explicitly.
    /// </summary>
    public OrderState? State { get; init; } = OrderState.Unknown;
    [StringLength(10)]
    public string? PlannedOperatorCode { get; init; } 
    [StringLength(10)]
    public string? RealOperatorCode { get; init; } 
    [StringLength(20)]
    public string? PlannedWorkGroup { get; init; } 
    [StringLength(20)]
    public string? RealWorkGroup { get; init; } 
    [StringLength(100)]
    public string? Comment { get; init; } 
    [StringLength(100)]
    public string? SecurityToken { get; init; }
    /// <summary>
    /// Non-nullable, so an omitted value becomes the enum's zero value.
    /// </summary>
    public ResultCode ResultCode { get; init; }
    [StringLength(80)]
    public string? ResultText { get; init; }
    public bool PermissionGranted { get; init; }
    public DateTime NextInspection { get; init; }
    public double NominalAmount { get; init; }
    public double ActualAmount { get; init; }
    [StringLength(22)]
    public string? ItemNumber { get; init; }
    public ItemUnit? ItemUnit { get; init; }
    [StringLength(13)]
    public string? GeneralUserId { get; init; }
    [StringLength(10)]
    public string? ExpertiseNumber { get; init; }
    [StringLength(15)]
    public string? ExpertsName { get; init; }
}
