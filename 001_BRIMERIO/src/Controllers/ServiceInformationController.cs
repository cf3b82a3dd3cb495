/*
 * Serves two authorized GET endpoints that list active or known services, passing the optional id
 * and loc query values straight to the injected handler. Both first check the handler's
 * IsConnectedToNetman flag. When it is false, the handler is not called and the client gets 503
 * with no body.
 */
using Microsoft.AspNetCore.Mvc;
using BRIMERIO.Application.UseCase;
using BRIMERIO.PublicModels.Response;
using BRIMERIO.Plugins.Authentication.Token;
using NLog;

namespace BRIMERIO.Controllers;

[Route("/services")]
[ApiController]
[Tags("Services")]
public class ServiceInformationController(ServiceInformationHandler serviceInformationHandler, ILogger<ServiceInformationController> logger) : ControllerBase
{
    private readonly ILogger<ServiceInformationController> _logger = logger;
    private readonly ServiceInformationHandler _serviceInformationHandler = serviceInformationHandler;

    [BrimerioAuthorize]
    [HttpGet("active", Name = "GetActiveServices")]
    public async Task<ActionResult<IEnumerable<ActiveServiceResponse>>> GetActive([FromQuery(Name = "id")] string? id = null, [FromQuery(Name = "loc")] string? loc = null)
    {
        _logger.LogDebug("");
        if (_serviceInformationHandler.IsConnectedToNetman)
        {
            var response = await _serviceInformationHandler.GetActiveServices(id, loc);
            return Ok(response);
        }
        _logger.LogDebug("Service is unavailable (503)");
        // EmptyResult writes nothing and leaves the status alone, so the code set here on Response
        // is what the client receives, with an empty body.
        Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
        return new EmptyResult();
    }

    [BrimerioAuthorize]
    [HttpGet("known", Name = "GetKnownServices")]
    public async Task<ActionResult<IEnumerable<KnownServiceResponse>>> GetKnown([FromQuery(Name = "id")] string? id = null, [FromQuery(Name = "loc")] string? loc = null)
    {
        _logger.LogDebug("");
        if (_serviceInformationHandler.IsConnectedToNetman)
        {
            var response = await _serviceInformationHandler.GetKnownServices(id, loc);
            return Ok(response);
        }
        _logger.LogDebug("Service is unavailable (503)");
        Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
        return new EmptyResult();
    }
}
