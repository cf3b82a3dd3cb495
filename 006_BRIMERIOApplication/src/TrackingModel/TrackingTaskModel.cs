using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Application.Extensions;
using BRIMERIO.Core.Enums;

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
        // the DMS sends its positions without a device state (Undefined): the state stays
        if (order.OrderState != AwnOrderState.Undefined)
        {
            State = order.OrderState.ToOrderState();
        }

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

    /// <summary>
    /// A position given back: the real values are cleared, the task is inactive again and gets its
    /// original task id back.
    /// </summary>
    public void Reset()
    {
        RealStartTime = new DateTime(1111, 11, 11, 11, 11, 11);
        RealEndTime = new DateTime(1111, 11, 11, 11, 11, 11);
        RealLocation = string.Empty;
        RealOperator = string.Empty;
        RealOperatorCode = string.Empty;
        RealWorkGroup = string.Empty;
        ActualAmount = 0.0;
        State = OrderState.Inactive;

        if (!string.IsNullOrEmpty(OriginalTaskId))
        {
            TaskId = OriginalTaskId;
        }
    }
}
