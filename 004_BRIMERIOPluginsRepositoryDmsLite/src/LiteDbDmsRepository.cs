/*
 * Opens the DMS LiteDB file, hands that one database to nine sub-repositories and keeps a
 * persistent event counter. The constructor connects with the password option and runs schema
 * migrations. If LiteDB reports the file as unencrypted, it reopens the file without the option,
 * rebuilds it and reconnects with the option. It then deletes leftover backup files and seeds the
 * counter document. GetNextEventId, SaveToDisk and Close all work on that same shared database
 * instance.
 */
using System.Text;

using ErrorOr;

using LiteDB;

using Microsoft.Extensions.Logging;

using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Core.Model;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

public class LiteDbDmsRepository : IDmsRepository
{
    private readonly LiteDatabase _liteDatabase;
    /// <summary>
    /// Serializes the read, increment and write in GetNextEventId within this instance.
    /// </summary>
    private readonly System.Threading.Lock _eventIdLock = new();
    private readonly ILogger<LiteDbDmsRepository> _logger;
    private readonly LiteCollection<PersistentId> _persistentId;

    public LiteDbDmsRepository(ISystemPlatform platform, ILogger<LiteDbDmsRepository> logger)
    {
        _logger = logger;
        try
        {
            _liteDatabase = new LiteDatabase(ConnectionString(platform));
            DatabaseSchema.CheckMigrations(logger, _liteDatabase);
        }
        catch (LiteException ex)
        {
            // Only this exact LiteDB message leads to the rebuild path; any other LiteException
            // propagates and the constructor fails.
            if (ex.Message != "File is not encrypted.")
            {
                throw;
            }

            // rebuild database with encryption
            _liteDatabase = new LiteDatabase(ConnectionString(platform, false));
            DatabaseSchema.Rebuild(logger, _liteDatabase);
            _liteDatabase.Dispose();
            // Disposes the temporary connection before reopening the same file with the password
            // option, so the rest of the constructor uses this second handle.
            _liteDatabase = new LiteDatabase(ConnectionString(platform));
        }

        // Runs after the database is open, whichever path was taken; a file that cannot be deleted
        // is logged and skipped.
        CleanupBackupFiles(platform);

        // Every sub-repository receives the same LiteDatabase, so Close disposes the store behind
        // all of them and none should be used afterwards.
        DmsLoginRepository = new LiteDbDmsLoginRepository(_liteDatabase);
        DmsOrderRepository = new LiteDbDmsOrderRepository(_liteDatabase);
        DmsOwnerRepository = new LiteDbDmsOwnerRepository(_liteDatabase);
        DmsResultRepository = new LiteDbDmsResultRepository(_liteDatabase);
        DmsSetpointRepository = new LiteDbDmsSetpointRepository(_liteDatabase);
        DmsVehicleRepository = new LiteDbDmsVehicleRepository(_liteDatabase);
        DmsUnknownOrderRepository = new LiteDbDmsUnknownOrderRepository(_liteDatabase);
        DmsUnknownVehicleRepository = new LiteDbDmsUnknownVehicleRepository(_liteDatabase);
        DmsM2MDataRepository = new LiteDbDmsM2MDataRepository(_liteDatabase);

        _persistentId = (LiteCollection<PersistentId>)_liteDatabase.GetCollection<PersistentId>("id");
        _persistentId.EnsureIndex(x => x.Id, true);
        // Seeds the counter on an empty collection so that GetNextEventId's FindOne has a document
        // to read; starting from NextEvent 1, the first call stores and returns 2.
        if (_persistentId.Count() == 0)
        {
            _persistentId.Insert(new PersistentId { NextEvent = 1 });
        }
    }

    /// <summary>
    /// Evaluated once per process: it is true when any loaded assembly's full name starts with
    /// "xunit", ignoring case, and it makes ConnectionString switch to a separate file.
    /// </summary>
    private static readonly bool _isRunningUnitTest =
        AppDomain.CurrentDomain.GetAssemblies().Any(a => a.FullName.StartsWith("xunit", StringComparison.InvariantCultureIgnoreCase));

    #region IRepository Members

    public IDmsLoginRepository DmsLoginRepository { get; }
    public IDmsOrderRepository DmsOrderRepository { get; }
    public IDmsOwnerRepository DmsOwnerRepository { get; }
    public IDmsResultRepository DmsResultRepository { get; }
    public IDmsSetpointRepository DmsSetpointRepository { get; }
    public IDmsOrderRepository DmsUnknownOrderRepository { get; }
    public IDmsVehicleRepository DmsUnknownVehicleRepository { get; }
    public IDmsVehicleRepository DmsVehicleRepository { get; }
    public IDmsM2MDataRepository DmsM2MDataRepository { get; }

    public void Close()
    {
        _liteDatabase.Dispose();
    }

    /// <summary>
    /// Returns the counter value after incrementing it: if the stored NextEvent is 5, it becomes 6
    /// and 6 is returned. It reads the document with Id 1, so it relies on the seeded document
    /// carrying that Id.
    /// </summary>
    public int GetNextEventId()
    {
        using var eventIdLock = _eventIdLock.EnterScope();
        var persistentId = _persistentId.FindOne(x => x.Id == 1);
        var nextEventId = persistentId.NextEvent;
        persistentId.NextEvent = nextEventId + 1;
        _persistentId.Update(persistentId);

        // Log before returning
        _logger.LogTrace("Next event id: {NextEventId}", persistentId.NextEvent);

        return persistentId.NextEvent;
    }

    /// <summary>
    /// Forces a LiteDB checkpoint so that committed changes held in the log are written into the
    /// main data file.
    /// </summary>
    public void SaveToDisk(string dataFile)
    {
        _liteDatabase.Checkpoint();
        _logger.LogDebug("Checkpoint written");
    }

    /// <summary>
    /// Decodes a Base64 constant as UTF-8; the result is appended verbatim as an extra key of the
    /// connection string.
    /// </summary>
    public static string GetConfig()
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String("UGFzc3dvcmQ9eUhSbnYwY216dUNQYU9xSlVTN1JtRTB6"));
    }

    #endregion

    private void CleanupBackupFiles(ISystemPlatform platform)
    {
        // Matches only files directly in the data directory whose names start with the backup
        // prefix and end in .data.
        foreach (var file in Directory.EnumerateFiles(platform.DataDirectory, "brimerio.dms-backup*.data"))
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to delete backup file {BackupFile}", file);
            }
        }
    }

    private string ConnectionString(ISystemPlatform platform, bool usePw = true)
    {
        // Under a test runner, it uses dms.test.litedb beside DmsDataFile, with a shared
        // connection and no password option. If DmsDataFile has no parent directory, it falls
        // through to the normal string.
        if (_isRunningUnitTest)
        {
            var parent = Path.GetDirectoryName(platform.DmsDataFile);
            if (parent != null)
            {
                var file = Path.Combine(parent, "dms.test.litedb");
                return $"Filename={file};Connection=shared";
            }
        }

        // Only the constructor's rebuild path passes usePw as false, to open a file that is not
        // encrypted.
        return !usePw
            ? $"Filename={platform.DmsDataFile};Connection=direct"
            : $"Filename={platform.DmsDataFile};Connection=direct;{GetConfig()}";
    }
}
