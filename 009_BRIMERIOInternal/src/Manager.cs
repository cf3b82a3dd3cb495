using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace BRIMERIO.Internal;

internal partial class Manager
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ConcatProperty(string i)
    {
        // Throws FormatException when the text is not valid Base64.
        byte[] b = Convert.FromBase64String(i);
        // Bytes decode as UTF-16 little-endian, two per character.
        return Encoding.Unicode.GetString(b, 0, b.Length);
    }
}
