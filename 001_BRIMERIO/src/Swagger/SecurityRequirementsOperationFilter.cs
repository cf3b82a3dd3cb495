/*
 * Adds a bearer security requirement to each generated operation guarded by
 * BrimerioAuthorizeAttribute, whether on the action or on its declaring controller. The distinct
 * Policy values of all such attributes become the requirement's scopes; with no attribute, the
 * operation is left as it is.
 */
using Microsoft.OpenApi;
using BRIMERIO.Plugins.Authentication.Token;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace BRIMERIO.Swagger;

public class SecurityRequirementsOperationFilter : IOperationFilter
{
    public void Apply(OpenApiOperation operation, OperationFilterContext context)
    {
        var operationName = context.MethodInfo.Name;

        var actionContainGenerateToken = context.MethodInfo
            .GetCustomAttributes(true)
            .OfType<BrimerioAuthorizeAttribute>().Count() > 0;

        var actionRequiresToken = context.MethodInfo
            .GetCustomAttributes(true)
            .OfType<BrimerioAuthorizeAttribute>();

        // A method without a declaring type contributes no controller attributes.
        var controllerRequiresToken = context.MethodInfo.DeclaringType?.GetCustomAttributes(true)
                                          .OfType<BrimerioAuthorizeAttribute>()
                                      ?? [];

        var requiredPolicies = actionRequiresToken
            .Concat(controllerRequiresToken)
            .Select(attr => attr.Policy)
            .Distinct();

        // Materialized once, so Any and ToList don't rerun the query.
        var policies = requiredPolicies as string[] ?? requiredPolicies.ToArray();
        if (policies.Any())
        { 
            var oAuthScheme = new OpenApiSecuritySchemeReference("bearer", context.Document);

            // This replaces any security list the operation already had.
            operation.Security = new List<OpenApiSecurityRequirement>
            {
                new()
                {
                    { oAuthScheme, policies.ToList() }
                }
            };
        }
    }
}
