using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Cloud.Response;

/// <summary>
/// Answer of the cloud health endpoint: whether the cloud works and in which mode it runs.
/// </summary>
public record CloudHealthResponse
{
    public bool IsHealthy { get; set; }

    /// <summary>
    /// Mode and Data are taken over into the cloud settings as sent, even out of range.
    /// </summary>
    public CloudMode Mode { get; set; }

    public CloudData Data { get; set; }

    public string ProviderName { get; set; } = string.Empty;

    public string Version { get; set; } = string.Empty;
}
