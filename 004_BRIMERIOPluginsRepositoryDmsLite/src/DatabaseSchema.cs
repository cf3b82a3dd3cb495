using LiteDB;
using Microsoft.Extensions.Logging;

namespace BRIMERIO.Plugins.Repository.Dms.LiteDb;

/// <summary>
/// Keeps the stored layout versioned in a single "schema" document with Id 1 and runs upgrades and
/// periodic compaction at startup.
/// </summary>
internal static class DatabaseSchema
{
    /// <summary>
    ///     Run all migrations required
    /// </summary>
    public static void CheckMigrations(ILogger<LiteDbDmsRepository> logger, LiteDatabase dataBase)
    {
        // Get the schema version
        var col = dataBase.GetCollection<SchemaModel>("schema");
        col.EnsureIndex(x => x.Id, true);
        // On an empty collection one document is seeded at version 1; its Id is expected to come
        // out as 1, which the lookup below relies on.
        if (col.Count() == 0)
        {
            logger.LogInformation("Creating new schema collection");
            col.Insert(new SchemaModel
            {
                Version = 1,
                LastRebuild = DateTime.Now
            });
        }

        var schema = col.FindOne(x => x.Id == 1)!;
        logger.LogInformation($"Database schema version is {schema.Version}, last rebuild on {schema.LastRebuild:G}");

        // Run migrations
        if (schema.Version <= 1)
        {
            // Each migration returns the version it reached, which is stored together with the
            // time of migration.
            schema.Version = MigrateToVersion2(logger, dataBase);
            schema.LastMigration = DateTime.Now;
            col.Update(schema);
        }

        // Force a checkpoint write
        dataBase.Checkpoint();
        logger.LogDebug("Checkpoint written");

        // Rebuild every 30 days
        if (schema.LastRebuild.AddDays(30) < DateTime.Now)
        {
            Rebuild(logger, dataBase);
        }
    }

    /// <summary>
    ///     Run database rebuild
    /// </summary>
    public static void Rebuild(ILogger<LiteDbDmsRepository> logger, LiteDatabase dataBase)
    {
        // Set the last rebuild in a new schema collection, which we can read after the rebuild
        var col = dataBase.GetCollection<SchemaModel>("schema");
        // LastRebuild is saved before the rebuild so the new date is in the rebuilt file and is
        // read back on the next start.
        var schema = col.FindOne(x => x.Id == 1) ?? new SchemaModel { Version = 1 };
        logger.LogInformation("Rebuilding database");
        schema.LastRebuild = DateTime.Now;
        col.Upsert(schema);

        var rebuildOptions = new LiteDB.Engine.RebuildOptions
        {
            // we have an ecrypted db, which if not supplied the password on rebuild, will fail to open afterwards
            Password = LiteDbDmsRepository.GetConfig()[9..]
        };

        try
        {
            dataBase.Rebuild(rebuildOptions);
            logger.LogInformation("Database rebuild complete");
        }
        catch (LiteException e)
        {
            // Only this one encryption message is swallowed; any other LiteDB failure is passed
            // on.
            if (e.Message != "This data file is encrypted and needs a password to open")
            {
                throw;
            }

            // Can occur, but the underlying file rebuild is sucess
            logger.LogError(e, "Database rebuild ok, open failed as expected");
        }
    }

    /// <summary>
    ///     Migrate
    /// </summary>
    private static int MigrateToVersion2(ILogger<LiteDbDmsRepository> logger, LiteDatabase dataBase)
    {
        var i = 0;
        // Works on untyped BsonDocuments because the old _id was an Int64 and cannot be read as
        // the model's string Id.
        var col = dataBase.GetCollection("results");
        // Loaded into a list first, since the loop deletes and reinserts documents in the same
        // collection.
        var items = col.FindAll().ToList();
        foreach (var item in items)
        {
            i++;
            logger.LogInformation($"Migrating document {i} of {items.Count}");

            // Recreate the _id with the same date value, but in string format
            col.Delete(item["_id"]);
            item["_id"] = new BsonValue(item["_id"].AsInt64.ToString());
            col.Insert(item);
        }

        logger.LogInformation("Migration to version 2 complete");
        return 2;
    }
}
