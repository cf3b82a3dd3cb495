using BRIMERIO.PublicModels.Notification;

namespace BRIMERIO.Application.Interfaces.Infrastructure;

/// <summary>
/// One webhook delivery: the event, where it goes and the how-many-th try this is.
/// </summary>
public class WebhookSenderArgs
{
    public string Url { get; set; } = string.Empty;
    public int Attempt { get; set; }
    public WebhookEvent WebhookEvent { get; set; } = new();
}
