/*
 * Answers WelteLin query messages on the order service. HandleQueryForOrderPositions and
 * HandleQueryForVehicles choose a QueryOrders or QueryVehicles variant from the requested order
 * number, position or license plate. The variants fill one list of messages built by
 * BuildOrderAwnSend or BuildVehicleAwnSend. SendQueryResult sends that list as a series of updates
 * closed by an edit-end, or as a single delete when the list is empty.
 */
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Extensions;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;
using AwnSend = AxoNet.AwnCore.AwnSend;

namespace BRIMERIO.Plugins.EvbeRio;

public partial class EvbeRio
{
    /// <summary>
    /// Compared by exact string equality with the requested order number to select all orders;
    /// AllVehicles does the same for the license plate.
    /// </summary>
    private const string AllOrders = "**********";
    private const string AllVehicles = "***************";

    /// <summary>
    /// Builds the full order message used as a query answer: task, order, vehicle and, where
    /// available, owner. The order reference and vehicle keys are set, and the header id is fixed
    /// to "NGID_00000". The result of the owner step is not checked.
    /// </summary>
    private async Task<IAwnSend> BuildOrderAwnSend(TaskModel task, OrderModel order, VehicleModel vehicle)
    {
        var sendObject = TaskModelExtension.ToAwnSend(task, order);
        sendObject.AddVehicleModel(vehicle);
        await AddOwnerToAwnOrder(sendObject, vehicle.Id);
        sendObject.Reference.SetIdAndReference(AwnReferenceId.RefOrder, order.Id);
        sendObject.Reference.KbaNumber = vehicle.KbaNumber;
        sendObject.Reference.VehicleIdentificationNumber = vehicle.Vin;
        sendObject.Reference.LicensePlate = vehicle.LicensePlate;
        sendObject.Header.DId = "NGID_00000";
        return sendObject;
    }

    private IAwnSend BuildVehicleAwnSend(VehicleModel vehicle)
    {
        var sendObject = vehicle.ToAwnSend();
        sendObject.Reference.SetIdAndReference(AwnReferenceId.RefVehicleId, vehicle.LicensePlate);
        sendObject.Reference.KbaNumber = vehicle.KbaNumber;
        sendObject.Reference.CustomerNumber = vehicle.OwnerId;
        sendObject.Reference.VehicleIdentificationNumber = vehicle.Vin;
        sendObject.Header.DId = "NGID_00000";
        return sendObject;
    }

    /// <summary>
    /// Chooses by two tests, position == -5 and order number == AllOrders. Both true selects the
    /// open positions of all orders. Only -5 selects the open positions of the given order. Only
    /// the wildcard order selects the given position in every order. Neither selects that single
    /// position of that order.
    /// </summary>
    private async Task HandleQueryForOrderPositions(IAwnSend received)
    {
        var queryResult = new List<IAwnSend>();
        var orderNumber = received.Reference.Order;
        var position = received.Pos;
        if (position == -5 && orderNumber == AllOrders) // get all open positions
        {
            // all open positions for all orders
            await QueryOrders(queryResult);
        }
        else if (position == -5 && orderNumber != AllOrders) // get all open positions for given orderNumber
        {
            await QueryOrders(queryResult, orderNumber);
        }
        else if (position != -5 && orderNumber == AllOrders) // get position queryPosition for all open orders
        {
            await QueryOrders(queryResult, position);
        }
        else
        {
            await QueryOrders(queryResult, orderNumber, position);
        }

        await SendQueryResult(queryResult, received);
    }

    /// <summary>
    /// A wildcard on either the order number or the license plate returns the vehicles of all
    /// orders. Otherwise a vehicle matches when its plate or its order's number matches.
    /// </summary>
    private async Task HandleQueryForVehicles(IAwnSend received)
    {
        var queryResult = new List<IAwnSend>();
        var orderNumber = received.Reference.Order;
        var licensePlate = received.Reference.LicensePlate;
        if (orderNumber == AllOrders || licensePlate == AllVehicles)
        {
            await QueryVehicles(queryResult);
        }
        else
        {
            await QueryVehicles(queryResult, orderNumber, licensePlate);
        }

        await SendQueryResult(queryResult, received);
    }

    /// <summary>
    /// Open means any state except Finished and Error. An order with an unknown vehicle is skipped
    /// as a whole, and a position whose message fails to build is logged and left out.
    /// </summary>
    private async Task QueryOrders(List<IAwnSend> queryResult)
    {
        var orders = await _dmsRepository.DmsOrderRepository.GetAsync();
        foreach (var order in orders)
        {
            var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(order.VehicleId);
            if (vehicle.IsError)
            {
                _logger.LogError("Error while querying vehicle {vehicleId}: {error}", order.VehicleId, vehicle.FirstError);
                continue;
            }

            foreach (var position in order.Positions.Values)
            {
                if (position.State != OrderState.Finished && position.State != OrderState.Error)
                {
                    try
                    {
                        queryResult.Add(await BuildOrderAwnSend(position, order, vehicle.Value));
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError("Can't add task {order}/{pos} to query result: {error}", order.Id, position.Position, ex.Message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans every order for the id instead of looking it up. Unlike the overload above, it has no
    /// per-position try, so an exception while building a message propagates to the caller.
    /// </summary>
    private async Task QueryOrders(List<IAwnSend> queryResult, string queryOrderNumber)
    {
        var orders = await _dmsRepository.DmsOrderRepository.GetAsync();
        foreach (var order in orders)
        {
            if (order.Id == queryOrderNumber)
            {
                var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(order.VehicleId);
                if (vehicle.IsError)
                {
                    _logger.LogError("Error while querying vehicle {vehicleId}: {error}", order.VehicleId, vehicle.FirstError);
                    continue;
                }
                foreach (var position in order.Positions)
                {
                    if (position.Value.State != OrderState.Finished && position.Value.State != OrderState.Error)
                        queryResult.Add(await BuildOrderAwnSend(position.Value, order, vehicle.Value));
                }
            }
        }
    }

    /// <summary>
    /// With -4, each order contributes the position with the newest LastModified, whatever its
    /// state. Any other value is looked up in each order, and orders lacking that position are
    /// logged as errors and skipped.
    /// </summary>
    private async Task QueryOrders(List<IAwnSend> queryResult, int queryPosition)
    {
        var orders = await _dmsRepository.DmsOrderRepository.GetAsync();
        foreach (var order in orders)
        {
            if (queryPosition == -4) // last changed pos
            {
                TaskModel? lastChanged = null;
                var lastChangedPos = DateTime.MinValue;
                foreach (var pos in order.Positions)
                {
                    // Strictly greater, so on equal timestamps the first position in enumeration
                    // order wins, and a position still at DateTime.MinValue is never picked. For
                    // times 10:00, 10:05, 10:05, the first 10:05 entry is chosen.
                    if (pos.Value.LastModified > lastChangedPos)
                    {
                        lastChanged = pos.Value;
                        lastChangedPos = pos.Value.LastModified;
                    }
                }
                if (lastChanged is not null)
                {
                    var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(order.VehicleId);
                    if (vehicle.IsError)
                    {
                        _logger.LogError("Error while querying vehicle {vehicleId}: {error}", order.VehicleId, vehicle.FirstError);
                        continue;
                    }
                    queryResult.Add(await BuildOrderAwnSend(lastChanged, order, vehicle.Value));
                }
            }
            else
            {
                var position = await _dmsRepository.DmsOrderRepository.GetPositionAsync(order.Id, queryPosition);
                if (position.IsError)
                {
                    _logger.LogError("Error while querying order {orderNumber} position {position}: {error}", order.Id, queryPosition, position.FirstError);
                    continue;
                }

                var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(order.VehicleId);
                if (vehicle.IsError)
                {
                    _logger.LogError("Error while querying vehicle {vehicleId}: {error}", order.VehicleId, vehicle.FirstError);
                    continue;
                }

                queryResult.Add(await BuildOrderAwnSend(position.Value, order, vehicle.Value));
            }
        }
    }

    /// <summary>
    /// Adds nothing to the list when the order, position or vehicle is missing, which makes
    /// SendQueryResult answer with a delete.
    /// </summary>
    private async Task QueryOrders(List<IAwnSend> queryResult, string queryOrderNumber, int queryPosition)
    {
        var order = await _dmsRepository.DmsOrderRepository.GetByIdAsync(queryOrderNumber);
        if (order.IsError)
        {
            _logger.LogError("Error while querying order {orderNumber}: {error}", queryOrderNumber, order.FirstError);
            return;
        }

        var position = await _dmsRepository.DmsOrderRepository.GetPositionAsync(queryOrderNumber, queryPosition);
        if (position.IsError)
        {
            _logger.LogError("Error while querying order {orderNumber} position {position}: {error}", queryOrderNumber, queryPosition, position.FirstError);
            return;
        }

        var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(order.Value.VehicleId);
        if (vehicle.IsError)
        {
            _logger.LogError("Error while querying vehicle {vehicleId}: {error}", order.Value.VehicleId, vehicle.FirstError);
            return;
        }

        queryResult.Add(await BuildOrderAwnSend(position.Value, order.Value, vehicle.Value));
    }

    /// <summary>
    /// Adds one entry per order, so a vehicle used by two orders appears twice and a vehicle
    /// without an order is not returned.
    /// </summary>
    private async Task QueryVehicles(List<IAwnSend> queryResult)
    {
        var orders = await _dmsRepository.DmsOrderRepository.GetAsync();
        foreach (var order in orders)
        {
            var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(order.VehicleId);
            if (vehicle.IsError)
            {
                _logger.LogError("Error while querying vehicle {vehicleId}: {error}", order.VehicleId, vehicle.FirstError);
                continue;
            }

            queryResult.Add(BuildVehicleAwnSend(vehicle.Value));
        }
    }

    /// <summary>
    /// Either test is enough: the plate equals the requested plate, or the order id equals the
    /// requested number.
    /// </summary>
    private async Task QueryVehicles(List<IAwnSend> queryResult, string queryOrderNumber, string queryLicensePlate)
    {
        var orders = await _dmsRepository.DmsOrderRepository.GetAsync();
        foreach (var order in orders)
        {
            var vehicle = await _dmsRepository.DmsVehicleRepository.GetByIdAsync(order.VehicleId);
            if (vehicle.IsError)
            {
                _logger.LogError("Error while querying vehicle {vehicleId}: {error}", order.VehicleId, vehicle.FirstError);
                continue;
            }

            if (vehicle.Value.LicensePlate == queryLicensePlate || order.Id == queryOrderNumber)
            {
                queryResult.Add(BuildVehicleAwnSend(vehicle.Value));
            }
        }
    }

    private async Task SendQueryResult(List<IAwnSend> queryResult, IAwnSend received)
    {
        // With no matches, the received query itself becomes the reply, with the delete operation,
        // position 0 and header id "NGID_00000". It is not sent while _hasClassicDms is set.
        if (queryResult.Count == 0)
        {
            received.Operation = AwnOperation.OprDelete;
            received.Header.DId = "NGID_00000";
            received.Pos = 0;
            _logger.LogDebug(" Query result {ref}, operation {op}", received.Reference.ToString(),
                received.Operation);
            if (_hasClassicDms)
            {
                _logger.LogDebug(" Query not answered, another classic dms is active!");
            }
            else
            {
                await _orderService.SendAsync(received, true);
            }
        }
        else
        {
            // Each result takes the query's DLoc; the last is marked edit-end and the others
            // update. Three results, for example, go out as update, update, edit-end. Non-empty
            // results are sent even while _hasClassicDms is set.
            var count = 0;
            foreach (var res in queryResult)
            {
                res.Header.DLoc = received.Header.DLoc;
                res.Operation = ++count == queryResult.Count
                    ? AwnOperation.OprEditEnd
                    : AwnOperation.OprUpdate;
                _logger.LogDebug("  Query result {ref}, operation {op}", res.Reference.ToString(),
                    res.Operation);
                await _orderService.SendAsync(res, true);
            }
        }

        // Clears the caller's list once everything has been sent.
        queryResult.Clear();
    }
}
