using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Notification;

namespace BRIMERIO.Plugins.Notification;

/// <summary>
/// Drains one tracking queue from its construction until Close: every event goes to all clients
/// of the hub and, as a WebhookEvent, to every login of the store with notifications enabled.
/// </summary>
public abstract class NotificationPublisher<THub> : INotificationPublisher where THub : Hub
{
    public const string HubMethod = "ReceiveEvent";
    private const int MaxWebhookAttempts = 3;
    private static readonly TimeSpan WebhookRetryDelay = TimeSpan.FromSeconds(2);
    private readonly IHubContext<THub> _hubContext;
    private readonly ITrackingQueue _trackingQueue;
    private readonly Func<Task<IEnumerable<LoginModel>>> _getEnabledLogins;
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger _logger;
    private readonly CancellationTokenSource _lifeTimeTokenSource = new();
    private readonly Task _publishTask;

    protected NotificationPublisher(IHubContext<THub> hubContext, ITrackingQueue trackingQueue,
        Func<Task<IEnumerable<LoginModel>>> getEnabledLogins, IServiceProvider serviceProvider, ILogger logger)
    {
        _hubContext = hubContext;
        _trackingQueue = trackingQueue;
        _getEnabledLogins = getEnabledLogins;
        _serviceProvider = serviceProvider;
        _logger = logger;
        _publishTask = Task.Run(() => PublishTask(_lifeTimeTokenSource.Token));
    }

    public void Close()
    {
        _lifeTimeTokenSource.Cancel();
        _publishTask.Wait(TimeSpan.FromSeconds(10));
    }

    private async Task PublishTask(CancellationToken lifeTimeToken)
    {
        while (!lifeTimeToken.IsCancellationRequested)
        {
            try
            {
                var signalREvent = _trackingQueue.Dequeue(lifeTimeToken);
                await _hubContext.Clients.All.SendAsync(HubMethod, signalREvent, lifeTimeToken);
                foreach (var login in await _getEnabledLogins())
                {
                    _ = SendWebhookAsync(login, signalREvent, lifeTimeToken);
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Publishing a tracking event failed");
            }
        }

        _logger.LogDebug("{publisher} closed", GetType().Name);
    }

    /// <summary>
    /// Sends with a fresh typed client (its handler is recycled) and retries a failed send after a
    /// growing delay, counting WebhookSenderArgs.Attempt up to MaxWebhookAttempts.
    /// </summary>
    private async Task SendWebhookAsync(LoginModel login, SignalREvent signalREvent, CancellationToken lifeTimeToken)
    {
        var args = new WebhookSenderArgs
        {
            Url = login.WebhookUrl,
            Attempt = 1,
            WebhookEvent = new WebhookEvent
            {
                EventId = signalREvent.EventId,
                Action = signalREvent.Action,
                ChangeId = signalREvent.ChangeId,
                TargetUrl = signalREvent.TargetUrl,
                Changes = signalREvent.Changes
            }
        };

        try
        {
            var webhookSender = _serviceProvider.GetRequiredService<IWebhookSender>();
            while (true)
            {
                var result = await webhookSender.SendWebhookAsync(args);
                if (!result.IsError)
                {
                    return;
                }

                if (args.Attempt >= MaxWebhookAttempts)
                {
                    _logger.LogWarning("Webhook of event {eventId} to login {login} failed after {attempts} attempts: {error}",
                        signalREvent.EventId, login.Id, args.Attempt, result.FirstError.Description);
                    return;
                }

                await Task.Delay(WebhookRetryDelay * args.Attempt, lifeTimeToken);
                args.Attempt++;
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
}
