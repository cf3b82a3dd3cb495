/*
 * Describes a named trigger by its Cycles and Period values; Name defaults to empty, not null.
 */
namespace BRIMERIO.PublicModels.Cloud.Request;

public class CloudM2MTriggerRequest
{
    public string Name { get; set; } = string.Empty;
    public long Cycles { get; set; }
    public long Period { get; set; }
}
