using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.Extensions;

/// <summary>
/// Adds a vehicle to an order message: an order record carries the vehicle record of its vehicle.
/// </summary>
public static class AwnSendExtension
{
    /// <summary>
    /// Copies the vehicle record of a vehicle message into this message's record.
    /// </summary>
    public static void AddAwnVehicle(this IAwnSend sendObject, AwnSend vehicle)
    {
        if (sendObject.Data is IAwnVehicle target && vehicle.Data is IAwnVehicle source)
        {
            foreach (var property in typeof(IAwnVehicle).GetProperties())
            {
                property.SetValue(target, property.GetValue(source));
            }
        }
    }

    public static void AddVehicleModel(this IAwnSend sendObject, VehicleModel vehicle)
    {
        if (sendObject.Data is IAwnVehicle target)
        {
            vehicle.CopyTo(target);
        }
    }
}
