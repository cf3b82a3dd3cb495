namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// Members take implicit values from zero upward, so Undefined is the default of an unset
    /// field.
    /// </summary>
    public enum Axle
    {
        Undefined,
        Front,
        Rear,
        /// <summary>
        /// Same value as Undefined; callers that name the unset value Unknown read and set the same
        /// member.
        /// </summary>
        Unknown = Undefined
    }
}
