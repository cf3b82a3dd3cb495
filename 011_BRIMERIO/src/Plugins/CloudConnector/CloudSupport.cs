using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.PublicModels.Cloud.Response;

namespace BRIMERIO.Plugins.CloudConnector;

/// <summary>
/// Checks a cloud server before it is added (UI) and polls its health (CloudService). Every call
/// builds an absolute URI from the cloud url; calls with user and password send them as HTTP Basic.
/// A 401 answer becomes ErrorType.Unauthorized.
/// </summary>
public class CloudSupport : ICloudSupport
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<CloudSupport> _logger;
    private readonly JsonSerializerOptions _options = new(JsonSerializerDefaults.Web);

    public CloudSupport(HttpClient httpClient, ILogger<CloudSupport> logger)
    {
        _httpClient = httpClient;
        _logger = logger;
    }

    public Task<ErrorOr<Success>> CheckLicense(string url, string user, string password, string name, string id, HttpClient? httpClient = null)
        => SendAsync(httpClient, HttpMethod.Post, url, "brimerio/license", user, password, new { name, id });

    public Task<ErrorOr<Success>> CheckNotification(string url, string user, string password, HttpClient? httpClient = null)
        => SendAsync(httpClient, HttpMethod.Get, url, "brimerio/notification", user, password);

    public Task<ErrorOr<CloudHealthResponse>> CheckHealth(string url, HttpClient? httpClient = null)
        => GetAsync<CloudHealthResponse>(httpClient, url, "brimerio/health");

    public Task<ErrorOr<CloudDeviceInfoResponse>> GetDeviceInfo(string url, string user, string password, HttpClient? httpClient = null)
        => GetAsync<CloudDeviceInfoResponse>(httpClient, url, "brimerio/deviceinfo", user, password);

    public Task<ErrorOr<string>> GetLegal(string url, HttpClient? httpClient = null)
        => GetAsync<string>(httpClient, url, "brimerio/legal");

    public Task<ErrorOr<string>> GetHotline(string url, HttpClient? httpClient = null)
        => GetAsync<string>(httpClient, url, "brimerio/hotline");

    public Task<ErrorOr<Success>> ReportUsage(string url, string guid, string name)
        => SendAsync(null, HttpMethod.Post, url, "brimerio/usage", null, null, new { guid, name });

    private async Task<ErrorOr<T>> GetAsync<T>(HttpClient? httpClient, string url, string path, string? user = null, string? password = null)
    {
        var response = await SendRequestAsync(httpClient, HttpMethod.Get, url, path, user, password, null);
        if (response.IsError)
            return response.Errors;

        using var message = response.Value;
        try
        {
            var value = typeof(T) == typeof(string)
                ? (T)(object)await message.Content.ReadAsStringAsync()
                : await message.Content.ReadFromJsonAsync<T>(_options);
            if (value is null)
                return Error.Unexpected(description: "No response");
            return value;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "{url}: invalid answer for {path}", url, path);
            return Error.Unexpected(description: e.Message);
        }
    }

    private async Task<ErrorOr<Success>> SendAsync(HttpClient? httpClient, HttpMethod method, string url, string path, string? user, string? password, object? body = null)
    {
        var response = await SendRequestAsync(httpClient, method, url, path, user, password, body);
        if (response.IsError)
            return response.Errors;

        response.Value.Dispose();
        return Result.Success;
    }

    private async Task<ErrorOr<HttpResponseMessage>> SendRequestAsync(HttpClient? httpClient, HttpMethod method, string url, string path, string? user, string? password, object? body)
    {
        try
        {
            var request = new HttpRequestMessage(method, new Uri(new Uri(url.EndsWith('/') ? url : url + "/"), path));
            if (!string.IsNullOrEmpty(user))
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}")));
            if (body is not null)
                request.Content = JsonContent.Create(body, options: _options);

            var response = await (httpClient ?? _httpClient).SendAsync(request);
            if (response.IsSuccessStatusCode)
                return response;

            var text = await response.Content.ReadAsStringAsync();
            _logger.LogDebug("{url}: {path} answered {status} '{text}'", url, path, (int)response.StatusCode, text);
            var description = string.IsNullOrEmpty(text) ? response.ReasonPhrase ?? response.StatusCode.ToString() : text;
            var status = response.StatusCode;
            response.Dispose();
            return status == HttpStatusCode.Unauthorized
                ? Error.Unauthorized(description: description)
                : Error.Failure(description: description);
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "{url}: {path} failed", url, path);
            return Error.Unexpected(description: e.Message);
        }
    }
}
