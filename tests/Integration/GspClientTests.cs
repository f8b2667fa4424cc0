/*
 * Exercises the GST provider client classes directly, with no host. Each test starts a portal
 * server on its own handler, points the static GSPIntegrationService.BaseUrl at it, and checks
 * both what the client builds and the requests the server recorded. The GSTR-1 test chains build,
 * OTP, token, upload and file, passing the session token from GetToken into each later call. The
 * e-way test chains bill building, token, generation and cancellation the same way. Dispose puts
 * the base URL back so other tests see the value they started with.
 */
using System;
using System.Data;
using System.Linq;
using Integration;
using Newtonsoft.Json.Linq;
using StandIns;
using Xunit;
using GSTR1 = Integration.GSPIntegrationService.TaxPro.GSTR1;
using EWay = Integration.GSPIntegrationService.TaxPro.EWay;

namespace Tests.Integration
{
    /// <summary>
    /// The GST provider client against the stand-in portal: a GSTR1 built from report rows,
    /// uploaded in an OTP session and filed, and an e-way bill made from a voucher.
    /// </summary>
    public class GspClientTests : IDisposable
    {
        /// <summary>
        /// Captured when xUnit constructs the class, once per test, before the test changes the
        /// static.
        /// </summary>
        readonly string gspBase = GSPIntegrationService.BaseUrl;

        public void Dispose()
        {
            GSPIntegrationService.BaseUrl = gspBase;
        }

        /// <summary>
        /// Builds a 15-character GSTIN: two-digit state, ten-character PAN, "1Z", then the portal's
        /// check character computed over those 14.
        /// </summary>
        static string Gstin(string state, string pan)
        {
            string first14 = state + pan + "1Z";
            return first14 + GspStandIn.CheckChar(first14);
        }

        static GSTR1.GSTR1_JSON_Input.B2BInvoiceDetail Invoice(string party, string no, string pos, double taxable, double rate, double cgst, double sgst)
        {
            // The invoice value adds the rate to the taxable amount: 1000 at 18% gives 1180, 2000
            // at 12% gives 2240. The supplier's own state is fixed at 27.
            return new GSTR1.GSTR1_JSON_Input.B2BInvoiceDetail
            {
                gst = party, InvNo = no, InvDate = new DateTime(2024, 3, 5), invoice_value = taxable * (100 + rate) / 100, place_of_supply = pos,
                location_state = "27", reverse_charge = "N", invoice_type = "Regular", tax_rate = rate, taxable = taxable, cgst_tax_amount = cgst, sgst_tax_amount = sgst
            };
        }

        [Fact]
        public void GSTR1_is_built_from_report_rows_uploaded_in_an_OTP_session_and_filed()
        {
            GspStandIn portal = new GspStandIn();
            using (StandInServer server = new StandInServer(portal.Handle))
            {
                GSPIntegrationService.BaseUrl = server.BaseUrl;
                string own = Gstin("27", "AAACA1234A"), local = Gstin("27", "AAACB5678B"), karnataka = Gstin("29", "AAACC9999C");

                GSTR1.GSTR1_JSON_Input input = new GSTR1.GSTR1_JSON_Input { gstin = own, from_date = "2024-03-01", to_date = "2024-03-31", gt = 1000000, cur_gt = 250000 };
                input.b2b.Add(Invoice(local, "S/1", "27-Maharashtra", 1000, 18, 90, 90));
                input.b2b.Add(Invoice(karnataka, "S/2", "29-Karnataka", 2000, 12, 0, 0));
                // "27ABC" is not a full GSTIN, so this row must land in the errors table rather
                // than in the file.
                input.b2b.Add(Invoice("27ABC", "S/3", "27-Maharashtra", 500, 5, 12.5, 12.5));
                input.hsn.Add(new GSTR1.GSTR1_JSON_Input.HSNSummary { HSNCode = "847130", HSNDescription = "Laptops", HSNType = "Goods", Unit = "NOS-NUMBERS", Qty = 3, TaxableValue = 3000, Tax_Rate = 18, TotalCGST = 90, TotalSGST = 90, TotalIGST = 240 });
                DataTable errors = new DataTable(), warnings = new DataTable();

                // GetGSTR1JSON returns the file as a JSON string and fills the two tables with the
                // rows it rejected or flagged.
                JObject file = JObject.Parse(GSTR1.GetGSTR1JSON(input, errors, warnings));

                // The filing period is month then year, taken from the from_date 2024-03-01.
                Assert.Equal("032024", (string)file["fp"]);
                // Only two parties remain because the third invoice was rejected.
                Assert.Equal(2, ((JArray)file["b2b"]).Count);
                JToken s2 = file["b2b"].First(p => (string)p["ctin"] == karnataka)["inv"][0];
                Assert.Equal("29", (string)s2["pos"]);
                Assert.Equal("05-03-2024", (string)s2["idt"]);
                // The Karnataka invoice was given zero CGST and SGST, yet IGST of 240 is expected.
                // That is 12% of 2000, since place of supply 29 differs from the supplier's state
                // 27.
                Assert.Equal(240.0, (double)s2["itms"][0]["itm_det"]["iamt"]);
                Assert.Equal(90.0, (double)file["b2b"].First(p => (string)p["ctin"] == local)["inv"][0]["itms"][0]["itm_det"]["camt"]);
                // The unit "NOS-NUMBERS" is cut to its code before the dash.
                Assert.Equal("NOS", (string)file["hsn"]["data"][0]["uqc"]);
                Assert.Equal(1, errors.Rows.Count);
                Assert.Contains("27ABC", (string)errors.Rows[0]["Reason"]);

                Assert.Equal(IntegrationReturnCode.Ok, GSTR1.GenerateOTPGSTR1(own, "taxuser").ReturnCode);
                // The OTP is read from the portal's record, keyed by GSTIN and user name joined
                // with "|".
                string otp = portal.Otps[own + "|taxuser"];
                // A wrong OTP must not yield a token.
                Assert.Equal(IntegrationReturnCode.Error, GSPIntegrationService.TaxPro.GetToken(own, "000000", "taxuser").ReturnCode);
                IntegrationRetObject session = GSPIntegrationService.TaxPro.GetToken(own, otp, "taxuser");
                Assert.Equal(IntegrationReturnCode.Ok, session.ReturnCode);

                // session.Message holds the auth token, which the PUT must carry in its auth-token
                // header.
                IntegrationRetObject upload = GSTR1.UploadGSTR1(own, session.Message, "2024-03-31", otp, "taxuser", file.ToString());
                Assert.Equal(IntegrationReturnCode.Ok, upload.ReturnCode);
                Assert.StartsWith("REF", upload.JsonDataTable);
                // Exactly one PUT is expected, so the upload made no second write.
                Received put = server.Requests.Single(r => r.Method == "PUT");
                Assert.Equal("/taxpayerapi/v2.0/returns/gstr1", put.Path);
                Assert.Contains("ret_period=032024", put.Query);
                Assert.Equal(session.Message, put.Headers["auth-token"]);
                Assert.Equal(2, ((JArray)JObject.Parse(put.Body)["b2b"]).Count);

                // A file whose tax does not match its rate comes back processed with errors.
                JObject wrong = (JObject)file.DeepClone();
                // 18% on 1000, split between CGST and SGST, is 90 each, so 70 no longer matches
                // the rate.
                wrong["b2b"][0]["inv"][0]["itms"][0]["itm_det"]["camt"] = 70;
                IntegrationRetObject refused = GSTR1.UploadGSTR1(own, session.Message, "2024-03-31", otp, "taxuser", wrong.ToString());
                Assert.Equal(IntegrationReturnCode.Error, refused.ReturnCode);
                Assert.Contains("processed with errors", refused.Message);
                Assert.Contains("does not match rate 18", refused.JsonDataTableExtn);

                IntegrationRetObject filed = GSTR1.SubmitAndFileGSTR1(own, session.Message, "2024-03-01", "2024-03-31", 1000000, 250000, otp, "taxuser");
                Assert.Equal(IntegrationReturnCode.Ok, filed.ReturnCode);
                // The acknowledgement begins with the state code 27 and the period 032024.
                Assert.StartsWith("AA27032024", filed.JsonDataTable);
                // The last request is the filing, and its body counts two B2B records, matching
                // the two parties uploaded.
                Received file_call = server.Requests.Last();
                Assert.Contains("action=RETFILE", file_call.Query);
                Assert.Equal(2, (int)JObject.Parse(file_call.Body)["b2b"]["records"]);
            }
        }

        [Fact]
        public void EWay_bill_is_made_from_a_voucher_and_is_valid_for_its_distance()
        {
            GspStandIn portal = new GspStandIn();
            using (StandInServer server = new StandInServer(portal.Handle))
            {
                GSPIntegrationService.BaseUrl = server.BaseUrl;
                string own = Gstin("27", "AAACA1234A"), buyer = Gstin("29", "AAACC9999C");
                // The e-way user and password are registered for the seller's GSTIN as
                // user|password, which GetToken below checks.
                portal.EWayUsers[own] = "ewbuser|secret";

                EWay.EWayDataInput voucher = new EWay.EWayDataInput
                {
                    vid = Guid.NewGuid().ToString(), vno = "INV/77", vdate = new DateTime(2024, 3, 5), docType = EWay.DocType.Invoice, subSupplyType = EWay.SubSupplyType.Supply,
                    location_name = "Seller Pvt Ltd", location_gst_no = own, location_address = "1 Mill Road", location_city_name = "Pune", location_pin = 411001, location_state_code = 27,
                    party_gst_no = buyer, party_name = "Buyer Ltd", party_address1 = "2 Lake Road", party_pin = 560001, party_state_code = 29, destination = "Bengaluru",
                    bill_amount = 11200, trans_mode = EWay.TransMode.ROAD, distance = 840, transporter_name = "Fast Movers", vehicle_no = "MH-12 AB 1234"
                };
                voucher.detail.Add(new EWay.EWayDataInputDetail { sequence = 1, item_name = "Laptop", hsn_code = "847130", qty = 2, unit_name = "Nos", taxable = 10000, igst_tax_rate = 12, igst_tax_amount = 1200, tax_amount = 1200 });
                // This voucher has no detail rows, so it must be dropped from the bills and
                // reported in the result table instead.
                EWay.EWayDataInput unfit = new EWay.EWayDataInput { vid = Guid.NewGuid().ToString(), vno = "INV/78", location_gst_no = own, location_pin = 411001 };
                DataTable result = new DataTable();
                string error = "";

                // One call turns the vouchers into a bill list and writes a result row for each
                // voucher it could not use. error stays empty because an unfit voucher is not a
                // call failure.
                EWay.BillUploadMain bills = EWay.GetEWayBills(new[] { voucher, unfit }.ToList(), result, ProjectMode.Prod, ref error);

                Assert.Equal("", error);
                Assert.Single(bills.billLists);
                Assert.Equal("INV/78", (string)result.Rows[0]["bill_no"]);
                Assert.Equal("No item", (string)result.Rows[0]["response"]);
                EWay.Bill bill = bills.billLists[0];
                // Dashes and spaces are stripped from the vehicle number.
                Assert.Equal("MH12AB1234", bill.vehicleNo);
                // Road transport is sent as mode "1".
                Assert.Equal("1", bill.transMode);
                Assert.Equal(1200.0, bill.igstValue);

                Assert.Equal(IntegrationReturnCode.Error, EWay.GetToken(own, "ewbuser", "wrong").ReturnCode);
                IntegrationRetObject session = EWay.GetToken(own, "ewbuser", "secret");
                Assert.Equal(IntegrationReturnCode.Ok, session.ReturnCode);
                DataTable made = new DataTable();
                // The session token from GetToken is passed along with the user and password; made
                // receives a row per generated bill.
                IntegrationRetObject ret = EWay.GenerateEWayBill("Seller Pvt Ltd", session.Message, bills, made, "", "ewbuser", "secret");

                Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
                JObject sent = JObject.Parse(server.Requests.Last().Body);
                // The voucher id is not sent to the portal, yet it comes back as bill_id in the
                // responses, so the client maps it back itself.
                Assert.Null(sent["bill_id"]);
                Assert.Equal(840, (int)sent["transDistance"]);
                JArray responses = JArray.Parse(ret.JsonDataTable);
                Assert.Equal(voucher.vid, (string)responses[0]["bill_id"]);
                Assert.True((bool)responses[0]["Success"]);
                string number = (string)responses[0]["eway_bill_no"];
                Assert.Equal(number, (string)made.Rows[0]["eway_bill_no"]);
                // 840 km is five days of 200 km begun: valid to the end of the fifth day after today.
                Assert.StartsWith(DateTime.Now.Date.AddDays(4).ToString("dd/MM/yyyy"), (string)responses[0]["EwbValidTill"]);
                // The first returned document must be a PDF, checked by its first four bytes.
                Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(ret.ListDocumentFile[0], 0, 4));

                // Cancelling needs the voucher id, number and e-way bill number from the
                // generation above, plus the same session token and credentials.
                EWay.CancelEWayInput cancel = new EWay.CancelEWayInput { userGstin = own, token = session.Message, eway_user_name = "ewbuser", eway_password = "secret" };
                cancel.detail.Add(new EWay.CancelEWayInput.DetailInfo { vid = voucher.vid, vno = voucher.vno, eway_bill_no = number });
                IntegrationRetObject cancelled = EWay.CancelEWayBill(cancel, new DataTable());
                Assert.True((bool)JArray.Parse(cancelled.JsonDataTable)[0]["Success"]);
                // AckDt is today's date in dd/MM/yyyy.
                Assert.Equal(DateTime.Now.ToString("dd/MM/yyyy"), (string)JArray.Parse(cancelled.JsonDataTable)[0]["AckDt"]);
            }
        }
    }
}
