/*
 * Equipment-side order store that matches the DMS order store member for member, except that
 * listing by vehicle is named GetByVehicleIdAsync.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Equipment;

public interface IEquipmentOrderRepository : IGenericRepository<OrderModel>
{
    Task<ErrorOr<Created>> CreatePositionAsync(string orderNumber, TaskModel task);
    Task<ErrorOr<Deleted>> DeletePositionAsync(string orderNumber, int position);
    /// <summary>
    /// Returns the task at order number plus position, or errors. PositionExists gives a plain bool
    /// for the same key.
    /// </summary>
    Task<ErrorOr<TaskModel>> GetPositionAsync(string orderNumber, int position);
    Task<bool> PositionExists(string orderNumber, int position);
    Task<ErrorOr<Updated>> UpdatePositionAsync(string orderNumber, TaskModel task);

    Task<IEnumerable<OrderModel>> GetByVehicleIdAsync(string vehicleId);
}
