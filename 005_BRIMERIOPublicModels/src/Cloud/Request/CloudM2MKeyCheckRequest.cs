namespace BRIMERIO.PublicModels.Cloud.Request
{
    /// <summary>
    /// Data that is sent to a remote manager to determine if a key exists in the system.
    /// for the destination manager to initiate a key exchange.
    /// </summary>
    public record CloudM2MKeyCheckRequest : CloudBaseRequest
    {
        /// <summary>
        /// If the manager that is being queried has the public key in the system. It returns True if it exists otherwise false
        /// </summary>
        public bool Exists { get; set; }
    }
}
