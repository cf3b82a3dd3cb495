/*
 * Turns a Base64 string back into text by reading its bytes as UTF-16 little-endian characters.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace BRIMERIO.Internal
{
    internal partial class Token
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string LogoutTag(string s)
        {
            // Input that is not valid Base64 throws FormatException; an odd byte count leaves a
            // trailing partial character.
            var sa = Convert.FromBase64String(s);
            return Encoding.Unicode.GetString(sa, 0, sa.Length);
        }
    }
}
