namespace BRIMERIO.Core.Enums;

public enum Axle
{
    None = 0,
    Single = 3,
    Tandem
}
