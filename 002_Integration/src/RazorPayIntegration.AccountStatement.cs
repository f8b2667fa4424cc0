/*
 * Fetches a Razorpay account statement for one account and returns it as a JSON-serialized table.
 * The raw response from postData is parsed into a dynamic object. A blank body, a failed parse or
 * a missing items array each yields an Error result. Each item becomes one row of a fixed
 * eleven-column DataTable, which is serialized into the JsonDataTable of an Ok result.
 */
using Integration;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Data;
using System.Reflection;
using System.Security.Cryptography;

namespace Integration
{
    public static partial class RazorPayIntegration
    {
        /// <summary>
        /// apiKey and secretKey default to empty strings and are passed unchanged to postData.
        /// </summary>
        public static IntegrationRetObject GetAccountStatement(string account_no, string apiKey = "", string secretKey = "")
        {
            JObject joutput = new JObject();

            // The account's keys go with the account number.
            string lsret = postData(url_type.GetAccountStatement, "", account_no, "", apiKey, secretKey);
            // A null, empty or whitespace-only response is rejected before any parsing is
            // attempted.
            if (string.IsNullOrWhiteSpace(lsret))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Get Account Statement");

            dynamic lsoutput = IntegrationConvert.JsonToDynamicObject(lsret);

            // A null from the converter counts as an unparseable body, so the raw text is both
            // logged and echoed in the error message.
            if (lsoutput == null)
            {
                ABLogger.LogException(MethodInfo.GetCurrentMethod(), null, "Razorpay Get Account Statement Failure : " + lsret, "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + lsret);
            }
            // An object without items is an error rather than an empty statement, while an empty
            // items array still returns Ok with zero rows.
            if (lsoutput.items == null)
            {
                ABLogger.LogException(MethodInfo.GetCurrentMethod(), null, "Razorpay Get Account Statement, Items is null", "");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Razorpay Get Account Statement, Items is null");
            }
            DataTable ldt = new DataTable();
            ldt.Columns.Add("id");
            ldt.Columns.Add("created_at");
            ldt.Columns.Add("currency");
            // Amount columns are typed decimal, so the DataTable converts the double values
            // assigned below when they are stored.
            ldt.Columns.Add("credit", typeof(decimal));
            ldt.Columns.Add("debit", typeof(decimal));
            ldt.Columns.Add("balance", typeof(decimal));
            ldt.Columns.Add("payer_name");
            ldt.Columns.Add("payer_account");
            ldt.Columns.Add("payer_ifsc");
            ldt.Columns.Add("mode");
            ldt.Columns.Add("fund_account_id");

            IntegrationRetObject loret = new IntegrationRetObject(IntegrationReturnCode.Ok, "");

            foreach (var row in lsoutput.items)
            {
                DataRow rt = ldt.NewRow();
                rt["id"] = IntegrationConvert.ToString(row.id);
                rt["created_at"] = IntegrationConvert.ToString(row.created_at);
                rt["currency"] = IntegrationConvert.ToString(row.currency);
                rt["credit"] = IntegrationConvert.ToDouble(row.credit);
                rt["debit"] = IntegrationConvert.ToDouble(row.debit);
                rt["balance"] = IntegrationConvert.ToDouble(row.balance);
                // Payer details are filled only for bank_transfer sources, and fund_account_id
                // only for payout sources. For any other or missing source, those columns stay
                // DBNull.
                if (row.source != null && IntegrationConvert.ToString(row.source.entity) == "bank_transfer")
                {
                    rt["payer_name"] = IntegrationConvert.ToString(row.source.payer_name);
                    rt["payer_account"] = IntegrationConvert.ToString(row.source.payer_account);
                    rt["payer_ifsc"] = IntegrationConvert.ToString(row.source.payer_ifsc);
                    rt["mode"] = IntegrationConvert.ToString(row.source.mode);
                }
                if (row.source != null && IntegrationConvert.ToString(row.source.entity) == "payout")
                {
                    rt["fund_account_id"] = IntegrationConvert.ToString(row.source.fund_account_id);
                }
                ldt.Rows.Add(rt);
            }
            loret.JsonDataTable = IntegrationConvert.DataTableToJSon(ldt);

            return loret;
        }
    }
}
