/*
 * Registers the connector and the tracking container as singletons in a service collection, and
 * returns the collection so further registration calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.Tracking;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector;

public static class CyletorEquipmentConnectorRegistration
{
    public static IServiceCollection AddCyletorEquipmentConnector(this IServiceCollection services)
    {
        // TryAdd leaves any earlier registration of the same interface in place, so calling this
        // twice or registering an override beforehand does not replace it.
        services.TryAddSingleton<ICyletorEquipmentConnector, CyletorEquipmentConnector>();
        services.TryAddSingleton<ITrackingContainer, TrackingContainer>();
        return services;
    }
}
