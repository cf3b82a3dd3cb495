using Microsoft.AspNetCore.Mvc;
using BRIMERIO.Application.UseCase.History;
using BRIMERIO.Extensions;
using BRIMERIO.Plugins.Authentication.Token;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Controllers.History;

/// <summary>
/// History lookups of measurement results by task, registration number or VIN, limited to a maximum
/// age in months.
/// </summary>
[Route("history/results")]
[ApiController]
[Tags("History-Results")]
public class ResultsHistoryController : ControllerBase
{
    private readonly ILogger<ResultsHistoryController> _logger;
    private readonly ApiHistoryResults _apiHistoryResults;

    public ResultsHistoryController(ILogger<ResultsHistoryController> logger, ApiHistoryResults api)
    {
        _logger = logger;
        _apiHistoryResults = api;
    }

    /// <summary>
    /// Returns all collected measurements that are within the time range specified
    /// </summary>
    /// <param name="id">ID of the task the measurements belong to</param>
    /// <param name="age">how some the results can be at most. must be between 1 and 120. In months</param>
    /// <returns>A list od <see cref="HistoryResultResponse"/> containing the informations about the measurements.</returns>
    [BrimerioAuthorize]
    [HttpGet(Name = "GetHistoryResults")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<HistoryResultResponse>>> Get([FromQuery(Name = "id")] string id, [FromQuery(Name = "age")] int age = 12)
    {
        // Enforces the documented 1 to 120 month range before any lookup; for example the default
        // 12 returns results from up to a year back.
        if (age is < 1 or > 120)
        {
            return BadRequest("age must be between 1 and 120 months.");
        }

        _logger.LogDebug("taskId {task}, age {age}", id, age);
        var historyResultsResult = await _apiHistoryResults.GetAll(id, age);
        // Only the first error is mapped to the HTTP reply; the others are dropped.
        return historyResultsResult.IsError ? historyResultsResult.FirstError.ToResult() : Ok(historyResultsResult.Value);
    }

    /// <summary>
    /// Returns all results for a given license plate (and if specified also 
    /// from a task if your API Key has permissions to access multiple tasks)
    /// </summary>
    /// <param name="registration">The vehicle's registration number</param>
    /// <param name="id">ID of the task the measurements belong to</param>
    /// <param name="age">how some the results can be at most. must be between 1 and 120. In months</param>
    /// <returns>A list od <see cref="ResultResponse"/> containing the informations about the measurements.</returns>
    [BrimerioAuthorize]
    [HttpGet("registration/{registration}", Name = "GetHistoryResultsByRegistration")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<ResultResponse>>> GetByLicensePlate(string registration, [FromQuery(Name = "id")] string id, [FromQuery(Name = "age")] int age = 12)
    {
        // Same month range as the task query; the message is returned as a plain 400 body, not as
        // ErrorDetails.
        if (age is < 1 or > 120)
        {
            return BadRequest("age must be between 1 and 120 months.");
        }

        _logger.LogDebug("registration {reg}, taskId {task}, age {age}", registration, id, age);
        var historyResultsResult = await _apiHistoryResults.GetByLicensePlate(registration, id, age);
        // The id narrows the search to one task when the key can access several.
        return historyResultsResult.IsError ? historyResultsResult.FirstError.ToResult() : Ok(historyResultsResult.Value);
    }

    /// <summary>
    /// Returns all results for a given VIN (and if specified also 
    /// from a task if your API Key has permissions to access multiple tasks)
    /// </summary>
    /// <param name="vin">The vehicle's vin</param>
    /// <param name="id">ID of the task the measurements belong to</param>
    /// <param name="age">how some the results can be at most. must be between 1 and 120. In months</param>
    /// <returns>A list od <see cref="ResultResponse"/> containing the informations about the measurements.</returns>
    [BrimerioAuthorize]
    [HttpGet("vin/{vin}", Name = "GetHistoryResultsByVin")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<ResultResponse>>> GetByVin(string vin, [FromQuery(Name = "id")] string id, [FromQuery(Name = "age")] int age = 12)
    {
        // Same 1 to 120 month bound as the other history queries.
        if (age is < 1 or > 120)
        {
            return BadRequest("age must be between 1 and 120 months.");
        }

        _logger.LogDebug("vin {vin}, taskId {task}, age {age}", vin, id, age);
        var historyResultsResult = await _apiHistoryResults.GetByVin(vin, id, age);
        // An error becomes its mapped status from ToResult; otherwise the list is returned with
        // 200.
        return historyResultsResult.IsError ? historyResultsResult.FirstError.ToResult() : Ok(historyResultsResult.Value);
    }

}
