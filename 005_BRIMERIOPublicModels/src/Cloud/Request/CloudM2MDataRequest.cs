namespace BRIMERIO.PublicModels.Cloud.Request
{
    /// <summary>
    /// Request that contains data needed for all manager to manager requests
    /// </summary>
    public record CloudM2MDataRequest : CloudBaseRequest
    {
        /// <summary>
        /// This is the encrypted session key that was agreed upon between the source and the destination.
        /// </summary>
        public string EncryptedSessionKey { get; set; }  = string.Empty;

        /// <summary>
        /// The encrypted cloud response data that was returned to the requestor.
        /// </summary>
        public string Data { get; set; } = string.Empty;
    }
}
