/*
 * Copies owner contact data between the incoming request, the domain model, the API response and
 * the cloud request. Both inbound paths, creating a model and updating one in place, turn each
 * null string into an empty string and set LastModified to the server's local DateTime.Now. The
 * two outbound mappings copy the model's values as they are, including its stored timestamp, and
 * add no null defaults. Adding a field means editing all four mappings, which list the same fields
 * in the same order.
 */
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.Mappings;

public static class OwnerMapping
{
    /// <summary>
    /// Uses the same null-to-empty defaults as Update, so a new model and an updated one end up
    /// with the same shape for the same request.
    /// </summary>
    public static OwnerModel CreateFromRequest(this OwnerRequest r) =>
        new()
        {
            LastModified = DateTime.Now,
            Id = r.Id,
            LastName = r.LastName ?? string.Empty,
            FirstName = r.FirstName ?? string.Empty,
            Address = r.Address ?? string.Empty,
            ZipCode = r.ZipCode ?? string.Empty,
            City = r.City ?? string.Empty,
            Telephone = r.Telephone ?? string.Empty,
            Fax = r.Fax ?? string.Empty,
            Comment = r.Comment ?? string.Empty,
            Company = r.Company ?? string.Empty,
            Title = r.Title ?? string.Empty,
            Mobile = r.Mobile ?? string.Empty,
            State = r.State ?? string.Empty,
            TelOffice = r.TelOffice ?? string.Empty,
            Email = r.Email ?? string.Empty,
            SocialAccount = r.SocialAccount ?? string.Empty,
            SocialProvider = r.SocialProvider ?? string.Empty,
            VoIPAccount = r.VoIPAccount ?? string.Empty,
            VoIPProvider = r.VoIPProvider ?? string.Empty,
            ConsentGranted = r.ConsentGranted
        };

    /// <summary>
    /// Mutates the given model in place and overwrites every field, so a request that leaves a
    /// field null clears it to an empty string rather than keeping the old value.
    /// </summary>
    public static void Update(this OwnerModel m, OwnerRequest r)
    {
        m.LastModified = DateTime.Now;
        // The Id is taken from the request, not kept from the existing model.
        m.Id = r.Id;
        m.LastName = r.LastName ?? string.Empty;
        m.FirstName = r.FirstName ?? string.Empty;
        m.Address = r.Address ?? string.Empty;
        m.ZipCode = r.ZipCode ?? string.Empty;
        m.City = r.City ?? string.Empty;
        m.Telephone = r.Telephone ?? string.Empty;
        m.Fax = r.Fax ?? string.Empty;
        m.Comment = r.Comment ?? string.Empty;
        m.Company = r.Company ?? string.Empty;
        m.Title = r.Title ?? string.Empty;
        m.Mobile = r.Mobile ?? string.Empty;
        m.State = r.State ?? string.Empty;
        m.TelOffice = r.TelOffice ?? string.Empty;
        m.Email = r.Email ?? string.Empty;
        m.SocialAccount = r.SocialAccount ?? string.Empty;
        m.SocialProvider = r.SocialProvider ?? string.Empty;
        m.VoIPAccount = r.VoIPAccount ?? string.Empty;
        m.VoIPProvider = r.VoIPProvider ?? string.Empty;
        m.ConsentGranted = r.ConsentGranted;
    }

    /// <summary>
    /// The model's strings pass through unchanged, so the response holds whatever the model holds.
    /// </summary>
    public static OwnerResponse ToResponse(this OwnerModel m) =>
        new()
        {
            LastModified = m.LastModified,
            Id = m.Id,
            LastName = m.LastName,
            FirstName = m.FirstName,
            Address = m.Address,
            ZipCode = m.ZipCode,
            City = m.City,
            Telephone = m.Telephone,
            Fax = m.Fax,
            Comment = m.Comment,
            Company = m.Company,
            Title = m.Title,
            Mobile = m.Mobile,
            State = m.State,
            TelOffice = m.TelOffice,
            Email = m.Email,
            SocialAccount = m.SocialAccount,
            SocialProvider = m.SocialProvider,
            VoIPAccount = m.VoIPAccount,
            VoIPProvider = m.VoIPProvider,
            ConsentGranted = m.ConsentGranted
        };

    /// <summary>
    /// Carries the same field set as the response, with the model's own LastModified rather than a
    /// fresh timestamp.
    /// </summary>
    public static CloudOwnerRequest ToCloudRequest(this OwnerModel m) =>
        new()
        {
            LastModified = m.LastModified,
            Id = m.Id,
            LastName = m.LastName,
            FirstName = m.FirstName,
            Address = m.Address,
            ZipCode = m.ZipCode,
            City = m.City,
            Telephone = m.Telephone,
            Fax = m.Fax,
            Comment = m.Comment,
            Company = m.Company,
            Title = m.Title,
            Mobile = m.Mobile,
            State = m.State,
            TelOffice = m.TelOffice,
            Email = m.Email,
            SocialAccount = m.SocialAccount,
            SocialProvider = m.SocialProvider,
            VoIPAccount = m.VoIPAccount,
            VoIPProvider = m.VoIPProvider,
            ConsentGranted = m.ConsentGranted
        };
}
