using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace BRIMERIO.Internal
{
	internal partial class Parameter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ConnectCallback(int s)
		{
			// An empty cache means the table hasn't been decoded yet. After the first call every
			// lookup reuses the result.
			if (worker.Length == 0)
			{
				BinaryReader reader = new BinaryReader(typeof(Parameter).Assembly.GetManifestResourceStream("ed94495f-4f22-496f-bb50-80f6dc06da13"));
				reader.BaseStream.Position = 0L;
				byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);

				byte[] key = new byte[32]; // KEY_PLACEHOLDER
				byte[] iv = new byte[16]; // IV_PLACEHOLDER

				byte[] token = typeof(Parameter).Assembly.GetName().GetPublicKeyToken();
				if (token != null && token.Length != 0)
				{
					for (int i = 0; i < 8; i++)
					{
						// The signing token fills the odd IV positions 1, 3, …, 15. This assumes a
						// token of at least 8 bytes, so an assembly signed with a different key
						// decodes differently.
						iv[i * 2 + 1] = token[i];
					}
				}

				// This covers only the IV's 16 bytes, so the first 16 of the 32 key bytes take the
				// IV and the rest stay as declared.
				for (int i = 0; i < iv.Length; i++)
				{
					key[i] = (byte)(key[i] ^ iv[i]);
				}

				// The block-cipher stage runs only when s is -1. Any other s sends the raw
				// resource bytes straight to the keystream stage.
				if (s == -1)
				{
					SymmetricAlgorithm algorithm = InitCallback();
					algorithm.Mode = CipherMode.CBC;
					ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
					MemoryStream output = new MemoryStream();
					CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
					cryptoStream.Write(data, 0, data.Length);
					cryptoStream.FlushFinalBlock();
					worker = output.ToArray();
					output.Close();
					cryptoStream.Close();
					reader.Close();
					data = worker;
				}

				// For a 10-byte input there are 2 full words plus remainder 2, so 3 blocks.
				int remainder = data.Length % 4;
				int blockCount = data.Length / 4;
				byte[] result = new byte[data.Length];
				int keyWords = key.Length / 4;
				uint state = 0u;
				if (remainder > 0)
				{
					blockCount++;
				}

				for (int block = 0; block < blockCount; block++)
				{
					// With 8 key words, block 9 reuses key word 1.
					int keyOffset = block % keyWords * 4;
					int offset = block * 4;
					uint keyWord = (uint)key[keyOffset + 3] << 24 | (uint)key[keyOffset + 2] << 16 | (uint)key[keyOffset + 1] << 8 | key[keyOffset];
					bool lastPartial = block == blockCount - 1 && remainder > 0;

					state += keyWord;
					uint dataWord;
					if (lastPartial)
					{
						dataWord = 0u;
						for (int i = 0; i < remainder; i++)
						{
							if (i > 0)
							{
								dataWord <<= 8;
							}
							// Tail bytes are read backwards from the array's end, while the output
							// below is written forwards.
							dataWord |= data[data.Length - (1 + i)];
						}
					}
					else
					{
						dataWord = (uint)data[offset + 3] << 24 | (uint)data[offset + 2] << 16 | (uint)data[offset + 1] << 8 | data[offset];
					}

					// The state builds up over all earlier blocks, so the blocks must be processed
					// in order.
					state += Scramble(state);
					uint value = state ^ dataWord;

					if (lastPartial)
					{
						uint mask = 255u;
						int shift = 0;
						for (int i = 0; i < remainder; i++)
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
						result[offset] = (byte)(value & 255u);
						result[offset + 1] = (byte)((value & 65280u) >> 8);
						result[offset + 2] = (byte)((value & 16711680u) >> 16);
						result[offset + 3] = (byte)((value & 4278190080u) >> 24);
					}
				}

				worker = result;
			}

			// The Int32 at s is the byte count of the UTF-16 text that follows. Any copy or decode
			// failure returns "".
			int length = BitConverter.ToInt32(worker, s);
			try
			{
				byte[] array = new byte[length];
				Array.Copy(worker, s + 4, array, 0, length);
				return Encoding.Unicode.GetString(array, 0, array.Length);
			}
			catch
			{
				return "";
			}
		}

		private static uint Scramble(uint value)
		{
			uint a = 706130423u;
			uint b = 1043747358u;
			uint c = 1043912596u;
			uint d = 1622051561u;
			uint e = 196262614u;
			a ^= c;
			b -= a;
			d = 33145865u * (d & 127u) + (d >> 7);
			a = 32655812u * (a & 127u) - (a >> 7);
			a = 69481u * a + d;
			uint divisor = (uint)(1.83968418e+09 / e + e);
			e = (uint)(1u / divisor + 2.011716141e+09);
			value ^= value >> 17;
			value += b;
			value ^= value << 15;
			value += c;
			value ^= value >> 5;
			value += e;
			return (((a << 18) + a) ^ c) + value;
		}
	}
}
