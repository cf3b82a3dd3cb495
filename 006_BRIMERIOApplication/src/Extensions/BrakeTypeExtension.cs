/*
 * Translates the internal BrakeType enum into AwnBrakeType, whose four system kinds carry a
 * BrakeSystem suffix.
 */
using AxoNet.AwnCore;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Extensions;

public static class BrakeTypeExtension
{
    /// <summary>
    /// Other goes to OtherBrake rather than to the fallback; any value without an arm returns
    /// NoBrakeInfo.
    /// </summary>
    public static AwnBrakeType ToAwnBrakeType(this BrakeType type) =>
        type switch
        {
            BrakeType.Service => AwnBrakeType.ServiceBrakeSystem,
            BrakeType.Emergency => AwnBrakeType.EmergencyBrakeSystem,
            BrakeType.Parking => AwnBrakeType.ParkingBrakeSystem,
            BrakeType.Retarder => AwnBrakeType.RetarderBrakeSystem,
            BrakeType.Other => AwnBrakeType.OtherBrake,
            _ => AwnBrakeType.NoBrakeInfo
        };
}
