namespace BRIMERIO.Application.Events;

/// <summary>
/// Published when a service logs in; the login grids reload on it.
/// </summary>
public record ServiceLoggedInEvent;
