namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// OnlyExport is zero, so it is what an unset mode becomes.
    /// </summary>
    public enum CloudMode
    {
        OnlyExport,
        CloudEquipment,
        CloudDms
    }
}
