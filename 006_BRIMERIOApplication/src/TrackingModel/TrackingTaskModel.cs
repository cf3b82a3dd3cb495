using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Application.Extensions;

namespace BRIMERIO.Application.TrackingModel;

public partial class TrackingTaskModel
{
    /// <summary>
    /// Takes the values a device reports for the position, through the properties, so a running
    /// tracker sees every change.
    /// </summary>
    public void UpdateFromAwnSend(IAwnOrder order)
    {
        PlannedLocation = order.OrderPlannedDLoc;
        RealLocation = order.OrderRealDLoc;
        RealEndTime = (DateTime)order.OrderRealEnd;
        RealStartTime = (DateTime)order.OrderRealStart;
        RealOperator = order.OrderRealWorker;
        RealOperatorCode = order.OrderRealWorkerCode;
        RealWorkGroup = order.OrderRealGroup;
        State = order.OrderState.ToOrderState();
        Comment = order.OrderComment;
        ItemNumber = order.ItemNumber;
        ItemUnit = order.AmountUnit.ToItemUnit();
        NominalAmount = order.NominalAmount;
        ActualAmount = order.ActualAmount;
        TaskId = order.OrderDId;
        ResultCode = order.ResultCode.ToResultCode();
        PermissionGranted = order.CustomerConsentGranted;
        NextInspection = (DateTime)order.NextInspection;
        GeneralUserId = order.GeneralUserId;
        ExpertiseNumber = order.ExpertiseNumber;
        ExpertsName = order.MotorVehicleExpert;
    }
}
