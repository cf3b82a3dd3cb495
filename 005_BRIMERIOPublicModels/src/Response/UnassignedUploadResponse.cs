namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// Answer to an uploaded result file; the ResultId names the stored file in a later
/// unassigned-result request.
/// </summary>
public record UnassignedUploadResponse
{
    /// <summary>
    /// The ID the upload is stored under.
    /// </summary>
    public string ResultId { get; set; } = string.Empty;
}
