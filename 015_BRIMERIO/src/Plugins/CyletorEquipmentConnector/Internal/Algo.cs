/*
 * Decodes a Base64 string into text by reading the decoded bytes as UTF-16 little-endian.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector.Internal;

internal partial class Algo
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string UpdateContext(string encoded)
    {
        // Input that is not valid Base64 throws FormatException.
        var bytes = Convert.FromBase64String(encoded);
        return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
    }
}
