namespace BRIMERIO.Core.Domain;

public record M2MPrivateKeyModel(DateTime LastModified, bool Exists);
