/*
 * Positional record that ties an event number and a change id to a CloudAction.
 */
using BRIMERIO.PublicModels.Enums;

namespace BRIMERIO.PublicModels.Notification;

public record CloudEvent(int EventId, CloudAction Action, string ChangeId);
