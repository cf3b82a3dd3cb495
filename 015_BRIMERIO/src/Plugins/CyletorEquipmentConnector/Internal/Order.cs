using System.Runtime.CompilerServices;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector.Internal;

internal partial class Order
{
    /// <summary>
    /// Декодирование символьной строки из Base64
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string CreateRegistry(string encoded)
    {
        // Throws FormatException when the input is not valid Base64; a null input throws
        // ArgumentNullException, and empty input yields an empty array.
        byte[] bytes = Convert.FromBase64String(encoded);     // Перекодирование из строки Base64 в массив байт
        // Encoding.Unicode is little-endian UTF-16, so each character takes two bytes and an odd
        // trailing byte becomes U+FFFD.
        return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length); // Возвращаемое значение - строка символов
    }
}
