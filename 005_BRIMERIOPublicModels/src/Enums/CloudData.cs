namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// All is a distinct value, not a combination of flags.
    /// </summary>
    public enum CloudData
    {
        OrderData,
        ResultData,
        All
    }
}
