/*
 * Settable container for update details; every property defaults to an empty string rather than
 * null.
 */
namespace BRIMERIO.Model;

public class UpdateInfoModel
{
    public string Version { get; set; } = string.Empty;
    public string BuildTag { get; set; } = string.Empty;
    public string InfoUrl { get; set; } = string.Empty;
    public string DownloadUrl { get; set; } = string.Empty;

    public string ReleaseNotes { get; set; } = string.Empty;
}
