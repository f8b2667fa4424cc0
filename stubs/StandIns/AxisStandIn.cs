// Stand-in for Axis Bank's corporate payments API (at axis_uat_url / axis_production_url, under
// /gateway/api/txb/v1/): POST payments/transfer-payment, acct-recon/get-status and acct-recon/get-balance, each
// from a corporate's API client (headers X-IBM-Client-Id, X-IBM-Client-Secret) with the request's body encrypted
// under the corporate's AES-256 key (hex; base64 of a 16-byte IV then CBC/PKCS7 data) and an MD5 checksum over its
// fields. A transfer is paid from the corporate's account when its balance allows (PROCESSED, with a UTR of its
// own) or rejected; the status gives each payment (CRN) its status and UTR; the balance is the account's after the
// payments. Answers are encrypted the same way: transfer and status inside TransferPaymentResponse /
// GetStatusResponse, the balance at the root of the reply (GetAccountBalanceResponseBodyEncrypted), as the client reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class AxisStandIn
    {
        public sealed class Corporate
        {
            public string Secret, CorpCode, ChannelId, Key;
            /// <summary>The corporate's accounts and their balances.</summary>
            public readonly Dictionary<string, double> Accounts = new Dictionary<string, double>();
        }

        /// <summary>Corporates by API client id.</summary>
        public readonly Dictionary<string, Corporate> Corporates = new Dictionary<string, Corporate>();
        /// <summary>Payments made, by CRN (the corporate's custUniqRef).</summary>
        public readonly Dictionary<string, JObject> Payments = new Dictionary<string, JObject>();

        public static bool Asks(string path)
        {
            return path.StartsWith("/gateway/api/txb/v1/");
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        private static byte[] KeyBytes(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private static string Decrypt(string data, string key)
        {
            byte[] all = Convert.FromBase64String(data);
            using (Aes aes = Aes.Create())
            {
                aes.Key = KeyBytes(key);
                aes.IV = all.Take(16).ToArray();
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static string Encrypt(object answer, string key)
        {
            byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            using (Aes aes = Aes.Create())
            {
                aes.Key = KeyBytes(key);
                aes.GenerateIV();
                byte[] data = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(aes.IV.Concat(data).ToArray());
            }
        }

        public Reply Handle(Received r)
        {
            Corporate corporate;
            string id = r.Headers["X-IBM-Client-Id"] ?? "";
            if (!Corporates.TryGetValue(id, out corporate) || corporate.Secret != r.Headers["X-IBM-Client-Secret"])
                return new Reply { Status = 401, Body = JsonConvert.SerializeObject(new { httpCode = "401", httpMessage = "Unauthorized", moreInformation = "Invalid client id or secret." }) };
            string api = r.Path.Substring("/gateway/api/txb/v1/".Length);
            string name = api == "payments/transfer-payment" ? "TransferPayment" : api == "acct-recon/get-status" ? "GetStatus" : api == "acct-recon/get-balance" ? "GetAccountBalance" : null;
            if (name == null)
                return new Reply { Status = 404, Body = JsonConvert.SerializeObject(new { httpCode = "404", httpMessage = "Not Found", moreInformation = "No API " + api }) };
            JObject envelope = JObject.Parse(r.Body)[name + "Request"] as JObject;
            JObject q;
            try { q = JObject.Parse(Decrypt((string)envelope[name + "RequestBodyEncrypted"], corporate.Key)); }
            catch (Exception) { return new Reply { Status = 400, Body = JsonConvert.SerializeObject(new { httpCode = "400", httpMessage = "Bad Request", moreInformation = "The request body could not be decrypted" }) }; }
            object answer = Answer(name, q, corporate);
            JObject sub = new JObject { ["requestUUID"] = envelope["SubHeader"]?["requestUUID"], ["serviceRequestId"] = "OpenAPI", ["serviceRequestVersion"] = "1.0", ["channelId"] = corporate.ChannelId };
            JObject reply = new JObject { ["SubHeader"] = sub, [name + "ResponseBodyEncrypted"] = Encrypt(answer, corporate.Key) };
            return new Reply { Body = (name == "GetAccountBalance" ? reply : new JObject { [name + "Response"] = reply }).ToString(Formatting.None) };
        }

        private object Answer(string name, JObject q, Corporate corporate)
        {
            Func<string, object> failure = message => new { status = "F", message = message, data = new { errorMessage = message } };
            if ((string)q["channelId"] != corporate.ChannelId || (string)q["corpCode"] != corporate.CorpCode)
                return failure("Invalid channelId or corpCode");
            if (name == "GetAccountBalance")
            {
                string account = (string)q["corpAccNum"];
                if ((string)q["checksum"] != Md5(corporate.ChannelId + corporate.CorpCode + account))
                    return failure("Checksum mismatch");
                if (account == null || !corporate.Accounts.ContainsKey(account))
                    return failure("Invalid corporate account number");
                return new { status = "S", message = "Success", data = new { corpAccNum = account, channelId = corporate.ChannelId, corpCode = corporate.CorpCode, Balance = corporate.Accounts[account].ToString("0.00", CultureInfo.InvariantCulture), errorMessage = "" } };
            }
            if (name == "GetStatus")
            {
                JArray crns = q["crn"] as JArray;
                if (crns == null || crns.Count == 0 || (string)q["checksum"] != Md5(corporate.ChannelId + corporate.CorpCode + (string)crns[0]))
                    return failure("Checksum mismatch");
                List<JObject> found = crns.Select(c => Payments.ContainsKey((string)c) && (string)Payments[(string)c]["corpCode"] == corporate.CorpCode ? Payments[(string)c] : null).Where(p => p != null).ToList();
                if (found.Count == 0)
                    return failure("No record found for CRN " + string.Join(",", crns.Select(c => (string)c)));
                return new { status = "S", message = "Success", data = new { errorMessage = "", CUR_TXN_ENQ = found } };
            }
            JArray details = q["paymentDetails"] as JArray;
            if (details == null || details.Count == 0)
                return failure("paymentDetails is required");
            JObject d0 = (JObject)details[0];
            string[] fields = { "txnPaymode", "custUniqRef", "corpAccNum", "valueDate", "txnAmount", "beneLEI", "beneName", "beneCode", "beneAccNum", "beneAcType", "beneAddr1", "beneAddr2", "beneAddr3",
                "beneCity", "beneState", "benePincode", "beneIfscCode", "beneBankName", "baseCode", "chequeNumber", "chequeDate", "payableLocation", "printLocation",
                "beneEmailAddr1", "beneMobileNo", "productCode", "txnType", "enrichment1", "enrichment2", "enrichment3", "enrichment4", "enrichment5", "senderToReceiverInfo" };
            if ((string)q["checksum"] != Md5(corporate.ChannelId + corporate.CorpCode + string.Concat(fields.Select(f => (string)d0[f] ?? ""))))
                return failure("Checksum mismatch");
            List<object> accepted = new List<object>();
            foreach (JObject d in details)
            {
                string crn = (string)d["custUniqRef"], account = (string)d["corpAccNum"];
                double amount;
                if (Payments.ContainsKey(crn))
                    return failure("Duplicate custUniqRef " + crn);
                if (account == null || !corporate.Accounts.ContainsKey(account))
                    return failure("Invalid corporate account number " + account);
                if (!double.TryParse((string)d["txnAmount"], NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                    return failure("Invalid txnAmount for " + crn);
                if ((string)d["txnPaymode"] != "FT" && string.IsNullOrWhiteSpace((string)d["beneIfscCode"]))
                    return failure("beneIfscCode is required for " + crn);
                bool paid = corporate.Accounts[account] >= amount;
                if (paid)
                    corporate.Accounts[account] -= amount;
                Payments[crn] = new JObject
                {
                    ["corpCode"] = corporate.CorpCode, ["crn"] = crn, ["corpAccNum"] = account, ["txnAmount"] = amount.ToString("0.00", CultureInfo.InvariantCulture), ["valueDate"] = d["valueDate"],
                    ["beneAccNum"] = d["beneAccNum"], ["beneName"] = d["beneName"], ["beneIfscCode"] = d["beneIfscCode"], ["transactionId"] = "AX" + (Payments.Count + 1).ToString("D10"),
                    ["transactionStatus"] = paid ? "PROCESSED" : "REJECTED", ["statusDescription"] = paid ? "Payment processed" : "Insufficient balance in " + account,
                    ["utrNo"] = paid ? "UTIB" + DateTime.Today.ToString("yyMMdd") + (Payments.Count + 1).ToString("D6") : "",
                    ["processingDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                };
                accepted.Add(new { custUniqRef = crn, status = "Accepted" });
            }
            return new { status = "S", message = "Success", data = accepted };
        }

        /// <summary>The corporate's client certificate (PKCS#12) as its key file is kept, for the client to present.</summary>
        public static void WriteCertificate(string path, string password)
        {
            var generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
            var keys = generator.GenerateKeyPair();
            var made = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            made.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.Now.Ticks));
            made.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=Axis Bank"));
            made.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=Corporate"));
            made.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            made.SetNotAfter(DateTime.UtcNow.AddYears(1));
            made.SetPublicKey(keys.Public);
            // The certificate is signed with its own freshly generated private key, so it is
            // self-signed and "CN=Axis Bank" is only a label here; a certificate that a bank or
            // authority issues is signed with that issuer's key instead.
            var certificate = made.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
            var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("corporate", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(keys.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(certificate) });
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream file = File.Create(path))
                store.Save(file, password.ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
        }
    }
}
