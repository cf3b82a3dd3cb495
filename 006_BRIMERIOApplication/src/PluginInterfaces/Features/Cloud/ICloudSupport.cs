/*
 * Declares the calls to a cloud endpoint: license and notification checks with credentials, health
 * and device info queries, legal and hotline text, and usage reporting. Each call reports its
 * outcome as an ErrorOr result.
 */
using ErrorOr;

using BRIMERIO.PublicModels.Cloud.Response;

namespace BRIMERIO.Application.PluginInterfaces.Features.Cloud;

public interface ICloudSupport
{
    Task<ErrorOr<Success>> CheckLicense(string url, string user, string password, string name, string id, HttpClient? httpClient = null);
    Task<ErrorOr<Success>> CheckNotification(string url, string user, string password, HttpClient? httpClient = null);
    Task<ErrorOr<CloudHealthResponse>> CheckHealth(string url, HttpClient? httpClient = null);
    Task<ErrorOr<CloudDeviceInfoResponse>> GetDeviceInfo(string url, string user, string password, HttpClient? httpClient = null);
    Task<ErrorOr<string>> GetLegal(string url, HttpClient? httpClient = null);
    Task<ErrorOr<string>> GetHotline(string url, HttpClient? httpClient = null);
    /// <summary>
    /// This is the only member without an optional HttpClient, so a caller cannot supply its own
    /// client here.
    /// </summary>
    Task<ErrorOr<Success>> ReportUsage(string url, string guid, string name);
}
