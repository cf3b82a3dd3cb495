/*
 * Record holding an Id, which defaults to empty, and a modification time.
 */
namespace BRIMERIO.PublicModels.Cloud.Response;

public record CloudBaseResponse
{
    public string Id { get; set; } = string.Empty;
    
    public DateTime LastModified { get; set; }
}
