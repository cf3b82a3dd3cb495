/*
 * Enumerates cloud actions, first the order, task, vehicle and owner operations and then the M2M
 * data and key operations. No member sets a number, so values run from 0 in declared order:
 * UpdateOwner is 0, GetKnownTasks 20, M2MRetrievePlain 21. Inserting a member shifts every later
 * value.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum CloudAction
    {
        #region Original

        UpdateOwner,
        StartTask,
        FinishTask,
        ResetTask,
        UpdateVehicle,
        ResultAvailable,
        TestAction,
        RefreshOrderData,
        CreateOrder,
        UpdateTask,
        CreateVehicle,
        CreateOwner,
        CreateTask,
        DeleteOwner,
        DeleteVehicle,
        DeleteOrder,
        DeleteTask,
        FinishOrder,
        ResetOrder,
        ReceiveResult,
        GetKnownTasks,

        #endregion

        #region M2M

        M2MRetrievePlain,
        M2MRetrieveEncrypted,
        M2MProvideNetmanLocation,
        M2MUpdateData,
        M2MUpdateDataLatest,
        M2MCheckPrivateKey,
        M2MInitPrivateKey,
        M2MPushPublicKey,
        M2MGetPublicKey

        #endregion
    }
}
