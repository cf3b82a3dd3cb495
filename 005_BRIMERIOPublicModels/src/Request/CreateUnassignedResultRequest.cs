using System.ComponentModel.DataAnnotations;

namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// Sends an uploaded result file, named by the ResultId of its upload, to WelteLin as a result
/// that belongs to no order; the vehicle fields tell which vehicle it was measured on.
/// </summary>
public class CreateUnassignedResultRequest
{
    /// <summary>
    /// The ResultId the upload answered with.
    /// </summary>
    [Required]
    public string ResultId { get; set; }
    [Required]
    public string TaskId { get; set; }
    public string? LicensePlate { get; set; }
    public string? Vin { get; set; }
    public string? KbaNumber { get; set; }
    public string? BriefResult { get; set; }
}
