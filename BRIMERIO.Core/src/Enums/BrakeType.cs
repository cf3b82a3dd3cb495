namespace BRIMERIO.Core.Enums;

public enum BrakeType
{
    Service = 7,
    Emergency,
    Parking,
    Retarder,
    Other
}
