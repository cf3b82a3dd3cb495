namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// OnlyExport is zero, so it is what an unset mode becomes.
    /// </summary>
    public enum CloudMode
    {
        OnlyExport,
        CloudEquipment,
        CloudDms,
        /// <summary>
        /// No mode of this server matches; together with CloudData.Offer the cloud configuration is
        /// not supported.
        /// </summary>
        Broadcast,
        /// <summary>
        /// The names below are other names callers use for the modes above (the resource texts
        /// pair DmsOnly with OnlyExport and DmsAndEquipment with CloudDms); Create is the mode in
        /// which the cloud creates the device's tasks, i.e. CloudEquipment.
        /// </summary>
        DmsOnly = OnlyExport,
        DmsAndEquipment = CloudDms,
        Create = CloudEquipment
    }
}
