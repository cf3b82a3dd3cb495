namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// Undefined is zero and the default.
    /// </summary>
    public enum Transmission
    {
        Undefined,
        Automatic,
        Manual
    }
}
