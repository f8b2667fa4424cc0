// Stand-in for OneAssist's partner onboarding (at oneassist_production_url / oneassist_uat_url): POST
// /apigateway/OASYS/webservice/rest/customer/onboardCustomer with the partner's key (header Authorization) enrols the
// customers and the devices they bought (customerInfo with assetInfo, addressInfo, orderInfo with the plan, partner code
// and application number) in one of the partner's protection plans: the answer names the order, the membership (from
// the day of the purchase for the plan's months) and the plan's product, with status "success"; a request OneAssist
// can't take is answered with status "failure" and its message (an unknown key with 401).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class OneAssistStandIn
    {
        public sealed class Plan
        {
            public string Name, ProductCode, ProductName;
            public double Price, Discount;
            public int Months;
            /// <summary>The highest invoice value of a device the plan covers.</summary>
            public double MaxInvoiceValue;
        }

        public sealed class Partner
        {
            public string Key;
            /// <summary>The partner's plans by plan code.</summary>
            public readonly Dictionary<string, Plan> Plans = new Dictionary<string, Plan>();
            /// <summary>Memberships made, by application number.</summary>
            public readonly Dictionary<string, JObject> Memberships = new Dictionary<string, JObject>();
        }

        /// <summary>Partners by partner code.</summary>
        public readonly Dictionary<string, Partner> Partners = new Dictionary<string, Partner>();

        public static bool Asks(string path)
        {
            return path == "/apigateway/OASYS/webservice/rest/customer/onboardCustomer";
        }

        private static Reply Failure(string message)
        {
            return new Reply { Body = JsonConvert.SerializeObject(new { status = "failure", message = message }) };
        }

        public Reply Handle(Received r)
        {
            string key = r.Headers["Authorization"] ?? "";
            Partner partner = Partners.Values.FirstOrDefault(p => p.Key == key);
            if (partner == null)
                return new Reply { Status = 401, Body = JsonConvert.SerializeObject(new { status = "failure", message = "Unauthorized" }) };
            JObject q;
            try { q = JObject.Parse(r.Body); }
            catch (Exception) { return Failure("The request is not JSON"); }
            JObject order = q["orderInfo"] as JObject;
            if (order == null || !Partners.ContainsKey((string)order["partnerCode"] ?? "") || Partners[(string)order["partnerCode"]] != partner)
                return Failure("partnerCode does not match the authorization");
            Plan plan;
            if (!partner.Plans.TryGetValue((string)order["planCode"] ?? "", out plan))
                return Failure("Invalid planCode " + (string)order["planCode"]);
            string application = (string)order["applicationNo"];
            if (string.IsNullOrWhiteSpace(application) || partner.Memberships.ContainsKey(application))
                return Failure("applicationNo is missing or already onboarded");
            JArray customers = q["customerInfo"] as JArray;
            if (customers == null || customers.Count == 0 || customers.Any(c => string.IsNullOrWhiteSpace((string)c["firstName"]) || string.IsNullOrWhiteSpace((string)c["mobileNumber"])))
                return Failure("customerInfo with firstName and mobileNumber is required");
            List<JToken> assets = customers.SelectMany(c => c["assetInfo"] as JArray ?? new JArray()).ToList();
            if (assets.Count == 0)
                return Failure("assetInfo is required");
            DateTime start = DateTime.MinValue;
            foreach (JToken asset in assets)
            {
                DateTime bought;
                if ((string)asset["productCode"] != plan.ProductCode)
                    return Failure("Plan " + (string)order["planCode"] + " does not cover product " + (string)asset["productCode"]);
                if (string.IsNullOrWhiteSpace((string)asset["serialNo1"]))
                    return Failure("serialNo1 is required");
                if ((double)asset["invoiceValue"] <= 0 || (double)asset["invoiceValue"] > plan.MaxInvoiceValue)
                    return Failure("invoiceValue " + (double)asset["invoiceValue"] + " is outside the plan's range");
                if (!DateTime.TryParse((string)asset["invoiceDate"], CultureInfo.InvariantCulture, DateTimeStyles.None, out bought) || bought.Date > DateTime.Today)
                    return Failure("invoiceDate " + (string)asset["invoiceDate"] + " is not a date of purchase");
                start = bought.Date > start ? bought.Date : start;
            }
            int number = Partners.Values.Sum(p => p.Memberships.Count) + 1;
            JObject answer = JObject.FromObject(new
            {
                status = "success",
                message = "Customer onboarded",
                customerOrderInfo = new { orderID = "OA" + start.ToString("yyyyMMdd") + number.ToString("D5"), planName = plan.Name, price = plan.Price, discount = plan.Discount },
                membershipInfo = new
                {
                    membershipNumber = "M" + (string)order["partnerCode"] + number.ToString("D6"), startDate = start.ToString("yyyy-MM-dd"),
                    endDate = start.AddMonths(plan.Months).AddDays(-1).ToString("yyyy-MM-dd"), primaryCustomerId = 100000 + number,
                },
                productInfo = new { productCode = plan.ProductCode, productName = plan.ProductName },
            });
            partner.Memberships[application] = answer;
            return new Reply { Body = answer.ToString(Formatting.None) };
        }
    }
}
