namespace BRIMERIO.Plugins.Authentication;

/// <summary>
/// The "AppSettings" section of brimerio.appsettings.json, bound by Program.cs.
/// </summary>
public class AppSettings
{
    /// <summary>
    /// Key the bearer tokens are signed with (HMAC-SHA256, at least 32 characters).
    /// </summary>
    public string Secret { get; set; } = string.Empty;
}
