// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): thrown when a service's link to NETMAN is down.

namespace AxoNet.AwnCore.Exceptions;

public class AwnNotConnectedException : Exception
{
    public AwnNotConnectedException(string message) : base(message)
    {
    }
}
