using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Integration
{
    public static partial class MobikwikIntegration
    {
        public static partial class EncryptDecrypt256
        {
            /// <summary>
            /// Encrypts the one-time AES key with Mobikwik's public key (RSA, ECB, PKCS#1 v1.5
            /// padding) and returns it in Base64, as the request header carries it; the pair of
            /// RSA_ECB_PKCS1_Decryption.
            /// </summary>
            public static string RSA_ECB_PKCS1_Encryption(string inputString)
            {
                RsaKeyParameters publicKey = (RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(mbk_public_key));
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(DotNetUtilities.ToRSAParameters(publicKey));
                    return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(inputString), false));
                }
            }
        }
    }
}
