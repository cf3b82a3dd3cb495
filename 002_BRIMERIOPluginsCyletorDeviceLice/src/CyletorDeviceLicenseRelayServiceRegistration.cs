/*
 * Registers the relay service for dependency injection as one shared instance, so its semaphore
 * serializes relays across all callers.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

namespace BRIMERIO.Plugins.CyletorDeviceLicenseRelayService;

public static class CyletorDeviceLicenseRelayServiceRegistration
{
    public static IServiceCollection AddCyletorDeviceLicenseRelayService(this IServiceCollection services)
    {
        // TryAdd keeps any existing registration for the interface, so repeated calls change
        // nothing.
        services.TryAddSingleton<ICyletorDeviceLicenseRelayService, CyletorDeviceLicenseRelayService>();
        return services;
    }
}
