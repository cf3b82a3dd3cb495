/*
 * An ASP.NET Core controller exposing four authorized endpoints under equipment/m2m that forward
 * agent calls to the injected ApiEquipmentM2M service and turn its ErrorOr results into HTTP
 * responses. The two GETs return location trigger info and the PEM public key. The PUTs take
 * inventory either as plain JSON, which is re-serialized here and mapped together with the
 * request, or as already encrypted fields passed through after presence checks. The location and
 * both PUT endpoints answer 503 with an empty body when the service reports it is not connected;
 * the public key endpoint makes no such check.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ErrorOr;
using Microsoft.AspNetCore.Mvc;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.UseCase.Equipment.M2M;
using BRIMERIO.Core.Domain;
using BRIMERIO.Extensions;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;
using BRIMERIO.Plugins.Authentication.Token;

namespace BRIMERIO.Controllers.Equipment;

/// <summary>
/// Endpoints for M2M Agent communication: location trigger GET, M2M public key GET,
/// plain text inventory PUT and already encrypted inventory PUT.
/// </summary>
[Route("equipment/m2m")]
[ApiController]
[Tags("Equipment-M2M")]
public class EquipmentM2MController : ControllerBase
{
    private readonly ApiEquipmentM2M _apiM2M;
    private readonly ILogger<EquipmentM2MController> _logger;

    /// <summary>
    /// Serializer settings for inventory re-serialization: camelCase property names, plus the enum
    /// converter added in the constructor.
    /// </summary>
    private readonly JsonSerializerOptions _options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    public EquipmentM2MController(ApiEquipmentM2M apiM2M, ILogger<EquipmentM2MController> logger)
    {
        _apiM2M = apiM2M;
        _logger = logger;

        // Makes enums serialize as camelCase strings instead of numbers; added once per controller
        // instance when it is constructed.
        var enumConverter = new JsonStringEnumConverter(JsonNamingPolicy.CamelCase);
        _options.Converters.Add(enumConverter);
    }

    /// <summary>
    /// Returns the location response the M2M Agent should POST to the configured Location REST API endpoint.
    /// </summary>
    [BrimerioAuthorize]
    [HttpGet("location", Name = "EquipmentGetM2MLocation")]
    [Produces("application/json")]
    [ProducesResponseType(typeof(M2MLocationTriggerResponse), 200)]
    public async Task<ActionResult> GetLocation()
    {
        _logger.LogDebug("GET /equipment/m2m/location");

        // Checked before the service call so a disconnected service yields a bare 503 rather than
        // an error result.
        if (!_apiM2M.IsConnected)
        {
            _logger.LogDebug("Service is unavailable (503)");
            Response.StatusCode = 503;
            return new EmptyResult();
        }

        var locationResult = await _apiM2M.GetLocationTriggerInfo();
        if (locationResult.IsError)
        {
            // Only the first error is converted to a response; any further errors in the result
            // are dropped.
            return locationResult.FirstError.ToResult();
        }

        return Ok(locationResult.Value);
    }

    /// <summary>
    /// Returns the current PEM-encoded public key for M2M session key RSA encryption.
    /// </summary>
    [BrimerioAuthorize]
    [HttpGet("keys/public", Name = "EquipmentGetM2MPublicKey")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<M2MPublicKeyResponse>> GetM2MPublicKey()
    {
        _logger.LogDebug("GET /equipment/m2m/keys/public");

        var result = await _apiM2M.GetM2MPublicKey();
        if (result.IsError)
        {
            return result.FirstError.ToResult();
        }

        // Copies just LastModified and PublicKeyPem from the service result into the public
        // response type.
        var response = new M2MPublicKeyResponse
        {
            LastModified = result.Value.LastModified,
            PublicKeyPem = result.Value.PublicKeyPem
        };

        return Ok(response);
    }

    /// <summary>
    /// Upsert M2M inventory in plain text.
    /// </summary>
    [BrimerioAuthorize]
    [HttpPut("plaintext", Name = "EquipmentPutM2MPlainText")]
    [Consumes("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult> PutPlainText([FromBody] M2MPlainTextRequest request)
    {
        _logger.LogDebug("PUT /equipment/m2m/plaintext");

        if (!ModelState.IsValid)
        {
            // Joins every validation message with "; ", so errors "A" and "B" give "Invalid M2M
            // inventory data: A; B"; with no messages the generic text is used alone.
            var modelError = string.Join("; ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
            return BadRequest(new ErrorDetails(
                400,
                string.IsNullOrEmpty(modelError) ? "Invalid M2M inventory data" : $"Invalid M2M inventory data: {modelError}",
                null));
        }

        string serialized;
        try
        {
            // The inventory is wrapped before serializing, and the resulting JSON string is handed
            // to the mapping alongside the original request.
            var inventory = new InventoryWrapper<M2MInventoryRequest>(request.Inventory);
            serialized = JsonSerializer.Serialize(inventory, _options);
        }
        catch (JsonException)
        {
            return BadRequest("Inventory could not be serialized to JSON");
        }

        // Runs after validation and serialization, so malformed input gets 400 even while the
        // service is unavailable.
        if (!_apiM2M.IsConnected)
        {
            _logger.LogDebug("Service is unavailable (503)");
            Response.StatusCode = 503;
            return new EmptyResult();
        }

        var result = await _apiM2M.ProcessPlainText(M2MDataMapping.ToModel(request, serialized));
        if (result.IsError)
        {
            return result.FirstError.ToResult();
        }

        return Ok();
    }

    /// <summary>
    /// Upsert M2M inventory with already encrypted data.
    /// </summary>
    [BrimerioAuthorize]
    [HttpPut("data", Name = "EquipmentPutM2MData")]
    [Consumes("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult> PutData([FromBody] M2MAlreadyEncryptedRequest request)
    {
        _logger.LogDebug("PUT /equipment/m2m/data");

        // The null-conditional on Id guards a missing body; because of short-circuiting, the later
        // fields are read only when request is non-null. Whitespace-only values count as missing.
        if (string.IsNullOrWhiteSpace(request?.Id) ||
            string.IsNullOrWhiteSpace(request.EncryptedSessionKey) ||
            string.IsNullOrWhiteSpace(request.Data))
        {
            return BadRequest("Id, EncryptedSessionKey and Data are required");
        }

        if (!_apiM2M.IsConnected)
        {
            _logger.LogDebug("Service is unavailable (503)");
            Response.StatusCode = 503;
            return new EmptyResult();
        }

        // The encrypted fields are only mapped here, not decrypted or inspected, before being sent
        // on.
        var result = await _apiM2M.SendAlreadyEncrypted(M2MDataMapping.ToModel(request));
        if (result.IsError)
        {
            return result.FirstError.ToResult();
        }

        return Ok();
    }
}
