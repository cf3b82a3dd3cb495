/*
 * Maps an ErrorOr Error to an MVC action result so controllers can return a failed use-case
 * outcome directly. The project's numeric error types are checked before the standard Type switch,
 * so they win over any other match. Most mapped errors get an ErrorDetails body holding the status
 * code and the error's description. Failure, and any type not listed, becomes a bare 500.
 */
using ErrorOr;
using Microsoft.AspNetCore.Mvc;
using BRIMERIO.Application.Errors;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Extensions;

public static class ErrorExtension
{
    public static ActionResult ToResult(this Error error, IDictionary<string, string>? validation = null)
    {
        // The project's own types ApiNotEnabled and ServiceUnavailable return bare status codes with
        // no body.
        if (error.NumericType == MyErrorTypes.ApiNotEnabled)
        {
            return new StatusCodeResult(StatusCodes.Status501NotImplemented);
        }

        if (error.NumericType == MyErrorTypes.ServiceUnavailable)
        {
            return new StatusCodeResult(StatusCodes.Status503ServiceUnavailable);
        }

        return error.Type switch
        {
            ErrorType.Failure => new StatusCodeResult(StatusCodes.Status500InternalServerError),
            ErrorType.Validation => new BadRequestObjectResult(
                            new ErrorDetails(
                                StatusCodes.Status400BadRequest,
                                error.Description)),
            (ErrorType)MyErrorTypes.BusinessRule => new UnprocessableEntityObjectResult(
                            new ErrorDetails(
                                StatusCodes.Status422UnprocessableEntity,
                                error.Description,
                                validation)),
            ErrorType.Conflict => new ConflictObjectResult(
                            new ErrorDetails(
                                StatusCodes.Status409Conflict,
                                error.Description)),
            ErrorType.NotFound => new NotFoundObjectResult(
                            new ErrorDetails(
                                StatusCodes.Status404NotFound,
                                error.Description)),
            ErrorType.Unauthorized => new UnauthorizedObjectResult(
                            new ErrorDetails(
                                StatusCodes.Status401Unauthorized,
                                error.Description)),
            ErrorType.Forbidden => new ObjectResult(
                            new ErrorDetails(
                                StatusCodes.Status403Forbidden,
                                error.Description))
            {
                StatusCode = StatusCodes.Status403Forbidden
            },
            _ => new StatusCodeResult(StatusCodes.Status500InternalServerError),
        };
    }
}
