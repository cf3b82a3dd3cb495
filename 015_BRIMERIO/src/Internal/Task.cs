using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace BRIMERIO.Internal
{
    internal partial class Task
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string CheckBridge(string value)
        {
            // Throws FormatException on malformed Base64; null input throws ArgumentNullException,
            // and empty input yields an empty string.
            var encodedBytes = Convert.FromBase64String(value);
            // Decodes as UTF-16 little-endian, so an odd byte count leaves a trailing byte that
            // becomes a replacement character.
            var decodedString = Encoding.Unicode.GetString(encodedBytes, 0, encodedBytes.Length);
            return decodedString;
        }
    }
}
