/*
 * Carries one task result to be validated with data annotations: vehicle identifiers, order number
 * and brief result are optional, while the task id, creation time, result type and data must be
 * supplied.
 */
using BRIMERIO.PublicModels.Enums;
using System.ComponentModel.DataAnnotations;

namespace BRIMERIO.PublicModels.Request
{
    public class CreateResultRequest
    {
        public string? LicensePlate { get; set; }
        public string? Vin { get; set; }
        public string? KbaNumber {  get; set; }
        public string? OrderNumber { get; set; } 
        /// <summary>
        /// Required also rejects an empty or whitespace-only string by default, not just null.
        /// </summary>
        [Required]
        public string TaskId { get; set; }
        public string? BriefResult { get; set; }
        /// <summary>
        /// Nullable, as the enum below, so that Required rejects an omitted value.
        /// </summary>
        [Required]
        public DateTime? Created { get; set; }
        [Required]
        public ResultType? ResultType { get; set; }
        /// <summary>
        /// Holds the result payload, which must be non-empty under the same Required rule.
        /// </summary>
        [Required]
        public string Data { get; set; }
    }
}
