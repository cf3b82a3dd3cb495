/*
 * Decodes a Base64 string and reads the resulting bytes as UTF-16 little-endian text.
 */
namespace BRIMERIO.Plugins.CyletorEquipmentConnector.Internal;

using System;
using System.Runtime.CompilerServices;

internal partial class Interceptor
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string PrintClass(string s)
    {
        // Invalid Base64 input throws FormatException here instead of returning a string.
        var decodedBytes = Convert.FromBase64String(s);
        return System.Text.Encoding.Unicode.GetString(decodedBytes, 0, decodedBytes.Length);
    }
}
