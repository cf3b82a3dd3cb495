namespace BRIMERIO.Core.Domain;

/// <summary>
/// Base of every record the generic LiteDB repositories store: a string key and the time of the
/// last change.
/// </summary>
public class BaseModel
{
    public string Id { get; set; } = string.Empty;
    public DateTime LastModified { get; set; }
}
