namespace BRIMERIO.Application.Events;

/// <summary>
/// Published when a service logs out; the login grids reload on it.
/// </summary>
public record ServiceLoggedOutEvent;
