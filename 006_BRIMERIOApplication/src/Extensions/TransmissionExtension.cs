/*
 * Converts the internal Transmission enum to AwnTransmission; Manual and Automatic map by name,
 * and any other value, such as Transmission.None, becomes AwnTransmission.Unknown.
 */
using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class TransmissionExtension
{
    public static AwnTransmission ToAwnTransmission(this Transmission transmission) =>
        transmission switch
        {
            Transmission.Manual => AwnTransmission.Manual,
            Transmission.Automatic => AwnTransmission.Automatic,
            _ => AwnTransmission.Unknown
        };
}
