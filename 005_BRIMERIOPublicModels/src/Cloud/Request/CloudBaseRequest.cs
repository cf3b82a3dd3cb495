namespace BRIMERIO.PublicModels.Cloud.Request
{
    /// <summary>
    /// Base class for all cloud requests
    /// </summary>
    public record CloudBaseRequest
    {
        /// <summary>
        /// The ID of the request
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Represents the timestamp when the request was last modified.
        /// </summary>
        public DateTime LastModified { get; set; } = DateTime.MinValue;
    }
}
