namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// One service NETMAN knows, logged in or not, as read from NETMAN's configuration list. Same
/// columns as <see cref="ActiveServiceResponse"/> up to ServiceInformation.
/// </summary>
public record KnownServiceResponse
{
    /// <summary>
    /// The ID of the service.
    /// </summary>
    public string ServiceId { get; set; } = string.Empty;

    /// <summary>
    /// The location the service is known with.
    /// </summary>
    public string ServiceLocation { get; set; } = string.Empty;

    /// <summary>
    /// The last time the service logged in.
    /// </summary>
    public DateTime LastLoginTime { get; set; }

    /// <summary>
    /// The priority of the service; lower numbers are higher priority.
    /// </summary>
    public int Priority { get; set; }

    /// <summary>
    /// The output quality of the service.
    /// </summary>
    public int OutputQuality { get; set; }

    /// <summary>
    /// The input quality of the service.
    /// </summary>
    public int InputQuality { get; set; }

    /// <summary>
    /// The last time the service transmitted a report or ready event.
    /// </summary>
    public DateTime TimeOfLastTransmission { get; set; }

    /// <summary>
    /// The last time the service requested work.
    /// </summary>
    public DateTime TimeOfLastReady { get; set; }

    /// <summary>
    /// The information text of the service.
    /// </summary>
    public string ServiceInformation { get; set; } = string.Empty;
}
