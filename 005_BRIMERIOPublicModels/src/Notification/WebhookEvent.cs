/*
 * Mutable class form of an event that adds an Attempt number and lets Action be absent.
 */
using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Notification;

public class WebhookEvent
{
    public int EventId { get; set; }

    public int Attempt { get; set; }

    public EventAction? Action { get; set; }

    public string ChangeId { get; set; }

    public string TargetUrl { get; set; }

    public IDictionary<string, string> Changes { get; set; }
}
