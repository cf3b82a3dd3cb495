namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// Undefined is zero and the default; None is a separate explicit member, not the same as
    /// Undefined.
    /// </summary>
    public enum BrakeType
    {
        Undefined,
        Hydraulic,
        Mechanic,
        Pneumatic,
        Mixed,
        Compound,
        None
    }
}
