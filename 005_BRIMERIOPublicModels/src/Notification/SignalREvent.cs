/*
 * Positional record describing an event's action, change id, target URL and string-keyed changes,
 * whose attributes fix its System.Text.Json names to camelCase.
 */
using System.Text.Json.Serialization;
using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Notification;

public record SignalREvent(
    [property: JsonPropertyName("eventId")]
    int EventId,
    [property: JsonPropertyName("action")] EventAction Action,
    [property: JsonPropertyName("changeId")]
    string ChangeId,
    [property: JsonPropertyName("targetUrl")]
    string TargetUrl,
    [property: JsonPropertyName("changes")]
    IDictionary<string, string> Changes
);
