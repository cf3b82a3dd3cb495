namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// A vehicle owner with contact data and the consent flag.
/// </summary>
public record OwnerResponse
{
    /// <summary>
    /// The ID of the owner.
    /// </summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// The time the owner was last modified.
    /// </summary>
    public DateTime LastModified { get; set; }

    public string LastName { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string Address { get; set; } = string.Empty;
    public string ZipCode { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string Telephone { get; set; } = string.Empty;
    public string Fax { get; set; } = string.Empty;
    public string Comment { get; set; } = string.Empty;
    public string Company { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Mobile { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public string TelOffice { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string SocialAccount { get; set; } = string.Empty;
    public string SocialProvider { get; set; } = string.Empty;
    public string VoIPAccount { get; set; } = string.Empty;
    public string VoIPProvider { get; set; } = string.Empty;

    /// <summary>
    /// Whether the owner granted consent.
    /// </summary>
    public bool ConsentGranted { get; set; }
}
