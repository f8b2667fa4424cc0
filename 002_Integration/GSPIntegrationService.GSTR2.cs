/*
 * Fetches GSTR2A and GSTR2B data from the portal's returns endpoint for one taxpayer and month.
 * GetGstr2A calls the shared Fetch twice in a fixed order, the B2B action and then the CDN action.
 * Part reduces each reply to a JSON string holding just that section, and both strings go into a
 * GSTR2AResponse that is serialized into Message. GSTR2B has its own OTP and token calls, and
 * GetGstr2B makes one Fetch and puts the reply's data into JsonDataTable. Fetch builds the GET
 * path from the return name and hands the raw reply to ParseReturnReply; when that gives null, the
 * caller stops with an Error carrying the message it produced.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    public static partial class GSPIntegrationService
    {
        public static partial class TaxPro
        {
            /// <summary>
            /// The auto-drafted inward supplies of a month as the suppliers filed them.
            /// </summary>
            public static class GSTR2A
            {
                /// <summary>
                /// The B2B part and the credit/debit note part of GSTR2A, each as the portal's JSON.
                /// </summary>
                public class GSTR2AResponse
                {
                    /// <summary>
                    /// Holds compact JSON of the form {"b2b": [...]} built by Part, not a parsed
                    /// object; str_resp_gstr2a_cdn holds the {"cdn": [...]} form.
                    /// </summary>
                    public string str_resp_gstr2a;
                    public string str_resp_gstr2a_cdn;
                }

                public class ItemDetail
                {
                    public double rt;
                    public double txval;
                    public double iamt;
                    public double camt;
                    public double samt;
                    public double csamt;
                }

                public class Item
                {
                    public int num;
                    public ItemDetail itm_det;
                }

                public class Invoice
                {
                    public string chksum;
                    public string inum;
                    public string idt;
                    public double val;
                    public string pos;
                    public string rchrg;
                    public string inv_typ;
                    public List<Item> itms;
                }

                public class Supplier
                {
                    public string ctin;
                    public string cfs;
                    public List<Invoice> inv;
                }

                /// <summary>
                /// MainData and MainDataCDN use the same top-level keys as the strings Part builds,
                /// b2b and cdn, so those strings match their shape.
                /// </summary>
                public class MainData
                {
                    public List<Supplier> b2b;
                }

                public class Note
                {
                    public string chksum;
                    public string ntty;
                    public string nt_num;
                    public string nt_dt;
                    public double val;
                    public string rchrg;
                    public string inum;
                    public string idt;
                    public List<Item> itms;
                }

                public class SupplierNotes
                {
                    public string ctin;
                    public string cfs;
                    public List<Note> nt;
                }

                public class MainDataCDN
                {
                    public List<SupplierNotes> cdn;
                }

                /// <summary>
                /// Fetches both parts of GSTR2A for the month; Message carries them as
                /// GSTR2AResponse.
                /// </summary>
                public static IntegrationRetObject GetGstr2A(string gst_no, int month, int year, string token, string otp, string gstn_user_name)
                {
                    // Single quotes are stripped, and a null GSTIN becomes empty so that Replace
                    // is never called on null.
                    gst_no = (gst_no ?? "").Replace("'", "");
                    // Two-digit month followed by the year: month 3 gives "03" and month 12 gives
                    // "12", each followed by the year digits.
                    string ret_period = month.ToString("D2") + year;
                    GSTR2AResponse resp = new GSTR2AResponse();
                    string message;

                    // B2B is fetched first. If it fails, CDN is never requested, and a CDN failure
                    // below discards the B2B part already read, so the caller gets both parts or
                    // an error.
                    JObject b2b = Fetch("gstr2a", "B2B", gst_no, ret_period, token, gstn_user_name, out message);
                    if (b2b == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                    resp.str_resp_gstr2a = Part(b2b, "b2b");

                    JObject cdn = Fetch("gstr2a", "CDN", gst_no, ret_period, token, gstn_user_name, out message);
                    if (cdn == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                    resp.str_resp_gstr2a_cdn = Part(cdn, "cdn");

                    return new IntegrationRetObject(IntegrationReturnCode.Ok, IntegrationConvert.ClassToJson(resp));
                }

                /// <summary>
                /// {"b2b": [...]} of a reply whose data holds the section; an empty section when
                /// the portal has no records for the month.
                /// </summary>
                static string Part(JObject reply, string section)
                {
                    // A reply without a data key is searched at its top level. For example,
                    // {"data":{"b2b":[x]}} gives {"b2b":[x]}, while a month with no b2b key gives
                    // {"b2b":[]}, so the section key is always present.
                    JToken data = reply["data"] ?? reply;
                    JToken part = data[section] ?? new JArray();
                    return new JObject { { section, part } }.ToString(Formatting.None);
                }
            }

            /// <summary>
            /// One GET of a return section in a taxpayer session.
            /// </summary>
            internal static JObject Fetch(string rtn, string action, string gstin, string ret_period, string token, string gstn_user_name, out string message)
            {
                string error;
                // Passes action, gstin and ret_period to Send as a dictionary, along with session
                // headers built from the GSTIN, token and user name, and sends no body.
                string reply = Send(Method.GET, "/taxpayerapi/v2.0/returns/" + rtn, new Dictionary<string, string> { { "action", action }, { "gstin", gstin }, { "ret_period", ret_period } },
                    SessionHeaders(gstin, token, gstn_user_name), null, out error);
                // The label for ParseReturnReply is the upper-cased return name plus the action,
                // for example "GSTR2A B2B" or "GSTR2B GET2B".
                return ParseReturnReply(reply, error, rtn.ToUpper() + " " + action, out message);
            }

            /// <summary>
            /// The static statement of input tax credit of a month. It has its own session, so
            /// its token is asked and kept apart from the other returns'.
            /// </summary>
            public static class GSTR2B
            {
                public static IntegrationRetObject GenerateOTPGSTR2B(string gstin, string gstn_user_name)
                {
                    // Strips quotes the same way the fetch methods do, so the OTP request and the
                    // later fetch use the same GSTIN.
                    return RequestOTP((gstin ?? "").Replace("'", ""), gstn_user_name);
                }

                public static IntegrationRetObject GetToken(string gstin, string otp, string gstn_user_name)
                {
                    return TaxPro.GetToken((gstin ?? "").Replace("'", ""), otp, gstn_user_name);
                }

                /// <summary>
                /// JsonDataTable carries the statement's data as the portal gives it.
                /// </summary>
                public static IntegrationRetObject GetGstr2B(string gst_no, string token, int month, int year, string otp, string gstn_user_name)
                {
                    gst_no = (gst_no ?? "").Replace("'", "");
                    string message;
                    // One GET2B fetch covers the whole statement, and the period is built the same
                    // way as in GetGstr2A.
                    JObject reply = Fetch("gstr2b", "GET2B", gst_no, month.ToString("D2") + year, token, gstn_user_name, out message);
                    if (reply == null)
                        return new IntegrationRetObject(IntegrationReturnCode.Error, message);
                    // On success Message stays empty and the payload travels only in
                    // JsonDataTable, unlike GSTR2A, which uses Message.
                    IntegrationRetObject ret = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
                    // Falls back to the whole reply when there is no data key, as Part does.
                    JToken data = reply["data"] ?? reply;
                    ret.JsonDataTable = data.ToString(Formatting.None);
                    return ret;
                }
            }
        }
    }
}
