namespace BRIMERIO.Core.Domain;

/// <summary>
/// A service that logged in. Id holds the service id (first 5 characters) followed by its location.
/// WebhookHandler is runtime state only; Program.cs keeps it out of the database.
/// </summary>
public class LoginModel : BaseModel
{
    public string IPAddress { get; set; } = string.Empty;
    public bool NotificationIsEnabled { get; set; }
    /// <summary>
    /// Where the notification publishers POST this login's WebhookEvents while NotificationIsEnabled.
    /// </summary>
    public string WebhookUrl { get; set; } = string.Empty;
    public object? WebhookHandler { get; set; }
}
