// Stand-in for NETMAN, the device network server, kept in this process: one network per address.
// Services that connect to the same address and log in share one network. Whatever one sends, every
// other logged-in service gets a copy of. NETMAN keeps what it needs to answer a query
// (DoSimpleQueryAsync) from what was sent to it: the RefHeaderN key per service identity, setpoints
// per VIN, result files, and the services that logged in (the config list). Anything else it is
// asked for is answered with the query sent back as OprDelete.

using AxoNet.AwnCore.Interfaces;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Threading.Channels;

namespace AxoNet.AwnCore;

public sealed class AwnNetman
{
    private static readonly ConcurrentDictionary<string, AwnNetman> Networks = new();

    private readonly object _gate = new();
    private readonly List<Link> _links = new();
    private readonly Dictionary<(string DId, string DLoc), KnownService> _known = new();
    private readonly Dictionary<(string DId, string DLoc), AwnSend> _keys = new();
    private readonly Dictionary<string, AwnSend> _setpoints = new();
    private readonly List<AwnSend> _results = new();
    private readonly string _address;
    private bool _down;

    private AwnNetman(string address)
    {
        _address = address;
    }

    /// <summary>
    /// Lets a test stop (or restart) the NETMAN on an address: every link on it is lost (receivers
    /// throw AwnNotConnectedException) and, while down, ConnectAsync returns false. What NETMAN
    /// keeps survives.
    /// </summary>
    public static void SetDown(string address, bool down)
    {
        var netman = Networks.GetOrAdd(address, a => new AwnNetman(a));
        List<Link> lost;
        lock (netman._gate)
        {
            netman._down = down;
            lost = down ? netman._links.ToList() : new List<Link>();
        }

        lost.ForEach(netman.Disconnect);
    }

    internal static Link? Connect(AwnAsyncService service)
    {
        if (string.IsNullOrEmpty(service.Address))
        {
            return null;
        }

        var netman = Networks.GetOrAdd(service.Address, a => new AwnNetman(a));
        lock (netman._gate)
        {
            if (netman._down)
            {
                return null;
            }

            var link = new Link(netman, service);
            netman._links.Add(link);
            return link;
        }
    }

    internal void Login(Link link)
    {
        lock (_gate)
        {
            link.LoggedIn = true;
            link.LoginTime = link.LastTx = link.LastReady = DateTime.Now;
            _known[(link.Service.DId, link.Service.DLoc)] = new KnownService(link);
        }
    }

    internal void Logout(Link link)
    {
        lock (_gate)
        {
            link.LoggedIn = false;
        }
    }

    internal void Disconnect(Link link)
    {
        lock (_gate)
        {
            link.LoggedIn = false;
            link.IsOpen = false;
            _links.Remove(link);
        }

        link.Inbox.Writer.TryComplete();
    }

    internal void Send(Link from, IAwnSend send)
    {
        var message = Freeze(send, from);
        List<Link> receivers;
        lock (_gate)
        {
            from.LastTx = DateTime.Now;
            Keep(from, message);
            receivers = _links.Where(l => l != from && l.LoggedIn).ToList();
        }

        foreach (var receiver in receivers)
        {
            receiver.Inbox.Writer.TryWrite(Thaw(message));
        }
    }

    internal void Query(Link from, AwnReferenceId referenceId, string reference, AwnDateTime time, int pos)
    {
        var answers = new List<AwnSend>();
        lock (_gate)
        {
            switch (referenceId)
            {
                case AwnReferenceId.RefConfigActive or AwnReferenceId.RefConfigFull:
                    answers.Add(ConfigAnswer(referenceId));
                    break;
                case AwnReferenceId.RefHeaderN:
                    if (_keys.TryGetValue((from.Service.DId, from.Service.DLoc), out var key))
                    {
                        answers.Add(key);
                    }
                    break;
                case AwnReferenceId.RefSetpoint:
                    answers.AddRange(_setpoints.Values.Where(s =>
                        IsWildcard(reference) || s.Reference.VehicleIdentificationNumber == reference));
                    break;
                case AwnReferenceId.RefOrder or AwnReferenceId.RefVehicleId:
                    answers.AddRange(_results.Where(r => r.Reference.Id == referenceId
                        && (IsWildcard(reference) || (referenceId == AwnReferenceId.RefOrder
                            ? r.Reference.Order == reference && (pos <= 0 || r.Pos == pos)
                            : r.Reference.LicensePlate == reference || r.Reference.VehicleIdentificationNumber == reference))
                        && (time.Time == AwnDateTime.NotUsed.Time || r.Header.Time.Time > time.Time)));
                    break;
            }
        }

        if (answers.Count == 0)
        {
            var none = new AwnSend { Operation = AwnOperation.OprDelete, Pos = 0 };
            none.Reference.SetIdAndReference(referenceId, reference);
            none.Header.Time = time;
            from.Inbox.Writer.TryWrite(none);
            return;
        }

        for (var i = 0; i < answers.Count; i++)
        {
            var answer = Thaw(answers[i]);
            answer.Operation = i == answers.Count - 1 ? AwnOperation.OprEditEnd : AwnOperation.OprUpdate;
            from.Inbox.Writer.TryWrite(answer);
        }
    }

    /// <summary>Keeps what a later query is answered from. Called under the lock.</summary>
    private void Keep(Link from, AwnSend message)
    {
        var isDelete = message.Operation == AwnOperation.OprDelete;
        switch (message.Reference.Id)
        {
            case AwnReferenceId.RefHeaderN:
                var service = (from.Service.DId, from.Service.DLoc);
                if (isDelete)
                {
                    _keys.Remove(service);
                }
                else if (message.Operation is AwnOperation.OprInsert or AwnOperation.OprUpdate)
                {
                    message.Header.Time = new AwnDateTime(DateTime.Now);
                    _keys[service] = message;
                }
                break;
            case AwnReferenceId.RefSetpoint:
                var vin = message.Reference.VehicleIdentificationNumber;
                if (isDelete)
                {
                    _setpoints.Remove(vin);
                }
                else if (message.Operation is AwnOperation.OprInsert or AwnOperation.OprUpdate or AwnOperation.OprEditEnd)
                {
                    _setpoints[vin] = message;
                }
                break;
            case AwnReferenceId.RefOrder or AwnReferenceId.RefVehicleId when message.Data is AwnFile:
                _results.Add(message);
                break;
        }
    }

    /// <summary>The config list as NETMAN answers it: a UTF-16 file, one service per line, comma-separated
    /// columns (Id,Loc,LastLogin,Priority,OutQ,InQ,LastTx,LastReady,"Info",Protocol,-,-,IP),
    /// times as yyyyMMddHHmmss. RefConfigActive lists the logged-in services, RefConfigFull all that
    /// ever logged in.</summary>
    private AwnSend ConfigAnswer(AwnReferenceId referenceId)
    {
        var services = referenceId == AwnReferenceId.RefConfigFull
            ? new Dictionary<(string DId, string DLoc), KnownService>(_known)
            : new Dictionary<(string DId, string DLoc), KnownService>();
        foreach (var link in _links.Where(l => l.LoggedIn))
        {
            services[(link.Service.DId, link.Service.DLoc)] = new KnownService(link);
        }

        var host = _address.Split(':')[0];
        var lines = services.Values.Select(s => string.Join(",", s.DId, s.DLoc, Time(s.LoginTime), s.Priority,
            (int)s.OutQuality, (int)s.InQuality, Time(s.LastTx), Time(s.LastReady),
            "\"" + s.Info.Replace("\"", "\"\"") + "\"", "0300", 0, 0, host));
        var text = string.Join(Environment.NewLine, lines);

        var answer = new AwnSend
        {
            Data = new AwnFile
            {
                FileName = "config.csv",
                Content = Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(text)).ToArray()
            }
        };
        answer.Reference.Id = referenceId;
        answer.Header.Time = new AwnDateTime(DateTime.Now);
        return answer;

        static string Time(DateTime time) => time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
    }

    private static bool IsWildcard(string reference) => reference.All(c => c == '*');

    /// <summary>The copy NETMAN handles: the sender's identity and the time filled in where the header
    /// leaves them empty, a file's bytes read.</summary>
    private static AwnSend Freeze(IAwnSend send, Link from)
    {
        var message = AwnSend.CopyOf(send);
        if (string.IsNullOrEmpty(message.Header.DId))
        {
            message.Header.DId = from.Service.DId;
            message.Header.DLoc = from.Service.DLoc;
        }

        if (message.Header.Time.Time == AwnDateTime.NotUsed.Time)
        {
            message.Header.Time = new AwnDateTime(DateTime.Now);
        }

        if (message.Data is AwnFile file && File.Exists(file.FileName))
        {
            file.Content = File.ReadAllBytes(file.FileName);
        }

        return message;
    }

    /// <summary>The copy one receiver gets; a file becomes a temporary file of its own.</summary>
    private static AwnSend Thaw(AwnSend message)
    {
        var copy = AwnSend.CopyOf(message);
        if (copy.Data is AwnFile { Content: { } content } file)
        {
            var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "AwnCore"));
            file.FileName = Path.Combine(directory.FullName, Guid.NewGuid() + "_" + Path.GetFileName(file.FileName));
            File.WriteAllBytes(file.FileName, content);
            file.Content = null;
        }

        return copy;
    }

    internal sealed class Link
    {
        public Link(AwnNetman netman, AwnAsyncService service)
        {
            Network = netman;
            Service = service;
        }

        public AwnNetman Network { get; }
        public AwnAsyncService Service { get; }
        public Channel<IAwnSend> Inbox { get; } = Channel.CreateUnbounded<IAwnSend>();
        public bool IsOpen { get; set; } = true;
        public bool LoggedIn { get; set; }
        public DateTime LoginTime { get; set; }
        public DateTime LastTx { get; set; }
        public DateTime LastReady { get; set; }
    }

    private sealed class KnownService
    {
        public KnownService(Link link)
        {
            DId = link.Service.DId;
            DLoc = link.Service.DLoc;
            Priority = link.Service.Priority;
            OutQuality = link.Service.DOQuality;
            InQuality = link.Service.DIQuality;
            Info = link.Service.Info;
            LoginTime = link.LoginTime;
            LastTx = link.LastTx;
            LastReady = link.LastReady;
        }

        public string DId { get; }
        public string DLoc { get; }
        public int Priority { get; }
        public AwnDOQuality OutQuality { get; }
        public AwnDIQuality InQuality { get; }
        public string Info { get; }
        public DateTime LoginTime { get; }
        public DateTime LastTx { get; }
        public DateTime LastReady { get; }
    }
}
