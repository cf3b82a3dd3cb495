namespace BRIMERIO.Core.Enums;

public enum BrakeControl
{
    None = 0,
    Manual = 4,
    Hydraulic,
    Air
}
