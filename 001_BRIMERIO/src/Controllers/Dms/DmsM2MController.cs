using ErrorOr;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.UseCase.Dms.M2M;
using BRIMERIO.Core.Domain;
using BRIMERIO.Extensions;
using BRIMERIO.Plugins.Authentication.Token;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Controllers.Dms;

/// <summary>
/// Every endpoint carries BrimerioAuthorize, so all key and message routes require a signed-in caller.
/// </summary>
[Route("dms/m2m")]
[ApiController]
[Tags("DMS-M2M")]
public class DmsM2MController : ControllerBase
{
    private ApiDmsM2M _apiM2M;
    private ApiDmsM2MData _apiM2MData;
    private ILogger<DmsM2MController> _logger;

    public DmsM2MController(
        ApiDmsM2M apiM2M,
        ApiDmsM2MData apiM2MData,
        ILogger<DmsM2MController> logger)
    {
        _apiM2M       = apiM2M;
        _apiM2MData   = apiM2MData;
        _logger       = logger;
    }

    /// <summary>
    /// Checks if the HTTP server has a private/public key pair stored.
    /// </summary>
    /// <returns>The last modification time of the key</returns>
    [BrimerioAuthorize]
    [HttpGet("keys/private", Name = "DmsCheckNetmanPrivateKey")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult> CheckNetmanPrivateKey()
    {
        _logger.LogDebug("GET /dms/m2m/keys/private");
        ErrorOr<M2MPrivateKeyModel> response;
        response = await _apiM2M.NetmanPrivateKeyExists();

        if (response.IsError)
        {
            // Only the first error is mapped to an HTTP result; any further errors from the use
            // case are not reported.
            return response.FirstError.ToResult();
        }

        // Round-trip format "O" keeps the full date, time and offset, for example
        // 2024-05-01T12:00:00.0000000+00:00, so clients can compare it exactly.
        return Ok(response.Value.LastModified.ToString("O"));
    }

    /// <summary>
    /// Stores a private key for this HTTP server.
    /// 
    /// Returns a conflict if a private key already exists.
    /// </summary>
    [BrimerioAuthorize]
    [HttpPut("keys/private", Name = "DmsPutNetmanPrivateKey")]
    [Consumes("application/x-pem-file", "text/plain")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    public async Task<ActionResult> PutNetmanPrivateKey([FromBody] string pemPrivateKey)
    {
        _logger.LogDebug("PUT /dms/m2m/keys/private");

        // Rule: only one private key per HTTP server instance
        var existing = await _apiM2M.NetmanPrivateKeyExists();
        // Any successful lookup counts as an existing key, so an error from the lookup is read as
        // "no key yet" and lets the store go ahead, whatever the error was.
        if (!existing.IsError)
        {
            return Conflict();
        }

        // The conflict check runs before body validation, so an empty body sent to a server that
        // already has a key gets 409 rather than 400.
        if (string.IsNullOrWhiteSpace(pemPrivateKey))
        {
            return BadRequest("PEM body must not be empty");
        }

        ErrorOr<Created> response;
        response = await _apiM2M.InitializeNetmanPrivateKey(pemPrivateKey);

        if (response.IsError)
        {
            return response.FirstError.ToResult();
        }
        return StatusCode(StatusCodes.Status201Created);
    }

    /// <summary>
    /// Returns the PEM-encoded public key that represents this HTTP server instance
    /// (derived from the private key pair).
    /// </summary>
    [BrimerioAuthorize]
    [HttpGet("keys/public", Name = "DmsGetM2MPublicKey")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<M2MPublicKeyResponse>> GetM2MPublicKey()
    {
        _logger.LogDebug("GET /dms/m2m/keys/public");

        var response = await _apiM2M.GetM2MPublicKey();
        if (response.IsError)
        {
            return response.FirstError.ToResult();
        }

        // Only the timestamp and PEM text are copied into the response, so other fields of the
        // use-case model are never sent to the client.
        var item = new M2MPublicKeyResponse
        {
            LastModified = response.Value.LastModified,
            PublicKeyPem = response.Value.PublicKeyPem
        };

        return Ok(item);
    }

    /// <summary>
    /// Stores the secure public key (PEM) for M2M encryption.
    /// </summary>
    [BrimerioAuthorize]
    [HttpPut("keys/public", Name = "DmsPutM2MPublicKey")]
    [Consumes("application/x-pem-file", "text/plain")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult> PutPublicKey([FromBody] string pemSecurePublicKey)
    {
        _logger.LogDebug("PUT /dms/m2m/keys/public");

        // Whitespace-only bodies are rejected here, so the use case never receives an empty or
        // blank PEM string.
        if (string.IsNullOrWhiteSpace(pemSecurePublicKey))
        {
            return BadRequest("Public key body must not be empty");
        }

        var response = await _apiM2M.SetM2MPublicKey(pemSecurePublicKey);

        if (response.IsError)
        {
            return response.FirstError.ToResult();
        }

        return Ok();
    }

    /// <summary>
    /// Returns all received M2M message records (metadata only).
    /// </summary>
    [BrimerioAuthorize]
    [HttpGet("data", Name = "DmsGetAllM2MData")]
    [ProducesResponseType(typeof(IEnumerable<M2MDataResponse>), StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<M2MDataResponse>>> GetAllM2MData()
    {
        _logger.LogDebug("GET /dms/m2m/data");

        var list = await _apiM2MData.GetAll();
        // Unlike the lookups by identifier, this result has no error path; an empty store yields
        // 200 with an empty list.
        return Ok(list);
    }

    /// <summary>
    /// Returns all received M2M message records that share the given pocket ID.
    /// </summary>
    [BrimerioAuthorize]
    [HttpGet("data/{id}", Name = "DmsGetM2MDataById")]
    [ProducesResponseType(typeof(IEnumerable<M2MDataResponse>), StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<M2MDataResponse>>> GetM2MDataById(string id)
    {
        // The identifier is passed as a structured log argument, so it appears in the message
        // template's {id} placeholder.
        _logger.LogDebug("GET /dms/m2m/data/{id}", id);

        // The identifier is passed on unchecked; whether an empty or unknown value becomes an
        // error is decided by GetById.
        var result = await _apiM2MData.GetById(id);
        if (result.IsError)
        {
            return result.FirstError.ToResult();
        }

        return Ok(result.Value);
    }

    /// <summary>
    /// Returns the most recent M2M message record for the given pocket ID.
    /// </summary>
    [BrimerioAuthorize]
    [HttpGet("data/{id}/latest", Name = "DmsGetLatestM2MData")]
    [ProducesResponseType(typeof(M2MDataResponse), StatusCodes.Status200OK)]
    public async Task<ActionResult<M2MDataResponse>> GetLatestM2MData(string id)
    {
        _logger.LogDebug("GET /dms/m2m/data/{id}/latest", id);

        // The single record is chosen by GetLatest, so "most recent" follows whatever ordering it
        // applies.
        var result = await _apiM2MData.GetLatest(id);
        if (result.IsError)
        {
            return result.FirstError.ToResult();
        }

        return Ok(result.Value);
    }
}
