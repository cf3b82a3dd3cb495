/*
 * Mutable runtime settings covering certificate status, day counts for cleaning up orders,
 * results, M2M and Lpr data, the list of cloud APIs, language, log level, the selected certificate
 * thumbprint, and the SSL and Swagger UI switches; Update takes another settings instance to
 * apply.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using BRIMERIO.Core.Enums;
using BRIMERIO.Core.Model;

namespace BRIMERIO.Application.Interfaces.Platform;

public interface IRuntimeSettings
{
    void Update(IRuntimeSettings settings);
    CertificateStatus CertificateStatus { get; set; }
    int CleanupDaysOrders { get; set; }
    int CleanupDaysResults { get; set; }
    int CleanupDaysM2M { get; set; }
    int CleanupDaysLpr { get; set; }
    List<CloudApi> CloudApis { get; set; }
    string Language { get; set; }
    string LogLevel { get; set; }
    string SelectedCertificateThumbprint { get; set; }
    bool SslEnabled { get; set; }
    bool SwaggerUiEnabled { get; set; }
    /// <summary>
    /// Version is read-only and is left out of System.Text.Json serialization, so it never appears
    /// in the JSON.
    /// </summary>
    [JsonIgnore]
    string Version { get; }
}
