/*
 * Converts ResultCode back into AxoNet's AwnResult, mirroring AwnResultExtension, so the seven
 * named codes survive a round trip unchanged.
 */
using AxoNet.AwnCore;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Extensions;

public static class ResultCodeExtension
{
    public static AwnResult ToAwnResult(this ResultCode resultCode)
    {
        // Any other code becomes AwnResult.Undefined; for example, ResultCode.Undefined maps to
        // AwnResult.Undefined, and AwnResultExtension maps that back to ResultCode.Undefined.
        return resultCode switch
        {
            ResultCode.Ok => AwnResult.Ok,
            ResultCode.CanceledBySupplier => AwnResult.CanceledBySupplier,
            ResultCode.InitialDipMissing => AwnResult.InitialDipMissing,
            ResultCode.CanceledByNetwork =>  AwnResult.CanceledByNetwork,
            ResultCode.CanceledByRefinery => AwnResult.CanceledByRefinery,
            ResultCode.CanceledByDriver => AwnResult.CanceledByDriver,
            ResultCode.UnloadingNotPossible => AwnResult.UnloadingNotPossible,
            
            _ => AwnResult.Undefined,
        };
    }
}
