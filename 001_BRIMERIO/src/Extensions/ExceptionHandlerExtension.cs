using System.Text.Json;
using Microsoft.AspNetCore.Diagnostics;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Extensions;

public static class ExceptionHandlerExtension
{
    /// <summary>
    /// An exception that no one handled is logged and answered with status 500 and an
    /// ErrorDetails body; the exception text stays in the log.
    /// </summary>
    public static void ConfigureExceptionHandler(this WebApplication app, NLog.Logger logger)
    {
        _ = app.UseExceptionHandler(appError =>
        {
            appError.Run(async context =>
            {
                context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                context.Response.ContentType = "application/json";

                var contextFeature = context.Features.Get<IExceptionHandlerFeature>();
                if (contextFeature is not null)
                {
                    logger.Error("Unhandled exception: {exception}", contextFeature.Error);
                }

                await context.Response.WriteAsync(JsonSerializer.Serialize(
                    new ErrorDetails(StatusCodes.Status500InternalServerError, "Internal Server Error"),
                    new JsonSerializerOptions(JsonSerializerDefaults.Web)));
            });
        });
    }
}
