using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.Extensions;

/// <summary>
/// Builds the network message for one order position.
/// </summary>
public static class TaskModelExtension
{
    /// <summary>
    /// The reference carries the order number, Pos the position and Result the result text; the
    /// order record carries the position's values and the order's vehicle id. Vehicle and owner are
    /// added by the caller.
    /// </summary>
    public static IAwnSend ToAwnSend(this TaskModel task, OrderModel order)
    {
        var awnOrder = AwnFactory.CreateAwnOrder();
        awnOrder.VehicleDBNumber = order.VehicleId;
        awnOrder.OrderDId = task.TaskId;
        awnOrder.OrderPlannedDLoc = task.PlannedLocation;
        awnOrder.OrderRealDLoc = task.RealLocation;
        awnOrder.OrderPlannedStart = new AwnDateTime(task.PlannedStartTime);
        awnOrder.OrderPlannedEnd = new AwnDateTime(task.PlannedEndTime);
        awnOrder.OrderRealStart = new AwnDateTime(task.RealStartTime);
        awnOrder.OrderRealEnd = new AwnDateTime(task.RealEndTime);
        awnOrder.OrderPlannedWorker = task.PlannedOperator;
        awnOrder.OrderPlannedWorkerCode = task.PlannedOperatorCode;
        awnOrder.OrderPlannedGroup = task.PlannedWorkGroup;
        awnOrder.OrderRealWorker = task.RealOperator;
        awnOrder.OrderRealWorkerCode = task.RealOperatorCode;
        awnOrder.OrderRealGroup = task.RealWorkGroup;
        awnOrder.OrderDescription = task.TaskDescription;
        awnOrder.OrderComment = task.Comment;
        awnOrder.OrderSecurityToken = task.SecurityToken;
        awnOrder.OrderState = task.State.ToAwnOrderState();
        awnOrder.ResultCode = task.ResultCode.ToAwnResult();
        awnOrder.ItemNumber = task.ItemNumber;
        awnOrder.AmountUnit = task.ItemUnit.ToAwnAmountUnit();
        awnOrder.NominalAmount = task.NominalAmount;
        awnOrder.ActualAmount = task.ActualAmount;
        awnOrder.NextInspection = new AwnDateTime(task.NextInspection);
        awnOrder.CustomerConsentGranted = task.PermissionGranted;
        awnOrder.GeneralUserId = task.GeneralUserId;
        awnOrder.ExpertiseNumber = task.ExpertiseNumber;
        awnOrder.MotorVehicleExpert = task.ExpertsName;

        var sendObject = AwnFactory.CreateAwnSend(awnOrder);
        sendObject.Reference.SetIdAndReference(AwnReferenceId.RefOrder, order.Id);
        sendObject.Pos = task.Position;
        sendObject.Result = task.ResultText;
        return sendObject;
    }
}
