/*
 * Declares the link to test equipment: connection flags, closing, reconfiguring, reading config,
 * and announcing tasks. It moves each task, keyed by order number and position, through its start,
 * abort, finish, interrupt and deactivate steps. It also queries setpoints by VIN, sends results
 * as files and exchanges M2M keys and data. Most methods report their outcome as an ErrorOr value.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.PluginInterfaces.Features.WelteLin;

public interface ICyletorEquipmentConnector
{
    bool EquipmentIsConnected { get; }
    void Close();
    void Reconfigure();
    Task<string> GetConfig(bool allKnownServices);
    Task<ErrorOr<Success>> AnnounceTasks(IEnumerable<string> tasks, string dLoc);
    /// <summary>
    /// A task is addressed by its order number together with its position in that order. The same
    /// pair is the key in each of the task-state calls that follow.
    /// </summary>
    Task<ErrorOr<Success>> StartTask(string orderNumber, int position);
    Task<ErrorOr<Success>> AbortTask(string orderNumber, int position);
    Task<ErrorOr<Success>> FinishTask(string orderNumber, int position);
    Task<ErrorOr<Success>> FinishTaskNotSolved(string orderNumber, int position);
    Task<ErrorOr<Success>> InterruptTask(string orderNumber, int position);
    /// <summary>
    /// Tells the device that a task it was running is paused; it can be started again.
    /// </summary>
    Task<ErrorOr<Success>> DeactivateTask(string orderNumber, int position);
    Task<ErrorOr<Updated>> UpdateVehicle(string id);
    Task<ErrorOr<Updated>> UpdateOwner(string id);

    // Agent Setpoint Service
    bool SetpointIsConnected { get; }
    Task<ErrorOr<SetpointModel>> QuerySetpoint(string vin);

    // Agent Result Service
    Task<ErrorOr<Success>> SendResult(string orderNumber, int position, ResultType resultType, string filePath);
    /// <summary>
    /// This sends a result that is not tied to an order position, so it carries a task id and
    /// vehicle identifiers instead of an order number and position.
    /// </summary>
    Task<ErrorOr<Success>> SendUnassignedResult(string taskId, ResultType resultType, string licensePlate, string vin, string kbaNumber, string briefResult, string filePath);
    Task<ErrorOr<string>> GetNetmanLocationTriggerInfo();
    Task<ErrorOr<M2MPublicKeyModel>> GetM2MPublicKey();
    /// <summary>
    /// This takes a session key and data that are already encrypted and Base64 encoded.
    /// ProcessM2MPlainTextData takes unencrypted JSON instead.
    /// </summary>
    Task<ErrorOr<Success>> SendM2MAlreadyEncryptedData(string m2mId, string encryptedSessionKeyBase64, string encryptedDataBase64);
    Task<ErrorOr<Success>> ProcessM2MPlainTextData(string m2mId, string jsonData);
}
