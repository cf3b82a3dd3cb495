namespace BRIMERIO.Core.Enums;

/// <summary>
/// Automatic and Manual keep the numbers of PublicModels.Enums.Transmission.
/// </summary>
public enum Transmission
{
    None = 0,
    Automatic = 1,
    Manual = 2
}
