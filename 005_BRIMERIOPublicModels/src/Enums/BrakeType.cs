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
        None,
        /// <summary>
        /// Same value as Undefined; callers that name the unset value Unknown read and set the same
        /// member.
        /// </summary>
        Unknown = Undefined
    }
}
