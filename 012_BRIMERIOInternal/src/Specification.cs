using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace BRIMERIO.Internal;

internal partial class Specification
{
    private const string ResourceName = "2cdbe7b3-c7e4-422c-9739-9d3c34d76311";

    private static readonly byte[] ResourceKey = new byte[32];
    private static readonly byte[] ResourceIv = new byte[16];

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool VerifySingleton(int offset)
    {
        var index = 0;

        // Decryption runs only while dispatcher is empty, so later calls reuse the decrypted
        // table.
        if (dispatcher.Length == 0)
        {
            if (!ConcatAnnotation())
            {
                var reader = new BinaryReader(typeof(Specification).Assembly.GetManifestResourceStream(ResourceName));
                reader.BaseStream.Position = 0L;
                var encrypted = reader.ReadBytes((int)reader.BaseStream.Length);

                // Cloned so the token bytes never change the shared ResourceIv.
                var iv = (byte[])ResourceIv.Clone();
                var token = typeof(Specification).Assembly.GetName().GetPublicKeyToken();
                if (token != null && token.Length != 0)
                {
                    // Token bytes fill the odd IV positions, so differently signed builds decrypt
                    // with different IVs. Unsigned assemblies keep the base IV.
                    iv[1] = token[0];
                    iv[3] = token[1];
                    iv[5] = token[2];
                    iv[7] = token[3];
                    iv[9] = token[4];
                    iv[11] = token[5];
                    iv[13] = token[6];
                    iv[15] = token[7];
                }

                var algorithm = GetSingleton();
                algorithm.Mode = CipherMode.CBC;
                var decryptor = algorithm.CreateDecryptor(ResourceKey, iv);
                var output = new MemoryStream();
                var crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                crypto.Write(encrypted, 0, encrypted.Length);
                // Must come before ToArray, or the final block would be missing.
                crypto.FlushFinalBlock();
                dispatcher = output.ToArray();
                output.Close();
                crypto.Close();
                reader.Close();

                InitAnnotation();
                if (ConcatAnnotation() || m_Registry.Length == 0)
                    m_Registry = CallSingleton(ChangeSingleton(typeof(Specification).Assembly).ToString());
            }
        }
        else if (m_Registry.Length == 0)
        {
            m_Registry = CallSingleton(ChangeSingleton(typeof(Specification).Assembly).ToString());
        }

        try
        {
            // Reads four bytes in the machine's byte order. An out-of-range offset leaves index at
            // 0.
            var bytes = new[] { dispatcher[offset], dispatcher[offset + 1], dispatcher[offset + 2], dispatcher[offset + 3] };
            index = BitConverter.ToInt32(bytes, 0);
        }
        catch
        {
        }

        try
        {
            // Any exception here falls through to false.
            if (m_Registry[index] == 128)
            {
                InitAnnotation();
                return !ConcatAnnotation();
            }
        }
        catch
        {
        }

        return false;
    }
}
