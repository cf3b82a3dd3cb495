/*
 * Sends a webhook asynchronously and returns either the args or an ErrorOr error.
 */
using ErrorOr;

namespace BRIMERIO.Application.Interfaces.Infrastructure;

public interface IWebhookSender
{
    Task<ErrorOr<WebhookSenderArgs>> SendWebhookAsync(WebhookSenderArgs args);
}
