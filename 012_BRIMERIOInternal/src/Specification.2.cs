/*
 * Decodes a Base64 string to bytes and reads them as UTF-16 little-endian text.
 */
using System;
using System.Text;

namespace BRIMERIO.Internal
{
    internal partial class Specification
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string PostSingleton(string encoded)
        {
            // Malformed Base64 throws FormatException; null throws ArgumentNullException.
            var bytes = Convert.FromBase64String(encoded);
            return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }
    }
}
