/*
 * Describes a result not tied to a task, identified by vehicle data such as licence plate and VIN,
 * with result code, type and text checked by data annotations; the constructor sets string
 * defaults and the copy constructor serves `with` expressions.
 */
using BRIMERIO.PublicModels.Enums;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace BRIMERIO.PublicModels.Cloud.Request;

public record CloudUnassignedResultRequest : CloudBaseRequest
{
    [Required]
    [StringLength(15, MinimumLength = 2)]
    public string LicensePlate { get; set; }

    [StringLength(17, MinimumLength = 6)]
    public string Vin { get; set; }

    [StringLength(13, MinimumLength = 7)]
    public string KbaNumber { get; set; }

    [StringLength(13, MinimumLength = 7)]
    public string OrderNumber { get; set; }

    /// <summary>
    /// The constructor gives BriefResult no default, so it stays null and Required fails until it
    /// is set; an empty string fails as well.
    /// </summary>
    [Required]
    [StringLength(100, MinimumLength = 0)]
    public string BriefResult { get; set; }

    [Required]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ResultCode ResultCode { get; set; }

    [Required]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ResultType ResultType { get; set; }

    [Required]
    [StringLength(1000, MinimumLength = 0)]
    public string Result { get; set; }

    public CloudUnassignedResultRequest() : base()
    {
        LicensePlate = string.Empty;
        Vin = string.Empty;
        KbaNumber = string.Empty;
        OrderNumber = string.Empty;
        Result = string.Empty;
    }

    /// <summary>
    /// Copies all eight properties after the base part.
    /// </summary>
    protected CloudUnassignedResultRequest(CloudUnassignedResultRequest original)
        : base(original)
    {
        LicensePlate = original.LicensePlate;
        Vin = original.Vin;
        KbaNumber = original.KbaNumber;
        OrderNumber = original.OrderNumber;
        BriefResult = original.BriefResult;
        ResultCode = original.ResultCode;
        ResultType = original.ResultType;
        Result = original.Result;
    }
}
