/*
 * Accepts raw XML or PDF result uploads and stores them. A second endpoint asks for a stored
 * result to be sent on by ResultId. UploadResult checks the Content-Type and the declared size. It
 * then buffers the body and hands the stream to ApiEquipmentResult.StoreResult. The stored
 * result's ResultId is returned to the client. SendUnassignedResult first checks
 * ApiEquipmentResult.IsConnected, then delegates to SendUnassignedResult. Both endpoints turn an
 * ErrorOr failure into an HTTP response through FirstError.ToResult.
 */
using ErrorOr;
using Microsoft.AspNetCore.Mvc;
using BRIMERIO.Application.UseCase.Equipment.Result;
using BRIMERIO.Core.Enums;
using BRIMERIO.Extensions;
using BRIMERIO.Plugins.Authentication.Token;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Controllers.Equipment;

[Route("equipment/result")]
[ApiController]
[Tags("Equipment-Results")]
public class EquipmentResultController : ControllerBase
{
    private readonly ApiEquipmentResult _equipmentResult;
    private readonly ILogger<EquipmentResultController> _logger;
    /// <summary>
    /// Only the declared Content-Length is compared with this 1048576-byte limit. A header of
    /// 1048577 is rejected with 422 before any body bytes are read.
    /// </summary>
    private const int MaxUploadSize = 1048576; // 1 MB

    public EquipmentResultController(ApiEquipmentResult equipmentResult, 
        ILogger<EquipmentResultController> logger)
    {
        _equipmentResult = equipmentResult;
        _logger = logger;
    }

    [BrimerioAuthorize]
    [HttpPost(Name = "UploadUnassignedResult")]
    [Consumes("application/xml", "application/pdf")]
    [ProducesResponseType(typeof(UnassignedUploadResponse), StatusCodes.Status200OK)]
    public async Task<ActionResult<UnassignedUploadResponse>> UploadResult()
    {
        _logger.LogDebug("Unassigned result upload started");

        if (!ModelState.IsValid)
        {
            _logger.LogError("Upload result is not valid: {errors}", ModelState.ToDict());
            // Model-state failures give 422 with the errors as a dictionary, while header problems
            // below give 400.
            return UnprocessableEntity(new ErrorDetails(StatusCodes.Status422UnprocessableEntity, "Request is not valid", ModelState.ToDict()));
        }

        // Determine the content type from the request header.
        if (string.IsNullOrEmpty(Request.ContentType))
        {
            _logger.LogError("Content-Type is missing");
            return BadRequest("Content-Type is missing");
        }

        // The match is an exact string comparison with no parameters stripped. For example,
        // "application/xml; charset=utf-8" maps to null and is rejected with 400.
        var resultType = Request.ContentType switch
        {
            "application/pdf" => ResultType.Pdf,
            "application/xml" => ResultType.Xml,
            _ => default(ResultType?),
        };

        if (!resultType.HasValue)
        {
            _logger.LogError("Content-Type {} is unexpected, only application/xml and application/pdf are supported", Request.ContentType);
            return BadRequest("Content-Type " + Request.ContentType + " is not valid, only application/xml and application/pdf are supported");
        }

        // Reject early if Content-Length exceeds our maximum allowed size.
        if (Request.ContentLength > MaxUploadSize)
        {
            _logger.LogError("Content-Length {contentLength} exceeds the limit of {maxUploadSize} bytes",
                Request.ContentLength, MaxUploadSize);
            return UnprocessableEntity($"Content-Length {Request.ContentLength} exceeds the limit of {MaxUploadSize} bytes");
        }

        // Copy the request body into a memory buffer.
        using var ms = new MemoryStream(capacity: 2048);
        // The whole body is read into memory. The stream grows past its starting 2048-byte
        // capacity as needed.
        await Request.Body.CopyToAsync(ms);

        // Ensure the actual bytes read match what the client declared.
        if (ms.Position != Request.ContentLength)
        {
            // When Content-Length is absent, the lifted comparison of a long with null is true.
            // Such requests end here with 400 after the body has been read.
            _logger.LogError("Content-Length {contentLength} does not match the actual length of the content {actualLength}",
                Request.ContentLength, ms.Position);
            return BadRequest($"Content-Length {Request.ContentLength} does not match the actual length of the content {ms.Position}");
        }

        // Reset the stream position to the beginning so downstream consumers can read it.
        ms.Position = 0;

        // StoreResult reads from the rewound stream. It is awaited before the using declaration
        // disposes the stream at method exit.
        var res = await _equipmentResult.StoreResult(resultType.Value, ms);
        if (res.IsError)
        {
            _logger.LogError("Unassigned result upload failed: {errors}", res.Errors);
            // Every error is logged above, but only the first is turned into the HTTP response.
            return res.FirstError.ToResult();
        }

        _logger.LogInformation("Unassigned result upload success, id {resultId}, type {resultType}",
            res.Value.ResultId, resultType);

        return Ok(res.Value);
    }

    /// <summary>
    /// Forwards a previously stored upload, identified by ResultId, to WelteLin.
    /// </summary>
    [BrimerioAuthorize]
    [HttpPost("unassigned", Name = "SendUnassignedResult")]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult> SendUnassignedResult([FromBody] CreateUnassignedResultRequest request)
    {
        // The null-conditional keeps this log call from throwing if the body bound to null.
        _logger.LogDebug("Send unassigned result {resultId} started", request?.ResultId);

        if (!ModelState.IsValid)
        {
            _logger.LogError("Unassigned result request is not valid: {errors}", ModelState.ToDict());
            return UnprocessableEntity(new ErrorDetails(StatusCodes.Status422UnprocessableEntity, "Request is not valid", ModelState.ToDict()));
        }

        if (!_equipmentResult.IsConnected)
        {
            _logger.LogDebug("Service is unavailable (503)");
            // The status is set directly and an EmptyResult is returned, so the 503 response
            // carries no body.
            Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            return new EmptyResult();
        }

        // This call is reached only after model validation passes and IsConnected is true.
        var res = await _equipmentResult.SendUnassignedResult(request);
        if (res.IsError)
        {
            _logger.LogError("Send unassigned result failed: {errors}", res.Errors);
            return res.FirstError.ToResult();
        }

        // The ResultId logged here is the one the client sent, not a value returned by the send
        // call.
        _logger.LogInformation("Unassigned result {resultId} sent to WelteLin", request.ResultId);

        return Ok();
    }
}
