/*
 * Maps the external AwnAxle values onto the internal Axle enum, and any value without an arm
 * becomes Axle.None.
 */
using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class AwnAxleExtension
{
    public static Axle ToAxle(this AwnAxle axle) =>
        axle switch
        {
            AwnAxle.Single => Axle.Single,
            AwnAxle.Tandem => Axle.Tandem,
            _ => Axle.None
        };
}
