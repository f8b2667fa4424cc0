// Stand-in for CCAvenue's merchant kit class CCA.Util.CCACrypto (MCPG.CCA.Util.dll), which no registry serves.
// Its callers (ABDataService.BankIntegration.cs) encrypt a request for the gateway and decrypt its reply with the merchant's
// working key: AES-128-CBC, the key being the MD5 hash of the working key, the IV the bytes 0..15, text as hex.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CCA.Util
{
    public class CCACrypto
    {
        private static readonly byte[] InitVector = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };

        public string Encrypt(string plainText, string workingKey)
        {
            using (Aes aes = CreateAes(workingKey))
            using (ICryptoTransform enc = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText ?? "");
                byte[] cipher = enc.TransformFinalBlock(data, 0, data.Length);
                StringBuilder sb = new StringBuilder(cipher.Length * 2);
                foreach (byte b in cipher)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public string Decrypt(string encText, string workingKey)
        {
            string hex = (encText ?? "").Trim();
            if (hex.Length % 2 != 0)
                throw new FormatException("Encrypted text must have an even number of hex digits.");
            byte[] cipher = new byte[hex.Length / 2];
            for (int i = 0; i < cipher.Length; i++)
                cipher[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            using (Aes aes = CreateAes(workingKey))
            using (ICryptoTransform dec = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static Aes CreateAes(string workingKey)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (MD5 md5 = MD5.Create())
                aes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(workingKey ?? ""));
            aes.IV = InitVector;
            return aes;
        }
    }
}
