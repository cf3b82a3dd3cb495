namespace BRIMERIO.PublicModels.Cloud.Request
{
    /// <summary>
    /// A task or service that the server knows about.
    /// </summary>
    public record CloudKnownTaskRequest
    {
        /// <summary>
        /// The ID of the service
        /// </summary>
        public string ServiceId { get; set; } = string.Empty;

        /// <summary>
        /// The service information, to allow the server to know what the service does
        /// </summary>
        public string ServiceInformation { get; set; } = string.Empty;

        ///<summary>
        ///The service location, where the service is located.
        ///<para>This is specified in the URL style format</para>
        ///<para>http://myserver/path/to/my/service</para>
        /// </summary>
        public string ServiceLocation { get; set; } = string.Empty;

        /// <summary>
        /// The priority of the service.  Very useful if the server needs to start processing in a particular order.  Lower
        /// numbers are higher priority and executed first
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Represents the input quality that the task can handle
        /// <para />
        /// When assigning work to the task, the server will attempt to locate a task with the same task quality
        /// </summary>
        public int InputQuality { get; set; }

        /// <summary>
        /// Represents the type of task quality
        /// <para />
        /// Quality is related to how the task will report its progress to the server
        /// </summary>
        public int OutputQuality { get; set; }

        /// <summary>
        /// Represents the time when the last work item was requested by the task
        /// </summary>
        public DateTime? TimeOfLastReady { get; set; }

        /// <summary>
        /// Represents the last time the task transmitted a report or ready event
        /// </summary>
        public DateTime? TimeOfLastTransmission { get; set; }

        /// <summary>
        /// The last time the task was logged in
        /// </summary>
        public DateTime? LastLoginTime { get; set; }
    }
}
