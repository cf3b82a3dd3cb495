/*
 * String helpers that parse a fixed-layout timestamp and decode Base64 text.
 */
using System.Globalization;
using System.Text;

namespace BRIMERIO.Application.Extensions;

public static class StringExtension
{
    /// <summary>
    /// Needs exactly fourteen digits, year through second; any other layout throws FormatException.
    /// </summary>
    public static DateTime FromCyletorTime(this string cyletorTime) =>
        DateTime.ParseExact(cyletorTime, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
    
    /// <summary>
    /// Base64 to bytes, then bytes read as UTF-8.
    /// </summary>
    public static string FromUnknown(this string unknown)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(unknown));
    }
}
