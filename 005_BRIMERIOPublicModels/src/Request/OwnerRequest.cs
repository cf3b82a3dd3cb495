namespace BRIMERIO.PublicModels.Request;

/// <summary>
/// A vehicle owner. Only the Id is needed; a missing text field becomes an empty string in the
/// model.
/// </summary>
public record OwnerRequest
{
    public string Id { get; init; } = string.Empty;
    public string? LastName { get; init; }
    public string? FirstName { get; init; }
    public string? Address { get; init; }
    public string? ZipCode { get; init; }
    public string? City { get; init; }
    public string? Telephone { get; init; }
    public string? Fax { get; init; }
    public string? Comment { get; init; }
    public string? Company { get; init; }
    public string? Title { get; init; }
    public string? Mobile { get; init; }
    public string? State { get; init; }
    public string? TelOffice { get; init; }
    public string? Email { get; init; }
    public string? SocialAccount { get; init; }
    public string? SocialProvider { get; init; }
    public string? VoIPAccount { get; init; }
    public string? VoIPProvider { get; init; }

    /// <summary>
    /// Defaults to false, so consent counts as granted only when sent.
    /// </summary>
    public bool ConsentGranted { get; init; }
}
