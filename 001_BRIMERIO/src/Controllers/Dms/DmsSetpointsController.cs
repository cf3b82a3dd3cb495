/*
 * Exposes HTTP endpoints under dms/setpoints/emission that list, read, store and remove setpoints
 * keyed by VIN, each passing the work to the injected ApiDmsSetpoints service. Every action first
 * checks the service's IsConnected flag; when it is false, the action answers 503 with an empty
 * body and never calls the service. Service results arrive as ErrorOr values. On error only the
 * first error becomes the response through ToResult; otherwise success maps to 200, 201 or 204.
 */
using ErrorOr;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using BRIMERIO.Application.UseCase.Dms.Setpoints;
using BRIMERIO.Extensions;
using BRIMERIO.PublicModels.Response;

using BRIMERIO.Plugins.Authentication.Token;

namespace BRIMERIO.Controllers.Dms;

/// <summary>
/// This controller provides Setpoint CRUD operations.
/// </summary>
/// <param name="setpoints">DI dependency.</param>
/// <param name="logger">DI dependency.</param>
[Route("dms/setpoints/emission")]
[ApiController]
[Tags("DMS-Setpoints")]
public class DmsSetpointsController(ApiDmsSetpoints setpoints, ILogger<DmsSetpointsController> logger) : ControllerBase
{
    private ApiDmsSetpoints _setpoints = setpoints;
    private ILogger<DmsSetpointsController> _logger = logger;

    /// <summary>Returns all setpoints.</summary>
    [BrimerioAuthorize]
    [HttpGet("vin", Name = "DmsGetAllSetpoints")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<SetpointResponse>>> GetAll()
    {
        _logger.LogDebug("GET all setpoints");
        if (_setpoints.IsConnected)
        {
            // The result goes to Ok without any error check, so whatever GetAllSetpoints yields is
            // sent with status 200.
            var ret = await _setpoints.GetAllSetpoints();        // positive flow
            return Ok(ret);
        }
        else
        {
            _logger.LogDebug("Service is unavailable (503)");
            // Setting the code on Response and returning EmptyResult sends a bare 503; returning a
            // result object that carries its own status would replace this code.
            Response.StatusCode = StatusCodes.Status503ServiceUnavailable; // unhappy path
            return new EmptyResult();
        }
    }

    /// <summary>Returns the setpoint for a VIN.</summary>
    [BrimerioAuthorize]
    [HttpGet("vin/{vin}", Name = "DmsGetSetpointByVin")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<SetpointResponse>> GetByVin(string vin)
    {
        _logger.LogDebug("GET setpoint for VIN {vin}", vin);
        if (_setpoints.IsConnected)
        {
            ErrorOr<SetpointResponse> ret = await _setpoints.GetSetpoint(vin);

            // Only FirstError is turned into the response, so any further errors in the ErrorOr
            // list never reach the client.
            if (ret.IsError)
                return ret.FirstError.ToResult();          // unhappy path

            return Ok(ret.Value);                          // positive flow
        }
        else
        {
            _logger.LogDebug("Service is unavailable (503)");
            Response.StatusCode = StatusCodes.Status503ServiceUnavailable; // unhappy path
            return new EmptyResult();
        }
    }

    /// <summary>Saves the setpoint for a VIN.</summary>
    [BrimerioAuthorize]
    [HttpPut("vin/{vin}", Name = "DmsSaveSetpoint")]
    [Consumes("application/xml", "text/xml"),
     ProducesResponseType(StatusCodes.Status201Created)]
    public async Task<ActionResult> Put(string vin, [FromBody] string xmlSetpointData)
    {
        _logger.LogDebug("PUT setpoint for VIN {vin}", vin);
        if (_setpoints.IsConnected)
        {
            // A null or empty body is rejected with 400 before the service is asked to save; the
            // XML itself is not parsed or validated in this controller.
            if (string.IsNullOrEmpty(xmlSetpointData))
                return BadRequest("XML content must not be empty");

            ErrorOr<Created> ret = await _setpoints.SaveSetpoint(vin, xmlSetpointData);

            if (ret.IsError)
                return ret.FirstError.ToResult();          // unhappy path

            // Sends a bare 201 with no body and no Location header, because the Created value from
            // the service is not used beyond its error check.
            return StatusCode(StatusCodes.Status201Created); // positive flow
        }
        else
        {
            _logger.LogDebug("Service is unavailable (503)");
            Response.StatusCode = StatusCodes.Status503ServiceUnavailable; // unhappy path
            return new EmptyResult();
        }
    }

    /// <summary>Deletes the setpoint for a VIN.</summary>
    [BrimerioAuthorize]
    [HttpDelete("vin/{vin}", Name = "DmsDeleteSetpoint")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    public async Task<ActionResult> Delete(string vin)
    {
        _logger.LogDebug("DELETE setpoint for VIN {vin}", vin);
        if (_setpoints.IsConnected)
        {
            ErrorOr<Deleted> ret = await _setpoints.DeleteSetpoint(vin);

            if (ret.IsError)
                return ret.FirstError.ToResult();          // unhappy path

            // A successful Deleted result maps to 204, so the client gets no body confirming what
            // was removed.
            return NoContent();                            // positive flow
        }
        else
        {
            _logger.LogDebug("Service is unavailable (503)");
            Response.StatusCode = StatusCodes.Status503ServiceUnavailable; // unhappy path
            return new EmptyResult();
        }
    }
}
