/*
 * Integration tests that drive the host's print-format, dashboard, custom-query, reporting-feed,
 * bank-book and stats endpoints through the shared company of the "Company" collection, then check
 * the answers against figures worked out from what each test saved. Most tests create their own
 * invoices, parties, items or users, and tell them apart by a fresh Guid or a Guid-derived tag,
 * because the company and its data are shared with the other tests. Some checks compare a count or
 * balance taken before and after a save, so rows left by other tests cancel out. The one test that
 * turns on a company-wide setting turns it off again in a finally block.
 */
using System;
using System.Linq;
using System.Text;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Print formats, the user's dashboard and custom report queries of the registered company, through the host.
    /// </summary>
    [Collection("Company")]
    public class ReportJobs5Tests
    {
        /// <summary>
        /// The shared company fixture, injected by xUnit for the "Company" collection; every host
        /// call, SQL scalar lookup and signed-in user detail comes through it.
        /// </summary>
        private readonly CompanyFixture company;

        /// <summary>
        /// xUnit builds one instance per test and passes the same collection fixture each time, so
        /// state lives in the company's data and not in this class.
        /// </summary>
        public ReportJobs5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Serializes any value to compact single-line JSON and escapes it for a query string. For
        /// example, an empty string array gives "[]", escaped as "%5B%5D", which is how the tests
        /// pass arrays such as replicate_for_users, column_detail and filter_detail in a URL.
        /// </summary>
        private static string Query(object value)
        {
            return Uri.EscapeDataString(JToken.FromObject(value).ToString(Newtonsoft.Json.Formatting.None));
        }

        [Fact]
        public void A_custom_print_format_is_saved_made_the_default_previewed_on_an_invoice_and_deleted()
        {
            // the latest sale of the company (by date) is the one the preview takes
            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), edit: s => s.vdate = "2099-12-31");
            // The buyer's name is read back from the saved invoice, so the check on the rendered
            // PDF below does not depend on how JobDocuments names its parties.
            string id = Guid.NewGuid().ToString(), buyer = company.Scalar("select p.name from tr_invoice i join mst_party p on p.id = i.party_id where i.id = '" + sale[0] + "'");
            // The layout is stored as-is, so a byte-for-byte round trip through SavePrintFormat
            // and GetPrintFormatDetail can be checked after decoding.
            string layout = "<XtraReportsLayoutSerializer ControlType=\"DevExpress.XtraReports.UI.XtraReport\" Name=\"Counter copy\" />";
            // predefined is false and next_format_id is empty, so this is a user format with no
            // chained format. The same object is saved again at the end, with next_format_id
            // pointing at itself.
            var format = new JObject { ["id"] = id, ["name"] = "Counter copy", ["vtype"] = 6, ["print_type"] = 2, ["predefined"] = false, ["next_format_id"] = "",
                ["format_data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(layout)) };
            company.CallOk("ABUtilityService", "SavePrintFormat", format);
            // Marking the new format as the default for sales invoices is what makes is_default
            // read 1 in the list below.
            company.CallOk("ABUtilityService", "UpdateDefaultPrintFormat?entry_type=SalesInvoice&format_id=" + id);
            // Single fails if the new id is missing from the list or appears twice, so this also
            // checks that the save did not duplicate the format.
            JToken listed = JArray.Parse(company.CallOk("ABDataService", "GetPrintFormatList?vtype=6&sub_type=0")).Single(f => (string)f["id"] == id);
            Assert.Equal(new object[] { "Counter copy", 1 }, new object[] { (string)listed["name"], (int)listed["is_default"] });
            JObject detail = JObject.Parse(company.CallOk("ABUtilityService", "GetPrintFormatDetail?vtype=6&vid=&format_id=" + id));
            Assert.Equal(layout, Encoding.UTF8.GetString(Convert.FromBase64String((string)detail["format_data"])));

            // The sale was dated 2099-12-31, so it is later than any other sale in the shared
            // company and the preview lookup should pick it.
            Assert.Equal(sale[0], (string)company.Call("ABDataService", "GetTopOneVIDForPrintPreview?vtype=SalesInvoice")["IDValue"]);
            // The default-format list is expected to hold only predefined formats, so the custom
            // one just saved must not appear in it.
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetDefaultPrintFormatList?vtype=6&sub_type=0")), f => (string)f["id"] == id || !(bool)f["predefined"]);
            JObject preview = company.Call("ABUtilityService", "GetSampleDocumentPreview?format_id=" + id + "&voucher_id=" + sale[0] + "&vtype=6");
            // DocumentFile arrives as a JSON array of byte values. ISO-8859-1 maps each byte to
            // exactly one character, so the binary PDF survives as text and its header and the
            // buyer's name can be searched for.
            string pdf = Encoding.GetEncoding("ISO-8859-1").GetString(preview["DocumentFile"].Select(b => (byte)b).ToArray());
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains(buyer, pdf);

            // After deletion, the list must no longer contain the id. The save that follows reuses
            // the same object with next_format_id set to its own id, and the host is expected to
            // refuse it with a message containing "cannot be same".
            company.CallOk("ABUtilityService", "DeleteDocumentPrintFormat?vtype=6&format_id=" + id);
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetPrintFormatList?vtype=6&sub_type=0")), f => (string)f["id"] == id);
            format["next_format_id"] = id;
            Assert.Contains("cannot be same", (string)company.Call("ABUtilityService", "SavePrintFormat", format)["Message"]);
        }

        [Fact]
        public void A_user_dashboard_is_configured_shown_with_its_figures_and_widgets_and_reset()
        {
            // The dashboard configuration is per user, so the test configures and later resets the
            // signed-in user's own dashboard.
            string user = (string)company.LoggedIn["user_id"];
            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            string buyer = company.Scalar("select p.name from tr_invoice i join mst_party p on p.id = i.party_id where i.id = '" + sale[0] + "'");
            // Two key-figure groups are chosen (Sales in position 1, Purchase in position 2) and
            // one Debtors widget shown as a grid. These are the values the display and data calls
            // are checked against.
            var config = new ABIDashboardConfig();
            config.key_figure_groups.Add(new ABIDashboardConfigKeyFigureGroupDetail(1, AbDashboardKeyFigureGroup.Sales, null));
            config.key_figure_groups.Add(new ABIDashboardConfigKeyFigureGroupDetail(2, AbDashboardKeyFigureGroup.Purchase, null));
            config.widgets.Add(new ABIDashboardConfigWidgetDetail(1, AbDashboardWidgetType.Debtors, AbDashboardWidgetDataType.Grid, ABChartPallet.ColDodgerBlue));
            // An empty replicate_for_users array ("[]") means the configuration is saved for this
            // user only.
            company.CallOk("ABDataService", "SaveDashboardConfiguration?user_id=" + user + "&replicate_for_users=" + Query(new string[0]), config);

            JObject shown = JObject.Parse(company.CallOk("ABDataService", "DisplayDashboardConfiguration?user_id=" + user));
            // The display answers five key-figure group slots: the two configured groups in order,
            // then three slots with group_type 0.
            Assert.Equal(new[] { (int)AbDashboardKeyFigureGroup.Sales, (int)AbDashboardKeyFigureGroup.Purchase, 0, 0, 0 }, shown["key_figure_groups"].Select(g => (int)g["group_type"]));
            var filter = new JObject { ["Refresh"] = true };
            JArray groups = JArray.Parse(company.CallOk("ABDataService", "GetDynamicDashboardKeyFigures", filter));
            // Only the first two groups are checked, in order. Take(2) ignores any further groups
            // the host may answer.
            Assert.Equal(new[] { "Sales", "Purchase" }, groups.Take(2).Select(g => (string)g["Title"]));
            // Every Sales key figure must start with a digit from 1 to 9. This means a nonzero,
            // non-negative leading digit, which holds because the test has just made a sale.
            Assert.All(groups[0]["KeyFigures"], f => Assert.Matches("^[1-9]", (string)f["Value"]));
            JArray widgets = JArray.Parse(company.CallOk("ABDataService", "GetDynamicDashboardWidgets", filter));
            // Data is a JSON string inside the answer, so it is parsed a second time. The buyer
            // owes the whole invoice: 2 × 5000 = 10000 taxable plus 12% tax of 1200 gives 11200.
            Assert.Equal(11200.0, (double)JArray.Parse((string)widgets[0]["Data"]).Single(r => (string)r["name"] == buyer)["balance"]);

            // Deleting takes a JSON array of user ids. After it, the display no longer lists a
            // Sales group, and the first key-figure group the host answers is titled "Sales
            // Return".
            company.CallOk("ABDataService", "DeleteDashboardConfiguration", new JArray(user));
            shown = JObject.Parse(company.CallOk("ABDataService", "DisplayDashboardConfiguration?user_id=" + user));
            Assert.DoesNotContain(shown["key_figure_groups"], g => (int)g["group_type"] == (int)AbDashboardKeyFigureGroup.Sales);
            Assert.Equal("Sales Return", (string)JArray.Parse(company.CallOk("ABDataService", "GetDynamicDashboardKeyFigures", filter))[0]["Title"]);
        }

        [Fact]
        public void Dashboard_details_give_a_customer_owing_after_a_cash_receipt_the_cash_balance_and_a_vendor_credited_for_TDS()
        {
            // tag is six hex characters from a new Guid. It makes the TDS item and supplier names
            // unique, so the vendor row can be found among other tests' data.
            string today = DateTime.Today.ToString("yyyy-MM-dd"), tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            string party = company.Scalar("select party_id from tr_invoice where id = '" + sale[0] + "'"), buyer = company.Scalar("select name from mst_party where id = '" + party + "'");
            // Reads the cash side of the cash/bank dashboard detail twice: once from the payload
            // CompanyFixture.Ok returns and once from JsonDataTableExtn. It sums the amount of
            // rows whose type is "Cash", and treats a missing table as an empty array. The two
            // sums are compared before and after the receipt.
            Func<double[]> cash = () =>
            {
                JObject detail = company.Call("ABDataService", "GetDashboardDataCashBankDetail");
                Func<string, double> sum = rows => JArray.Parse(rows ?? "[]").Where(r => (string)r["type"] == "Cash").Sum(r => (double)r["amount"]);
                return new[] { sum(CompanyFixture.Ok(detail)), sum((string)detail["JsonDataTableExtn"]) };
            };
            // A snapshot is taken before the receipt, so only the difference is checked. This
            // keeps other tests' cash entries out of the result.
            double[] before = cash();
            // The receipt debits a cash ledger (cash_bank_type 1) with 700 and credits the buyer's
            // under-ledger with 700, tagged with the party so it reduces what that party owes.
            // Both sides carry equal foreign and local amounts at rate 1.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1") },
                ["narration"] = "part", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and cash_bank_type = 1 limit 1") },
                        ["debit_credit"] = 0, ["amount_fc"] = 700.0, ["amount_lc"] = 700.0 },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = company.Scalar("select under_ledger_id from mst_party where id = '" + party + "'") },
                        ["party"] = new JObject { ["id"] = party }, ["debit_credit"] = 1, ["amount_fc"] = 700.0, ["amount_lc"] = 700.0 }),
            });
            // The Debtors widget is read with Refresh true. The buyer's balance is 11200 from the
            // invoice minus the 700 received, which is 10500.
            JObject debtors = JObject.Parse(company.CallOk("ABDataService", "GetDashboardWidgetDataNew?widget_type=" + AbDashboardWidgetType.Debtors, new JObject { ["Refresh"] = true }));
            JArray owing = JArray.Parse((string)debtors["Data"]);
            Assert.Equal(10500.0, (double)owing.Single(r => (string)r["name"] == buyer)["balance"]);
            JArray watch = JArray.Parse(company.CallOk("ABDataService", "GetDataCustomerOnWatch"));
            // The customers-on-watch list must match the first ten debtors in order, balance for
            // balance. The next line checks that each watched name also has the same balance in
            // the debtors list.
            Assert.Equal(owing.Take(10).Select(r => (double)r["balance"]), watch.Select(r => (double)r["balance"]));
            Assert.All(watch, r => Assert.Equal((double)r["balance"], (double)owing.Single(o => (string)o["name"] == (string)r["name"])["balance"]));

            double[] after = cash();
            // Both cash sums must rise by exactly 700, rounded to two places so floating-point
            // noise from summing many rows does not fail the check.
            Assert.Equal(new[] { 700.0, 700.0 }, new[] { Math.Round(after[0] - before[0], 2), Math.Round(after[1] - before[1], 2) });

            // The HSN is "8471" followed by 1000 plus the character code of tag[0]. For tag[0] =
            // 'a' (code 97), that is 97 % 9000 = 97, giving "84711097". The purchase is 10 × 600.
            JobDocuments.TaxedItem(company, "8471" + (1000 + tag[0] % 9000), "Tds " + tag, today, OutsideServices.NewGstin("27"), 10, 600);
            JArray vendors = JArray.Parse(company.CallOk("ABDataService", "GetTDSDashboard?type=ByVendors&fin_year=2000&from_date=" + today + "&to_date=" + today));
            // The vendor is credited with the purchase value including tax: 10 × 600 = 6000 plus
            // 12% tax of 720 gives 6720.
            Assert.Equal(6720.0, (double)vendors.Single(r => (string)r["party_name"] == "Supplier Tds " + tag)["credit_amount"]);
        }

        [Fact]
        public void Dashboard_counts_an_item_below_its_minimum_level_until_it_is_bought()
        {
            // Reads how many items are below their minimum level, with Refresh true so the figure
            // is recomputed after each change.
            Func<int> below = () => (int)JObject.Parse(company.CallOk("ABDataService", "GetDashboardDataAdditional", new JObject { ["Refresh"] = true }))["item_with_min_level_count"];
            int before = below();
            string item = Guid.NewGuid().ToString(), tag = item.Substring(0, 6), gstin = OutsideServices.NewGstin("27");
            // A new item with minimum_level 5 has no stock, so it is counted as below its level
            // and the count rises by exactly one.
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = item, name = "Low stock " + tag, minimum_level = 5,
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            Assert.Equal(before + 1, below());
            // Buying 10 units lifts stock above the minimum of 5, so the count returns to what it
            // was before the item was created.
            JobDocuments.Invoice(company, "PurchaseInvoice", DateTime.Today.ToString("yyyy-MM-dd"), JobDocuments.Party(company, "Vendor", "Stockist " + tag, gstin, "27"), gstin, AbSalesGSTType.B2B, item, 10, 100, "Purchase");
            Assert.Equal(before, below());
        }

        [Fact]
        public void With_several_locations_a_sale_from_the_default_location_to_a_party_of_its_state_takes_central_and_state_tax()
        {
            // The display and update URLs both carry the enterprise and company of the signed-in
            // user. The update also sends country=IN.
            string setup = "Display_CompanyGeneralSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            string update = "Update_CompanyGeneralSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId + "&country=IN";
            JObject general = JObject.Parse(company.CallOk("ABConfigurationService", setup));
            // The setup read back from the host is changed in one field and sent whole, so the
            // other general settings are written back unchanged.
            general["is_multi_location"] = true;
            company.CallOk("ABConfigurationService", update, general);
            // try/finally turns multi-location off again even when an assertion fails, so the
            // other tests in the shared company keep running with a single location.
            try
            {
                // The party's GSTIN and state code share the prefix "27". Six characters of the
                // GSTIN make the party name unique.
                string gstin = OutsideServices.NewGstin("27"), party = JobDocuments.Party(company, "Customer", "Nashik buyer " + gstin.Substring(2, 6), gstin, "27");
                // The sale's party is switched to the new buyer before saving. Only the first
                // element of the result (the invoice id) is used.
                string sale = JobDocuments.SalesInvoice(company, gstin, "", "", s => { s.party.id = party; })[0];
                JToken line = JObject.Parse(company.CallOk("ABDataService", "Display_Invoice?vtype=SalesInvoice&id=" + sale))["item_detail"][0];
                // The expected tax is split evenly between central and state tax with no
                // integrated tax: the 1200 of tax on 10000 becomes 600 and 600.
                Assert.Equal(new[] { 600.0, 600.0, 0 }, new[] { (double)line["cgst_tax_amount"], (double)line["sgst_tax_amount"], (double)line["igst_tax_amount"] });
            }
            finally
            {
                general["is_multi_location"] = false;
                company.CallOk("ABConfigurationService", update, general);
            }
        }

        [Fact]
        public void A_custom_report_query_gives_its_columns_keeping_their_layout_and_the_filters_it_names()
        {
            // The caller's layout for the "name" column (caption "Ledger", width 240, visible)
            // must come back unchanged. The "code" column, which has no layout given, takes its
            // own name as its caption.
            var kept = new AbIReportColumn { name = "name", caption = "Ledger", width = 240, visible = 1 };
            // The query is written as a quoted JSON string literal, so JToken.Parse turns it into
            // a string token sent as the request body. limit 0 returns no rows, so only the column
            // shape is answered.
            string query = "\"select name, code from mst_ledger where company_id = '" + company.CompanyId + "' and name = @ledger limit 0\"";
            // @ledger is replaced with '' so the statement is valid SQL when the host runs it to
            // learn its columns.
            JArray columns = JArray.Parse(company.CallOk("ABUtilityService", "GetDataForQuery?column_detail=" + Query(new[] { kept }), JToken.Parse(query.Replace("@ledger", "''"))));
            Assert.Equal(new object[] { "name", "Ledger", 240, "code", "code" },
                new object[] { (string)columns[0]["name"], (string)columns[0]["caption"], (int)columns[0]["width"], (string)columns[1]["name"], (string)columns[1]["caption"] });

            var filters = new[] { new AbIReportFilterItem { name = "ledger", sequence = 1 }, new AbIReportFilterItem { name = "branch", sequence = 2 } };
            // After the replacement, the query still names @ledger ("name = '' or 1 = @ledger")
            // but never names branch. So the ledger filter is applicable and branch is not.
            JArray applicable = JArray.Parse(company.CallOk("ABUtilityService", "GetFilterForQuery?filter_detail=" + Query(filters), JToken.Parse(query.Replace("@ledger", "'' or 1 = @ledger"))));
            Assert.Equal(new[] { true, false }, applicable.Select(f => (bool)f["applicable"]));
            // A query over a table that does not exist must come back with a ReturnCode other than
            // Success rather than an empty column list.
            Assert.NotEqual((int)APIReturnCode.Success, (int)company.Call("ABUtilityService", "GetDataForQuery?column_detail=" + Query(new string[0]), JToken.Parse("\"select nothing from no_table\""))["ReturnCode"]);
        }

        [Fact]
        public void Reporting_feeds_give_a_new_sale_by_company_code_in_the_sales_register_and_to_a_signed_in_outside_tool()
        {
            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            // The company code from the enterprise schema is the key the reporting feed is asked
            // by. The parameter is spelled comapny_code because that is how the endpoint reads it.
            string code = company.Scalar("select code from enterprise.ent_company where id = @c");
            JArray register = JArray.Parse(company.CallOk("ABDataService", "GetPowerBIReportData?comapny_code=" + code + "&report_type=SalesRegister&max_rec=60000"));
            // A row is matched on both voucher number and voucher type, since a number alone may
            // repeat across voucher types.
            JToken row = register.Single(r => (string)r["vno"] == sale[1] && (int)r["vtype"] == (int)AbMenuMaster.SalesInvoice);
            // The expected taxable total is 2 × 5000 = 10000, and the bill is 10000 plus 12% tax,
            // which is 11200.
            Assert.Equal(new[] { 10000.0, 11200.0 }, new[] { (double)row["taxable_total"], (double)row["bill_amount"] });
            // The purchase register must not carry the sale. A null answer is read as an empty
            // array.
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetPowerBIReportData?comapny_code=" + code + "&report_type=PurchaseRegister&max_rec=60000") ?? "[]"), r => (string)r["vno"] == sale[1] && (int)r["vtype"] == (int)AbMenuMaster.SalesInvoice);
            // An unknown code ("X" followed by the real code) is refused with a message that names
            // the comapny_code parameter.
            Assert.Contains("comapny_code", (string)company.Call("ABDataService", "GetPowerBIReportData?comapny_code=X" + code + "&report_type=SalesRegister&max_rec=1")["Message"]);

            // The outside tool signs in with the company user's email and password in the body,
            // along with the company code and the master type to read.
            var request = new JObject { ["user_name"] = company.Email, ["password"] = CompanyFixture.Password, ["company_code"] = code, ["master_type"] = (int)AbMenuMaster.SalesInvoice };
            JArray lines = JArray.Parse(company.CallOk("ABDataService", "GetDataForMagenta", request));
            Assert.Contains(lines, r => (string)r["master_id"] == sale[0] && (string)r["billno"] == sale[1]);
            // A range of the sale's day keeps it (before, the day ran from 12:00:00 to 11:59:59 and kept nothing).
            request["from_date"] = request["to_date"] = DateTime.Today.ToString("yyyy-MM-dd");
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetDataForMagenta", request)), r => (string)r["master_id"] == sale[0]);
            request["password"] = "wrong";
            // The same request with a wrong password is refused with a message mentioning
            // "Password".
            Assert.Contains("Password", (string)company.Call("ABDataService", "GetDataForMagenta", request)["Message"]);

            // A user of this company alone gets its feed, and not that of another company of the enterprise (one split off from it).
            string cashier = Guid.NewGuid().ToString(), login = "feed." + cashier.Substring(0, 8) + "@example.com";
            // The new user has access to this company only (company_id_list holds one id), which
            // is what the permission check below relies on.
            company.CallOk("ABDataService", "SaveUpdate_User?is_new_mode=true", new JObject
            {
                ["id"] = cashier, ["user_name"] = login, ["email"] = login, ["first_name"] = "Asha", ["last_name"] = "Rao", ["password"] = "secret123",
                ["company_id_list"] = new JArray(company.CompanyId), ["default_company_id"] = company.CompanyId,
            });
            var as_cashier = new JObject { ["user_name"] = login, ["password"] = "secret123", ["company_code"] = code, ["master_type"] = (int)AbMenuMaster.SalesInvoice };
            Assert.Contains(JArray.Parse(company.CallOk("ABDataService", "GetDataForMagenta", as_cashier)), r => (string)r["master_id"] == sale[0]);
            // Keeps the comma-separated ids of every company in the enterprise before the split,
            // so the company the split creates can be found as the one id that is new afterwards.
            string companies = "select group_concat(id) from enterprise.ent_company where enterprise_id = (select enterprise_id from enterprise.ent_company where id = @c)", before = company.Scalar(companies);
            JObject split = null;
            // The split is tried up to three times while it has not run yet or its message names
            // the ux_ent_company_code key, which is a clash on the new company's code. Any other
            // outcome ends the loop and is checked by Ok.
            for (int attempt = 0; attempt < 3 && (split == null || ((string)split["Message"] ?? "").Contains("ux_ent_company_code")); attempt++)
            {
                split = company.Call("ABUtilityService", "SplitMySQLFinancialPeriodWise?company_id=" + company.CompanyId + "&split_upto=2099-01-01");
            }
            CompanyFixture.Ok(split);
            // find_in_set keeps the enterprise companies whose id is in the current list but not
            // in the earlier one. That is the company split off, and its code replaces the one in
            // the request.
            as_cashier["company_code"] = company.Scalar("select code from enterprise.ent_company where find_in_set(id, (" + companies + ")) > 0 and find_in_set(id, '" + before + "') = 0");
            // The new user was given only the original company, so the feed for the split-off
            // company is refused with this exact message.
            Assert.Equal("User not permitted for company_code " + as_cashier["company_code"], (string)company.Call("ABDataService", "GetDataForMagenta", as_cashier)["Message"]);
            // The user created for this test is made inactive at the end so it does not linger as
            // an active login of the shared company.
            company.MakeInactive(cashier, login);
        }

        [Fact]
        public void The_bank_book_with_child_lists_a_bank_ledgers_receipt()
        {
            // bank is a fresh Guid used both as the ledger id and, through its first six
            // characters, in the ledger's name and code. This keeps both unique across runs.
            string today = DateTime.Today.ToString("yyyy-MM-dd"), bank = Guid.NewGuid().ToString(), name = "Child Bank " + bank.Substring(0, 6);
            company.CallOk("ABDataService", "SaveUpdate_Ledger?is_new_mode=true", new JObject
            {
                ["id"] = bank, ["name"] = name, ["cash_bank_type"] = (int)AbCashBankType.Bank, ["code_config"] = new JObject { ["code"] = "CB" + bank.Substring(0, 6) },
                ["under_ledger_group_id"] = company.Scalar("select id from mst_ledger_group where company_id = @c and name = 'Bank Accounts'"),
            });
            // The receipt debits the new bank ledger with 450 and credits Cash with 450, so the
            // bank book row for this ledger should show Cash as the other side.
            company.CallOk("ABDataService", "SaveUpdate_PaymentReceiptVoucher?vtype=Receipt&is_new_mode=true", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["vdate"] = today, ["location"] = new JObject { ["id"] = company.Scalar("select id from mst_location where company_id = @c and is_default = 1") },
                ["narration"] = "deposit", ["conversion_rate"] = 1, ["currency_code"] = "INR",
                ["ledger_detail"] = new JArray(
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = bank }, ["debit_credit"] = 0, ["amount_fc"] = 450.0, ["amount_lc"] = 450.0 },
                    new JObject { ["id"] = Guid.NewGuid().ToString(), ["ledger"] = new JObject { ["id"] = company.Scalar("select id from mst_ledger where company_id = @c and name = 'Cash'") },
                        ["debit_credit"] = 1, ["amount_fc"] = 450.0, ["amount_lc"] = 450.0 }),
            });
            // The default report filter is serialized to JSON, and only the period values are set
            // to today.
            JObject filter = JObject.FromObject(new AbIReportFilter());
            filter["period_from"]["value"] = filter["period_to"]["value"] = today;
            JToken row = JArray.Parse(company.CallOk("ABReportService", "GetReportData?report_type=" + (int)AbMenuMaster.BANK_BOOK_WITH_CHILD, filter)).First(r => (string)r["Ledger"] == name);
            // The ledger is new and has a single receipt, so its running balance equals that one
            // debit of 450.
            Assert.Equal(new object[] { "Cash", 450.0, 450.0 }, new object[] { (string)row["ContraLedger"], (double)row["Debit"], (double)row["Balance"] });
        }

        [Fact]
        public void Transaction_stats_count_a_new_item_against_the_subscription()
        {
            // Parses the plain-text stats: it finds the line starting with "Item:", drops those
            // five characters, and takes the part before '/'. For example, "Item: 12/500" gives
            // 12. Single fails if the line is missing or repeated.
            Func<int> items = () => int.Parse(company.CallOk("ABDataService", "GetTransactionStats").Split('\n').Single(l => l.StartsWith("Item:")).Substring(5).Split('/')[0].Trim());
            int before = items();
            company.CallOk("ABDataService", "SaveUpdate_Item?is_new_mode=true", new AbIItemMaster { id = Guid.NewGuid().ToString(), name = "Stat item " + Guid.NewGuid().ToString("N").Substring(0, 6),
                stock_unit_id = company.Scalar("select id from mst_item_unit where company_id = @c and uqc = 'NOS' limit 1"), item_group_id = company.Scalar("select id from mst_item_group where company_id = @c limit 1") });
            // The item count must rise by exactly one after a single new item is saved.
            Assert.Equal(before + 1, items());
        }
    }
}
