using System.Net.Http.Json;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Infrastructure;

namespace BRIMERIO.Plugins.Notification;

/// <summary>
/// Posts one WebhookEvent as JSON, stamped with the attempt number; any non-success answer or
/// transport failure is an error the caller may retry.
/// </summary>
public class WebhookSender : IWebhookSender
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<WebhookSender> _logger;

    public WebhookSender(HttpClient httpClient, ILogger<WebhookSender> logger)
    {
        _httpClient = httpClient;
        _logger = logger;
    }

    public async Task<ErrorOr<WebhookSenderArgs>> SendWebhookAsync(WebhookSenderArgs args)
    {
        args.WebhookEvent.Attempt = args.Attempt;
        try
        {
            using var response = await _httpClient.PostAsJsonAsync(args.Url, args.WebhookEvent);
            if (response.IsSuccessStatusCode)
            {
                return args;
            }

            _logger.LogDebug("Webhook {url} answered {status}", args.Url, (int)response.StatusCode);
            return Error.Failure(description: $"Webhook {args.Url} answered {(int)response.StatusCode}");
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException)
        {
            _logger.LogDebug("Webhook {url} failed: {message}", args.Url, ex.Message);
            return Error.Failure(description: ex.Message);
        }
    }
}
