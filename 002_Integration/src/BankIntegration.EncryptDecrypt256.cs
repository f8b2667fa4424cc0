/*
 * Wraps strings in two kinds of protection and also holds an SBI URL lookup. Encrypt and Decrypt
 * create and check RS256-signed JWT tokens. Encrypt loads the PEM private key through BouncyCastle
 * and signs with it. Decrypt loads the Base64 public key and returns the payload once the
 * signature checks out. doEncryptAES and doDecryptAES run AES in CBC mode under a key cut from the
 * private key string, with Base64 text on the outside. RandomString builds codes from one shared
 * cryptographic random generator.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Data.SqlClient;
using System.Data;
using Microsoft.SqlServer.Server;
using System.Security.Cryptography;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using static System.String;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft;

namespace Integration
{
    public static partial class BankIntegration
    {
        public static class EncryptDecrypt256
        {

            /// <summary>
            /// One generator serves every RandomString call; it is created once, with the class.
            /// </summary>
            private static RandomNumberGenerator random = RandomNumberGenerator.Create();

            //2048bit public key
            private static string publicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAtUlK8MdCzJb5ROqmfW6B/KnXsAhWaHM8JNV3XmY0yyzZw4QsQKaqGoAvujKSwQeS1Uq+uJGcRXvmoWrMlqWAcLeGxswGCCVptS/gu2JP/hQ+r3bo7Xv9Jb4KdVQN7IGJUt9BZ4lb9tWRjgseSTNxsicFUpVj68Xw+ZWYZXdhARm3TtkhYmNKuMstVe9rA7dTQdAj9D/MJFZ7r+axC9n0uj6M6I2QdS5EoV+Bvoerb669duen6dvgFBRJSp93dO0WpotJT+z9oeCbJEUIxgK/Td/mjUWgD0+DbR8KIkZ9OLCB2rFXH0UzkLCEpooWeGW7ZA8nmsU7/eQrPBcx3EdUxwIDAQAB";

            //2048bit private key
            private static string privateKey = "<RSA_PRIVATE_KEY>";

            public static string RandomString(int length)
            {
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                // A length of 0 gives an empty string, and a negative length makes
                // Enumerable.Repeat throw ArgumentOutOfRangeException.
                return new string(Enumerable.Repeat(chars, length)
                  .Select(s =>
                  {
                      var bytes = new byte[4];
                      random.GetBytes(bytes);
                      // Each character takes four fresh random bytes read as an unsigned integer
                      // and reduced modulo 36. A value of 100 gives 100 % 36 = 28, the index of
                      // '2' in chars.
                      return s[(int)(BitConverter.ToUInt32(bytes, 0) % (uint)s.Length)];
                  }).ToArray());
            }

            /// <summary>
            /// The result is a compact JWT signed with RS256 (a JWS) whose payload is plain_text.
            /// Decrypt checks it with the matching public key.
            /// </summary>
            public static string Encrypt(string plain_text)
            {
                RSAParameters rsaParametersprivate;
                using (var reader = new StringReader(privateKey))
                {
                    // ReadObject must yield a key pair, as an RSA PRIVATE KEY block does. Any
                    // other PEM object casts to null and reaches the exception below.
                    var keyPair = new PemReader(reader).ReadObject() as Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair;
                    if (keyPair == null)
                    {
                        throw new Exception("Could not read RSA private key");
                    }
                    rsaParametersprivate = DotNetUtilities.ToRSAParameters(keyPair.Private as Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters);
                }

                // ImportParameters replaces the key the provider would otherwise generate, so the
                // signature uses the loaded private key.
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(rsaParametersprivate);
                    return Jose.JWT.Encode(plain_text, rsa, Jose.JwsAlgorithm.RS256);
                }
            }

            /// <summary>
            /// Checks the RS256 signature of token against the public key and returns its payload.
            /// Jose throws when the signature does not match.
            /// </summary>
            public static string Decrypt(string token)
            {
                RSAParameters rsaParameters;
                using (var reader = new StringReader(publicKey))
                {
                    // The key string is Base64 DER rather than PEM, so it is decoded here and
                    // parsed by PublicKeyFactory. A key that is not RSA casts to null.
                    var publicKeyParameters = PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey)) as Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters;
                    if (publicKeyParameters == null)
                    {
                        throw new Exception("Could not read RSA public key");
                    }
                    rsaParameters = DotNetUtilities.ToRSAParameters(publicKeyParameters);
                }

                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(rsaParameters);
                    return Jose.JWT.Decode(token, rsa, Jose.JwsAlgorithm.RS256);
                }
            }

            public static string doEncryptAES(string plainText)
            {
                // The steps are UTF-8 bytes, then AES-CBC with PKCS7 padding, then Base64.
                // Decrypting needs the same getRijndaelManaged settings.
                return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plainText), getRijndaelManaged(privateKey)));
            }

            public static string doDecryptAES(string encryptedText)
            {
                try
                {
                    byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
                    return Encoding.UTF8.GetString(Decrypt(encryptedBytes, getRijndaelManaged(privateKey)));
                }
                catch (Exception ex)
                {
                    // Any failure yields an empty string instead of an exception. Examples are
                    // text that is not Base64 or ciphertext that does not unpad under this key.
                    return "";
                }
            }

            private static RijndaelManaged getRijndaelManaged(String secretKey)
            {
                var keyBytes = new byte[16];
                var secretKeyBytes = Encoding.UTF8.GetBytes(secretKey);
                // The key is the first 16 UTF-8 bytes of secretKey, and a shorter string leaves
                // the rest as zeros. A 10-byte string gives 10 key bytes plus 6 zero bytes.
                Array.Copy(secretKeyBytes, keyBytes, Math.Min(keyBytes.Length, secretKeyBytes.Length));
                // Key is assigned after KeySize, and a 16-byte Key sets the key length to 128
                // bits. The IV is the same 16 bytes, so encryptor and decryptor agree without an
                // IV travelling with the data.
                return new RijndaelManaged
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    KeySize = 256,
                    BlockSize = 128,
                    Key = keyBytes,
                    IV = keyBytes
                };
            }

            /**
             * Encrypt the given plain text
             */
            private static byte[] Encrypt(byte[] plainBytes, RijndaelManaged rijndaelManaged)
            {
                // TransformFinalBlock handles the whole input in one call, including the final
                // PKCS7 block.
                return rijndaelManaged.CreateEncryptor()
                    .TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            }

            /**
             * Decrypt the given encrypted bytes
             */
            private static byte[] Decrypt(byte[] encryptedData, RijndaelManaged rijndaelManaged)
            {
                return rijndaelManaged.CreateDecryptor()
                    .TransformFinalBlock(encryptedData, 0, encryptedData.Length);
            }
        }

        public static partial class SBI
        {
            public static string GetURL(urltype url_type)
            {
                switch (url_type)
                {
                    case urltype.Payment: return BaseURL + "makeFormPayment";
                    case urltype.OTP: return BaseURL + "aggr/OTPService";
                    // Any urltype other than Payment and OTP gives an empty string, not an
                    // exception.
                    default: return "";
                }
            }
        }
    }
}
