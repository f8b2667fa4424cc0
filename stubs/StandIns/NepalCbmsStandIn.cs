// Stand-in for Nepal's central billing monitoring system (CBMS) of the Inland Revenue Department (the host's
// nepal_cbms_url): POST /api/bill reports a sales bill and /api/billreturn a sales return (credit note), each with the
// seller's API user and password. It answers a bare code as CBMS does: 200 saved, 100 wrong credentials, 101 already
// reported, 104 invalid data (PANs of 9 digits, a fiscal year such as 2081.082, a Nepali date yyyy.mm.dd, totals that
// add up), 105 the return's bill was never reported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class NepalCbmsStandIn
    {
        /// <summary>API users (name: password), as the department gives them to a seller.</summary>
        public readonly Dictionary<string, string> Users = new Dictionary<string, string>();
        /// <summary>Bills and returns reported, as sent.</summary>
        public readonly List<JObject> Bills = new List<JObject>(), Returns = new List<JObject>();

        public static bool Asks(string path)
        {
            return path == "/api/bill" || path == "/api/billreturn";
        }

        private static Reply Code(int code)
        {
            return new Reply { Body = code.ToString() };
        }

        public Reply Handle(Received r)
        {
            JObject b;
            try { b = JObject.Parse(r.Body); }
            catch (Exception) { return Code(104); }
            Func<string, string> s = name => (string)b[name] ?? "";
            string password;
            if (!Users.TryGetValue(s("username"), out password) || password != s("password"))
                return Code(100);
            bool bill = r.Path == "/api/bill";
            string number = s(bill ? "invoice_number" : "credit_note_number"), date = s(bill ? "invoice_date" : "credit_note_date");
            double total = (double?)b["total_sales"] ?? 0, parts = new[] { "taxable_sales_vat", "vat", "excisable_amount", "excise", "taxable_sales_hst", "hst", "amount_for_esf", "esf", "export_sales", "tax_exempted_sales" }
                .Sum(k => (double?)b[k] ?? 0);
            if (!Regex.IsMatch(s("seller_pan"), "^[0-9]{9}$") || !Regex.IsMatch(s("fiscal_year"), @"^\d{4}\.\d{3}$") || !Regex.IsMatch(date, @"^\d{4}\.\d{2}\.\d{2}$")
                || number == "" || total <= 0 || Math.Abs(total - parts) > 0.01 || (s("buyer_pan") != "" && s("buyer_pan") != "0" && !Regex.IsMatch(s("buyer_pan"), "^[0-9]{9}$")))
                return Code(104);
            Func<JObject, string, bool> same = (x, key) => (string)x["seller_pan"] == s("seller_pan") && (string)x["fiscal_year"] == s("fiscal_year") && (string)x[key] == number;
            if (bill ? Bills.Any(x => same(x, "invoice_number")) : Returns.Any(x => same(x, "credit_note_number")))
                return Code(101);
            if (!bill && !Bills.Any(x => (string)x["seller_pan"] == s("seller_pan") && (string)x["invoice_number"] == s("ref_invoice_number")))
                return Code(105);
            (bill ? Bills : Returns).Add(b);
            return Code(200);
        }
    }
}
