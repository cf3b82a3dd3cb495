/*
 * Extension methods that copy M2M data between the domain model, the outgoing cloud request, the
 * public response and the incoming request models. Each one copies fields one to one, without
 * checks or conversion.
 */
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Cloud.Request;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.PluginInterfaces.Mappings
{
    public static class M2MDataMapping
    {
        public static CloudM2MDataRequest ToCloudRequest(this M2MDataModel model)
        {
            // The model's M2MId becomes the request's Id.
            return new CloudM2MDataRequest
            {
                Id = model.M2MId,
                LastModified = model.LastModified,
                EncryptedSessionKey = model.EncryptedSessionKey,
                Data = model.Data
            };
        }

        public static M2MDataResponse ToResponse(this M2MDataModel model)
        {
            // The response is built from the same fields as the cloud request, so the two carry
            // matching values.
            return new M2MDataResponse
            {
                Id = model.M2MId,
                LastModified = model.LastModified,
                EncryptedSessionKey = model.EncryptedSessionKey,
                Data = model.Data
            };
        }

        public static M2MAlreadyEncryptedModel ToModel(this M2MAlreadyEncryptedRequest request)
        {
            // Only Id, the session key and the data are set. Any other member of the model keeps
            // its default.
            return new M2MAlreadyEncryptedModel
            {
                Id = request.Id,
                EncryptedSessionKey = request.EncryptedSessionKey,
                Data = request.Data
            };
        }

        /// <summary>
        /// The plain text comes from the jsonData argument, not from the request, so the caller
        /// must serialise it first. Only Id is taken from the request.
        /// </summary>
        public static M2MPlainTextModel ToModel(this M2MPlainTextRequest request, string jsonData)
        {
            return new M2MPlainTextModel
            {
                Id = request.Id,
                PlainTextData = jsonData
            };
        }
    }
}
