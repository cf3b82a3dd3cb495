namespace BRIMERIO.Core.Enums;

/// <summary>
/// Unit of a task's amount (the network's amount units).
/// </summary>
public enum ItemUnit
{
    Litres = 4,
    NormalLitres,
    Kilograms
}
