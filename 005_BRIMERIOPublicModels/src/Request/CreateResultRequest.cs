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
        [Required]
        public string TaskId { get; set; }
        public string? BriefResult { get; set; }
        /// <summary>
        /// Required never fails on this non-nullable DateTime or the enum below; an omitted value
        /// arrives as its default and still passes validation.
        /// </summary>
        [Required]
        public DateTime Created { get; set; }
        [Required]
        public ResultType ResultType { get; set; }
        [Required]
        public string Data { get; set; }
    }
}
