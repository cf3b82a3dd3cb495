namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// Login of a service at the licence service. No caller reads a member of it; the licence service
/// in this build refuses every login.
/// </summary>
public record LoginRequest;
