/*
 * Handles camera login over HTTP and lists the cameras that have logged in. The rate-limited login
 * action checks the request, authenticates it through the license service, then records the camera
 * in the LPR repository. It creates the record on first login and refreshes its metadata on later
 * ones. The authorized listing action reads every stored camera and maps each one to a metadata
 * response, so it returns what login has written.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;
using BRIMERIO.Application.PluginInterfaces.License;
using BRIMERIO.Application.PluginInterfaces.Repository.Lpr;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Authentication.Token;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Controllers.Data
{
    /// <summary>
    /// Controller for handling camera login and retrieving camera metadata.
    /// </summary>
    [Route("data/camera")]
    [ApiController]
    [Tags("LPR-Login")]
    public class CameraLoginController : ControllerBase
    {
        private readonly ILprRepository _repository;
        private readonly ILicenseService _licenseService;
        private readonly ILogger<CameraLoginController> _logger;

        public CameraLoginController(ILprRepository repository, ILicenseService licenseService, ILogger<CameraLoginController> logger)
        {
            _repository = repository;
            _licenseService = licenseService;
            _logger = logger;
        }

        /// <summary>
        /// Logs in a camera and stores its metadata in the repository. If the camera already exists, it updates its login information.
        /// </summary>
        /// <param name="request">The camera login request object containing camera metadata.</param>
        /// <returns>Returns the login response containing session information.</returns>
        [HttpPost("login", Name = "LprLogin")]
        [EnableRateLimiting("LoginRateLimiter")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(429)]
        public async Task<ActionResult<LprCameraLoginResponse>> Login([FromBody] LprCameraLoginRequest request)
        {
            // Returns 400 before any license check, so a request without a CameraId never reaches
            // authentication or storage.
            if (request == null || string.IsNullOrEmpty(request.CameraId))
                return BadRequest(new ErrorDetails(400, "Camera identifier is required", null));

            // Layer 1: Service Authentication (ServiceId + License)
            var response = _licenseService.Authenticate(request);
            // A null result is the only failure signal from Authenticate; any non-null response is
            // returned unchanged to the caller at the end.
            if (response == null)
                return Unauthorized(new ErrorDetails(401, "Login failed, please check ServiceId and License", null));

            // Layer 2: Look up camera, detect first login
            var existingCamera = await _repository.GetCameraByIdAsync(request.CameraId);

            // Any error from the lookup, not only a missing camera, sends the request to the
            // create branch below.
            if (!existingCamera.IsError)
            {
                // ServiceId and Location are always overwritten, even with null. The optional
                // fields below keep their stored value when the request omits them: for example, a
                // null CameraName with a stored "Gate A" leaves "Gate A".
                existingCamera.Value.ServiceId = request.ServiceId;
                existingCamera.Value.Location = request.Location;
                existingCamera.Value.CameraName = request.CameraName ?? existingCamera.Value.CameraName;
                existingCamera.Value.Manufacturer = request.Manufacturer ?? existingCamera.Value.Manufacturer;
                existingCamera.Value.Model = request.Model ?? existingCamera.Value.Model;
                existingCamera.Value.Version = request.Version ?? existingCamera.Value.Version;
                // FirstLogin is not touched here, so it keeps the timestamp from the camera's
                // first login; DateTime.Now is local time.
                existingCamera.Value.LastLogin = DateTime.Now;
                await _repository.CreateOrUpdateCameraAsync(existingCamera.Value);
            }
            else
            {
                // Id and Identifier both take the CameraId, and omitted optional strings are
                // stored as empty strings rather than null.
                var camera = new CameraModel
                {
                    Id = request.CameraId, Identifier = request.CameraId, ServiceId = request.ServiceId,
                    Location = request.Location, CameraName = request.CameraName ?? string.Empty,
                    Manufacturer = request.Manufacturer ?? string.Empty, Model = request.Model ?? string.Empty,
                    Version = request.Version ?? string.Empty, FirstLogin = DateTime.Now, LastLogin = DateTime.Now
                };
                await _repository.CreateOrUpdateCameraAsync(camera);
            }

            _logger.LogDebug("Camera {identifier} logged in", request.CameraId);
            return Ok(response);
        }
        /// <summary>
        /// Retrieves a list of all camera metadata from the repository.
        /// </summary>
        /// <returns>Returns a list of camera metadata responses.</returns>
        /// <response code="200">Returns the list of camera metadata.</response>
        [BrimerioAuthorize]
        [HttpGet("cameras", Name = "LprGetCameras")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<IEnumerable<LprCameraMetaDataResponse>>> GetCameras()
        {
            var result = await _repository.GetAllCamerasAsync();
            // Select is lazy, so each camera is projected only when the result is enumerated
            // during serialization. The stored Identifier is exposed as CameraId, and ServiceId is
            // not included in the response.
            var response = result.Select(c => new LprCameraMetaDataResponse
            {
                CameraId = c.Identifier,
                CameraName = c.CameraName,
                Manufacturer = c.Manufacturer,
                Model = c.Model,
                Version = c.Version,
                Location = c.Location,
                FirstLogin = c.FirstLogin,
                LastLogin = c.LastLogin
            });

            return Ok(response);
        }
    }
}
