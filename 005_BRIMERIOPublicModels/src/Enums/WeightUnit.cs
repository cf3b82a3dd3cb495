namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// Undefined is zero and the default.
    /// </summary>
    public enum WeightUnit
    {
        Undefined,
        Kilogram,
        Newton,
        Ton,
        /// <summary>
        /// Same value as Undefined; callers that name the unset value Unknown read and set the same
        /// member.
        /// </summary>
        Unknown = Undefined
    }
}
