namespace BRIMERIO.Core.Domain;

public class M2MAlreadyEncryptedModel
{
    public string Id { get; set; } = string.Empty;
    public string EncryptedSessionKey { get; set; } = string.Empty;
    public string Data { get; set; } = string.Empty;
}
