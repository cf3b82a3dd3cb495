/*
 * Turns a Base64 string back into text by reading its decoded bytes as UTF-16 little-endian
 * characters.
 */
namespace BRIMERIO.Plugins.Authentication.Internal
{
    internal class Wrapper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string VisitPage(string r)
        {
            // Malformed Base64 input throws FormatException.
            byte[] s = System.Convert.FromBase64String(r);
            return System.Text.Encoding.Unicode.GetString(s, 0, s.Length);
        }
    }
}
