using System;
using System.Security.Cryptography;
using System.Text;

namespace ElbeNo
{
    /// <summary>
    /// Reads the content filter's encrypted list files: each line is one entry, encrypted with
    /// AES (CBC, PKCS7 padding) under the key below and written as Base64.
    /// </summary>
    public class Encryption
    {
        private static readonly byte[] key = new byte[]
        {
            0x45, 0x6C, 0x62, 0x65, 0x4E, 0x6F, 0x2D, 0x43,
            0x6F, 0x6E, 0x74, 0x65, 0x6E, 0x74, 0x46, 0x31
        };

        private static readonly byte[] iv = new byte[]
        {
            0x42, 0x6C, 0x6F, 0x63, 0x6B, 0x65, 0x64, 0x4C,
            0x69, 0x73, 0x74, 0x46, 0x69, 0x6C, 0x65, 0x73
        };

        // Text that was never encrypted is not valid Base64 or not a whole cipher block, so it
        // throws; the callers rely on that.
        public static String[] Decrypt(String[] lines)
        {
            String[] result = new String[lines.Length];

            using (Aes aes = Aes.Create())
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    byte[] cipher = Convert.FromBase64String(lines[i]);
                    using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
                    {
                        result[i] = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                    }
                }
            }

            return result;
        }
    }
}
