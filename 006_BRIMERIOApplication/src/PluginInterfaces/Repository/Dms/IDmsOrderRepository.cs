/*
 * Adds position-level access to the order store: a task inside an order is created, fetched,
 * updated, deleted or checked by order number plus position. Orders can also be listed by vehicle.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Dms;

public interface IDmsOrderRepository : IGenericRepository<OrderModel>
{
    Task<ErrorOr<Created>> CreatePositionAsync(string orderNumber, TaskModel task);
    Task<ErrorOr<Deleted>> DeletePositionAsync(string orderNumber, int position);
    Task<ErrorOr<TaskModel>> GetPositionAsync(string orderNumber, int position);
    /// <summary>
    /// Unlike GetPositionAsync, this returns a plain bool, so a caller can test for a task without
    /// unpacking an ErrorOr.
    /// </summary>
    Task<bool> PositionExists(string orderNumber, int position);
    Task<ErrorOr<Updated>> UpdatePositionAsync(string orderNumber, TaskModel task);

    Task<IEnumerable<OrderModel>> GetByVehicleAsync(string vehicleId);
}
