namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// Undefined is zero and the default.
    /// </summary>
    public enum VehicleUse
    {
        Undefined,
        Commercial,
        Fleet,
        Leasing,
        Military,
        Private,
        Rental,
        Taxi,
        /// <summary>
        /// Same value as Undefined; callers that name the unset value Unknown read and set the same
        /// member.
        /// </summary>
        Unknown = Undefined
    }
}
