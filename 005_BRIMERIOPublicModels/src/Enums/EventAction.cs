/*
 * Event actions numbered from 0 in declared order; Update, Finish, Delete and Create reuse the
 * numbers of UpdateOrder (1), FinishOrder (2), ResetOrder (3) and ReceiveResult (5), so each pair
 * compares equal.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum EventAction
    {
        UpdateOwner,
        UpdateOrder,
        FinishOrder,
        ResetOrder,
        UpdateVehicle,
        ReceiveResult,
        CreateTask,
        UpdateTask,
        DeleteTask,
        CreateVehicle,
        DeleteVehicle,
        CreateOwner,
        DeleteOwner,
        M2MDataReceived,
        CaptureRegistration,
        DeleteRegistration,
        // names the DMS connector (014) uses for the same events
        Update = UpdateOrder,
        Finish = FinishOrder,
        Delete = ResetOrder,
        Create = ReceiveResult
    }
}
