namespace BRIMERIO.Core.Enums;

public enum WeightUnit
{
    Lbs = 4,
    US,
    Metric
}
