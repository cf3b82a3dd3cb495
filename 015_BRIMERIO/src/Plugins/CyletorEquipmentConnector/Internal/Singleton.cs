/*
 * Decodes an embedded resource once into the shared buffer _Attr, then returns length-prefixed
 * UTF-16 strings from it by byte offset. On the first call it reads the whole manifest resource
 * and builds a key and IV from the assembly's public key token. When s is -1 it also runs the
 * cipher from InitPolicy. It then XORs the bytes with a running keystream, one 32-bit word at a
 * time. Later calls skip straight to the lookup, so all callers share one decoded table.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector.Internal;

internal partial class Singleton
{
    /// <summary>
    /// s is the offset of a 4-byte length followed by the string bytes; -1 also selects the cipher
    /// pass during the first fill.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string CollectPolicy(int s)
    {
        // An empty buffer marks the table as not yet decoded.
        if (_Attr.Length == 0)
        {
            BinaryReader reader = new BinaryReader(typeof(Singleton).Assembly.GetManifestResourceStream("8ba6c8cb-0890-4687-80b7-f3bc9afcab14"));
            reader.BaseStream.Position = 0L;
            byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);

            byte[] key = new byte[32];
            byte[] iv = new byte[16];

            // Token bytes go to the odd IV positions 1, 3, …, 15, and the even positions stay
            // zero.
            byte[] token = typeof(Singleton).Assembly.GetName().GetPublicKeyToken();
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

            // The loop covers only the 16 IV bytes, so only the first half of the 32-byte key
            // takes the IV values.
            for (int i = 0; i < iv.Length; i++)
            {
                key[i] = (byte)(key[i] ^ iv[i]);
            }

            // The cipher output replaces data, so the keystream step below works on the decrypted
            // bytes.
            if (s == -1)
            {
                SymmetricAlgorithm algorithm = InitPolicy();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform transform = algorithm.CreateDecryptor(key, iv);
                MemoryStream memory = new MemoryStream();
                CryptoStream crypto = new CryptoStream(memory, transform, CryptoStreamMode.Write);
                crypto.Write(data, 0, data.Length);
                // The final block and padding must be flushed before ToArray reads the memory
                // stream.
                crypto.FlushFinalBlock();
                _Attr = memory.ToArray();
                memory.Close();
                crypto.Close();
                reader.Close();
                data = _Attr;
            }

            // Data is handled as little-endian 4-byte words, and any 1–3 trailing bytes form one
            // extra partial block; 10 bytes gives 2 full blocks plus 1 partial block with
            // remainder 2.
            int remainder = data.Length % 4;
            int blocks = data.Length / 4;
            byte[] output = new byte[data.Length];
            int keyWords = key.Length / 4;
            uint state = 0u;
            uint word = 0u;

            if (remainder > 0)
            {
                blocks++;
            }

            for (int block = 0; block < blocks; block++)
            {
                // The key-word index cycles over 8 words, so block 8 reuses key word 0.
                int keyIndex = (block % keyWords) * 4;
                int offset = block * 4;
                uint keyWord = (uint)key[keyIndex + 3] << 24 | (uint)key[keyIndex + 2] << 16 | (uint)key[keyIndex + 1] << 8 | key[keyIndex];
                bool partial = block == blocks - 1 && remainder > 0;

                // The state carries over between blocks, so every block depends on all earlier
                // ones and blocks must be handled in order.
                state += keyWord;
                if (partial)
                {
                    word = 0u;
                    for (int j = 0; j < remainder; j++)
                    {
                        if (j > 0)
                        {
                            word <<= 8;
                        }
                        // With remainder 2, data[len-1] lands in bits 8–15 and data[len-2] in bits
                        // 0–7.
                        word |= data[data.Length - (1 + j)];
                    }
                }
                else
                {
                    word = (uint)data[offset + 3] << 24 | (uint)data[offset + 2] << 16 | (uint)data[offset + 1] << 8 | data[offset];
                }

                // These constants and the values derived from them do not change per block, so
                // only the state varies.
                uint first = 427721307u;
                uint second = 1949335520u;
                uint third = 342383940u;
                uint fourth = 1622051561u;
                uint mixed = state;
                first ^= third;
                second -= first;
                fourth = 33145865u * (fourth & 127u) + (fourth >> 7);
                first = 32655812u * (first & 127u) - (first >> 7);
                first = 69481u * first + fourth;
                uint divisor = (uint)(1.83968418e+09 / 801913161u + 801913161u);
                uint fifth = (uint)(1u / divisor + 2.011716141e+09);
                mixed ^= mixed >> 17;
                mixed += second;
                mixed ^= mixed << 15;
                mixed += third;
                mixed ^= mixed >> 5;
                mixed += fifth;
                mixed = ((first << 18) + first ^ third) + mixed;
                state += mixed;

                uint value = state ^ word;
                if (partial)
                {
                    uint mask = 255u;
                    int shift = 0;
                    for (int j = 0; j < remainder; j++)
                    {
                        if (j > 0)
                        {
                            mask <<= 8;
                            shift += 8;
                        }
                        // The low byte goes to the lowest offset, so each trailing byte returns to
                        // its own position.
                        output[offset + j] = (byte)((value & mask) >> shift);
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

            _Attr = output;
        }

        // Example: at s = 0 with a stored length of 6, bytes 4–9 become three UTF-16 characters.
        int length = BitConverter.ToInt32(_Attr, s);
        try
        {
            byte[] text = new byte[length];
            Array.Copy(_Attr, s + 4, text, 0, length);
            return Encoding.Unicode.GetString(text, 0, text.Length);
        }
        catch
        {
            // A negative length or one running past the buffer's end produces an empty string
            // instead of an exception.
            return "";
        }
    }
}
