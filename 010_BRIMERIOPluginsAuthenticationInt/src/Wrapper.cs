using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace BRIMERIO.Plugins.Authentication.Internal
{
  internal partial class Wrapper
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool DisablePage(int r)
    {
      int index = 0;

      PrintDecorator();
      if (DeleteDecorator() || _Service.Length == 0)
      {
        Assembly assembly = typeof(Wrapper).Assembly;
        BinaryReader reader = new BinaryReader(assembly.GetManifestResourceStream("40ac0554-ae0c-4b12-86bd-f5514f33aae0"));
        reader.BaseStream.Position = 0L;
        byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);

        byte[] key = new byte[32];
        byte[] iv = new byte[16];

        byte[] token = assembly.GetName().GetPublicKeyToken();
        if (token != null && token.Length != 0)
        {
          // Token bytes fill only the odd IV positions, so the IV depends on the signing key; an
          // unsigned assembly leaves the IV as allocated.
          iv[1] = token[0];
          iv[3] = token[1];
          iv[5] = token[2];
          iv[7] = token[3];
          iv[9] = token[4];
          iv[11] = token[5];
          iv[13] = token[6];
          iv[15] = token[7];
        }

        SymmetricAlgorithm algorithm = RatePage();
        algorithm.Mode = CipherMode.CBC;
        ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
        MemoryStream output = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
        cryptoStream.Write(data, 0, data.Length);
        // Flushing the final block is required before ToArray, or the last block and its padding
        // would be missing from the output.
        cryptoStream.FlushFinalBlock();
        _Service = output.ToArray();
        output.Close();
        cryptoStream.Close();
        reader.Close();
      }

      if (m_List.Length == 0)
      {
        m_List = IncludePage(DeletePage(typeof(Wrapper).Assembly).ToString());
      }

      try
      {
        // Four bytes at offset r give the entry number in platform byte order; if r is out of
        // range, index stays 0.
        byte[] bytes = new byte[] { _Service[r], _Service[r + 1], _Service[r + 2], _Service[r + 3] };
        index = BitConverter.ToInt32(bytes, 0);
      }
      catch
      {
      }

      try
      {
        // An index outside m_List is caught, and the method returns false.
        if (m_List[index] == 128)
        {
          return !DeleteDecorator();
        }
      }
      catch
      {
      }
      return false;
    }
  }
}
