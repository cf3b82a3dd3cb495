namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// Unknown is zero and the default.
    /// </summary>
    public enum ItemUnit
    {
        Unknown,
        Liter,
        Gallon,
        Piece,
        /// <summary>
        /// Same value as Unknown; callers that name the unset value Undefined read and set the same
        /// member.
        /// </summary>
        Undefined = Unknown
    }
}
