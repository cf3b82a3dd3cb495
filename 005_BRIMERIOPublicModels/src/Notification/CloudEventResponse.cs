/*
 * Positional record reporting an event's numeric status, result text and error text.
 */
namespace BRIMERIO.PublicModels.Notification;

public record CloudEventResponse(int EventId, int Status, string Result, string Error);
