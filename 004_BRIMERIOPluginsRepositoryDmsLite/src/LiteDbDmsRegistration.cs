/*
 * Registers LiteDbDmsRepository as the singleton IDmsRepository only if none is registered yet,
 * and returns the collection for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public static class LiteDbDmsRegistration
{
    public static IServiceCollection AddLiteDbDmsRepository(this IServiceCollection services)
    {
        services.TryAddSingleton<IDmsRepository, LiteDbDmsRepository>();

        return services;
    }
}
