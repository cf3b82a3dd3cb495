/*
 * An ASP.NET Core API controller under data/camera that records licence-plate captures, lists and
 * filters them, returns one registration, and deletes registrations. The PUT and DELETE actions
 * share one sequence: change the repository, take the next event id, enqueue a SignalREvent on
 * both the DMS and equipment tracking queues, write the repository to the platform's LPR data
 * file, and pass the change to the connector if it reports a connection. The read actions share
 * FilterCaptures. The list actions also use FilterAndSortRegistrations, which matches registration
 * ids, drops registrations left with no captures and orders captures by time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository.Lpr;
using BRIMERIO.Core.Domain;
using BRIMERIO.Extensions;
using BRIMERIO.Plugins.Authentication.Token;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using BRIMERIO.PublicModels.Request;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Controllers.Data;

[Route("data/camera")]
[ApiController]
[Tags("LPR-Camera")]
public class CameraRegistrationsController : ControllerBase
{
    /// <summary>
    /// The repository stores registrations and their captures, supplies event ids and writes itself
    /// to disk.
    /// </summary>
    private readonly ILprRepository m_repository;
    private readonly ICyletorLprConnector m_cyletorConnector;
    private readonly ITrackingContainer m_trackingContainer;
    private readonly ISystemPlatform m_platform;
    private readonly ILogger<CameraRegistrationsController> m_logger;

    public CameraRegistrationsController(ILprRepository repository, ICyletorLprConnector cyletorConnector, ITrackingContainer trackingContainer, ISystemPlatform platform, ILogger<CameraRegistrationsController> logger)
    {
        m_repository = repository;
        m_cyletorConnector = cyletorConnector;
        m_trackingContainer = trackingContainer;
        m_platform = platform;
        m_logger = logger;
    }

    [BrimerioAuthorize]
    [HttpPut("registrations/{registration}", Name = "LprPutRegistration")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public async Task<ActionResult> PutRegistration(string registration, [FromBody] LprCameraCaptureRequest captureRequest)
    {
        // When validation fails, the messages of all model-state errors are joined with "; ". The
        // generic text is used only when no error carries a message.
        if (!ModelState.IsValid)
        {
            var errors = string.Join("; ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
            return BadRequest(new ErrorDetails(
                StatusCodes.Status400BadRequest,
                string.IsNullOrEmpty(errors) ? "Invalid capture data" : $"Invalid capture data: {errors}"));
        }

        // This check runs after model validation, so it handles a body that is missing rather than
        // one that is invalid.
        if (captureRequest is null)
        {
            return BadRequest(new ErrorDetails(
                StatusCodes.Status400BadRequest,
                "Capture data is required"));
        }

        // A request with no time arrives as default(DateTime), and that value is replaced by the
        // server's local DateTime.Now.
        var capture = new CaptureModel
        {
            Time = captureRequest.Time == default
                ? DateTime.Now
                : captureRequest.Time,
            Direction = captureRequest.Direction,
            Location = captureRequest.Location,
            Probability = captureRequest.Probability,
            Image = captureRequest.Image
        };

        var cameras = await m_repository.GetAllCamerasAsync();
        // The location has to match one known camera exactly, using an ordinal, case-sensitive
        // comparison, so "Gate1" does not match "gate1". When no cameras exist, All returns true
        // and every capture is rejected.
        if (cameras.All(c => c.Location != capture.Location))
        {
            return BadRequest(new ErrorDetails(
                StatusCodes.Status403Forbidden,
                $"Camera at location {capture.Location} not found"
            ));
        }

        // A repository error is returned through ToResult before any event is queued or anything
        // is saved, so a failed write sends no notifications.
        var createResult = await m_repository.CreateOrUpdateCaptureAsync(registration, capture);
        if (createResult.IsError)
        {
            return createResult.FirstError.ToResult();
        }

        // The registration serves as both the event subject and the resource path. A null
        // direction becomes an empty string, and the time is written in round-trip "o" format, for
        // example 2024-05-01T08:30:00.0000000.
        var eventId = m_repository.GetNextEventId();
        var signalrEvent = new SignalREvent(
            EventId: eventId,
            EventAction.CaptureRegistration,
            $"{registration}",
            $"data/camera/registrations/{registration}",
            new Dictionary<string, string> { { "location", capture.Location }, { "direction", capture.Direction ?? string.Empty }, { "time", capture.Time.ToString("o") } });
        // The same event instance goes to both queues, so both consumers receive the same event
        // id.
        m_trackingContainer.DmsTrackingQueue.Enqueue(signalrEvent);
        m_trackingContainer.EquipmentTrackingQueue.Enqueue(signalrEvent);

        // Saving happens after the events are queued, so a failed save would still leave
        // notifications for a change that was not written.
        m_repository.SaveToDisk(m_platform.LprDataFile);

        // When the connector is disconnected, the capture is not forwarded here and is not queued
        // for a later send.
        if (m_cyletorConnector.LprIsConnected)
        {
            await m_cyletorConnector.SendLprCapture(registration, capture);
        }

        m_logger.LogDebug("Capture recorded for registration {registration} at {location}", registration, capture.Location);

        // The Location header points at GetRegistration through the registration route value. The
        // response has no body.
        return CreatedAtAction("GetRegistration", new { registration }, null);
    }

    [BrimerioAuthorize]
    [HttpGet("registrations/today", Name = "LprGetTodayRegistrations")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<LprRegistrationResponse>>> GetTodayRegistrations(
        [FromQuery] string? registration,
        [FromQuery] string? direction,
        [FromQuery] DateTime? timeFrom,
        [FromQuery] DateTime? timeTo,
        [FromQuery] string? location)
    {
        var registrations = await m_repository.GetAllAsync();
        // The default window starts at local midnight today.
        var today = DateTime.Now.Date;

        // Leaving out both bounds gives today 00:00:00 through 23:59:59.9999999, since one tick
        // before tomorrow's midnight is inclusive. Sorting is not set here, so captures come back
        // in ascending time order.
        var query = new LprQueryParams
        {
            Registration = registration,
            Direction = direction,
            TimeFrom = timeFrom ?? today,
            TimeTo = timeTo ?? today.AddDays(1).AddTicks(-1),
            Location = location
        };

        var result = FilterAndSortRegistrations(registrations, query);
        return Ok(result);
    }

    [BrimerioAuthorize]
    [HttpGet("registrations", Name = "LprGetRegistrations")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<LprRegistrationResponse>>> GetRegistrations(
        [FromQuery] string? registration,
        [FromQuery] string? direction,
        [FromQuery] DateTime? timeFrom,
        [FromQuery] DateTime? timeTo,
        [FromQuery] string? location,
        [FromQuery] string? probabilityFrom,
        [FromQuery] string? probabilityTo,
        [FromQuery] string? sortBy,
        [FromQuery] string? sortByDirection)
    {
        var registrations = await m_repository.GetAllAsync();

        // Probability bounds such as "85%" are parsed to integers. A value that cannot be parsed
        // becomes null, which drops that bound instead of rejecting the request.
        var query = new LprQueryParams
        {
            Registration = registration,
            Direction = direction,
            TimeFrom = timeFrom,
            TimeTo = timeTo,
            Location = location,
            ProbabilityFrom = ParseProbability(probabilityFrom),
            ProbabilityTo = ParseProbability(probabilityTo),
            SortBy = sortBy,
            SortByDirection = sortByDirection
        };

        var result = FilterAndSortRegistrations(registrations, query);
        return Ok(result);
    }

    [BrimerioAuthorize]
    [HttpDelete("registrations/{registration}", Name = "LprDeleteRegistration")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult> DeleteRegistration(string registration)
    {
        // The registration is read before it is deleted so that its capture times are still
        // available for the connector calls further down.
        var existing = await m_repository.GetByRegistrationAsync(registration);
        var deleteResult = await m_repository.DeleteByRegistrationAsync(registration);
        if (deleteResult.IsError)
        {
            return deleteResult.FirstError.ToResult();
        }

        var deleteEventId = m_repository.GetNextEventId();
        var signalrEvent = new SignalREvent(
            EventId: deleteEventId,
            EventAction.DeleteRegistration,
            $"{registration}",
            $"data/camera/registrations/{registration}",
            new Dictionary<string, string>());
        m_trackingContainer.DmsTrackingQueue.Enqueue(signalrEvent);
        m_trackingContainer.EquipmentTrackingQueue.Enqueue(signalrEvent);

        // If that earlier lookup failed, the connector is skipped even when the delete succeeded.
        if (m_cyletorConnector.LprIsConnected && !existing.IsError)
        {
            // The connector gets one delete call per capture, and each call identifies the capture
            // by its time.
            foreach (var capture in existing.Value.Capture)
            {
                await m_cyletorConnector.DeleteLprRegistration(registration, capture.Time);
            }
        }

        // The save happens after the deletion events are queued and the connector calls have
        // finished.
        m_repository.SaveToDisk(m_platform.LprDataFile);

        m_logger.LogDebug("Registration {registration} deleted", registration);

        return Ok();
    }

    [BrimerioAuthorize]
    [HttpGet("registrations/{registration}", Name = "LprGetRegistration")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<LprRegistrationResponse>> GetRegistration(
        string registration,
        [FromQuery] string? direction,
        [FromQuery] DateTime? timeFrom,
        [FromQuery] DateTime? timeTo,
        [FromQuery] string? location,
        [FromQuery] string? probabilityFrom,
        [FromQuery] string? probabilityTo)
    {
        var existing = await m_repository.GetByRegistrationAsync(registration);
        if (existing.IsError)
        {
            return existing.FirstError.ToResult();
        }

        var model = existing.Value;
        // No registration or sort options are passed, so captures stay in stored order. If the
        // filters remove every capture, the response is 200 with an empty list, not 404.
        var filteredCaptures = FilterCaptures(model.Capture, new LprQueryParams
        {
            Direction = direction,
            TimeFrom = timeFrom,
            TimeTo = timeTo,
            Location = location,
            ProbabilityFrom = ParseProbability(probabilityFrom),
            ProbabilityTo = ParseProbability(probabilityTo)
        });

        var response = new LprRegistrationResponse
        {
            Registration = model.Id,
            Capture = filteredCaptures.Select(c => new LprCaptureResponse
            {
                Time = c.Time,
                Direction = c.Direction,
                Location = c.Location,
                Probability = c.Probability,
                Image = c.Image
            }).ToList()
        };

        return Ok(response);
    }

    /// <summary>
    /// "85%" and "85" both give 85. "abc" and "85.5%" give null, and so does an empty or null
    /// string.
    /// </summary>
    private static int? ParseProbability(string? value)
    {
        if (string.IsNullOrEmpty(value)) return null;
        var cleaned = value.TrimEnd('%');
        return int.TryParse(cleaned, out var result) ? result : null;
    }

    /// <summary>
    /// A null property means no constraint on that field. Properties are init-only, so a query
    /// cannot change once it has been built.
    /// </summary>
    private class LprQueryParams
    {
        public string? Registration { get; init; }
        public string? Direction { get; init; }
        public DateTime? TimeFrom { get; init; }
        public DateTime? TimeTo { get; init; }
        public string? Location { get; init; }
        public int? ProbabilityFrom { get; init; }
        public int? ProbabilityTo { get; init; }
        public string? SortBy { get; init; }
        public string? SortByDirection { get; init; }
    }

    private List<LprRegistrationResponse> FilterAndSortRegistrations(IEnumerable<LicensePlateRegistrationModel> registrations, LprQueryParams query)
    {
        var result = new List<LprRegistrationResponse>();

        foreach (var reg in registrations)
        {
            // The registration filter is a case-insensitive substring match, so "ab1" matches
            // "XAB12".
            if (!string.IsNullOrEmpty(query.Registration) &&
                !reg.Id.Contains(query.Registration, StringComparison.OrdinalIgnoreCase))
                continue;

            var captures = FilterCaptures(reg.Capture, query);
            // A registration is left out of the result when none of its captures pass the filters,
            // even if its id matched.
            if (captures.Count == 0)
                continue;

            captures = SortCaptures(captures, query.SortBy, query.SortByDirection);

            result.Add(new LprRegistrationResponse
            {
                Registration = reg.Id,
                Capture = captures.Select(c => new LprCaptureResponse
                {
                    Time = c.Time,
                    Direction = c.Direction,
                    Location = c.Location,
                    Probability = c.Probability,
                    Image = c.Image
                }).ToList()
            });
        }

        return result;
    }

    private static List<CaptureModel> FilterCaptures(List<CaptureModel> captures, LprQueryParams query)
    {
        // The filters are chained lazily and run only once, at the final ToList.
        IEnumerable<CaptureModel> filtered = captures.AsEnumerable();

        if (!string.IsNullOrEmpty(query.Direction))
        {
            // When a direction filter is given, captures with a null direction are always
            // excluded. The match is whole-string and ignores case.
            filtered = filtered.Where(c => c.Direction is not null && c.Direction.Equals(query.Direction, StringComparison.OrdinalIgnoreCase));
        }

        // Both time bounds are inclusive.
        if (query.TimeFrom.HasValue)
        {
            filtered = filtered.Where(c => c.Time >= query.TimeFrom.Value);
        }

        if (query.TimeTo.HasValue)
        {
            filtered = filtered.Where(c => c.Time <= query.TimeTo.Value);
        }

        if (!string.IsNullOrEmpty(query.Location))
        {
            // Location filtering here is a case-insensitive substring match, unlike the exact
            // match PutRegistration uses to check cameras.
            filtered = filtered.Where(c => c.Location.Contains(query.Location, StringComparison.OrdinalIgnoreCase));
        }

        if (query.ProbabilityFrom.HasValue)
        {
            filtered = filtered.Where(c =>
            {
                // A capture with an empty or unparsable probability fails any probability bound.
                // For example, with a lower bound of 85, "90%" passes while "high" and "" are
                // excluded.
                if (string.IsNullOrEmpty(c.Probability)) return false;
                var parsed = c.Probability.TrimEnd('%');
                return int.TryParse(parsed, out var val) && val >= query.ProbabilityFrom.Value;
            });
        }

        if (query.ProbabilityTo.HasValue)
        {
            filtered = filtered.Where(c =>
            {
                if (string.IsNullOrEmpty(c.Probability)) return false;
                var parsed = c.Probability.TrimEnd('%');
                return int.TryParse(parsed, out var val) && val <= query.ProbabilityTo.Value;
            });
        }

        return filtered.ToList();
    }

    private static List<CaptureModel> SortCaptures(List<CaptureModel> captures, string? sortBy, string? sortByDirection)
    {
        // Only time sorting is implemented, and a missing sortBy is treated as "time". The order
        // is descending only for "desc" in any casing, so any other direction value sorts
        // ascending.
        if (string.IsNullOrEmpty(sortBy) || sortBy.Equals("time", StringComparison.OrdinalIgnoreCase))
        {
            bool desc = !string.IsNullOrEmpty(sortByDirection) && sortByDirection.Equals("desc", StringComparison.OrdinalIgnoreCase);
            return desc ? captures.OrderByDescending(c => c.Time).ToList() : captures.OrderBy(c => c.Time).ToList();
        }

        // Any other sortBy value returns the captures in the order they passed the filters.
        return captures;
    }
}
