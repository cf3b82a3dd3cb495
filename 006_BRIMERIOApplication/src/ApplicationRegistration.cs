using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using BRIMERIO.Application.UseCase;
using BRIMERIO.Application.UseCase.Dms;
using BRIMERIO.Application.UseCase.Dms.Login;
using BRIMERIO.Application.UseCase.Dms.M2M;
using BRIMERIO.Application.UseCase.Dms.Setpoints;
using BRIMERIO.Application.UseCase.Equipment;
using BRIMERIO.Application.UseCase.Equipment.Login;
using BRIMERIO.Application.UseCase.Equipment.M2M;
using BRIMERIO.Application.UseCase.Equipment.Result;
using BRIMERIO.Application.UseCase.Equipment.Setpoints;
using BRIMERIO.Application.UseCase.History;
using BRIMERIO.Application.UseCase.Lpr;

namespace BRIMERIO.Application;

public static class ApplicationRegistration
{
    /// <summary>
    /// The use cases hold no state of their own and take only singletons, so they are singletons
    /// too; the cleanups are taken by the hosted BrimerioService, which cannot take scoped ones.
    /// </summary>
    public static IServiceCollection AddApplicationServices(this IServiceCollection services)
    {
        services.TryAddSingleton<ApiDmsM2M>();
        services.TryAddSingleton<ApiDmsM2MData>();
        services.TryAddSingleton<ApiDmsSetpoints>();
        services.TryAddSingleton<ApiDmsLogin>();
        services.TryAddSingleton<ApiEquipmentLogin>();
        services.TryAddSingleton<ApiEquipmentM2M>();
        services.TryAddSingleton<ApiEquipmentResult>();
        services.TryAddSingleton<ApiEquipmentSetpoints>();
        services.TryAddSingleton<ApiHistoryResults>();
        services.TryAddSingleton<ServiceInformationHandler>();
        services.TryAddSingleton<DmsCleanup>();
        services.TryAddSingleton<EquipmentCleanup>();
        services.TryAddSingleton<HistoryCleanup>();
        services.TryAddSingleton<LprCleanup>();

        return services;
    }
}
