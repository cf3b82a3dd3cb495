using Microsoft.AspNetCore.Mvc;
using BRIMERIO.Application.UseCase.Equipment.Setpoints;
using BRIMERIO.Extensions;
using BRIMERIO.Plugins.Authentication.Token;

namespace BRIMERIO.Controllers.Equipment;

[Route("equipment/setpoints/emission")]
[ApiController]
[Tags("Equipment-Setpoints")]
public class EquipmentSetpointsController : ControllerBase
{
    private readonly ApiEquipmentSetpoints _setpoints;
    private readonly ILogger<EquipmentSetpointsController> _logger;

    public EquipmentSetpointsController(ApiEquipmentSetpoints setpoints, 
        ILogger<EquipmentSetpointsController> logger)
    {
        _setpoints = setpoints;
        _logger = logger;
    }

    /// <summary>
    /// Get all currently valid Setpoints
    /// </summary>
    /// <returns>A <c>HTTP 200</c> response containing a list of all <see cref="PublicModels.Response.SetpointResponse">SetpointResponse</see> that are currently valid.<br />
    /// May return a <c>HTTP 503</c> response in case the 3rd party server is not connected.</returns>
    [BrimerioAuthorize]
    [HttpGet("vin", Name = "EquipmentGetAllSetpoints")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<PublicModels.Response.SetpointResponse>>> GetAll()
    {
        _logger.LogDebug("GET all equipment setpoints");

        // Without a connection to the third-party server no setpoints can be read, so the call is
        // skipped and an empty 503 is returned instead of a possibly stale or empty list.
        if (_setpoints.IsConnected)
        {
            var res = await _setpoints.GetAllSetpoints();
            return Ok(res);
        }
        else
        {
            _logger.LogDebug("Service is unavailable (503)");
            Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            return new EmptyResult();
        }
    }

    /// <summary>
    /// Get a specific Setpoint by VIN
    /// </summary>
    /// <param name="vin"><c>VIN (Vehicle Identification Number)</c> of the equipment</param>
    /// <returns>A <c>HTTP 200</c> response containing a <see cref="PublicModels.Response.SetpointResponse">SetpointResponse</see> of the specified VIN.<br />
    /// May return a <c>HTTP 503</c> response in case the 3rd party server is not connected.</returns>
    [BrimerioAuthorize]
    [HttpGet("vin/{vin}", Name = "EquipmentGetSetpointByVin")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<PublicModels.Response.SetpointResponse>> GetByVin(string vin)
    {
        _logger.LogDebug("GET equipment setpoint for VIN {vin}", vin);

        // Same connection check as GetAll; the VIN is passed on unvalidated and its checking is
        // left to GetSetpoint.
        if (_setpoints.IsConnected)
        {
            // Unlike GetAll, a lookup can fail, for example for an unknown VIN, and the first
            // error is mapped to its HTTP result.
            var res = await _setpoints.GetSetpoint(vin);
            if (res.IsError)
                return res.FirstError.ToResult();

            return Ok(res.Value);
        }
        else
        {
            _logger.LogDebug("Service is unavailable (503)");
            // Setting the status directly with EmptyResult yields a 503 with no body rather than a
            // problem-details payload.
            Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            return new EmptyResult();
        }
    }
}
