// Stand-in for Razorpay's payment links (POST /payment_links under razorpay_url, Basic auth with the merchant's key
// and secret) and the page a customer pays a link on (GET /i/<code>): a link is made from the request (amount in
// paise, at least one rupee; reference, customer, callback), and paying it sends the customer back to the link's
// callback with the payment id, link id, reference, status "paid" and the signature Razorpay computes
// (HMAC-SHA256 with the merchant's secret of link id|reference|status|payment id).
// Also the linked-account (Route) APIs under razorpay_v2_url: an account (/accounts), its stakeholders, products,
// KYC documents (the file named in the request must exist) and terms (/accounts/<id>/tnc; the account is active once
// it has a stakeholder and a product), and RazorpayX under razorpay_url: composite payouts (/payouts: contact and
// fund account in the request), payout links (/payout-links) and the account statement (/transactions?account_number=),
// which lists the payouts made from that account as debits. RazorpayX's contacts (/contacts: a name, and a type of
// vendor, customer, employee or self) and their fund accounts (/fund_accounts: a bank account and IFSC, or a card), to
// which a payout is made by its fund_account_id. Invoices of type link (/invoices/, a form: amount in paise, description,
// callback): paid on the same page as a payment link, which sends the customer back with the invoice id, receipt,
// status, payment id and their signature. All take a key and secret (Basic auth).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class RazorpayStandIn
    {
        /// <summary>Links made: code of the short URL to the link (with the secret it was made under).</summary>
        public readonly Dictionary<string, JObject> Links = new Dictionary<string, JObject>();
        private readonly Random random = new Random();
        /// <summary>Linked accounts by id (stakeholders, products, documents and tnc_accepted kept in each).</summary>
        public readonly Dictionary<string, JObject> Accounts = new Dictionary<string, JObject>();
        /// <summary>Payouts and payout links made, in order.</summary>
        public readonly List<JObject> Payouts = new List<JObject>(), PayoutLinks = new List<JObject>();
        /// <summary>RazorpayX contacts and fund accounts by id; invoices made, by id.</summary>
        public readonly Dictionary<string, JObject> Contacts = new Dictionary<string, JObject>(), FundAccounts = new Dictionary<string, JObject>(), Invoices = new Dictionary<string, JObject>();

        public static bool Asks(string path)
        {
            return path.EndsWith("/payment_links") || path.StartsWith("/i/") || path == "/accounts" || path.StartsWith("/accounts/acc_")
                || path == "/payouts" || path == "/payout-links" || path == "/transactions" || path == "/contacts" || path == "/fund_accounts" || path.TrimEnd('/') == "/invoices";
        }

        private static Reply Error(int status, string description)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(new { error = new { code = "BAD_REQUEST_ERROR", description } }) };
        }

        private string Id(string prefix)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return prefix + new string(Enumerable.Range(0, 14).Select(i => chars[random.Next(chars.Length)]).ToArray());
        }

        public Reply Handle(Received r)
        {
            if (r.Path.EndsWith("/payment_links") && r.Method == "POST")
            {
                // Any non-empty key and secret pass here, unlike Razorpay, which checks the pair
                // against a merchant account and answers 401 for an unknown key; the secret given
                // is kept only to sign the callback later.
                string auth = r.Headers["Authorization"] ?? "";
                string[] pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
                if (pair.Length != 2 || pair[0] == "" || pair[1] == "")
                    return Error(401, "The api key provided is invalid");
                JObject req = JObject.Parse(r.Body);
                long amount = (long?)req["amount"] ?? 0;
                if (amount < 100)
                    return Error(400, "The amount must be atleast INR 1.00");
                string code = Id("").Substring(0, 8);
                JObject link = new JObject
                {
                    { "id", Id("plink_") }, { "amount", amount }, { "currency", "INR" }, { "reference_id", req["reference_id"] }, { "description", req["description"] },
                    { "customer", req["customer"] }, { "callback_url", req["callback_url"] }, { "callback_method", req["callback_method"] }, { "status", "created" },
                    { "short_url", "http://" + r.Headers["Host"] + "/i/" + code }, { "created_at", DateTimeOffset.UtcNow.ToUnixTimeSeconds() }
                };
                Links[code] = link;
                JObject answer = (JObject)link.DeepClone();
                link["secret"] = pair[1];
                return new Reply { Body = answer.ToString(Formatting.None) };
            }
            if (!r.Path.EndsWith("/payment_links") && !r.Path.StartsWith("/i/"))
            {
                // The same check as for payment links: any non-empty key and secret are accepted
                // for the Route, RazorpayX and invoice calls, whereas Razorpay rejects a pair that
                // belongs to no account.
                string auth = r.Headers["Authorization"] ?? "";
                string[] pair = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
                if (pair.Length != 2 || pair[0] == "" || pair[1] == "")
                    return Error(401, "The api key provided is invalid");
                if (r.Path.TrimEnd('/') == "/invoices")
                    return Invoice(r, pair[1]);
                JObject body = string.IsNullOrWhiteSpace(r.Body) ? new JObject() : JObject.Parse(r.Body);
                if (r.Path == "/contacts" || r.Path == "/fund_accounts")
                    return r.Path == "/contacts" ? Contact(body) : FundAccount(body);
                return r.Path.StartsWith("/accounts") ? Account(r, body) : Payout(r, body);
            }
            // Opening the short URL pays the link or invoice at once and redirects to its
            // callback, whereas Razorpay shows a checkout page there and pays only once the
            // customer completes it.
            if (r.Path.StartsWith("/i/"))
            {
                JObject link;
                if (!Links.TryGetValue(r.Path.Substring(3), out link))
                    return new Reply { Status = 404, ContentType = "text/plain", Body = "No such payment link" };
                if ((string)link["status"] == "paid")
                    return new Reply { Status = 400, ContentType = "text/plain", Body = "This payment link is already paid" };
                string payment = Id("pay_");
                link["status"] = "paid";
                link["payment_id"] = payment;
                bool invoice = (string)link["entity"] == "invoice";
                string message = link["id"] + "|" + (invoice ? link["receipt"] : link["reference_id"]) + "|paid|" + payment, signature;
                using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes((string)link["secret"])))
                    signature = string.Concat(h.ComputeHash(Encoding.UTF8.GetBytes(message)).Select(b => b.ToString("x2")));
                string callback = (string)link["callback_url"];
                string location = callback + (callback.Contains("?") ? "&" : "?") + "razorpay_payment_id=" + payment + "&razorpay_payment_link_id=" + link["id"]
                    + "&razorpay_payment_link_reference_id=" + Uri.EscapeDataString((string)link["reference_id"] ?? "") + "&razorpay_payment_link_status=paid&razorpay_signature=" + signature;
                if (invoice)
                    location = callback + (callback.Contains("?") ? "&" : "?") + "razorpay_invoice_id=" + link["id"] + "&razorpay_invoice_receipt=" + Uri.EscapeDataString((string)link["receipt"] ?? "")
                        + "&razorpay_invoice_status=paid&razorpay_payment_id=" + payment + "&razorpay_signature=" + signature;
                return new Reply { Status = 302, ContentType = "text/plain", Body = location, Location = location };
            }
            return Error(404, "No such API " + r.Path);
        }

        private static Reply Ok(JObject body)
        {
            return new Reply { Body = body.ToString(Formatting.None) };
        }

        private Reply Account(Received r, JObject req)
        {
            string[] parts = r.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1 && r.Method == "POST")
            {
                if (!Regex.IsMatch((string)req["email"] ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                    return Error(400, "The email field is invalid.");
                if (string.IsNullOrWhiteSpace((string)req["legal_business_name"]))
                    return Error(400, "The legal business name field is required.");
                JObject made = (JObject)req.DeepClone();
                made["id"] = Id("acc_");
                made["type"] = "route";
                made["status"] = "created";
                made["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                Accounts[(string)made["id"]] = made;
                made["stakeholders"] = new JArray(); made["products"] = new JArray(); made["documents"] = new JArray(); made["tnc_accepted"] = false;
                JObject answer = (JObject)made.DeepClone();
                answer.Remove("stakeholders"); answer.Remove("products"); answer.Remove("documents"); answer.Remove("tnc_accepted");
                return Ok(answer);
            }
            JObject account;
            if (!Accounts.TryGetValue(parts[1], out account))
                return Error(404, "The id provided does not exist");
            string what = parts.Length > 2 ? parts[2] : "";
            if (what == "stakeholders" && parts.Length == 3 && r.Method == "POST")
            {
                if (string.IsNullOrWhiteSpace((string)req["name"]))
                    return Error(400, "The name field is required.");
                if (!Regex.IsMatch((string)req.SelectToken("kyc.pan") ?? "", "^[A-Z]{5}[0-9]{4}[A-Z]$"))
                    return Error(400, "The pan field is invalid.");
                JObject holder = (JObject)req.DeepClone();
                holder["entity"] = "stakeholder";
                holder["id"] = Id("sth_");
                ((JArray)account["stakeholders"]).Add(holder);
                return Ok(holder);
            }
            if (what == "products" && r.Method == "POST")
            {
                string name = (string)req["product_name"];
                if (name != "payment_gateway" && name != "payment_links")
                    return Error(400, "The product name is invalid.");
                JObject product = new JObject { { "id", Id("acc_prd_") }, { "account_id", account["id"] }, { "product_name", name }, { "activation_status", "requested" } };
                ((JArray)account["products"]).Add(product);
                // An account turns active as soon as a product is requested while it has any
                // stakeholder; Razorpay activates a linked account only after its own review of
                // the submitted details and documents.
                if (((JArray)account["stakeholders"]).Count > 0)
                    account["status"] = "active";
                return Ok(product);
            }
            if (what == "documents" || (what == "stakeholders" && parts.Length == 5 && parts[4] == "documents"))
            {
                string file = (string)req["file"], type = (string)req["document_type"];
                if (what == "stakeholders" && !((JArray)account["stakeholders"]).Any(h => (string)h["id"] == parts[3]))
                    return Error(404, "The stakeholder id provided does not exist");
                if (string.IsNullOrWhiteSpace(type))
                    return Error(400, "The document type field is required.");
                // The document is read as a path to a file on this machine, named in the JSON
                // body, whereas Razorpay takes the document itself uploaded as multipart form
                // data.
                if (string.IsNullOrWhiteSpace(file) || !File.Exists(file))
                    return Error(400, "The file field is required.");
                JObject document = new JObject { { "type", type }, { "owner", what == "documents" ? parts[1] : parts[3] }, { "size", new FileInfo(file).Length } };
                ((JArray)account["documents"]).Add(document);
                return Ok(new JObject { { type, new JArray(document) } });
            }
            if (what == "tnc")
            {
                if (r.Method == "POST")
                    account["tnc_accepted"] = req["accepted"] == null || (bool)req["accepted"];
                JObject content = new JObject { { "terms", "http://" + r.Headers["Host"] + "/terms" }, { "privacy", "http://" + r.Headers["Host"] + "/privacy" },
                    { "agreement", "http://" + r.Headers["Host"] + "/agreement" }, { "accepted", account["tnc_accepted"] } };
                return Ok(new JObject { { "entity", "tnc" }, { "status", account["status"] }, { "accepted", account["tnc_accepted"] }, { "content", content } });
            }
            return Error(404, "No such API " + r.Path);
        }

        private static bool Luhn(string number)
        {
            int sum = 0;
            for (int i = 0; i < number.Length; i++)
            {
                int d = number[number.Length - 1 - i] - '0';
                sum += i % 2 == 1 ? (d * 2 > 9 ? d * 2 - 9 : d * 2) : d;
            }
            return sum % 10 == 0;
        }

        private Reply Contact(JObject req)
        {
            if (string.IsNullOrWhiteSpace((string)req["name"]))
                return Error(400, "The name field is required.");
            if (!new[] { "vendor", "customer", "employee", "self" }.Contains((string)req["type"]))
                return Error(400, "Invalid type: " + req["type"]);
            if (!string.IsNullOrEmpty((string)req["email"]) && !Regex.IsMatch((string)req["email"], @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                return Error(400, "The email must be a valid email address.");
            // The same contact made again is the one made before.
            JObject made = Contacts.Values.FirstOrDefault(c => new[] { "name", "email", "contact", "type", "reference_id" }.All(f => (string)c[f] == (string)req[f]));
            if (made == null)
            {
                made = new JObject { { "id", Id("cont_") }, { "entity", "contact" }, { "name", req["name"] }, { "contact", req["contact"] }, { "email", req["email"] }, { "type", req["type"] },
                    { "reference_id", req["reference_id"] }, { "active", true }, { "created_at", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } };
                Contacts[(string)made["id"]] = made;
            }
            return Ok(made);
        }

        private Reply FundAccount(JObject req)
        {
            if (!Contacts.ContainsKey((string)req["contact_id"] ?? ""))
                return Error(400, "The id provided does not exist");
            Reply invalid = InvalidAccount(req);
            if (invalid != null)
                return invalid;
            JObject made = (JObject)req.DeepClone();
            made["id"] = Id("fa_");
            made["entity"] = "fund_account";
            made["active"] = true;
            made["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            FundAccounts[(string)made["id"]] = made;
            return Ok(made);
        }

        /// <summary>A fund account's bank account (IFSC, account number) or card (a number passing Luhn's check), or why not.</summary>
        private static Reply InvalidAccount(JObject fund)
        {
            string kind = (string)fund["account_type"];
            if (kind == "bank_account")
            {
                if (!Regex.IsMatch((string)fund.SelectToken("bank_account.ifsc") ?? "", "^[A-Z]{4}0[A-Z0-9]{6}$"))
                    return Error(400, "The ifsc field is invalid.");
                if (!Regex.IsMatch((string)fund.SelectToken("bank_account.account_number") ?? "", "^[A-Za-z0-9]{5,35}$"))
                    return Error(400, "The account number field is invalid.");
            }
            else if (kind != "card" || !Regex.IsMatch((string)fund.SelectToken("card.number") ?? "", "^[0-9]{12,19}$") || !Luhn((string)fund.SelectToken("card.number")))
                return Error(400, "The card number is invalid.");
            return null;
        }

        private Reply Invoice(Received r, string secret)
        {
            Dictionary<string, string> form = (r.Body ?? "").Split('&').Where(p => p.Contains("="))
                .ToDictionary(p => Uri.UnescapeDataString(p.Substring(0, p.IndexOf('=')).Replace('+', ' ')), p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1).Replace('+', ' ')));
            Func<string, string> get = name => form.ContainsKey(name) ? form[name] : null;
            long amount;
            if (r.Method != "POST")
                return Error(404, "No such API " + r.Path);
            if (!new[] { "invoice", "link" }.Contains(get("type")))
                return Error(400, "The type field is invalid.");
            if (!long.TryParse(get("amount"), out amount) || amount < 100)
                return Error(400, "The amount must be atleast INR 1.00");
            if (string.IsNullOrWhiteSpace(get("description")))
                return Error(400, "The description field is required.");
            string code = Id("").Substring(0, 8), id = Id("inv_");
            JObject invoice = new JObject
            {
                { "id", id }, { "entity", "invoice" }, { "type", get("type") }, { "receipt", get("receipt") }, { "order_id", Id("order_") }, { "status", "issued" }, { "amount", amount },
                { "currency", "INR" }, { "description", get("description") }, { "callback_url", get("callback_url") }, { "callback_method", get("callback_method") },
                { "short_url", "http://" + r.Headers["Host"] + "/i/" + code }, { "created_at", DateTimeOffset.UtcNow.ToUnixTimeSeconds() }
            };
            Invoices[id] = invoice;
            JObject answer = (JObject)invoice.DeepClone();
            Links[code] = invoice;
            invoice["secret"] = secret;
            return Ok(answer);
        }

        private Reply Payout(Received r, JObject req)
        {
            if (r.Path == "/transactions")
            {
                string account = Uri.UnescapeDataString(Regex.Match(r.Query ?? "", "account_number=([^&]*)").Groups[1].Value);
                if (account == "")
                    return Error(400, "The account number field is required.");
                // The statement's balance starts from zero and only falls by each payout, so it
                // goes negative; RazorpayX reports the account's actual balance and lists credits
                // as well.
                long balance = 0;
                JArray items = new JArray();
                foreach (JObject p in Payouts.Where(p => (string)p["account_number"] == account))
                {
                    balance -= (long)p["amount"];
                    items.Add(new JObject { { "id", "txn_" + ((string)p["id"]).Substring(5) }, { "entity", "transaction" }, { "account_number", account }, { "amount", p["amount"] },
                        { "currency", "INR" }, { "credit", 0 }, { "debit", p["amount"] }, { "balance", balance }, { "created_at", p["created_at"] },
                        { "source", new JObject { { "id", p["id"] }, { "entity", "payout" }, { "fund_account_id", p["fund_account_id"] }, { "amount", p["amount"] } } } });
                }
                return Ok(new JObject { { "entity", "collection" }, { "count", items.Count }, { "items", items } });
            }
            if (r.Method != "POST")
                return Error(404, "No such API " + r.Path);
            if (string.IsNullOrWhiteSpace((string)req["account_number"]))
                return Error(400, "The account number field is required.");
            long amount = (long?)req["amount"] ?? 0;
            if (amount < 100)
                return Error(400, "Minimum transaction amount should be 100 paise");
            JObject contact = req["contact"] as JObject, fund = req["fund_account"] as JObject ?? new JObject(), known = null;
            // A payout to a fund account made before names it by its id.
            if (req["fund_account_id"] != null && !FundAccounts.TryGetValue((string)req["fund_account_id"], out known))
                return Error(400, "The id provided does not exist");
            if (known != null)
            {
                fund = known;
                contact = Contacts[(string)known["contact_id"]];
            }
            if (contact == null || string.IsNullOrWhiteSpace((string)contact["name"]))
                return Error(400, "The contact name field is required.");
            if (r.Path == "/payout-links")
            {
                if (string.IsNullOrWhiteSpace((string)contact["email"]) && string.IsNullOrWhiteSpace((string)contact["contact"]))
                    return Error(400, "Either contact number or email is required.");
                JObject link = (JObject)req.DeepClone();
                link["id"] = Id("poutlk_");
                link["entity"] = "payout_link";
                link["status"] = "issued";
                link["short_url"] = "http://" + r.Headers["Host"] + "/p/" + ((string)link["id"]).Substring(7);
                link["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                PayoutLinks.Add(link);
                return Ok(link);
            }
            if (!new[] { "NEFT", "RTGS", "IMPS", "UPI" }.Contains((string)req["mode"]))
                return Error(400, "The mode field is invalid.");
            Reply invalid = InvalidAccount(fund);
            if (invalid != null)
                return invalid;
            JObject payout = (JObject)req.DeepClone();
            payout["id"] = Id("pout_");
            payout["entity"] = "payout";
            payout["fund_account_id"] = known != null ? (string)known["id"] : "fa_" + string.Concat(new SHA1Managed().ComputeHash(Encoding.UTF8.GetBytes(fund.ToString(Formatting.None))).Take(7).Select(b => b.ToString("x2")));
            // A payout stays "processing" here for good, since nothing moves it on, whereas
            // RazorpayX later moves it to a final state such as processed or reversed.
            payout["status"] = "processing";
            payout["failure_reason"] = null;
            payout["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Payouts.Add(payout);
            return Ok(payout);
        }
    }
}
