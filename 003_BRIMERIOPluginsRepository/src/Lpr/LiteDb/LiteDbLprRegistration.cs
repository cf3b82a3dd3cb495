using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BRIMERIO.Application.PluginInterfaces.Repository.Lpr;

namespace BRIMERIO.Plugins.Repository.Lpr.LiteDb;

public static class LiteDbLprRegistration
{
    /// <summary>
    /// Registers the LiteDB-backed LPR repository as the implementation of
    /// <see cref="ILprRepository"/>. The single database lives in the
    /// machine-wide data file, therefore a singleton registration is used.
    /// </summary>
    public static IServiceCollection AddLiteDbLprRepository(this IServiceCollection services) {
        services.TryAddSingleton<ILprRepository, LiteDbLprRepository>();
        return services;
    }
}
