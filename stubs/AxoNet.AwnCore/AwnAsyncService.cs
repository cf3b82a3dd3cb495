// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): one client service. Instead of a TCP link
// to a NETMAN it joins the in-process NETMAN of its Address (see AwnNetman.cs). No licence is checked.

using AxoNet.AwnCore.Exceptions;
using AxoNet.AwnCore.Interfaces;
using System.Threading.Channels;

namespace AxoNet.AwnCore;

public class AwnAsyncService : IAwnAsyncService
{
    private AwnNetman.Link? _link;

    public string Address { get; set; } = string.Empty;
    public string DId { get; set; } = string.Empty;
    public string DLoc { get; set; } = string.Empty;
    public string License { get; set; } = string.Empty;
    public string Info { get; set; } = string.Empty;
    public bool Debug { get; set; }
    public bool UseBroadcasts { get; set; }
    public int Priority { get; set; }
    public AwnDIQuality DIQuality { get; set; }
    public AwnDOQuality DOQuality { get; set; }

    public bool IsConnected => _link is { IsOpen: true };

    /// <summary>Joins the NETMAN of Address; false when there is no address or that NETMAN is down.</summary>
    public Task<bool> ConnectAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (!IsConnected)
        {
            _link = AwnNetman.Connect(this);
        }

        return Task.FromResult(_link is not null);
    }

    public Task LoginAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var link = OpenLink();
        link.Network.Login(link);
        return Task.CompletedTask;
    }

    public Task LogoutAsync(CancellationToken cancellationToken = default)
    {
        _link?.Network.Logout(_link);
        return Task.CompletedTask;
    }

    public Task DisconnectAsync(CancellationToken cancellationToken = default)
    {
        _link?.Network.Disconnect(_link);
        _link = null;
        return Task.CompletedTask;
    }

    public Task SendAsync(IAwnSend send, CancellationToken cancellationToken) => SendAsync(send, false, cancellationToken);

    /// <summary>Hands a copy to every other logged-in service; the message itself is not changed.</summary>
    public Task SendAsync(IAwnSend send, bool wait = false, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var link = LoggedInLink();
        link.Network.Send(link, send);
        return Task.CompletedTask;
    }

    /// <summary>Blocks until a message is in the inbox (or returns null at once if wait is false and
    /// there is none).</summary>
    public async Task<IAwnSend?> ReceiveAsync(bool wait, CancellationToken cancellationToken)
    {
        var link = OpenLink();
        link.LastReady = DateTime.Now;
        try
        {
            if (!wait)
            {
                return link.Inbox.Reader.TryRead(out var message) ? message
                    : link.IsOpen ? null : throw new ChannelClosedException();
            }

            return await link.Inbox.Reader.ReadAsync(cancellationToken);
        }
        catch (ChannelClosedException)
        {
            throw new AwnNotConnectedException($"{DId}/{DLoc} lost its connection to NETMAN on {Address}");
        }
    }

    /// <summary>Asks NETMAN itself; the answer arrives through ReceiveAsync.</summary>
    public Task DoSimpleQueryAsync(AwnReferenceId referenceId, string reference, AwnDateTime time, int pos,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var link = LoggedInLink();
        link.Network.Query(link, referenceId, reference, time, pos);
        return Task.CompletedTask;
    }

    private AwnNetman.Link OpenLink() =>
        _link is { IsOpen: true } link
            ? link
            : throw new AwnNotConnectedException($"{DId}/{DLoc} is not connected to NETMAN on {Address}");

    private AwnNetman.Link LoggedInLink() =>
        OpenLink() is { LoggedIn: true } link
            ? link
            : throw new AwnNotConnectedException($"{DId}/{DLoc} is not logged in to NETMAN on {Address}");
}
