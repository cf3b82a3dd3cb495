namespace BRIMERIO.Plugins.Repository.Equipment.LiteDb;

internal static class Constant
{
    // Base64 of the connection-string tail "Password=<key>"; the same key as the DMS store (LiteDbDmsRepository.GetConfig)
    internal const string DatabaseKey = "UGFzc3dvcmQ9eUhSbnYwY216dUNQYU9xSlVTN1JtRTB6";
}
