/*
 * Converts owner records between five shapes: the incoming request, the stored domain model, the
 * outbound cloud request, the cloud response and the public response. Request data enters through
 * CreateFromRequest or Update, which set LastModified to local time and turn null strings into
 * empty ones. ToCloudRequest and ToResponse copy the model out unchanged. FromCloudResponse
 * rebuilds a model from cloud data and keeps the cloud's timestamp.
 */
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;
using System;

namespace BRIMERIO.Application.PluginInterfaces.Mappings
{
    public static class OwnerMapping
    {
        /// <summary>
        /// Builds a new model from the request. Each string field falls back to empty when null, so
        /// a request with FirstName null and City "X" gives FirstName "" and City "X".
        /// ConsentGranted is copied directly.
        /// </summary>
        public static OwnerModel CreateFromRequest(this OwnerRequest request)
        {
            return new OwnerModel()
            {
                LastModified = DateTime.Now,
                Id = request.Id,
                LastName = request.LastName ?? string.Empty,
                FirstName = request.FirstName ?? string.Empty,
                Address = request.Address ?? string.Empty,
                ZipCode = request.ZipCode ?? string.Empty,
                City = request.City ?? string.Empty,
                Telephone = request.Telephone ?? string.Empty,
                Fax = request.Fax ?? string.Empty,
                Comment = request.Comment ?? string.Empty,
                Company = request.Company ?? string.Empty,
                Title = request.Title ?? string.Empty,
                Mobile = request.Mobile ?? string.Empty,
                State = request.State ?? string.Empty,
                TelOffice = request.TelOffice ?? string.Empty,
                Email = request.Email ?? string.Empty,
                SocialAccount = request.SocialAccount ?? string.Empty,
                SocialProvider = request.SocialProvider ?? string.Empty,
                VoIPAccount = request.VoIPAccount ?? string.Empty,
                VoIPProvider = request.VoIPProvider ?? string.Empty,
                ConsentGranted = request.ConsentGranted
            };
        }

        /// <summary>
        /// Overwrites every field of the existing model in place, including Id, so the model takes
        /// the request's Id rather than keeping its own. This is a full replace, not a patch: any
        /// field left null in the request clears the stored value to an empty string.
        /// </summary>
        public static void Update(this OwnerModel m, OwnerRequest r)
        {
            // Set before the fields are copied. Any call refreshes LastModified, even when no
            // value actually changes.
            m.LastModified = DateTime.Now;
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
        /// Copies values as they are, including LastModified, so the cloud gets the time of the
        /// last local create or update, not the send time. Empty strings produced by the request
        /// mappings go out as empty strings.
        /// </summary>
        public static CloudOwnerRequest ToCloudRequest(this OwnerModel model)
        {
            return new CloudOwnerRequest
            {
                LastModified = model.LastModified,
                Id = model.Id,

                LastName = model.LastName,
                FirstName = model.FirstName,
                Address = model.Address,
                ZipCode = model.ZipCode,
                City = model.City,
                Telephone = model.Telephone,
                Fax = model.Fax,
                Comment = model.Comment,
                Company = model.Company,
                Title = model.Title,
                Mobile = model.Mobile,
                State = model.State,
                TelOffice = model.TelOffice,
                Email = model.Email,
                SocialAccount = model.SocialAccount,
                SocialProvider = model.SocialProvider,
                VoIPAccount = model.VoIPAccount,
                VoIPProvider = model.VoIPProvider,
                ConsentGranted = model.ConsentGranted,
            };
        }

        /// <summary>
        /// Same field-for-field copy as ToCloudRequest, into the public response type. Nothing is
        /// filtered, so every contact field and the consent flag are exposed as stored.
        /// </summary>
        public static OwnerResponse ToResponse(this OwnerModel model)
        {
            return new OwnerResponse
            {
                LastModified = model.LastModified,
                Id = model.Id,
                LastName = model.LastName,
                FirstName = model.FirstName,
                Address = model.Address,
                ZipCode = model.ZipCode,
                City = model.City,
                Telephone = model.Telephone,
                Fax = model.Fax,
                Comment = model.Comment,
                Company = model.Company,
                Title = model.Title,
                Mobile = model.Mobile,
                State = model.State,
                TelOffice = model.TelOffice,
                Email = model.Email,
                SocialAccount = model.SocialAccount,
                SocialProvider = model.SocialProvider,
                VoIPAccount = model.VoIPAccount,
                VoIPProvider = model.VoIPProvider,
                ConsentGranted = model.ConsentGranted,
            };
        }

        /// <summary>
        /// Unlike CreateFromRequest, strings pass through with no null fallback, and LastModified
        /// comes from the response instead of the current time. A model built here therefore
        /// carries the cloud's timestamp and any null values the cloud sent.
        /// </summary>
        public static OwnerModel FromCloudResponse(this CloudOwnerResponse response)
        {
            return new OwnerModel
            {
                LastModified = response.LastModified,
                Id = response.Id,

                LastName = response.LastName,
                FirstName = response.FirstName,
                Address = response.Address,
                ZipCode = response.ZipCode,
                City = response.City,
                Telephone = response.Telephone,
                Fax = response.Fax,
                Comment = response.Comment,
                Company = response.Company,
                Title = response.Title,
                Mobile = response.Mobile,
                State = response.State,
                TelOffice = response.TelOffice,
                Email = response.Email,
                SocialAccount = response.SocialAccount,
                SocialProvider = response.SocialProvider,
                VoIPAccount = response.VoIPAccount,
                VoIPProvider = response.VoIPProvider,
                ConsentGranted = response.ConsentGranted,
            };
        }
    }
}
