/*
 * Manages orders whose tasks sit in a Positions map, keyed by position number, inside each order
 * document. Each position operation first checks the order and position, then loads the whole
 * order with GetByIdAsync. It edits Positions in memory and writes the order back with
 * Data.Update. Adding or replacing a task moves the order's LastModified forward to the task's
 * time when that is later, and never moves it back.
 */
using LiteDB;
using ErrorOr;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public class LiteDbDmsOrderRepository : LiteDbGenericRepository<OrderModel>, IDmsOrderRepository
{
    public LiteDbDmsOrderRepository(LiteDatabase liteDatabase) : base(liteDatabase)
    {
        Data.EnsureIndex(x => x.Positions);
    }

    public async Task<ErrorOr<Created>> CreatePositionAsync(string orderNumber, TaskModel task)
    {
        // The order number serves as the order's Id. A missing order therefore yields NotFound
        // before the position check can yield Conflict.
        if (!await ExistsAsync(orderNumber))
        {
            return Error.NotFound("General.NotFound", "OrderModel with order number " + orderNumber + " not found");
        }

        if (await PositionExists(orderNumber, task.Position))
        {
            return Error.Conflict("General.Conflict", $"{nameof(TaskModel)} with order number {orderNumber} and position {task.Position} already exists");
        }

        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            return order.Errors.ToErrorOr<Created>();
        }

        order.Value.Positions.TryAdd(task.Position, task);
        // For example, an order at 10:00 and a task at 11:00 leave the order at 11:00, while a
        // task at 09:00 leaves it at 10:00.
        if (task.LastModified > order.Value.LastModified)
        {
            order.Value.LastModified = task.LastModified;
        }

        // Writes with Data.Update directly, so the base UpdateAsync timestamp is not applied.
        Data.Update(order.Value);
        return Result.Created;
    }

    public async Task<ErrorOr<Deleted>> DeletePositionAsync(string orderNumber, int position)
    {
        // PositionExists also returns false for a missing order, so both cases return this same
        // NotFound.
        if (!await PositionExists(orderNumber, position))
        {
            return Error.NotFound("General.NotFound", $"{nameof(TaskModel)} with order number {orderNumber} and position {position} not found");
        }

        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            return order.Errors.ToErrorOr<Deleted>();
        }

        // Removing a position leaves the order's LastModified unchanged.
        order.Value.Positions.TryRemove(position, out _);
        Data.Update(order.Value);
        return Result.Deleted;
    }

    public Task<IEnumerable<OrderModel>> GetByVehicleAsync(string vehicleId)
    {
        return Task.FromResult(Data.Find(x => x.VehicleId == vehicleId));
    }

    public async Task<ErrorOr<TaskModel>> GetPositionAsync(string orderNumber, int position)
    {
        if (!await ExistsAsync(orderNumber))
        {
            return Error.NotFound("General.NotFound", "OrderModel with order number " + orderNumber + " not found");
        }

        // Together with the order check above, this gives separate messages for a missing order
        // and a missing position.
        if (!await PositionExists(orderNumber, position))
        {
            return Error.NotFound("General.NotFound",
                $"{nameof(OrderModel)} with order number {orderNumber} exists, but position {position} not found");
        }

        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            return order.Errors.ToErrorOr<TaskModel>();
        }

        return order.Value.Positions[position];
    }

    public async Task<bool> PositionExists(string orderNumber, int position)
    {
        // Treats any lookup error as "no such position", so callers cannot tell a missing order
        // apart here.
        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            return false;
        }

        return order.Value.Positions.ContainsKey(position);
    }

    public async Task<ErrorOr<Updated>> UpdatePositionAsync(string orderNumber, TaskModel task)
    {
        if (!await PositionExists(orderNumber, task.Position))
        {
            return Error.NotFound("General.NotFound", $"{nameof(TaskModel)} with order number {orderNumber} and position {task.Position} not found");
        }

        var order = await GetByIdAsync(orderNumber);
        if (order.IsError)
        {
            return order.Errors.ToErrorOr<Updated>();
        }

        // A stored non-empty OriginalTaskId overrides the incoming one, so stored "A" and incoming
        // "B" keeps "A". If the stored value is empty, the incoming value stays.
        var originalTask = order.Value.Positions[task.Position].OriginalTaskId;
        if (!string.IsNullOrEmpty(originalTask))
        {
            task.OriginalTaskId = originalTask;
        }

        // Replaces the whole task at that position, not individual fields.
        order.Value.Positions[task.Position] = task;
        if (task.LastModified > order.Value.LastModified)
        {
            order.Value.LastModified = task.LastModified;
        }

        Data.Update(order.Value);
        return Result.Updated;
    }
}
