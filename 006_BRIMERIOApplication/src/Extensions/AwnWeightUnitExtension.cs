using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class AwnWeightUnitExtension
{
    /// <summary>
    /// The reverse of ToAwnWeightUnit: the US ton maps to US. Unknown becomes 0, which the public
    /// WeightUnit reads as Undefined.
    /// </summary>
    public static WeightUnit ToWeightUnit(this AwnWeightUnit weightUnit) =>
        weightUnit switch
        {
            AwnWeightUnit.Lbs => WeightUnit.Lbs,
            AwnWeightUnit.UsTon => WeightUnit.US,
            AwnWeightUnit.MetricTon => WeightUnit.Metric,
            _ => default
        };
}
