using BRIMERIO.Core.Enums;
using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.Core.Model;

/// <summary>
/// One configured cloud as kept in the runtime settings. The password is not kept here; it lives
/// in the platform's credential store under Url and User.
/// </summary>
public class CloudApi
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public string User { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string PrivacyPolicy { get; set; } = string.Empty;
    public string Hotline { get; set; } = string.Empty;
    public string TaskList { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public DateTime LastReported { get; set; } = DateTime.MinValue;
    public CloudData Data { get; set; }
    public CloudMode Mode { get; set; }
    public CloudState State { get; set; }
}
