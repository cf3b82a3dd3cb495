// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): the payload kinds a message carries,
// written from its callers. IAwnPayload is the stand-in's name for the base payload type.

namespace AxoNet.AwnCore.Interfaces;

public interface IAwnPayload
{
    string Data { get; set; }
}

public interface IAwnData : IAwnPayload
{
}

public interface IAwnMemory : IAwnPayload
{
    MemoryStream MemoryData { get; set; }
}

public interface IAwnEncryptedMemory : IAwnMemory
{
    string EncryptedSessionKey { get; set; }
}

public interface IAwnFile : IAwnPayload
{
    string FileName { get; set; }
}
