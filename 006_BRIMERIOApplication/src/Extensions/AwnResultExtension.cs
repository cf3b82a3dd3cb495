/*
 * Converts an AwnResult from the AxoNet library into the application's ResultCode, pairing seven
 * values by name.
 */
using AxoNet.AwnCore;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Extensions;

public static class AwnResultExtension
{
    public static ResultCode ToResultCode(this AwnResult result)
    {
        // Any value without its own arm falls to ResultCode.Undefined, so the switch never throws
        // for an unlisted input.
        return result switch
        {
            AwnResult.Ok => ResultCode.Ok,
            AwnResult.CanceledBySupplier => ResultCode.CanceledBySupplier,
            AwnResult.InitialDipMissing => ResultCode.InitialDipMissing,
            AwnResult.CanceledByNetwork =>  ResultCode.CanceledByNetwork,
            AwnResult.CanceledByRefinery => ResultCode.CanceledByRefinery,
            AwnResult.CanceledByDriver => ResultCode.CanceledByDriver,
            AwnResult.UnloadingNotPossible => ResultCode.UnloadingNotPossible,
            
            _ => ResultCode.Undefined,
        };
    }
}
