using System.Text.Json.Serialization;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Core.Enums;
using BRIMERIO.Core.Model;

namespace BRIMERIO.Model;

/// <summary>
/// The settings a user edits, kept as one singleton and saved as camelCase JSON in the settings
/// file; a new instance holds the defaults of a first start.
/// </summary>
public class RuntimeSettings : IRuntimeSettings
{
    public CertificateStatus CertificateStatus { get; set; } = CertificateStatus.Empty;
    public int CleanupDaysOrders { get; set; } = 30;
    public int CleanupDaysResults { get; set; } = 15;
    public int CleanupDaysM2M { get; set; } = 30;
    public int CleanupDaysLpr { get; set; } = 30;
    public List<CloudApi> CloudApis { get; set; } = [];
    public string Language { get; set; } = "en";
    public string LogLevel { get; set; } = "Info";
    public string SelectedCertificateThumbprint { get; set; } = string.Empty;
    public bool SslEnabled { get; set; }
    public bool SwaggerUiEnabled { get; set; }

    [JsonIgnore]
    public string Version { get; } = typeof(RuntimeSettings).Assembly.GetName().Version?.ToString() ?? string.Empty;

    public void Update(IRuntimeSettings settings)
    {
        CertificateStatus = settings.CertificateStatus;
        CleanupDaysOrders = settings.CleanupDaysOrders;
        CleanupDaysResults = settings.CleanupDaysResults;
        CleanupDaysM2M = settings.CleanupDaysM2M;
        CleanupDaysLpr = settings.CleanupDaysLpr;
        CloudApis = settings.CloudApis;
        Language = settings.Language;
        LogLevel = settings.LogLevel;
        SelectedCertificateThumbprint = settings.SelectedCertificateThumbprint;
        SslEnabled = settings.SslEnabled;
        SwaggerUiEnabled = settings.SwaggerUiEnabled;
    }
}
