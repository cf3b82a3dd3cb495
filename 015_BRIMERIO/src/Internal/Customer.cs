using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace BRIMERIO.Internal;

internal partial class Customer
{
    /// <summary>
    /// NoInlining keeps the JIT from folding this method into its callers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string SortThread(int s)
    {
        // An empty m_Resolver means the table is not decoded yet. The result is cached in
        // m_Resolver, so later calls go straight to the lookup.
        if (m_Resolver.Length == 0)
        {
            var reader = new BinaryReader(typeof(Customer).Assembly.GetManifestResourceStream("ad540384-2acc-474d-86f0-c0e9315c252c"));
            reader.BaseStream.Position = 0L;
            var data = reader.ReadBytes((int)reader.BaseStream.Length);

            var key = new byte[32]; // placeholder key material
            var iv = new byte[16]; // placeholder key material

            // The public key token bytes fill the odd positions of the IV. If the assembly has no
            // token, the IV stays all zero, so the decoded result depends on how the assembly is
            // signed.
            var token = typeof(Customer).Assembly.GetName().GetPublicKeyToken();
            if (token != null && token.Length != 0)
            {
                iv[1] = token[0];
                iv[3] = token[1];
                iv[5] = token[2];
                iv[7] = token[3];
                iv[9] = token[4];
                iv[11] = token[5];
                iv[13] = token[6];
                iv[15] = token[7];
            }

            // The loop runs over the IV length, so only the first 16 key bytes are combined with
            // the IV. Bytes 16 to 31 keep their initial values.
            for (int i = 0; i < iv.Length; i++)
            {
                key[i] = (byte)(key[i] ^ iv[i]);
            }

            // The CBC pass runs only when s is -1. Its output then replaces data as the input to
            // the word pass below.
            if (s == -1)
            {
                var algorithm = ComputeThread();
                algorithm.Mode = CipherMode.CBC;
                var decryptor = algorithm.CreateDecryptor(key, iv);
                var ms = new MemoryStream();
                var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);
                cs.Write(data, 0, data.Length);
                cs.FlushFinalBlock();
                m_Resolver = ms.ToArray();
                ms.Close();
                cs.Close();
                reader.Close();
                data = m_Resolver;
            }

            // The data is handled as 4-byte words, with the remainder as one short final block.
            // For example, 10 bytes give tail 2 and blocks 2, then 3.
            int tail = data.Length % 4;
            int blocks = data.Length / 4;
            var output = new byte[data.Length];
            // A 32-byte key gives 8 words, so key words repeat every 8 blocks.
            int keyWords = key.Length / 4;
            uint state = 0u;
            if (tail > 0)
            {
                blocks++;
            }

            for (int block = 0; block < blocks; block++)
            {
                int keyOffset = (block % keyWords) * 4;
                int offset = block * 4;
                uint keyWord = (uint)key[keyOffset + 3] << 24 | (uint)key[keyOffset + 2] << 16 | (uint)key[keyOffset + 1] << 8 | key[keyOffset];
                uint mask = 255u;
                int shift = 0;
                bool partial = block == blocks - 1 && tail > 0;
                uint dataWord = 0u;

                // state carries over between blocks, so each block depends on every earlier key
                // word. Blocks must be processed in order.
                state += keyWord;
                if (partial)
                {
                    for (int i = 0; i < tail; i++)
                    {
                        if (i > 0)
                        {
                            dataWord <<= 8;
                        }
                        // The short block is read from the end of the data backwards, so the last
                        // data byte becomes the lowest byte of dataWord.
                        dataWord |= data[data.Length - (1 + i)];
                    }
                }
                else
                {
                    dataWord = (uint)data[offset + 3] << 24 | (uint)data[offset + 2] << 16 | (uint)data[offset + 1] << 8 | data[offset];
                }

                // These constants are reset on every block, so mixed depends only on the previous
                // state.
                uint previous = state;
                uint factorA = 1925048420u;
                uint factorB = 53247663u;
                uint factorC = 1671796788u;
                uint mixed = previous;
                uint divisor = 1615384229u;
                factorA ^= factorC;
                uint factorD = 1622051561u - factorC + factorC;
                factorB -= factorA;
                factorD = 33145865u * (factorD & 127u) + (factorD >> 7);
                factorA = 32655812u * (factorA & 127u) - (factorA >> 7);
                factorA = 69481u * factorA + factorD;
                if (divisor == 0u)
                {
                    divisor--;
                }
                uint quotient = (uint)(1.83968418e+09 / divisor + divisor);
                if (quotient == 0u)
                {
                    quotient--;
                }
                divisor = (uint)(1u / quotient + 2.011716141e+09);
                mixed ^= mixed >> 17;
                mixed += factorB;
                mixed ^= mixed << 15;
                mixed += factorC;
                mixed ^= mixed >> 5;
                mixed += divisor;
                mixed = ((factorA << 18) + factorA ^ factorC) + mixed;
                state = previous + mixed;

                uint value = state ^ dataWord;
                if (partial)
                {
                    for (int i = 0; i < tail; i++)
                    {
                        if (i > 0)
                        {
                            mask <<= 8;
                            shift += 8;
                        }
                        // Unlike the read, the short block is written forward starting at offset.
                        output[offset + i] = (byte)((value & mask) >> shift);
                    }
                }
                else
                {
                    output[offset] = (byte)(value & 255u);
                    output[offset + 1] = (byte)((value & 65280u) >> 8);
                    output[offset + 2] = (byte)((value & 16711680u) >> 16);
                    output[offset + 3] = (byte)((value & 4278190080u) >> 24);
                }
            }

            m_Resolver = output;
        }

        // Each entry at offset s is a 4-byte little-endian byte count followed by UTF-16 text. For
        // example, a count of 6 gives 3 characters.
        var num = BitConverter.ToInt32(m_Resolver, s);
        try
        {
            var newArray = new byte[num];
            Array.Copy(m_Resolver, s + 4, newArray, 0, num);
            return System.Text.Encoding.Unicode.GetString(newArray, 0, newArray.Length);
        }
        catch
        {
            // A negative count or a range past the end of the table yields an empty string.
            return string.Empty;
        }
    }
}
