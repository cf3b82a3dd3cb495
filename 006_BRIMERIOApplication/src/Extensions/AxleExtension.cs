/*
 * Maps the internal Axle enum back to AwnAxle; Single and Tandem keep their names, and anything
 * else, including Axle.None, becomes AwnAxle.NoAxles.
 */
using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class AxleExtension
{
    public static AwnAxle ToAwnAxle(this Axle axle) =>
        axle switch
        {
            Axle.Single => AwnAxle.Single,
            Axle.Tandem => AwnAxle.Tandem,
            _ => AwnAxle.NoAxles
        };
}
