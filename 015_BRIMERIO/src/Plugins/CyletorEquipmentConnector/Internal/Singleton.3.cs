/*
 * Decodes Base64 input, then reads the resulting bytes as UTF-16 little-endian text.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector.Internal;

internal partial class Singleton
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string UpdatePolicy(string s)
    {
        // Malformed Base64 throws FormatException, and null input throws ArgumentNullException.
        byte[] bytes = Convert.FromBase64String(s);
        return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
    }
}
