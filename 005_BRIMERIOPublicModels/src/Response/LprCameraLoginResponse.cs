namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// Answer of the licence service to a successful login. No caller reads a member of it; the
/// licence service in this build refuses every login and answers null instead.
/// </summary>
public record LprCameraLoginResponse;
