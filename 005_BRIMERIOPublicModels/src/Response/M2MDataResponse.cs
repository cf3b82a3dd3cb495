namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// A received M2M message record: the pocket ID, its time and the encrypted content as received.
/// </summary>
public record M2MDataResponse
{
    /// <summary>
    /// The M2M pocket ID.
    /// </summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// The time the record was stored.
    /// </summary>
    public DateTime LastModified { get; set; }

    /// <summary>
    /// The session key agreed between source and destination, encrypted.
    /// </summary>
    public string EncryptedSessionKey { get; set; } = string.Empty;

    /// <summary>
    /// The encrypted data.
    /// </summary>
    public string Data { get; set; } = string.Empty;
}
