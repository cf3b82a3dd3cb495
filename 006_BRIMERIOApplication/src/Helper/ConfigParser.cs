/*
 * Turns CSV text describing services into arrays of response objects through FluentCsv's column
 * mapping. Both parsers read the same first nine columns: id, location, three timestamps and three
 * integers for priority and output and input quality. Only the active-service parser also reads a
 * protocol version and an IP address. The class holds no state, so the calls are independent.
 */
using FluentCsv;
using BRIMERIO.Application.Extensions;
using BRIMERIO.PublicModels.Response;

namespace BRIMERIO.Application.Helper;

public class ConfigParser
{
    /// <summary>
    /// Columns 10 and 11 are not mapped, so any data in them is dropped, while IPAddress is taken
    /// from column 12.
    /// </summary>
    public ActiveServiceResponse[] ParseActiveConfigIntoList(string lines)
    {
        // Text fields are trimmed. The three timestamp columns are parsed as DateTime first and
        // then passed through FromCyletorTime before they are stored.
        var result = FluentReader.Read.Csv.FromString(lines).ThatReturns.ArrayOf<ActiveServiceResponse>()
            .Put.Column(0).InThisWay(s => s.Trim()).Into(s => s.ServiceId)
            .Put.Column(1).InThisWay(s => s.Trim()).Into(s => s.ServiceLocation)
            .Put.Column(2).As<DateTime>().InThisWay(d => d.FromCyletorTime()).Into(s => s.LastLoginTime)
            .Put.Column(3).As<int>().Into(s => s.Priority)
            .Put.Column(4).As<int>().Into(s => s.OutputQuality)
            .Put.Column(5).As<int>().Into(s => s.InputQuality)
            .Put.Column(6).As<DateTime>().InThisWay(d => d.FromCyletorTime()).Into(s => s.TimeOfLastTransmission)
            .Put.Column(7).As<DateTime>().InThisWay(d => d.FromCyletorTime()).Into(s => s.TimeOfLastReady)
            .Put.Column(8).InThisWay(s => s.Trim()).Into(s => s.ServiceInformation)
            .Put.Column(9).InThisWay(s => s.Trim()).Into(s => s.ProtocolVersion)
            .Put.Column(12).InThisWay(s => s.Trim()).Into(s => s.IPAddress)
            .GetAll();

        // Only ResultSet is returned; the result's other members are not read, so nothing they
        // hold about lines that failed to convert reaches the caller.
        return result.ResultSet;
    }

    public KnownServiceResponse[] ParseKnownConfigIntoList(string lines)
    {
        // Columns 0 to 8 get the same trimming and FromCyletorTime conversion as in
        // ParseActiveConfigIntoList. No column past 8 is read, so this text supplies no protocol
        // version or IP address.
        var result = FluentReader.Read.Csv.FromString(lines).ThatReturns.ArrayOf<KnownServiceResponse>()
            .Put.Column(0).InThisWay(s => s.Trim()).Into(s => s.ServiceId)
            .Put.Column(1).InThisWay(s => s.Trim()).Into(s => s.ServiceLocation)
            .Put.Column(2).As<DateTime>().InThisWay(d => d.FromCyletorTime()).Into(s => s.LastLoginTime)
            .Put.Column(3).As<int>().Into(s => s.Priority)
            .Put.Column(4).As<int>().Into(s => s.OutputQuality)
            .Put.Column(5).As<int>().Into(s => s.InputQuality)
            .Put.Column(6).As<DateTime>().InThisWay(d => d.FromCyletorTime()).Into(s => s.TimeOfLastTransmission)
            .Put.Column(7).As<DateTime>().InThisWay(d => d.FromCyletorTime()).Into(s => s.TimeOfLastReady)
            .Put.Column(8).InThisWay(s => s.Trim()).Into(s => s.ServiceInformation)
            .GetAll();

        return result.ResultSet;
    }
}
