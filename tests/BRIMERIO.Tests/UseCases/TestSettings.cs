using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Core.Enums;
using BRIMERIO.Core.Model;

namespace BRIMERIO.Tests.UseCases;

/// <summary>
/// Test double of IRuntimeSettings for the tests that wire parts as Program.cs does (cleanups, cloud, device).
/// </summary>
internal sealed class TestSettings : IRuntimeSettings
{
    public void Update(IRuntimeSettings settings) => throw new NotSupportedException();
    public CertificateStatus CertificateStatus { get; set; }
    public int CleanupDaysOrders { get; set; } = 5;
    public int CleanupDaysResults { get; set; } = 5;
    public int CleanupDaysM2M { get; set; } = 5;
    public int CleanupDaysLpr { get; set; } = 5;
    public List<CloudApi> CloudApis { get; set; } = [];
    public string Language { get; set; } = "en";
    public string LogLevel { get; set; } = "Info";
    public string SelectedCertificateThumbprint { get; set; } = "";
    public bool SslEnabled { get; set; }
    public bool SwaggerUiEnabled { get; set; }
    public string Version { get; init; } = "test";
}
