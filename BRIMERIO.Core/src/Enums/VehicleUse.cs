namespace BRIMERIO.Core.Enums;

/// <summary>
/// Commercial and Military keep the numbers of PublicModels.Enums.VehicleUse.
/// </summary>
public enum VehicleUse
{
    None = 0,
    Commercial = 1,
    Military = 4,
    Personal = 8,
    Government,
    RestrictedUse,
    Recreational,
    OutOfService
}
