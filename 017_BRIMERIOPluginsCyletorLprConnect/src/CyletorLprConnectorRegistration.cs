using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

namespace BRIMERIO.Plugins.CyletorLprConnector;

/// <summary>
/// Dependency injection registration helpers for LPR CYLETOR connector.
/// </summary>
public static class CyletorLprConnectorRegistration
{
    /// <summary>
    /// Registers the LPR CYLETOR connector service.
    /// </summary>
    public static IServiceCollection AddCyletorLprConnector(this IServiceCollection services)
    {
        // TryAdd leaves any ICyletorLprConnector registered earlier in place, and the singleton
        // lifetime means only one background connection loop is ever started.
        services.TryAddSingleton<ICyletorLprConnector, LprCyletorConnector>();
        return services;
    }
}
