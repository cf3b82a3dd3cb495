namespace BRIMERIO.PublicModels.Cloud.Response;

/// <summary>
/// An owner as the cloud returns it; same fields as the owner request sent to the cloud.
/// </summary>
public record CloudOwnerResponse : CloudBaseResponse
{
    /// <summary>
    /// LastName is the only non-nullable text field. Every text field starts as an empty string, so
    /// null appears only when the cloud sends it.
    /// </summary>
    public string LastName { get; set; } = string.Empty;
    public string? FirstName { get; set; } = string.Empty;
    public string? Address { get; set; } = string.Empty;
    public string? ZipCode { get; set; } = string.Empty;
    public string? City { get; set; } = string.Empty;
    public string? Telephone { get; set; } = string.Empty;
    public string? Fax { get; set; } = string.Empty;
    public string? Comment { get; set; } = string.Empty;
    public string? Company { get; set; } = string.Empty;
    public string? Title { get; set; } = string.Empty;
    public string? Mobile { get; set; } = string.Empty;
    public string? State { get; set; } = string.Empty;
    public string? TelOffice { get; set; } = string.Empty;
    public string? Email { get; set; } = string.Empty;
    public string? SocialAccount { get; set; } = string.Empty;
    public string? SocialProvider { get; set; } = string.Empty;
    public string? VoIPAccount { get; set; } = string.Empty;
    public string? VoIPProvider { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to false, so consent counts as granted only when set explicitly.
    /// </summary>
    public bool ConsentGranted { get; set; }
}
