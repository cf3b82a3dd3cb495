namespace BRIMERIO.Application.Events;

/// <summary>
/// Published when a WelteLin connection comes up or goes down; the status panel reloads on it.
/// </summary>
public record StateChangedEvent;
