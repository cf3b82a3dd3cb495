/*
 * Stores license plate registrations, keyed by registration string, together with their captures
 * and camera records. Captures and cameras are written through create-or-update, so one call
 * serves both a new entry and a known one. The whole store can be saved to a data file and closed.
 */
using ErrorOr;

using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Lpr;

public interface ILprRepository : IRepository
{
    Task<ErrorOr<LicensePlateRegistrationModel>> GetByRegistrationAsync(string registration);
    Task<IEnumerable<LicensePlateRegistrationModel>> GetAllAsync();
    Task<ErrorOr<Created>> CreateOrUpdateCaptureAsync(string registration, CaptureModel capture);
    Task<ErrorOr<Deleted>> DeleteByRegistrationAsync(string registration);
    /// <summary>
    /// Takes a retention period in days and lists the registrations that the store counts as
    /// outdated for it.
    /// </summary>
    Task<IEnumerable<LicensePlateRegistrationModel>> GetOutdatedAsync(int retentionDays);
    Task<bool> ExistsAsync(string registration);

    Task<ErrorOr<CameraModel>> GetCameraByIdAsync(string cameraId);
    Task<IEnumerable<CameraModel>> GetAllCamerasAsync();
    Task<ErrorOr<Created>> CreateOrUpdateCameraAsync(CameraModel camera);

    void SaveToDisk(string dataFile);
    void Close();
}
