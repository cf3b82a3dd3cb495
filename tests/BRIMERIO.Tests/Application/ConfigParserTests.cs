using System.Text;
using BRIMERIO.Application.Helper;
using Xunit;

namespace BRIMERIO.Tests.Application;

public class ConfigParserTests
{
    // The NETMAN service list: a UTF-16 text, one service per line, fixed columns.
    private static readonly string Csv = Encoding.Unicode.GetString(Encoding.Unicode.GetBytes(
        "AWNDX, NGID___DMS ,20240131235959,1,2,3,20240201000000,20240201000100,\"Dms, main\",V2,,,127.0.0.1\r\n" +
        "AWNEQ,LOC2,not-a-time,1,2,3,20240201000000,20240201000100,EQ,V2,,,127.0.0.2\r\n" +
        "AWNLP,LOC3,20240131235959,4,5,6,20240201000000,20240201000100,LPR,V1,,,127.0.0.3\r\n"));

    [Fact]
    public void Active_list_keeps_the_rows_that_parse()
    {
        var services = new ConfigParser().ParseActiveConfigIntoList(Csv);

        Assert.Equal(["AWNDX", "AWNLP"], services.Select(s => s.ServiceId));
        var first = services[0];
        Assert.Equal(("NGID___DMS", "Dms, main", "127.0.0.1"), (first.ServiceLocation, first.ServiceInformation, first.IPAddress));
        Assert.Equal(new DateTime(2024, 1, 31, 23, 59, 59), first.LastLoginTime);
        Assert.Equal((4, 5, 6), (services[1].Priority, services[1].OutputQuality, services[1].InputQuality));
    }
}
