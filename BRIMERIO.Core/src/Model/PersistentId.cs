namespace BRIMERIO.Core.Model;

/// <summary>
/// The single counter document (Id 1) of a LiteDB store; NextEvent is the next tracking event id.
/// </summary>
public class PersistentId
{
    public int Id { get; set; } = 1;
    public int NextEvent { get; set; }
}
