/*
 * Keeps a single-record "schema" collection in the LiteDB file that holds a version and the time
 * of the last rebuild, and uses it to decide when the file is compacted. CheckMigrations seeds
 * that record on first use, logs it, writes a checkpoint and calls Rebuild once the last rebuild
 * is more than 30 days old. Rebuild stamps the current time into the record, then rebuilds with a
 * password taken from the repository config, and it tolerates one specific LiteException raised
 * after the rebuild.
 */
using System;
using LiteDB;
using LiteDB.Engine;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

internal static class DatabaseSchema
{
    public static void CheckMigrations(ILogger<LiteDbEquipmentRepository> logger, LiteDatabase dataBase)
    {
        var schema = dataBase.GetCollection<SchemaModel>("schema");
        schema.EnsureIndex(x => x.Id, true);
        // Seeding only when the collection is empty keeps a single record, the one that the Id 1
        // lookup below expects.
        if (schema.Count() == 0)
        {
            logger.LogInformation("Creating new schema collection");
            schema.Insert(new SchemaModel { Version = 1, LastRebuild = DateTime.Now });
        }

        var databaseVersion = schema.FindOne(x => x.Id == 1);
        logger.LogInformation(
            $"Database schema version is {databaseVersion.Version}, last rebuild on {databaseVersion.LastRebuild:G}");

        dataBase.Checkpoint();
        logger.LogDebug("Checkpoint written");
        // Example: a record stamped 31 days ago is past the 30-day limit, so a rebuild runs. A
        // record stamped 29 days ago is left alone.
        if (databaseVersion.LastRebuild.AddDays(30D) < DateTime.Now) Rebuild(logger, dataBase);
    }

    public static void Rebuild(ILogger<LiteDbEquipmentRepository> logger, LiteDatabase dataBase)
    {
        var schema = dataBase.GetCollection<SchemaModel>("schema");
        // The fallback record lets Rebuild run even when CheckMigrations has not seeded the schema
        // yet, as happens when the repository constructor converts an unencrypted file.
        var databaseVersion = schema.FindOne(x => x.Id == 1) ?? new SchemaModel { Version = 1 };

        logger.LogInformation("Rebuilding database");
        databaseVersion.LastRebuild = DateTime.Now;
        // The new timestamp is saved before the rebuild so the rebuilt file carries it, and the
        // next CheckMigrations does not trigger again for 30 days.
        schema.Upsert(databaseVersion);

        var options = new RebuildOptions
        {
            Password = LiteDbEquipmentRepository.GetConfig()[9..]
        };
        try
        {
            dataBase.Rebuild(options);
            logger.LogInformation("Database rebuild complete");
        }
        catch (LiteException e)
        {
            // Only this one message counts as success. Any other LiteException is rethrown to the
            // caller.
            if (e.Message != "This data file is encrypted and needs a password to open") throw;
            logger.LogError(e, "Database rebuild ok, open failed as expected");
        }
    }

    private static int MigrateToVersion2(ILogger<LiteDbEquipmentRepository> logger, LiteDatabase dataBase)
    {
        return 2;
    }
}
