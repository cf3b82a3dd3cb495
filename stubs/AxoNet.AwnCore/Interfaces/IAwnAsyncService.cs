// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): one client service on a NETMAN network,
// written from its callers in this repository. See AwnAsyncService for the stand-in's behaviour.

namespace AxoNet.AwnCore.Interfaces;

public interface IAwnAsyncService
{
    string Address { get; }
    string DId { get; }
    string DLoc { get; }
    bool IsConnected { get; }

    Task<bool> ConnectAsync(CancellationToken cancellationToken);
    Task LoginAsync(CancellationToken cancellationToken);
    Task LogoutAsync(CancellationToken cancellationToken = default);
    Task DisconnectAsync(CancellationToken cancellationToken = default);
    Task SendAsync(IAwnSend send, CancellationToken cancellationToken);
    Task SendAsync(IAwnSend send, bool wait = false, CancellationToken cancellationToken = default);
    Task<IAwnSend?> ReceiveAsync(bool wait, CancellationToken cancellationToken);
    Task DoSimpleQueryAsync(AwnReferenceId referenceId, string reference, AwnDateTime time, int pos,
        CancellationToken cancellationToken = default);
}
