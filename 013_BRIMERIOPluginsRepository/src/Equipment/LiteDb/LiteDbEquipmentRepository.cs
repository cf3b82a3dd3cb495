/*
 * Opens the encrypted equipment LiteDB file and exposes one repository per entity type, all
 * sharing the same LiteDatabase instance. Construction runs the schema check. If the file turns
 * out to be unencrypted, it is reopened without a password, rebuilt with one, and opened again
 * with encryption. The constructor then deletes leftover backup files, builds the
 * sub-repositories, and seeds the "id" collection that GetNextEventId increments under a lock.
 * Close disposes the shared database that every sub-repository uses.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using LiteDB;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Application.PluginInterfaces.Repository.Equipment;
using BRIMERIO.Core.Model;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

// A thin wrapper around a LiteDb database
public class LiteDbEquipmentRepository : IEquipmentRepository, IRepository
{
    /// <summary>
    /// Worked out once per process from the loaded assemblies. When an xunit assembly is present,
    /// ConnectionString switches to a separate test file.
    /// </summary>
    private static readonly bool _isRunningUnitTest =
        AppDomain.CurrentDomain.GetAssemblies().Any(static a => a.FullName.StartsWith("xunit",
            StringComparison.InvariantCultureIgnoreCase));
    private readonly LiteDatabase _liteDatabase;
    private readonly ILogger<LiteDbEquipmentRepository> _logger;
    /// <summary>
    /// Serializes the read, increment and write of the event counter within this instance.
    /// </summary>
    private readonly Lock _eventIdLock = new();
    private readonly LiteCollection<PersistentId> _persistentId;


    public LiteDbEquipmentRepository(ISystemPlatform platform, ILogger<LiteDbEquipmentRepository> logger)
    {
        _logger = logger;
        try
        {
            _liteDatabase = new LiteDatabase(ConnectionString(platform));
            DatabaseSchema.CheckMigrations(logger, _liteDatabase);
        }
        catch (LiteException e)
        {
            // Only this message triggers the conversion, and any other failure escapes the
            // constructor. CheckMigrations is not run again after the reopen, because Rebuild has
            // already updated the schema record.
            if (e.Message != "File is not encrypted.") throw;
            _liteDatabase = new LiteDatabase(ConnectionString(platform, false));
            DatabaseSchema.Rebuild(logger, _liteDatabase);
            // The unencrypted handle is disposed before the same file is opened again with a
            // password in direct connection mode.
            _liteDatabase.Dispose();
            // open with encryption
            _liteDatabase = new LiteDatabase(ConnectionString(platform));
        }

        CleanupBackupFiles(platform);
        EquipmentLoginRepository = new LiteDbEquipmentLoginRepository(_liteDatabase);
        EquipmentOwnerRepository = new LiteDbEquipmentOwnerRepository(_liteDatabase);
        EquipmentOrderRepository = new LiteDbEquipmentOrderRepository(_liteDatabase);
        EquipmentVehicleRepository = new LiteDbEquipmentVehicleRepository(_liteDatabase);
        EquipmentSetpointRepository = new LiteDbEquipmentSetpointRepository(_liteDatabase);
        _persistentId = (LiteCollection<PersistentId>)_liteDatabase.GetCollection<PersistentId>("id");
        _persistentId.EnsureIndex(x => x.Id, true);
        // Seeding the counter at NextEvent 1 means the first GetNextEventId call returns 2.
        if (_persistentId.Count() == 0) _persistentId.Insert(new PersistentId { NextEvent = 1 });
    }

    public IEquipmentLoginRepository EquipmentLoginRepository { get; }
    public IEquipmentOrderRepository EquipmentOrderRepository { get; }
    public IEquipmentOwnerRepository EquipmentOwnerRepository { get; }
    public IEquipmentVehicleRepository EquipmentVehicleRepository { get; }
    public IEquipmentSetpointRepository EquipmentSetpointRepository { get; }

    public void Close()
    {
        _liteDatabase.Dispose();
    }

    public int GetNextEventId()
    {
        using var _ = _eventIdLock.EnterScope();
        var persistedId = _persistentId.FindOne(x => x.Id == 1);
        // Example: a stored value of 5 becomes 6, is saved, and 6 is returned. The stored value is
        // therefore the last id handed out.
        persistedId.NextEvent++;
        _persistentId.Update(persistedId);
        _logger.LogTrace("Next event id: {NextEventId}", persistedId.NextEvent);
        return persistedId.NextEvent;
    }

    public void SaveToDisk(string dataFile)
    {
        _liteDatabase.Checkpoint();
        _logger.LogDebug("Checkpoint written");
    }

    private string ConnectionString(ISystemPlatform platform, bool usePw = true)
    {
        // Under tests the file sits next to the DMS data file with a fixed name, in shared mode
        // and without a password. If that directory cannot be found, the normal path is used.
        if (_isRunningUnitTest)
        {
            var dataDir = Path.GetDirectoryName(platform.DmsDataFile);
            if (dataDir != null)
            {
                var testPath = Path.Combine(dataDir, "equipment.test.litedb");
                return $"Filename={testPath};Connection=shared";
            }
        }
        
        // The password-free string is only requested while converting an unencrypted file.
        if (!usePw) return $"Filename={platform.EquipmentDataFile};Connection=direct";
        return $"Filename={platform.EquipmentDataFile};Connection=direct;{GetConfig()}";
    }

    // A bit dirty but make upporting users easier
    private void CleanupBackupFiles(ISystemPlatform platform)
    {
        var pattern = "brimerio.equipment-backup*.data";
        var files = Directory.EnumerateFiles(platform.DataDirectory, pattern).ToList();
        // A failed deletion is logged and skipped, so one locked file does not stop the remaining
        // deletions or the startup.
        foreach (var file in files)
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

    /// <summary>
    ///     Return the DMS database connection string configuration
    /// </summary>
    /// <returns></returns>
    internal static string GetConfig()
    {
        // The decoded text is appended as-is to the connection string, and Rebuild takes its
        // password from a substring of the same value.
        var data = Encoding.UTF8.GetString(Convert.FromBase64String(Constant.DatabaseKey));
        return data;
    }
}
