namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// The PEM-encoded public key for M2M session key encryption and the time it was stored.
/// </summary>
public record M2MPublicKeyResponse
{
    /// <summary>
    /// The time the key was stored.
    /// </summary>
    public DateTime LastModified { get; set; }

    /// <summary>
    /// The public key, PEM-encoded.
    /// </summary>
    public string PublicKeyPem { get; set; } = string.Empty;
}
