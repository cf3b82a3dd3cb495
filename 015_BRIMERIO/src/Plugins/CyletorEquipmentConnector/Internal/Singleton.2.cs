/*
 * Recovers strings by integer offset, from two sources. On first use it turns an embedded manifest
 * resource into an in-memory table (_Facade) by an optional block-cipher pass and a word-wise XOR
 * keystream, and records the module's base address. For each requested offset, it reads a stored
 * displacement from that table, fetches a length-prefixed byte run at base plus displacement
 * through the handle in interceptor, and decodes it as UTF-16. Results are cached in _Info through
 * the slot index kept in _Role, so each offset is fetched only once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace BRIMERIO.Plugins.CyletorEquipmentConnector.Internal
{
    internal partial class Singleton
    {
        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static String OrderPolicy(Int32 s)
        {
            // An empty _Facade marks the first call, so the resource load, key setup and
            // base-address capture happen once, and later calls skip to the lookup.
            if (_Facade.Length == 0)
            {
                var assembly = typeof(Singleton).Assembly;
                var reader = new BinaryReader(assembly.GetManifestResourceStream("8ba6c8cb-0890-4687-80b7-f3bc9afcab14"));
                reader.BaseStream.Position = 0L;
                var policyData = reader.ReadBytes((Int32)reader.BaseStream.Length);

                var key = new byte[32];
                var iv = new byte[16];

                // The iv takes the first eight public key token bytes at odd positions 1, 3, …,
                // 15. With an empty or absent token, iv keeps its initial bytes.
                var token = assembly.GetName().GetPublicKeyToken();
                if (token != null && token.Length != 0)
                {
                    for (var i = 0; i < 8; i++)
                    {
                        iv[i * 2 + 1] = token[i];
                    }
                }

                // Only key's first 16 bytes are XORed with iv, since the loop runs over iv.Length.
                // The other 16 keep their initial value.
                for (var i = 0; i < iv.Length; i++)
                {
                    key[i] = (byte)(key[i] ^ iv[i]);
                }

                // The cipher pass runs only when the caller passes -1. Its output then replaces
                // the raw resource bytes as the input to the keystream pass.
                if (s == -1)
                {
                    var algorithm = InitPolicy();
                    algorithm.Mode = CipherMode.CBC;
                    var decryptor = algorithm.CreateDecryptor(key, iv);
                    var output = new MemoryStream();
                    var cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                    cryptoStream.Write(policyData, 0, policyData.Length);
                    cryptoStream.FlushFinalBlock();
                    _Facade = output.ToArray();
                    if (_Facade.Length != 0)
                    {
                        _Info = new String[_Facade.Length / 4 + 1];
                        _Role = new Int32[_Facade.Length / 4 + 1];
                    }
                    output.Close();
                    cryptoStream.Close();
                    reader.Close();
                    policyData = _Facade;
                }

                // The data is handled as little-endian 32-bit words. A trailing 1–3 bytes form one
                // extra short block, so an 11-byte input gives blockCount 3 with remainder 3.
                var remainder = policyData.Length % 4;
                var blockCount = policyData.Length / 4;
                var result = new byte[policyData.Length];
                var keyWords = key.Length / 4;
                var state = 0u;

                if (remainder > 0)
                {
                    blockCount++;
                }

                for (var block = 0; block < blockCount; block++)
                {
                    // Key words cycle every keyWords (8) blocks, so block 9 reuses key bytes 4–7.
                    var keyOffset = block % keyWords * 4;
                    var offset = block * 4;
                    var keyWord = (UInt32)key[keyOffset + 3] << 24 | (UInt32)key[keyOffset + 2] << 16 | (UInt32)key[keyOffset + 1] << 8 | key[keyOffset];

                    if (block == blockCount - 1 && remainder > 0)
                    {
                        var partial = 0u;
                        // The tail is built from the last byte backward. With remainder 3 and
                        // length 11, partial = b[10]<<16 | b[9]<<8 | b[8], the same layout a full
                        // little-endian word would have.
                        for (var i = 0; i < remainder; i++)
                        {
                            if (i > 0)
                            {
                                partial <<= 8;
                            }
                            partial |= policyData[policyData.Length - (1 + i)];
                        }

                        // State carries across blocks. Each block's keystream word depends on
                        // every earlier key word, so blocks must be processed in order.
                        state += keyWord;
                        state += Mix(state);

                        var value = state ^ partial;
                        var mask = 255u;
                        var shift = 0;
                        for (var i = 0; i < remainder; i++)
                        {
                            if (i > 0)
                            {
                                mask <<= 8;
                                shift += 8;
                            }
                            result[offset + i] = (byte)((value & mask) >> shift);
                        }
                    }
                    else
                    {
                        var word = (UInt32)policyData[offset + 3] << 24 | (UInt32)policyData[offset + 2] << 16 | (UInt32)policyData[offset + 1] << 8 | policyData[offset];

                        state += keyWord;
                        state += Mix(state);

                        var value = state ^ word;
                        result[offset] = (byte)(value & 255u);
                        result[offset + 1] = (byte)((value & 65280u) >> 8);
                        result[offset + 2] = (byte)((value & 16711680u) >> 16);
                        result[offset + 3] = (byte)((value & 4278190080u) >> 24);
                    }
                }

                _Facade = result;
                if (_Facade.Length != 0)
                {
                    _Info = new String[_Facade.Length / 4 + 1];
                    _Role = new Int32[_Facade.Length / 4 + 1];
                }

                // The module's base address is kept as both a 32-bit value (_Candidate, on 32-bit
                // processes only) and a 64-bit value (decorator). Later address sums pick one by
                // IntPtr.Size.
                var instance = Marshal.GetHINSTANCE(assembly.GetModules()[0]);
                if (IntPtr.Size == 4)
                {
                    _Candidate = instance.ToInt32();
                }
                decorator = instance.ToInt64();
            }

            // Offsets map to cache slots by s / 4. A positive _Role entry is the _Info slot of an
            // already decoded string.
            var index = s / 4;
            if (_Role[index] > 0)
            {
                return ((String[])_Info)[_Role[index]];
            }

            // The four bytes at offset s are a displacement from the module base, not the text
            // itself.
            var policyLength = BitConverter.ToInt32(_Facade, s);

            // The handle is created once for the current process id and reused on later calls.
            if (interceptor == IntPtr.Zero)
            {
                interceptor = ResetPolicy(16u, 1, (UInt32)Process.GetCurrentProcess().Id);
            }

            var sizeData = new byte[4];
            var sizeAddress = IntPtr.Size == 4 ? new IntPtr(_Candidate + policyLength) : new IntPtr(decorator + policyLength);
            // The first read is expected to fill sizeData with the byte count stored just before
            // the data. The second read then fetches that many bytes starting 4 bytes further on.
            CalculatePolicy(interceptor, sizeAddress, sizeData, 4u, out creator);

            var size = BitConverter.ToInt32(sizeData, 0);
            var encoded = new byte[size];
            var dataAddress = IntPtr.Size == 4 ? new IntPtr(_Candidate + policyLength + 4) : new IntPtr(decorator + policyLength + 4L);
            CalculatePolicy(interceptor, dataAddress, encoded, Convert.ToUInt32(size), out creator);

            var decoded = ResolvePolicy(encoded);
            var text = Encoding.Unicode.GetString(decoded, 0, decoded.Length);

            // The new string goes into the next free _Info slot, m_Filter. That slot number is
            // stored under this offset's index so the next call returns it directly.
            _Role[index] = m_Filter;
            ((String[])_Info)[m_Filter] = text;
            m_Filter++;

            return text;

            // Every local but value starts from fixed constants, so Mix depends only on its
            // argument. e ends the same on every call because 1u / f is integer division with f
            // above 1, which yields 0.
            static UInt32 Mix(UInt32 value)
            {
                var a = 427721307u;
                var b = 1949335520u;
                var c = 342383940u;
                var d = 1622051561u;
                var e = 801913161u;

                a ^= c;
                b -= a;
                d = 33145865u * (d & 127u) + (d >> 7);
                a = 32655812u * (a & 127u) - (a >> 7);
                a = 69481u * a + d;

                var f = (UInt32)(1.83968418e+09 / e + e);
                e = (UInt32)(1u / f + 2.011716141e+09);

                value ^= value >> 17;
                value += b;
                value ^= value << 15;
                value += c;
                value ^= value >> 5;
                value += e;

                return (((a << 18) + a) ^ c) + value;
            }
        }

        #endregion
    }
}
