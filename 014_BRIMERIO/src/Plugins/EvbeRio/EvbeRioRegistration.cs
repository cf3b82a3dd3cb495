/*
 * Registers three singleton service mappings in a dependency injection container through an
 * extension method on IServiceCollection.
 */
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.Tracking;
using BRIMERIO.Application.UseCase;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace BRIMERIO.Plugins.EvbeRio
{
    public static class EvbeRioRegistration
    {
        public static IServiceCollection AddEvbeRio(this IServiceCollection services)
        {
            // TryAddSingleton adds a mapping only when its service type has no registration yet,
            // so earlier registrations win and calling this method twice adds nothing.
            services.TryAddSingleton<IEvbeRio, EvbeRio>();
            services.TryAddSingleton<ITrackingContainer, TrackingContainer>();
            services.TryAddSingleton<IServiceFactory, ServiceFactory>();

            return services;
        }
    }
}
