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
        Taxi
    }
}
