/*
 * Applies a repeating-key XOR to byte arrays. The key is built from eight built-in long values,
 * keeping the first four bytes BitConverter returns for each, which gives 32 key bytes. Byte i of
 * the data is XORed with key byte i mod 32. Because XOR undoes itself, calling EncryptDecrypt
 * twice returns the input, and the input array is left unchanged because the work is done on a
 * copy.
 */
using System.Collections.Generic;
using System.Linq;

namespace DBACommon.Logic.Helper
{
    public class EncryptionHelper
    {
        private const int EncryptionKeySize = 32;

        private static readonly long[] EncryptionKeys = new[] {
                                            0L,
                                            0L,
                                            0L,
                                            0L,
                                            0L,
                                            0L,
                                            0L,
                                            0L
                                       };

        public static byte[] EncryptDecrypt(byte[] data)
        {
            var buff = new byte[data.Length];
            var key = GetEncryptionByteArray();
            data.CopyTo(buff, 0);
            for (int i = 0; i < data.Length; i++)
            {
                // For example, data byte 40 uses key byte 40 mod 32 = 8.
                buff[i] = (byte)(buff[i] ^ key[i % EncryptionKeySize]);
            }
            return buff;
        }

        public static byte[] GetEncryptionByteArray()
        {
            var result = new List<byte>();
            foreach (long eKey in EncryptionKeys)
            {
                var temp = System.BitConverter.GetBytes(eKey);
                var truncated = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    truncated[i] = temp[i];
                }

                result.AddRange(truncated);
            }
            return result.ToArray();
        }
    }
}
