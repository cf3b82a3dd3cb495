/*
 * Translates the external AwnVehicleUse enum into the internal VehicleUse enum, the reverse of the
 * mapping in VehicleUseExtension.
 */
using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class AwnVehicleUseExtension
{
    /// <summary>
    /// The seven named uses pass through one to one; any other input, including
    /// AwnVehicleUse.Unknown, becomes VehicleUse.None.
    /// </summary>
    public static VehicleUse ToVehicleUse(this AwnVehicleUse vehicleUse) =>
        vehicleUse switch
        {
            AwnVehicleUse.Commercial => VehicleUse.Commercial,
            AwnVehicleUse.Personal => VehicleUse.Personal,
            AwnVehicleUse.Government => VehicleUse.Government,
            AwnVehicleUse.Military => VehicleUse.Military,
            AwnVehicleUse.RestrictedUse => VehicleUse.RestrictedUse,
            AwnVehicleUse.Recreational => VehicleUse.Recreational,
            AwnVehicleUse.OutOfService => VehicleUse.OutOfService,
            _ => VehicleUse.None
        };
}
