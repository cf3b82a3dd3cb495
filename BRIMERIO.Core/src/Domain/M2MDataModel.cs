namespace BRIMERIO.Core.Domain;

/// <summary>
/// One M2M data record as received; M2MId names the product, Id the record.
/// </summary>
public class M2MDataModel : BaseModel
{
    public string M2MId { get; set; } = string.Empty;
    public string EncryptedSessionKey { get; set; } = string.Empty;
    public string Data { get; set; } = string.Empty;
}
