using System;

namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb
{
    // Same schema document as the DMS store's SchemaModel (folder 004, internal there)
    internal class SchemaModel
    {
        public int Id { get; set; } = 1;
        public int Version { get; set; } = 0;
        public DateTime LastRebuild { get; set; } = DateTime.Now;
        public DateTime LastMigration { get; set; } = DateTime.MinValue;
        public DateTime Created { get; set; } = DateTime.Now;
    }
}
