using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ABGeneral
{
    /// <summary>
    /// The encryption shared by the server and its clients (one scheme, both directions):
    /// AES-256-CBC with PKCS7 padding; the text is UTF-8; the result is Base64 of IV + cipher text.
    /// Each use has its own key, made with PBKDF2 (SHA-1, 10000 rounds) from the use's pass phrase:
    /// - WebRequest: the header ab_token (headerInfo as JSON), the tokens of links and answers;
    ///   a random IV each time.
    /// - Password: the header password and stored passwords; the IV is the first 16 bytes of
    ///   HMAC-SHA256 of the text under the key, so one password always gives the same text and an
    ///   encrypted password can be compared in SQL.
    /// - Data: values kept encrypted (certificate passwords, licences, queued data); random IV.
    /// A text that does not decrypt gives the empty string.
    /// </summary>
    public static partial class ABConvert
    {
        private sealed class CryptoKey
        {
            internal readonly byte[] Key;
            internal readonly byte[] MacKey;

            internal CryptoKey(string pass_phrase)
            {
                byte[] salt = Encoding.UTF8.GetBytes("ABServer." + pass_phrase.Length + ".salt");
                using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(pass_phrase, salt, 10000))
                {
                    Key = kdf.GetBytes(32);
                    MacKey = kdf.GetBytes(32);
                }
            }
        }

        private static readonly CryptoKey WebRequestKey = new CryptoKey("ABServer web request token v1");
        private static readonly CryptoKey PasswordKey = new CryptoKey("ABServer user password v1");
        private static readonly CryptoKey DataKey = new CryptoKey("ABServer stored data v1");

        public static string EncryptWebRequest(string text)
        {
            return AesEncrypt(WebRequestKey, text, false);
        }

        public static string DecryptWebRequest(string text)
        {
            return AesDecrypt(WebRequestKey, text);
        }

        public static string EncryptPassword(string password)
        {
            return AesEncrypt(PasswordKey, password, true);
        }

        public static string DecryptPassword(string encrypted_password)
        {
            return AesDecrypt(PasswordKey, encrypted_password);
        }

        public static string Encrypt(string text)
        {
            return AesEncrypt(DataKey, text, false);
        }

        public static string Decrypt(string text)
        {
            return AesDecrypt(DataKey, text);
        }

        private static string AesEncrypt(CryptoKey key, string text, bool deterministic)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] iv = new byte[16];
            if (deterministic)
            {
                using (HMACSHA256 mac = new HMACSHA256(key.MacKey))
                {
                    Array.Copy(mac.ComputeHash(plain), iv, 16);
                }
            }
            else
            {
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(iv);
                }
            }
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key.Key;
                aes.IV = iv;
                using (ICryptoTransform enc = aes.CreateEncryptor())
                {
                    byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                    return Convert.ToBase64String(iv.Concat(cipher).ToArray());
                }
            }
        }

        private static string AesDecrypt(CryptoKey key, string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;
            try
            {
                // A token that went through URL decoding has its '+' turned into spaces.
                byte[] all = Convert.FromBase64String(text.Replace(' ', '+').Trim());
                if (all.Length < 32 || all.Length % 16 != 0) return string.Empty;
                byte[] iv = all.Take(16).ToArray();
                using (Aes aes = Aes.Create())
                {
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Key = key.Key;
                    aes.IV = iv;
                    using (ICryptoTransform dec = aes.CreateDecryptor())
                    {
                        byte[] plain = dec.TransformFinalBlock(all, 16, all.Length - 16);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
