// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): creates the messages and payloads its callers send.

using AxoNet.AwnCore.Interfaces;

namespace AxoNet.AwnCore;

public static class AwnFactory
{
    /// <summary>A message with an empty header and reference and the given payload, or a text payload.</summary>
    public static IAwnSend CreateAwnSend(IAwnPayload? data = null) => new AwnSend { Data = data ?? new AwnData() };

    /// <summary>Copies the stream's bytes at once, so the caller may dispose the stream.</summary>
    public static IAwnMemory CreateAwnMemory(Stream stream)
    {
        var memory = new MemoryStream();
        stream.CopyTo(memory);
        memory.Position = 0;
        return new AwnMemory { MemoryData = memory };
    }

    public static IAwnOrder CreateAwnOrder() => new AwnOrder();

    public static IAwnVehicle CreateAwnVehicle() => new AwnVehicle();
}
