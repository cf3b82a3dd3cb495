// Stand-in for the NETMAN client SDK (AxoNet.AwnCore): a NETMAN time stamp, written from its callers.

namespace AxoNet.AwnCore;

public readonly struct AwnDateTime
{
    public AwnDateTime(DateTime time)
    {
        Time = time;
    }

    public static AwnDateTime NotUsed => new(DateTime.MinValue);

    public DateTime Time { get; }

    public static explicit operator DateTime(AwnDateTime time) => time.Time;

    public override string ToString() => Time.ToString("O");
}
