using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BRIMERIO.Application.PluginInterfaces.License;

namespace BRIMERIO.Plugins.Authentication;

public static class AuthenticationRegistration
{
    public static IServiceCollection AddAuthenticationServices(this IServiceCollection services)
    {
        services.TryAddSingleton<ILicenseService, LicenseService>();

        return services;
    }
}
