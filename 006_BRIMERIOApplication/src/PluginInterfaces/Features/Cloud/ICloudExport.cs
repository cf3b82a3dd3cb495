/*
 * Export actions are queued rather than run at once. Puts are split into general, equipment, Dms
 * and export-only variants, and the equipment and Dms connectors are registered through separate
 * methods.
 */
using BRIMERIO.Core.Enums;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

namespace BRIMERIO.Application.PluginInterfaces.Features.Cloud;

public interface ICloudExport
{
    void EnqueueDelete(CloudDeleteAction action);
    void EnqueuePut(CloudPutAction action);
    void EnqueueEquipmentPut(CloudPutAction action);
    void EnqueueDmsPut(CloudPutAction action);
    void EnqueueOnlyExportPut(CloudPutAction action);
    void RegisterEquipmentConnector(ICyletorEquipmentConnector connector);
    void RegisterDmsConnector(IEvbeRio connector);
}
