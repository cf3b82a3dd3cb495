namespace BRIMERIO.Core.Domain;

public record M2MPublicKeyModel(DateTime LastModified, string PublicKeyPem);
