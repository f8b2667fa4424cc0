// The keys ICICI's corporate API banking works with, made for its stand-in: the bank's key pair (its certificate is what
// the corporate encrypts requests with) and the corporate's (its key file opens the bank's answers and deposit notices),
// written where the server reads them (ICICIEncryptProd.txt, ICICIDeCrypt.pfx, ICICIDeCryptDeposite.pfx in the host's
// ServiceSupport/Configuration folder) and handed to the stand-in.
using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace StandIns
{
    public static class IciciKeys
    {
        /// <summary>The password of the corporate's key files, as the server opens them.</summary>
        public const string FilePassword = "<CERTIFICATE_PASSWORD_2>";

        private static X509Certificate Certificate(AsymmetricCipherKeyPair keys, string name)
        {
            var made = new X509V3CertificateGenerator();
            made.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            made.SetIssuerDN(new X509Name("CN=" + name));
            made.SetSubjectDN(new X509Name("CN=" + name));
            made.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            made.SetNotAfter(DateTime.UtcNow.AddYears(1));
            made.SetPublicKey(keys.Public);
            return made.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
        }

        public static void Give(IciciStandIn icici, params string[] folders)
        {
            // The bank's key takes a payment's whole request (4096 bits); the corporate's the bank's short answers.
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 4096));
            AsymmetricCipherKeyPair bank = generator.GenerateKeyPair();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair corporate = generator.GenerateKeyPair();
            byte[] certificate = Certificate(bank, "ICICI Bank").GetEncoded();
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("corporate", new AsymmetricKeyEntry(corporate.Private), new[] { new X509CertificateEntry(Certificate(corporate, "Corporate")) });
            foreach (string folder in folders)
            {
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, "ICICIEncryptProd.txt"), certificate);
                foreach (string name in new[] { "ICICIDeCrypt.pfx", "ICICIDeCryptDeposite.pfx" })
                    using (FileStream file = File.Create(Path.Combine(folder, name)))
                        store.Save(file, FilePassword.ToCharArray(), new SecureRandom());
            }
            icici.BankKey = DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)bank.Private);
            icici.CorporateKey = DotNetUtilities.ToRSA((RsaKeyParameters)corporate.Public);
        }
    }
}
