using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

namespace BRIMERIO.Plugins.CyletorHistoryConnector;

public static class CyletorHistoryConnectorRegistration
{
    /// <summary>
    /// The NETMAN services come from the IServiceFactory that AddEvbeRio registers.
    /// </summary>
    public static IServiceCollection AddCyletorHistoryConnector(this IServiceCollection services)
    {
        services.TryAddSingleton<ICyletorHistoryConnector, CyletorHistoryConnector>();
        return services;
    }
}
