/*
 * Keeps orders in the UnknownOrder collection and manages their positions, a map from position
 * number to task stored inside each order document. Each position operation reloads the order
 * through the base GetByIdAsync, edits the map in memory and writes the whole order back with
 * Data.Update. Adding or replacing a task also raises the order's LastModified to the task's value
 * when the task is newer.
 */
using System.Collections.Concurrent;

using ErrorOr;

using LiteDB;

using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public class LiteDbDmsUnknownOrderRepository : LiteDbGenericRepository<OrderModel>, IDmsOrderRepository
{
    public LiteDbDmsUnknownOrderRepository(LiteDatabase liteDatabase) : base(liteDatabase, "UnknownOrder")
    {
        Data.EnsureIndex(x => x.Positions, false);
    }

    public async Task<ErrorOr<Created>> CreatePositionAsync(string orderNumber, TaskModel task)
    {
        // Order existence is checked first so that a missing order reports its own NotFound;
        // PositionExists alone would just return false for it.
        if (!await ExistsAsync(orderNumber))
        {
            return Error.NotFound(
                "General.NotFound",
                $"{nameof(OrderModel)} with order number {orderNumber} not found");
        }

        if (await PositionExists(orderNumber, task.Position))
        {
            return Error.Conflict(
                "General.Conflict",
                $"{nameof(TaskModel)} with order number {orderNumber} and position {task.Position} already exists");
        }

        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            // If the load fails despite the checks above, the base lookup's errors are passed on
            // unchanged.
            return order.Errors.ToErrorOr<Created>();
        }

        order.Value.Positions.TryAdd(task.Position, task);
        // LastModified only moves forward: a task older than the order leaves the order's
        // timestamp as it is.
        if (task.LastModified > order.Value.LastModified)
        {
            order.Value.LastModified = task.LastModified;
        }

        Data.Update(order.Value);

        return Result.Created;
    }

    public async Task<ErrorOr<Deleted>> DeletePositionAsync(string orderNumber, int position)
    {
        // Check if order position exists
        if (!await PositionExists(orderNumber, position))
        {
            return Error.NotFound(
                "General.NotFound",
                $"{nameof(TaskModel)} with order number {orderNumber} and position {position} not found");
        }

        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            return order.Errors.ToErrorOr<Deleted>();
        }

        order.Value.Positions.TryRemove(position, out _);

        Data.Update(order.Value);

        return Result.Deleted;
    }

    public Task<IEnumerable<OrderModel>> GetByVehicleAsync(string vehicleId)
    {
        // Returns every order whose VehicleId equals the argument, or an empty sequence if none
        // does.
        var orders = Data.Find(x => x.VehicleId == vehicleId);
        return Task.FromResult(orders);
    }

    public async Task<ErrorOr<TaskModel>> GetPositionAsync(string orderNumber, int position)
    {
        // Check, if order exists
        if (!await ExistsAsync(orderNumber))
        {
            return Error.NotFound(
                "General.NotFound",
                $"{nameof(OrderModel)} with order number {orderNumber} not found");
        }

        // Check if order position exists
        if (!await PositionExists(orderNumber, position))
        {
            return Error.NotFound(
                "General.NotFound",
                $"{nameof(OrderModel)} with order number {orderNumber} exists, but position {position} not found");
        }

        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            return order.Errors.ToErrorOr<TaskModel>();
        }

        return order.Value.Positions[position];
    }

    /// <summary>
    /// Any error from the order lookup counts as false, so this method cannot tell a missing order
    /// from a missing position.
    /// </summary>
    public async Task<bool> PositionExists(string orderNumber, int position)
    {
        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            return false;
        }

        return order.Value.Positions.ContainsKey(position);
    }

    public async Task<ErrorOr<Updated>> UpdatePositionAsync(string orderNumber, TaskModel task)
    {
        // Check if the order position exists
        if (!await PositionExists(orderNumber, task.Position))
        {
            return Error.NotFound(
                "General.NotFound",
                $"{nameof(TaskModel)} with order number {orderNumber} and position {task.Position} not found");
        }

        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            return order.Errors.ToErrorOr<Updated>();
        }

        // The indexer replaces the stored task for that position; its existence was checked above.
        order.Value.Positions[task.Position] = task;
        if (task.LastModified > order.Value.LastModified)
        {
            order.Value.LastModified = task.LastModified;
        }

        Data.Update(order.Value);

        return Result.Updated;
    }
}
