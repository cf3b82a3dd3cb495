namespace BRIMERIO.Application.PluginInterfaces.Features.Cloud;

/// <summary>
/// A queued DELETE of ResourcePath/Id at the cloud.
/// </summary>
public record CloudDeleteAction(string ResourcePath, string Id);
