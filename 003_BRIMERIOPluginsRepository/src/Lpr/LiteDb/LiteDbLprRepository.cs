/*
 * Keeps license-plate registrations with their captures, camera records and a persisted event
 * counter in one LiteDB database opened from the platform's LPR data file. The constructor opens
 * the file, creates the three collections with unique Id indexes and seeds the counter document on
 * first use. Counter increments and capture upserts each run under their own lock, so concurrent
 * read-modify-write cycles do not lose changes; other operations take no lock. Results come back
 * as completed Tasks, with missing records reported as ErrorOr NotFound errors.
 */
using ErrorOr;
using LiteDB;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Repository.Lpr;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Model;

namespace BRIMERIO.Plugins.Repository.Lpr.LiteDb;

/// <summary>
/// LiteDB-backed implementation of the generic <see cref="ILprRepository"/>.
///
/// Captures are upserted grouped by registration; outdated entries are selected
/// by LastModified. The database file is the single machine-wide data file
/// (platform.LprDataFile) and the repo is registered as a singleton
/// (see LiteDbLprRegistration).
/// </summary>
public class LiteDbLprRepository : ILprRepository
{
    private readonly LiteDatabase _liteDatabase;
    private readonly ILogger<LiteDbLprRepository> _logger;

    private readonly ILiteCollection<LicensePlateRegistrationModel> _registrations;
    private readonly ILiteCollection<CameraModel> _cameras;

    private readonly ILiteCollection<PersistentId> _persistentId;
    private readonly ISystemPlatform _platform;
    /// <summary>
    /// _eventIdLock guards only GetNextEventId, and _registrationLock guards only
    /// CreateOrUpdateCaptureAsync.
    /// </summary>
    private readonly Lock _eventIdLock = new Lock();
    private readonly Lock _registrationLock = new Lock();

    public LiteDbLprRepository(ISystemPlatform platform, ILogger<LiteDbLprRepository> logger) {
        _logger = logger;
        _platform = platform;
        try {
            _liteDatabase = new LiteDatabase(ConnectionString(platform));
        } catch (Exception ex) {
            // Logged and rethrown so the failure is recorded while construction of the repository
            // still fails.
            _logger.LogError(ex, "Failed to open LPR database");
            throw;
        }

        _registrations = _liteDatabase.GetCollection<LicensePlateRegistrationModel>("lpr_registrations");
        _registrations.EnsureIndex(x => x.Id, unique: true);

        _cameras = _liteDatabase.GetCollection<CameraModel>("lpr_cameras");
        _cameras.EnsureIndex(x => x.Id, unique: true);
        
        _persistentId = _liteDatabase.GetCollection<PersistentId>("lpr_id");
        _persistentId.EnsureIndex(x => x.Id, unique: true);

        // Runs only on an empty collection, so the counter survives restarts; GetNextEventId
        // expects to find this document under Id 1.
        if (_persistentId.Count() == 0) {
            _persistentId.Insert(new PersistentId {NextEvent = 1});
        }
    }

    /// <summary>
    /// Must be the last call on the instance, since every other method uses the database disposed
    /// here.
    /// </summary>
    public void Close() {
        _liteDatabase.Dispose();
    }
    
    /// <summary>
    /// Thread-safe increment of the persistent event id.
    /// </summary>
    public int GetNextEventId() {
        // Read, increment and write must happen as one step; without the lock, two callers could
        // read the same value and both return it. Starting from the seeded 1, the first call
        // stores and returns 2.
        using (_eventIdLock.EnterScope()) {
            var id = _persistentId.FindOne(x => x.Id == 1);
            id.NextEvent++;
            _persistentId.Update(id);
            _logger.LogTrace("Next LPR event id: {NextEventId}", id.NextEvent);
            return id.NextEvent;
        }
    }

    public void SaveToDisk(string dataFile) {
        // Checkpoint flushes LiteDB's log into the data file opened in the constructor.
        _liteDatabase.Checkpoint();
        _logger.LogDebug("LPR checkpoint written");
    }

    public Task<ErrorOr<LicensePlateRegistrationModel>> GetByRegistrationAsync(string registration) {
        // The registration text is the document Id, so this is an exact indexed lookup.
        var model = _registrations.FindById(registration);
        if (model is null) {
            return Task.FromResult<ErrorOr<LicensePlateRegistrationModel>>(
                Error.NotFound("General.NotFound", $"Registration '{registration}' not found"));
        }

        return Task.FromResult<ErrorOr<LicensePlateRegistrationModel>>(model);
    }
    
    public Task<IEnumerable<LicensePlateRegistrationModel>> GetAllAsync() {
        return Task.FromResult(_registrations.FindAll().ToArray().AsEnumerable());
    }

    public Task<ErrorOr<Created>> CreateOrUpdateCaptureAsync(string registration, CaptureModel capture) {
        // Held across the find and the write, so two captures for one registration cannot both see
        // no model and insert, or overwrite each other's appended capture.
        using var registrationLock = _registrationLock.EnterScope();
        var model = _registrations.FindById(registration);
        if (model is not null) {
            // Appends to the stored list and refreshes LastModified, the field GetOutdatedAsync
            // uses to judge age.
            model.Capture.Add(capture);
            model.LastModified = DateTime.Now;
            _registrations.Update(model);
        } else {
            var newModel = new LicensePlateRegistrationModel {
                Id = registration,
                Capture = [capture],
                LastModified = DateTime.Now
            };

            _registrations.Insert(newModel);
        }

        // Created is returned for both the insert path and the update path.
        return Task.FromResult<ErrorOr<Created>>(Result.Created);
    }

    public Task<ErrorOr<Deleted>> DeleteByRegistrationAsync(string registration) {
        if (!_registrations.Delete(registration)) {
            return Task.FromResult<ErrorOr<Deleted>>(
                Error.NotFound("General.NotFound", $"Registration '{registration}' not found"));
        }

        return Task.FromResult<ErrorOr<Deleted>>(Result.Deleted);
    }

    public Task<bool> ExistsAsync(string registration) {
        return Task.FromResult(_registrations.Exists(x => x.Id == registration));
    }

    public Task<IEnumerable<LicensePlateRegistrationModel>> GetOutdatedAsync(int retentionDays) {
        // The cutoff is in local time. With retentionDays 30, registrations not modified in the
        // last 30 days are returned, and a newly added capture takes a registration out of that
        // set.
        var cutoff = DateTime.Now.AddDays(-retentionDays);
        return Task.FromResult(_registrations.Find(x => x.LastModified < cutoff).ToArray().AsEnumerable());
    }

    public Task<ErrorOr<CameraModel>> GetCameraByIdAsync(string cameraId) {
        var camera = _cameras.FindById(cameraId);
        if (camera is null) {
            return Task.FromResult<ErrorOr<CameraModel>>(
                Error.NotFound("General.NotFound", $"Camera '{cameraId}' not found"));
        }

        return Task.FromResult<ErrorOr<CameraModel>>(camera);
    }

    public Task<IEnumerable<CameraModel>> GetAllCamerasAsync() {
        return Task.FromResult(_cameras.FindAll().ToArray().AsEnumerable());
    }

    public Task<ErrorOr<Created>> CreateOrUpdateCameraAsync(CameraModel camera) {
        // In both branches the passed camera gets a fresh LastModified and replaces any stored
        // version whole; Created is returned either way.
        var existing = _cameras.FindById(camera.Id);
        if (existing is not null) {
            camera.LastModified = DateTime.Now;
            _cameras.Update(camera);
        } else {
            camera.LastModified = DateTime.Now;
            _cameras.Insert(camera);
        }

        return Task.FromResult<ErrorOr<Created>>(Result.Created);
    }

    /// <summary>
    /// Direct connection mode has this single LiteDatabase instance open the file itself, which
    /// matches the singleton registration.
    /// </summary>
    private string ConnectionString(ISystemPlatform platform) {
        // Single machine-wide database file.
        return $"Filename={platform.LprDataFile};Connection=direct;{GetConfig()}";
    }

    /// <summary>
    /// Decodes the encoded connection-option tail.
    /// </summary>
    private string GetConfig() {
        // Base64-decodes the constant and appends the resulting UTF-8 text to the connection
        // string as further options.
        var password = Equipment.LiteDb.Constant.DatabaseKey;
        return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(password));
    }
}
