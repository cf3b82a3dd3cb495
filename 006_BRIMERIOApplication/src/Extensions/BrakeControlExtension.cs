/*
 * Converts the internal BrakeControl to AwnBrakeControl; Manual, Hydraulic and Air map by name,
 * and None or any unlisted value yields NoBrakeControl.
 */
using AxoNet.AwnCore;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Extensions;

public static class BrakeControlExtension
{
    public static AwnBrakeControl ToAwnBrakeControl(this BrakeControl control) =>
        control switch
        {
            BrakeControl.Manual => AwnBrakeControl.Manual,
            BrakeControl.Hydraulic => AwnBrakeControl.Hydraulic,
            BrakeControl.Air => AwnBrakeControl.Air,
            _ => AwnBrakeControl.NoBrakeControl
        };
}
