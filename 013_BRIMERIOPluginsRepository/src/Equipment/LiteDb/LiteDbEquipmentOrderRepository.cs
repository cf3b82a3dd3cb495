/*
 * Stores orders as whole documents and keeps their tasks as entries in each order's Positions
 * dictionary, keyed by position number. Every position operation loads the order through
 * GetByIdAsync, checks or changes the dictionary in memory, and writes the whole order back with
 * Data.Update. A missing order's error is passed through unchanged, a duplicate position gives
 * Conflict, and an unknown position gives NotFound. Create and update copy a newer task
 * LastModified onto the order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ErrorOr;
using LiteDB;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Domain;
using BRIMERIO.Plugins.Repository.LiteDb;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

public class LiteDbEquipmentOrderRepository : LiteDbGenericRepository<OrderModel>,
    IEquipmentOrderRepository
{

    public LiteDbEquipmentOrderRepository(LiteDatabase liteDatabase) : base(liteDatabase)
    {
        // Secondary indexes on Positions and VehicleId. The VehicleId index serves
        // GetByVehicleIdAsync.
        Data.EnsureIndex<ConcurrentDictionary<int,TaskModel>>(x => x.Positions);
        Data.EnsureIndex<string>(x => x.VehicleId);
    }

    public async Task<ErrorOr<Created>> CreatePositionAsync(string orderNumber, TaskModel task)
    {
        var order = await GetByIdAsync(orderNumber);
        if (order.IsError) return order.FirstError.ToErrorOr<Created>();
        // The explicit check comes first so a duplicate reports Conflict, instead of TryAdd
        // quietly returning false.
        if (order.Value.Positions.ContainsKey(task.Position))
            return Error.Conflict("General.Conflict", $"task {orderNumber}/{task.Position} already exists");
        order.Value.Positions.TryAdd(task.Position, task);
        // Example: if the order's LastModified is 10:00 and the task's is 10:05, the order becomes
        // 10:05, while an older task leaves it as is. Data.Update bypasses the generic
        // UpdateAsync, so the order's timestamp is not reset to now.
        if (task.LastModified > order.Value.LastModified) order.Value.LastModified = task.LastModified;
        Data.Update(order.Value);
        return Result.Created;
    }

    public async Task<ErrorOr<Deleted>> DeletePositionAsync(string orderNumber, int position)
    {
        var order = await GetByIdAsync(orderNumber);
        if (order.IsError) return order.FirstError.ToErrorOr<Deleted>();
        if (!order.Value.Positions.ContainsKey(position))
            return Error.NotFound("General.NotFound", $"task {orderNumber}/{position} not found");
        // Removing a position does not change the order's LastModified.
        order.Value.Positions.TryRemove(position, out _);
        Data.Update(order.Value);
        return Result.Deleted;
    }

    public async Task<ErrorOr<TaskModel>> GetPositionAsync(string orderNumber, int position)
    {
        var order = await GetByIdAsync(orderNumber);
        if (order.IsError) return order.FirstError.ToErrorOr<TaskModel>();
        return !order.Value.Positions.TryGetValue(position, out var task)
            ? Error.NotFound("General.NotFound", $"task {orderNumber}/{position} not found")
            : task;
    }

    public async Task<bool> PositionExists(string orderNumber, int position)
    {
        var order = await GetByIdAsync(orderNumber);
        // A missing order and a missing position both give false, and no error detail is returned.
        return !order.IsError && order.Value.Positions.ContainsKey(position);
    }

    public async Task<ErrorOr<Updated>> UpdatePositionAsync(string orderNumber, TaskModel task)
    {
        var order = await GetByIdAsync(orderNumber);
        if (order.IsError) return order.FirstError.ToErrorOr<Updated>();
        if (!order.Value.Positions.ContainsKey(task.Position))
            return Error.NotFound("General.NotFound", $"task {orderNumber}/{task.Position} not found");
        // The indexer replaces the existing task stored under the same position key.
        order.Value.Positions[task.Position] = task;
        if (task.LastModified > order.Value.LastModified) order.Value.LastModified = task.LastModified;
        Data.Update(order.Value);
        return Result.Updated;
    }

    public Task<IEnumerable<OrderModel>> GetByVehicleIdAsync(string vehicleId)
    {
        return Task.FromResult(Data.Find(x => x.VehicleId == vehicleId).ToArray().AsEnumerable());
    }
}
