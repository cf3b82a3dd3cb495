namespace BRIMERIO.PublicModels.Enums
{
    /// <summary>
    /// All is a distinct value, not a combination of flags.
    /// </summary>
    public enum CloudData
    {
        OrderData,
        ResultData,
        All,
        /// <summary>
        /// No data set of this server matches; together with CloudMode.Broadcast the cloud
        /// configuration is not supported.
        /// </summary>
        Offer,
        /// <summary>
        /// Other names callers use for the data sets above.
        /// </summary>
        AllData = All,
        OrderDataOnly = OrderData,
        ResultDataOnly = ResultData
    }
}
