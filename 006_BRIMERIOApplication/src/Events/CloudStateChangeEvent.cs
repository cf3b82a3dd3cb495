namespace BRIMERIO.Application.Events;

/// <summary>
/// Published when a cloud was added or changed; Id names the cloud.
/// </summary>
public record CloudStateChangeEvent(string Id, bool Changed);
