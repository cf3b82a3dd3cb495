using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class AwnBrakeTypeExtension
{
    /// <summary>
    /// The reverse of ToAwnBrakeType. NoBrakeInfo and unlisted library codes become the default
    /// value 0, which the public BrakeType reads as Undefined.
    /// </summary>
    public static BrakeType ToBrakeType(this AwnBrakeType type) =>
        type switch
        {
            AwnBrakeType.ServiceBrakeSystem => BrakeType.Service,
            AwnBrakeType.EmergencyBrakeSystem => BrakeType.Emergency,
            AwnBrakeType.ParkingBrakeSystem => BrakeType.Parking,
            AwnBrakeType.RetarderBrakeSystem => BrakeType.Retarder,
            AwnBrakeType.OtherBrake => BrakeType.Other,
            _ => default
        };
}
