namespace BRIMERIO.Core.Enums;

/// <summary>
/// Result of a task. Ok keeps the number of PublicModels.Enums.ResultCode.Ok; Undefined takes the
/// place of its Unknown.
/// </summary>
public enum ResultCode
{
    Undefined = 0,
    Ok = 1,
    CanceledBySupplier = 8,
    InitialDipMissing,
    CanceledByNetwork,
    CanceledByRefinery,
    CanceledByDriver,
    UnloadingNotPossible,
    Default,
    Done,
    NotSolved
}
