namespace BRIMERIO.Core.Domain;

/// <summary>
/// Results that arrived without a matching order position.
/// </summary>
public class UnassignedResultsModel : BaseModel
{
    public string LicensePlate { get; set; } = string.Empty;
    public string Vin { get; set; } = string.Empty;
    public string KbaNumber { get; set; } = string.Empty;
    public string OrderNumber { get; set; } = string.Empty;
    public IList<ResultModel> Results { get; set; } = new List<ResultModel>();
}
