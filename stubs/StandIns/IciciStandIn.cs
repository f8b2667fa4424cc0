// Stand-in for ICICI Bank's corporate API banking (CIB, POST <icici_cib_url>/Transaction, /TransactionOTP,
// /TransactionInquiry, /AccountStatement, /BalanceInquiry): each request body is the JSON of the call encrypted
// with the bank's public key (RSA, PKCS#1 v1.5, base64); the bank answers encrypted with the corporate's public
// key, and gives a statement as an AES session (encryptedKey, iv, encryptedData), as ICICI does. A transfer to
// a beneficiary account and IFSC is booked on the debit account with a UTR of its own; the enquiry gives its
// status and UTR, the statement the account's entries of the period. The keys are handed to it (BankKey with
// its private part, CorporateKey the corporate's public key) by whoever also gives the corporate its certificates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class IciciStandIn
    {
        public RSA BankKey, CorporateKey;

        public sealed class Entry
        {
            public string Account, TransactionId, Type, Remarks, UniqueId, Utr;
            public DateTime Date;
            public double Amount;
        }

        /// <summary>The entries of each account (debits booked by transfers; credits a test puts in).</summary>
        public readonly List<Entry> Entries = new List<Entry>();

        private Reply Encrypted(object answer)
        {
            byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            return new Reply { ContentType = "text/plain", Body = Convert.ToBase64String(CorporateKey.Encrypt(plain, RSAEncryptionPadding.Pkcs1)) };
        }

        private static Reply Failure(string message)
        {
            return new Reply { Status = 400, ContentType = "text/plain", Body = message };
        }

        public Reply Handle(Received r)
        {
            if (BankKey == null || CorporateKey == null)
                return Failure("No keys given to the ICICI stand-in");
            JObject q;
            try { q = JObject.Parse(Encoding.UTF8.GetString(BankKey.Decrypt(Convert.FromBase64String(r.Body), RSAEncryptionPadding.Pkcs1))); }
            catch (Exception e) { return Failure("Request not encrypted with the bank's key: " + e.Message); }
            if (string.IsNullOrEmpty((string)q["CORPID"]) || string.IsNullOrEmpty((string)q["URN"]))
                return Encrypted(new { RESPONSE = "FAILURE", MESSAGE = "Corporate not registered", STATUS = "FAILURE" });
            string api = r.Path.Substring(r.Path.LastIndexOf('/') + 1);
            switch (api)
            {
                case "Transaction":
                case "TransactionOTP":
                    {
                        double amount;
                        if (string.IsNullOrWhiteSpace((string)q["CREDITACC"]) || string.IsNullOrWhiteSpace((string)q["IFSC"]))
                            return Encrypted(new { RESPONSE = "FAILURE", MESSAGE = "Beneficiary account number and IFSC are required" });
                        if (!double.TryParse((string)q["AMOUNT"], NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                            return Encrypted(new { RESPONSE = "FAILURE", MESSAGE = "Invalid amount" });
                        string unique = (string)q["UNIQUEID"];
                        if (Entries.Any(e => e.UniqueId == unique))
                            return Encrypted(new { RESPONSE = "FAILURE", MESSAGE = "Duplicate UNIQUEID" });
                        string utr = ((string)q["TXNTYPE"] == "RTG" ? "ICICR" : "ICICN") + DateTime.Today.ToString("yyyyMMdd") + (Entries.Count + 1).ToString("D6");
                        Entries.Add(new Entry
                        {
                            Account = (string)q["DEBITACC"], Date = DateTime.Today, Amount = amount, Type = "DR", UniqueId = unique, Utr = utr,
                            TransactionId = "S" + (Entries.Count + 1).ToString("D8"), Remarks = (string)q["TXNTYPE"] + "/" + utr + "/" + (string)q["PAYEENAME"],
                        });
                        return Encrypted(new { RESPONSE = "SUCCESS", MESSAGE = "Transaction accepted", STATUS = "SUCCESS", REQID = unique, UNIQUEID = unique, UTRNUMBER = utr });
                    }
                case "TransactionInquiry":
                    {
                        Entry e = Entries.FirstOrDefault(x => x.UniqueId == (string)q["UNIQUEID"]);
                        if (e == null)
                            return Encrypted(new { RESPONSE = "FAILURE", STATUS = "FAILURE", MESSAGE = "No transaction with this UNIQUEID" });
                        return Encrypted(new { RESPONSE = "SUCCESS", STATUS = "SUCCESS", UNIQUEID = e.UniqueId, UTRNUMBER = e.Utr });
                    }
                case "BalanceInquiry":
                    return Encrypted(new { RESPONSE = "SUCCESS", ACCOUNTNO = (string)q["ACCOUNTNO"], EFFECTIVEBAL = Entries.Where(e => e.Account == (string)q["ACCOUNTNO"]).Sum(e => e.Type == "CR" ? e.Amount : -e.Amount) });
                case "AccountStatement":
                    {
                        DateTime from, to;
                        if (!DateTime.TryParseExact((string)q["FROMDATE"], "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out from)
                            || !DateTime.TryParseExact((string)q["TODATE"], "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out to) || to < from)
                            return Session(new { RESPONSE = "FAILURE", MESSAGE = "FROMDATE and TODATE must be dd-MM-yyyy, in order" });
                        JArray record = new JArray(Entries.Where(e => e.Account == (string)q["ACCOUNTNO"] && e.Date >= from && e.Date <= to).Select(e => new JObject
                        {
                            ["TRANSACTIONID"] = e.TransactionId, ["TXNDATE"] = e.Date.ToString("dd-MM-yyyy"), ["VALUEDATE"] = e.Date.ToString("dd-MM-yyyy"), ["TYPE"] = e.Type,
                            ["AMOUNT"] = e.Amount.ToString("0.00", CultureInfo.InvariantCulture), ["CHEQUENO"] = "", ["REMARKS"] = e.Remarks,
                        }));
                        return Session(new { RESPONSE = "SUCCESS", ACCOUNTNO = (string)q["ACCOUNTNO"], Record = record });
                    }
            }
            return Failure("No ICICI API " + api);
        }

        /// <summary>A larger answer: a session key (16 characters, under the corporate's key) and an IV open AES-128-CBC data whose first block is random.</summary>
        private Reply Session(object answer)
        {
            string key = Guid.NewGuid().ToString("N").Substring(0, 16), iv = Guid.NewGuid().ToString("N").Substring(0, 16);
            string text = Guid.NewGuid().ToString("N").Substring(0, 16) + JsonConvert.SerializeObject(answer);
            text = text.PadRight((text.Length + 15) / 16 * 16);
            byte[] data;
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                byte[] plain = Encoding.UTF8.GetBytes(text);
                data = aes.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)).TransformFinalBlock(plain, 0, plain.Length);
            }
            return new Reply
            {
                Body = JsonConvert.SerializeObject(new
                {
                    encryptedKey = Convert.ToBase64String(CorporateKey.Encrypt(Encoding.UTF8.GetBytes(key), RSAEncryptionPadding.Pkcs1)), iv = iv, encryptedData = Convert.ToBase64String(data),
                })
            };
        }
    }
}
