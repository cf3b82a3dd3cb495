using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace BRIMERIO.Plugins.Authentication.Token;

/// <summary>
/// Lets a request through only when JwtMiddleware has set an authenticated user from its bearer
/// token; otherwise answers 401 with a JSON { message }.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class BrimerioAuthorizeAttribute : Attribute, IAuthorizationFilter
{
    /// <summary>
    /// Listed by the Swagger filter under the "bearer" security scheme.
    /// </summary>
    public string Policy { get; } = "bearer";

    public void OnAuthorization(AuthorizationFilterContext context)
    {
        if (context.HttpContext.User.Identity is not { IsAuthenticated: true })
        {
            context.Result = new JsonResult(new { message = "Unauthorized" }) { StatusCode = StatusCodes.Status401Unauthorized };
        }
    }
}
