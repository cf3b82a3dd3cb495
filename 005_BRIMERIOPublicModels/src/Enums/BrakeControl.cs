namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// Implicit numbering starts at zero; inserting a member shifts every later stored value.
    /// </summary>
    public enum BrakeControl
    {
        Undefined,
        Electrical,
        Foot,
        Hand,
        /// <summary>
        /// Same value as Undefined; callers that name the unset value Unknown read and set the same
        /// member.
        /// </summary>
        Unknown = Undefined
    }
}
