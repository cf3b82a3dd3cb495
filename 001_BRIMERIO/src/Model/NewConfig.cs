/*
 * Holds settings whose properties start with defaults, so a new instance already has
 * information-level logging, all four flags set to true, and cleanup counts of 30 and 15.
 */
using Microsoft.Extensions.Logging;

namespace BRIMERIO.Model;

public class NewConfig
{
    public string Language { get; set; } = string.Empty;
    public LogLevel LogLevel { get; set; } = LogLevel.Information;
    public bool DistributeUpdatesAutomatically { get; set; } = true;
    public bool DmsApiEnabled { get; set; } = true;
    public bool EquipmentApiEnabled { get; set; } = true;
    public bool SslEnabled { get; set; } = true;
    public int CleanupDaysOrders { get; set; } = 30;
    public int CleanupDaysResults { get; set; } = 15;
    /// <summary>
    /// Starts as an empty string rather than null, like Language.
    /// </summary>
    public string SelectedCertificateThumbprint { get; set; } = string.Empty; 
}
