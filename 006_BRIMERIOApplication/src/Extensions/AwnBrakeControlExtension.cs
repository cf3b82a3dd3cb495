/*
 * Converts an AwnBrakeControl into the internal BrakeControl enum, a name-for-name mapping with a
 * None fallback.
 */
using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class AwnBrakeControlExtension
{
    /// <summary>
    /// Manual, Hydraulic and Air carry over by name; every other input, including
    /// AwnBrakeControl.NoBrakeControl, becomes BrakeControl.None.
    /// </summary>
    public static BrakeControl ToBrakeControl(this AwnBrakeControl control) =>
        control switch
        {
            AwnBrakeControl.Manual => BrakeControl.Manual,
            AwnBrakeControl.Hydraulic => BrakeControl.Hydraulic,
            AwnBrakeControl.Air => BrakeControl.Air,
            _ => BrakeControl.None
        };
}
