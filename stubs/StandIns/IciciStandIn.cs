// Stand-in for ICICI Bank's corporate API banking (CIB, POST <icici_cib_url>/Transaction, /TransactionOTP,
// /TransactionInquiry, /AccountStatement, /BalanceInquiry): each request body is the JSON of the call encrypted
// with the bank's public key (RSA, PKCS#1 v1.5, base64); the bank answers encrypted with the corporate's public
// key, and gives a statement as an AES session (encryptedKey, iv, encryptedData), as ICICI does. A transfer to
// a beneficiary account and IFSC is booked on the debit account with a UTR of its own; the enquiry gives its
// status and UTR, the statement the account's entries of the period; a corporate user is registered, its status read and
// deregistered; an OTP is sent for a payment (Create) and a payment with an OTP (TransactionOTP) needs that OTP. The keys are handed to it (BankKey with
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
        /// <summary>Corporate users registered for API banking ("CORPID|USERID": URN).</summary>
        public readonly Dictionary<string, string> Registrations = new Dictionary<string, string>();
        /// <summary>The OTP sent for each payment (UNIQUEID) to the corporate user's phone.</summary>
        public readonly Dictionary<string, string> Otps = new Dictionary<string, string>();
        /// <summary>InstaOD: the overdraft the bank offers to each mobile number (its limit).</summary>
        public readonly Dictionary<string, double> Offers = new Dictionary<string, double>();
        /// <summary>InstaOD: the guest users who may sign in (IMSL with UserId): password, customer id and customer code.</summary>
        public readonly Dictionary<string, string[]> Guests = new Dictionary<string, string[]>();
        /// <summary>Told what a person would be told (the OTP sent to the user's phone).</summary>
        public Action<string> Notify = text => { };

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
            if (r.Method == "GET" && r.Path.EndsWith("/Deposit"))
                return DepositNotice(r);
            JObject q;
            try { q = JObject.Parse(Encoding.UTF8.GetString(BankKey.Decrypt(Convert.FromBase64String(r.Body), RSAEncryptionPadding.Pkcs1))); }
            catch (Exception e) { return Failure("Request not encrypted with the bank's key: " + e.Message); }
            if (string.IsNullOrEmpty((string)q["CORPID"]) || string.IsNullOrEmpty((string)q["URN"]))
                return Encrypted(new { RESPONSE = "FAILURE", MESSAGE = "Corporate not registered", STATUS = "FAILURE" });
            string api = r.Path.Substring(r.Path.LastIndexOf('/') + 1);
            string user = (string)q["CORPID"] + "|" + (string)q["USERID"], urn;
            switch (api)
            {
                case "Registration":
                    if (Registrations.ContainsKey(user))
                        return Encrypted(new { Response = "FAILURE", Message = "CORPORATE USER ALREADY REGISTERED" });
                    Registrations[user] = (string)q["URN"];
                    return Encrypted(new { Response = "SUCCESS", Message = "Registration of " + (string)q["USERID"] + " accepted" });
                case "RegistrationStatus":
                    return Encrypted(new { RESPONSE = "SUCCESS", Status = Registrations.TryGetValue(user, out urn) && urn == (string)q["URN"] ? "Registered" : "Not Registered" });
                case "Deregistration":
                    if (!Registrations.Remove(user))
                        return Encrypted(new { Response = "FAILURE", Message = "CORPORATE USER NOT REGISTERED" });
                    return Encrypted(new { Response = "SUCCESS", Message = "Deregistered" });
                case "Create":
                    {
                        if (string.IsNullOrWhiteSpace((string)q["UNIQUEID"]))
                            return Encrypted(new { RESPONSE = "FAILURE", MESSAGE = "UNIQUEID is required" });
                        string otp = (100000 + Math.Abs(((string)q["UNIQUEID"] + DateTime.Now.Ticks).GetHashCode()) % 900000).ToString();
                        Otps[(string)q["UNIQUEID"]] = otp;
                        Notify("ICICI OTP for payment " + (string)q["UNIQUEID"] + " to user " + (string)q["USERID"] + ": " + otp);
                        return Encrypted(new { RESPONSE = "SUCCESS", MESSAGE = "OTP sent to the registered mobile number" });
                    }
                case "Transaction":
                case "TransactionOTP":
                    {
                        double amount;
                        string sent_otp;
                        if (api == "TransactionOTP" && (!Otps.TryGetValue((string)q["UNIQUEID"] ?? "", out sent_otp) || sent_otp != (string)q["OTP"]))
                            return Encrypted(new { RESPONSE = "FAILURE", MESSAGE = "Invalid OTP" });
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

        /// <summary>
        /// InstaOD (at icici_instaod_url: AcctDiscover/OfferFetch, IMSL, InstaOD/SES): requests encrypted with the bank's
        /// key as above, answers in plain JSON: the overdraft offered to a mobile number, the link to take up an account's
        /// offer (or a guest user's sign-in, IMSL with UserId), and the address where a business applies.
        /// </summary>
        public Reply HandleInstaOD(Received r)
        {
            if (BankKey == null)
                return Failure("No keys given to the ICICI stand-in");
            JObject q;
            try { q = JObject.Parse(Encoding.UTF8.GetString(BankKey.Decrypt(Convert.FromBase64String(r.Body), RSAEncryptionPadding.Pkcs1))); }
            catch (Exception e) { return Failure("Request not encrypted with the bank's key: " + e.Message); }
            string reference = Math.Abs(q.ToString(Formatting.None).GetHashCode()).ToString("D10");
            if (r.Path.EndsWith("/AcctDiscover/OfferFetch"))
            {
                double limit;
                if (string.IsNullOrWhiteSpace((string)q["URN"]) || !Offers.TryGetValue((string)q["mobileNo"] ?? "", out limit))
                    return new Reply { Body = JsonConvert.SerializeObject(new { success = false, errorCode = "OD404", errorMessage = "No offer for this customer" }) };
                return new Reply { Body = JsonConvert.SerializeObject(new { success = true, URN = q["URN"], mobileNo = q["mobileNo"], productCD = q["productCD"], offerId = "OD" + reference, sanctionLimit = limit, tenureMonths = 12 }) };
            }
            if (r.Path.EndsWith("/IMSL") && q["UserId"] != null)
            {
                // A guest's sign-in, at the same address, told apart by its fields.
                string[] guest;
                if (string.IsNullOrEmpty(r.Headers["APIKEY"]) || !Guests.TryGetValue((string)q["UserId"], out guest) || guest[0] != (string)q["Password"])
                    return new Reply { Body = JsonConvert.SerializeObject(new { success = false, errorMessage = "Invalid user id or password" }) };
                if (guest[1] != (string)q["CustomerId"] || guest[2] != (string)q["CustomerCode"])
                    return new Reply { Body = JsonConvert.SerializeObject(new { success = false, errorMessage = "Customer id and code do not belong to the user" }) };
                return new Reply { Body = JsonConvert.SerializeObject(new { success = true, UserId = q["UserId"], CustomerId = guest[1], sessionId = "GS" + reference, expiresIn = 900 }) };
            }
            if (r.Path.EndsWith("/IMSL"))
            {
                if (string.IsNullOrEmpty(r.Headers["APIKEY"]) || string.IsNullOrWhiteSpace((string)q["account"]))
                    return new Reply { Body = JsonConvert.SerializeObject(new { success = false, errorMessage = "API key and account are required" }) };
                return new Reply { Body = JsonConvert.SerializeObject(new { success = true, account = q["account"], link = "http://127.0.0.1/instaod/offer/" + reference }) };
            }
            if (r.Path.EndsWith("/InstaOD/SES"))
            {
                if (string.IsNullOrWhiteSpace((string)q["mobile"]) || q["constitution"] == null)
                    return new Reply { Body = JsonConvert.SerializeObject(new { status = "FAILURE", message = "Mobile number and constitution are required" }) };
                return new Reply { Body = JsonConvert.SerializeObject(new { status = "SUCCESS", redirectURL = "http://127.0.0.1/instaod/apply?ref=" + reference + "&c=" + q["constitution"] }) };
            }
            return Failure("No InstaOD API " + r.Path);
        }

        /// <summary>
        /// A credit to the corporate's (virtual) account, booked among the entries, and the notice the bank posts to the
        /// corporate's deposit callback for it: the deposit's fields (version 1, or version 2's names) as an AES session
        /// under the corporate's key, as the statement is.
        /// </summary>
        public JObject Deposit(Entry credit, string payer, string payer_account, string payer_ifsc, int version = 1)
        {
            credit.Type = "CR";
            Entries.Add(credit);
            string date = credit.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), amount = credit.Amount.ToString("0.00", CultureInfo.InvariantCulture);
            object notice = version == 1
                ? (object)new
                {
                    ClientCode = "CALV", VirtualAccountNumber = credit.Account, Mode = "NEFT", UTR = credit.Utr, Amount = amount, PayerName = payer, PayerAccNumber = payer_account,
                    PayerPaymentDate = date, SenderRemark = credit.Remarks, ClientAccountNo = credit.Account, PayerBankIFSC = payer_ifsc, BankInternalTransactionNumber = credit.TransactionId,
                }
                : new
                {
                    client_code = "CALV", virtual_account_number = credit.Account, payment_mode = "NEFT", unique_reference_number = credit.Utr, transaction_amount = amount, sender_name = payer,
                    sender_account_number = payer_account, transaction_datetime = date, informational_message = credit.Remarks, client_account_number = credit.Account, sender_ifsc_code = payer_ifsc,
                };
            JObject body = JObject.Parse(Session(notice).Body);
            body["requestId"] = credit.TransactionId;
            body["service"] = "CMS";
            body["oaepHashingAlgorithm"] = "NONE";
            return body;
        }

        /// <summary>
        /// A payer's credit to an account, as a person makes it by hand (GET .../Deposit?account=&amount=&utr=&payer=
        /// &payer_account=&payer_ifsc=&remarks=&version=): answers the notice the bank posts for it to the corporate's
        /// deposit callback (ICICI_Deposite_Callback, or ICICI_Deposite_Callback2 for version 2).
        /// </summary>
        private Reply DepositNotice(Received r)
        {
            Dictionary<string, string> q = (r.Query ?? "").TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1].Replace('+', ' ')));
            Func<string, string> s = name => q.ContainsKey(name) ? q[name] : "";
            double amount;
            if (s("account") == "" || s("utr") == "" || !double.TryParse(s("amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                return Failure("account, amount and utr are required");
            if (Entries.Any(e => e.Utr == s("utr")))
                return Failure("A credit with UTR " + s("utr") + " is already booked");
            Entry credit = new Entry { Account = s("account"), Amount = amount, Utr = s("utr"), Date = DateTime.Today, Remarks = s("remarks"), TransactionId = "T" + (Entries.Count + 1).ToString("D8") };
            return new Reply { Body = Deposit(credit, s("payer"), s("payer_account"), s("payer_ifsc"), s("version") == "2" ? 2 : 1).ToString(Formatting.None) };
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
