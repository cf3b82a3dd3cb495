/*
 * Translates the internal VehicleUse enum into the external AwnVehicleUse enum, the reverse of
 * AwnVehicleUseExtension.
 */
using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class VehicleUseExtension
{
    /// <summary>
    /// The seven named uses map one to one; VehicleUse.None or any unlisted value becomes
    /// AwnVehicleUse.Unknown, which AwnVehicleUseExtension turns back into None, so None survives a
    /// round trip.
    /// </summary>
    public static AwnVehicleUse ToAwnVehicleUse(this VehicleUse vehicleUse) =>
        vehicleUse switch
        {
            VehicleUse.Commercial => AwnVehicleUse.Commercial,
            VehicleUse.Personal => AwnVehicleUse.Personal,
            VehicleUse.Government => AwnVehicleUse.Government,
            VehicleUse.Military => AwnVehicleUse.Military,
            VehicleUse.RestrictedUse => AwnVehicleUse.RestrictedUse,
            VehicleUse.Recreational => AwnVehicleUse.Recreational,
            VehicleUse.OutOfService => AwnVehicleUse.OutOfService,
            _ => AwnVehicleUse.Unknown
        };
}
