namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// M2M inventory that the agent has already encrypted; session key and data are passed on as
/// sent.
/// </summary>
public record M2MAlreadyEncryptedRequest
{
    /// <summary>
    /// The M2M pocket ID.
    /// </summary>
    public string Id { get; init; } = string.Empty;

    /// <summary>
    /// The session key, RSA-encrypted with the M2M public key, base64.
    /// </summary>
    public string EncryptedSessionKey { get; init; } = string.Empty;

    /// <summary>
    /// The data encrypted with the session key, base64.
    /// </summary>
    public string Data { get; init; } = string.Empty;
}
