/*
 * Extension that registers LiteDbEquipmentRepository as the singleton IEquipmentRepository.
 * TryAddSingleton leaves any registration already made for that interface in place.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

public static class LiteDbEquipmentRegistration
{
    public static IServiceCollection AddLiteDbEquipmentRepository(this IServiceCollection services)
    {
        services.TryAddSingleton<IEquipmentRepository, LiteDbEquipmentRepository>();
        return services;
    }
}
