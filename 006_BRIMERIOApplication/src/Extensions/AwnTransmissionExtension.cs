/*
 * Converts AwnTransmission to the internal Transmission enum: Manual and Automatic map by name,
 * and any other value falls through to Transmission.None.
 */
using BRIMERIO.Core.Enums;
using AxoNet.AwnCore;

namespace BRIMERIO.Application.Extensions;

public static class AwnTransmissionExtension
{
    public static Transmission ToTransmission(this AwnTransmission transmission) =>
        transmission switch
        {
            AwnTransmission.Manual => Transmission.Manual,
            AwnTransmission.Automatic => Transmission.Automatic,
            _ => Transmission.None
        };
}
