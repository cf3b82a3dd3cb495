/*
 * Converts the internal WeightUnit to AwnWeightUnit: US becomes UsTon, Metric becomes MetricTon,
 * Lbs keeps its name, and any other value yields Unknown.
 */
using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class WeightUnitExtension
{
    public static AwnWeightUnit ToAwnWeightUnit(this WeightUnit weightUnit) =>
        weightUnit switch
        {
            WeightUnit.Lbs => AwnWeightUnit.Lbs,
            WeightUnit.US => AwnWeightUnit.UsTon,
            WeightUnit.Metric => AwnWeightUnit.MetricTon,
            _ => AwnWeightUnit.Unknown
        };
}
