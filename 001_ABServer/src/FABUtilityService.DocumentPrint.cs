/*
 * Renders stored DevExpress report formats into PDF or image files, either as preview files for
 * every stored format or as the real print of one voucher. GetSampleDocumentPrint finds sample
 * data for each format by searching every tenant database, first through GetSampleData and
 * GetSampleData2 (print logs) or GetSampleBarcodeData (barcode source tables). It then overwrites
 * party fields with fixed sample values and swaps CompanyData for an empty table before rendering.
 * GetDocumentPrint renders a voucher through its format chain, exports it, optionally signs it
 * with ApplyDigitalSignatureToPDF_PFXBased, uploads it and packs file details into the result.
 * Both render paths follow next_format_id links and append each format's pages into one combined
 * report, stopping on a non-GUID or already-visited id.
 */
using System;
using System.Data;
using System.Web;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Net.Mail;
using System.Resources;
using System.Xml.Linq;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using StackExchange.Redis;
using ABGeneral;
using SendGrid;
using SendGrid.Helpers.Mail;
using System.Net.Http;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static partial class FABUtilityService
    {
        /// <summary>
        /// Renders preview PDFs into base_pdf_path, which is joined to the file name with no
        /// separator, so it must end with one. An empty format_id means every stored format;
        /// otherwise only that one, and its bytes are returned. Every exit goes through
        /// AbGeneralFunction.ReturnOK, and a batch run returns no document even when formats fail
        /// or are skipped.
        /// </summary>
        internal static ABServiceRetObject GetSampleDocumentPrint(string format_id, string base_pdf_path)
        {
            // Custom report functions are registered before any template below is loaded or
            // rendered.
            AbReportCustomFunction.RegisterReportFunction();

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.DataNotFound, "Error");
            APIExtendedData api_data = APIExtendedData.GetExtendedData(ret, false, "");
            string err_msg = "";

            // The company block's columns without its row: a placeholder CompanyData table, not
            // data tied to any real company (the previews are shared by every tenant).
            var dtCompany = GetCompanyPrintData(api_data, AbMenuMaster.Et_Stock, "'" + Guid.NewGuid().ToString() + "'", out err_msg);
            if (dtCompany != null) dtCompany.Rows.Clear();
            string file_full_path = string.Empty;

            // format_id is escaped with MySqlHelper.EscapeString before it is put between the
            // quotes of the filter.
            string format_id_cond = "";
            bool single_request = false;
            if (!string.IsNullOrWhiteSpace(format_id))
            {
                format_id_cond = " and id = '" + MySqlHelper.EscapeString(format_id) + "'";
                // With single_request set, the first format that ends with an existing file
                // returns at once, so later rows are never looked at.
                single_request = true;
            }
            // A null description counts as empty through ifnull, so only rows whose description is
            // exactly 'Format Currupted' are left out; the spelling must match the stored text.
            var dsPrintFormat = FABDataService.GetMisc(null,
                "SELECT * FROM ab_print_format  where ifnull(description, '') <> 'Format Currupted' " + format_id_cond,
                DatabaseType.Static, out err_msg);

            // The tenant database list is sorted by name, and the sample-data search stops at the
            // first database that yields data, so earlier names win.
            var dsAllDB = FABDataService.GetMisc(null,
                  "select distinct db_name  from ent_enterprise  order by db_name",
                DatabaseType.Static, out err_msg);

            var rowPrintFormat = new List<DataRow>();
            // First pass: formats whose preview file already exists are dropped, so only missing
            // previews are rendered (a single request is answered with the file kept). The file name is built the same way as in the render loop
            // below, and the two must stay in step.
            foreach (DataRow rowPF in dsPrintFormat.Tables[0].Rows)
            {
                // The format_id parameter is reused as the loop variable here and in the render
                // loop, so the caller's value is gone after this point.
                format_id = ABConvert.ToString(rowPF["ID"]);

                string next_format_id = ABConvert.ToString(rowPF["next_format_id"]);
                ABPrintType print_type = (ABPrintType)ABConvert.ToInt32(rowPF["print_type"]);
                // The same print_type column is read a second time as a barcode type; only barcode
                // formats use this value.
                AbBarcodeTypeNew barcode_print_type = (AbBarcodeTypeNew)ABConvert.ToInt32(rowPF["print_type"]);
                AbMenuMaster vtype = (AbMenuMaster)ABConvert.ToInt32(rowPF["vtype"]);

                // Example: print type X, vtype Et_Sales, id abc gives "X_Sales_abc". A barcode
                // format with barcode type Et_StockDetail gives "Barcode_Et_StockDetail_abc",
                // because only the vtype part loses its "Et_".
                string pdf_file = print_type.ToString() + "_" + vtype.ToString().Replace("Et_", "") + "_" + format_id;
                if (vtype == AbMenuMaster.Et_Barcode)
                {
                    pdf_file = vtype.ToString().Replace("Et_", "") + "_" + barcode_print_type.ToString() + "_" + format_id;
                }
                file_full_path = base_pdf_path + pdf_file + ".pdf";

                // Because a file only counts as done once it exists, a format that failed earlier
                // is picked up again on the next call.
                if (!File.Exists(file_full_path))
                {
                    rowPrintFormat.Add(rowPF);
                }
                else if (single_request)
                {
                    ret.DocumentFile = ABConvert.FileToByteArray(file_full_path);
                    return AbGeneralFunction.ReturnOK(ret);
                }
            }

            // Keys are column names of the report's first table, and values are fixed sample
            // strings written over the real customer data found for the preview.
            var sample_platforrm_data = new Dictionary<string, string>();

            string sampleCompanyName = "Sample Company Pvt. Ltd.";
            string sampleCompanyAddress = "12 Sample Street " + Environment.NewLine + "Sample Business Park" + Environment.NewLine +
            "Sector - 1 Sample City " + Environment.NewLine + "Sample State - 000000";
            string sampleCompanyEmail = "info@samplecompany.example";
            string sampleCompanyGst = "00AAAAA0000A1Z0";
            string sampleCompanyPhoneNo = "0000000000";
            string sampleCompanyCin = "U00000XX0000PTC000000";
            string sampleCompanyPan = "AAAAA0000A";

            sample_platforrm_data.Add("party_name", sampleCompanyName);
            sample_platforrm_data.Add("party_print_name", sampleCompanyName);
            sample_platforrm_data.Add("party_contact_person", sampleCompanyName);
            sample_platforrm_data.Add("voucher_contact_person", sampleCompanyName);
            sample_platforrm_data.Add("party_billing_phone", sampleCompanyPhoneNo);
            sample_platforrm_data.Add("party_shipping_phone", sampleCompanyPhoneNo);
            sample_platforrm_data.Add("party_billing_email", sampleCompanyEmail);
            sample_platforrm_data.Add("party_shipping_email", sampleCompanyEmail);
            sample_platforrm_data.Add("party_billing_address", sampleCompanyAddress);
            sample_platforrm_data.Add("party_shipping_address", sampleCompanyAddress);
            sample_platforrm_data.Add("voucher_billing_address", sampleCompanyAddress);
            sample_platforrm_data.Add("voucher_shipping_address", sampleCompanyAddress);
            sample_platforrm_data.Add("party_gst", sampleCompanyGst);
            sample_platforrm_data.Add("voucher_party_gst_no", sampleCompanyGst);
            sample_platforrm_data.Add("party_pan", sampleCompanyPan);
            sample_platforrm_data.Add("party_cin", sampleCompanyCin);

            // Each missing preview gets fresh sample data, its own combined report and its own
            // PDF. A failure in one format is logged and skipped without stopping the others.
            foreach (DataRow rowPF in rowPrintFormat)
            {
                format_id = ABConvert.ToString(rowPF["ID"]);
                string next_format_id = ABConvert.ToString(rowPF["next_format_id"]);
                ABPrintType print_type = (ABPrintType)ABConvert.ToInt32(rowPF["print_type"]);
                AbBarcodeTypeNew barcode_print_type = (AbBarcodeTypeNew)ABConvert.ToInt32(rowPF["print_type"]);
                AbMenuMaster vtype = (AbMenuMaster)ABConvert.ToInt32(rowPF["vtype"]);

                DataSet dsReportPrintData = null;
                // vtype.GetHashCode() is the enum's numeric value. Formats whose type maps to the
                // FileConverter workflow get no preview at all.
                if (ABConvertBusiness.ToWorkFlowType(vtype.GetHashCode()) == AbMenuWorkFlowType.FileConverter)
                {
                    continue;
                }

                if (vtype == AbMenuMaster.Et_Barcode)
                {
                    dsReportPrintData = GetSampleBarcodeData(barcode_print_type, format_id, dsAllDB, dtCompany);
                    if (AbValidateData.IsNotValidDataSet(dsReportPrintData))
                    {
                        continue;
                    }
                }
                else
                {
                    // GetSampleData looks for vouchers printed with this exact format.
                    // GetSampleData2 falls back to any voucher printed under the same voucher
                    // type. If both fail, the format is logged and skipped.
                    dsReportPrintData = GetSampleData(vtype, print_type, format_id, dsAllDB, dtCompany);
                    if (AbValidateData.IsNotValidDataSet(dsReportPrintData))
                    {
                        dsReportPrintData = GetSampleData2(vtype, print_type, format_id, dsAllDB, dtCompany);
                        if (AbValidateData.IsNotValidDataSet(dsReportPrintData))
                        {
                            ABLogger.LogInfo(api_data, MethodInfo.GetCurrentMethod(), vtype.ToString() + "_" + print_type.ToString() + "_" + ABConvert.ToString(rowPF["name"]) + " Data Not found", "SampleFormat_");
                            continue;
                        }
                    }
                }

                // Only rows of Tables[0] are overwritten, and only for keys present as columns;
                // other tables keep the data loaded from the tenant database.
                foreach (DataRow row in dsReportPrintData.Tables[0].Rows)
                {
                    foreach (string key in sample_platforrm_data.Keys)
                    {
                        if (dsReportPrintData.Tables[0].Columns.Contains(key))
                        {
                            row[key] = sample_platforrm_data[key];
                        }
                    }
                }

                byte[] reportData = rowPF["format_data"] as byte[];
                // An empty report whose document is created up front so its Pages collection can
                // take the pages of every format in the chain.
                XtraReport xrTestReport = new XtraReport();
                // Every report created here is collected so it can be disposed after export or
                // after a failure.
                var usedReports = new List<XtraReport>();
                xrTestReport.CreateDocument();

                // Ids already rendered for this chain. Example: A links to B and B links back to
                // A, so the loop stops after B instead of cycling.
                var rowPrintFormat2 = new List<string>();
                rowPrintFormat2.Add(format_id);

                // Named as in the first pass, and computed before the chain loop changes
                // format_id, so the PDF carries the id of the chain's first format.
                string pdf_file = print_type.ToString() + "_" + vtype.ToString().Replace("Et_", "") + "_" + format_id;
                if (vtype == AbMenuMaster.Et_Barcode)
                {
                    pdf_file = vtype.ToString().Replace("Et_", "") + "_" + barcode_print_type.ToString() + "_" + format_id;
                }
                file_full_path = base_pdf_path + pdf_file + ".pdf";

                try
                {
                    while (true)
                    {
                        // A format row with no template bytes adds no pages, and an empty document
                        // is still exported below.
                        if (reportData == null)
                        {
                            break;
                        }

                        // The template bytes are written to a .repx file named by format id in the
                        // template folder, then loaded from that file; an older file with the same
                        // name is overwritten.
                        string resourceFilePath = GetServiceSubDirectoryPath(
                            AbFilePath.ABReportTemplatePath) + @"\" +
                            format_id + ".repx";

                        XtraReport xrReport = new XtraReport();
                        usedReports.Add(xrReport);
                        SaveFile(resourceFilePath, reportData);
                        xrReport.BeginUpdate();
                        xrReport = XtraReport.FromFile(resourceFilePath, true);
                        if (xrReport == null) break;
                        usedReports.Add(xrReport);

                        // Each format in the chain binds to the same sample dataset.
                        xrReport.DataSource = dsReportPrintData;
                        xrReport.CreateDocument();

                        // The page count before appending marks where this report's pages start.
                        // Example: with 3 pages already present and 2 added, only pages 3 and 4
                        // get this report's watermark.
                        int WatermarkAssignPageIndex = xrTestReport.Pages.Count;
                        xrTestReport.Pages.AddRange(xrReport.Pages);
                        xrReport.EndUpdate();

                        var wDefault = new XRWatermark();
                        // The report's watermark is copied into a separate XRWatermark, which is
                        // what gets assigned to the appended pages.
                        wDefault.CopyFrom(xrReport.Watermark);
                        try
                        {
                            if (wDefault != null)
                            {
                                for (int i = WatermarkAssignPageIndex; i < xrTestReport.Pages.Count; i++)
                                {
                                    xrTestReport.Pages[i].AssignWatermark(wDefault);
                                }
                            }
                        }
                        catch (Exception) { }

                        // The chain ends when the next id is not a valid GUID or was already
                        // rendered.
                        if (!AbValidateData.IsValidGUID(next_format_id) || rowPrintFormat2.Contains(next_format_id))
                        {
                            break;
                        }

                        // The chained format is looked up only among rows already loaded into
                        // dsPrintFormat. If a single format_id was requested, that is one row, so
                        // its chain ends at the first link.
                        var drChild = dsPrintFormat.Tables[0].Select("id = '" + next_format_id + "'");
                        if (drChild == null || drChild.Length == 0)
                        {
                            break;
                        }

                        // Moves to the linked format: its id is recorded, and its own next link
                        // and template bytes feed the next pass.
                        rowPrintFormat2.Add(next_format_id);
                        format_id = next_format_id;
                        next_format_id = ABConvert.ToString(drChild[0]["next_format_id"]);
                        reportData = drChild[0]["format_data"] as byte[];
                    }
                }
                catch (Exception ex)
                {
                    ABLogger.LogInfo(api_data, MethodInfo.GetCurrentMethod(), vtype.ToString() + "_" + print_type.ToString() + "_" + ABConvert.ToString(rowPF["name"]) + " " + ex.Message, "SampleFormat_");
                    foreach (var r in usedReports) r.Dispose();
                    xrTestReport.Dispose();
                    continue;
                }

                // The combined pages of all chained formats go into one PDF, and the reports are
                // disposed only after the export.
                xrTestReport.ExportToPdf(file_full_path);
                foreach (var r in usedReports) r.Dispose();
                xrTestReport.Dispose();
                if (single_request)
                {
                    ret.DocumentFile = ABConvert.FileToByteArray(file_full_path);
                    return AbGeneralFunction.ReturnOK(ret);
                }
            }

            return AbGeneralFunction.ReturnOK(ret);
        }
        /// <summary>
        /// Tries each tenant database for any print log of this voucher type, with no format
        /// filter. It takes one logged row as enterprise, company, user and voucher for
        /// GetDocumentPrintData. The first non-empty dataset is returned; null means no database
        /// had one.
        /// </summary>
        private static DataSet GetSampleData2(AbMenuMaster vtype, ABPrintType print_type, string format_id, DataSet dsAllDB, DataTable dtCompany)
        {
            // One api_data is shared across databases; its fields are overwritten by each
            // database's log row before use.
            APIExtendedData api_data = new APIExtendedData();

            foreach (DataRow rowDB in dsAllDB.Tables[0].Rows)
            {
                api_data.db_name = ABConvert.ToString(rowDB["db_name"]);
                string err_msg = "";

                var dsPrintLog = FABDataService.GetMisc(api_data, "select l.enterprise_id, l.company_id, l.vid, l.user_id " + Environment.NewLine +
                    "  from log_print l " + Environment.NewLine +
                    " where l.vtype = " +
                    vtype.GetHashCode() + " limit 1 ",
                    DatabaseType.Online, out err_msg);
                // A database with no print log of this type is skipped.
                if (AbValidateData.IsNotValidDataSet(dsPrintLog))
                {
                    continue;
                }

                DataRow rowPrintLog = dsPrintLog.Tables[0].Rows[0];
                api_data.enterprise_id = ABConvert.ToString(rowPrintLog["enterprise_id"]);
                api_data.company_id = ABConvert.ToString(rowPrintLog["company_id"]);
                api_data.user_id = ABConvert.ToString(rowPrintLog["user_id"]);
                string vid = ABConvert.ToString(rowPrintLog["vid"]);

                // The enum value is cast to the print menu type, and the voucher id comes straight
                // from the log row.
                var getResponse = GetDocumentPrintData(api_data, (ABPrintMenuMaster)vtype, vid, print_type.GetHashCode(), true);
                if (getResponse.ReturnCode != APIReturnCode.Success)
                {
                    continue;
                }

                DataSet dsReportPrintData = ABConvert.JsonToClass(typeof(DataSet), getResponse.JsonDataTable) as DataSet;
                if (!AbValidateData.IsNotValidDataSet(dsReportPrintData))
                {
                    // The real company table is removed and replaced by a copy of the rowless
                    // company table built by the caller. The copy is appended last and renamed
                    // CompanyData so the report's binding finds it.
                    if (dsReportPrintData.Tables.Contains("CompanyData"))
                    {
                        dsReportPrintData.Tables.Remove("CompanyData");
                        dsReportPrintData.Tables.Add(dtCompany.Copy());
                        dsReportPrintData.Tables[dsReportPrintData.Tables.Count - 1].TableName = "CompanyData";
                    }
                    return dsReportPrintData;
                }
            }

            return null;
        }

        /// <summary>
        /// For each database and each of its companies, picks at most one id from the source table
        /// matching barcode_type and asks GetBarcodePrintData for one label per id. The first
        /// non-empty dataset wins, and null means none was found.
        /// </summary>
        private static DataSet GetSampleBarcodeData(AbBarcodeTypeNew barcode_type, string format_id, DataSet dsAllDB, DataTable dtCompany)
        {
            foreach (DataRow rowDB in dsAllDB.Tables[0].Rows)
            {
                APIExtendedData api_data = new APIExtendedData();
                api_data.db_name = ABConvert.ToString(rowDB["db_name"]);
                string err_msg = "";

                // Every company in the database is tried, in the order the query returns them.
                var dsCompany = FABDataService.GetMisc(api_data, "select enterprise_id, id as company_id from ent_company ",
                    DatabaseType.Online, out err_msg);

                foreach (DataRow rowCompany in dsCompany.Tables[0].Rows)
                {
                    api_data.enterprise_id = ABConvert.ToString(rowCompany["enterprise_id"]);
                    api_data.company_id = ABConvert.ToString(rowCompany["company_id"]);

                    // A fresh request is built per company, so ids from an earlier company are
                    // never carried over.
                    AbGetBarcodePrintDataInput request = new AbGetBarcodePrintDataInput();
                    request.barcode_for = AbBarcodeMultiplier.Multiple;
                    request.barcode_type = barcode_type;
                    request.voucher_type = AbMenuMaster.Et_Barcode;
                    request.format_id = format_id;

                    DataSet dsId = null;
                    if (barcode_type == AbBarcodeTypeNew.Et_StockDetail)
                    {
                        dsId = FABDataService.GetMisc(api_data, "select id " +
                        " from et_stock_multi_detail " +
                        " where enterprise_id = '" + api_data.enterprise_id + "' and company_id = '" + api_data.company_id + "' limit 1 ",
                        DatabaseType.Online, out err_msg);
                    }
                    else if (barcode_type == AbBarcodeTypeNew.Et_JewelleryProcessDetail)
                    {
                        dsId = FABDataService.GetMisc(api_data, "select id " +
                        " from tr_jwellery_detail " +
                        " where enterprise_id = '" + api_data.enterprise_id + "' and company_id = '" + api_data.company_id + "' limit 1 ",
                        DatabaseType.Online, out err_msg);
                    }
                    else if (barcode_type == AbBarcodeTypeNew.Et_BarCode)
                    {
                        dsId = FABDataService.GetMisc(api_data, "select id " +
                        " from et_barcode " +
                        " where enterprise_id = '" + api_data.enterprise_id + "' and company_id = '" + api_data.company_id + "' limit 1 ",
                        DatabaseType.Online, out err_msg);
                    }
                    else if (barcode_type == AbBarcodeTypeNew.MST_Item)
                    {
                        dsId = FABDataService.GetMisc(api_data, "select id " +
                        " from mst_item " +
                        " where enterprise_id = '" + api_data.enterprise_id + "' and company_id = '" + api_data.company_id + "' limit 1 ",
                        DatabaseType.Online, out err_msg);
                    }
                    else if (barcode_type == AbBarcodeTypeNew.MST_SubItem)
                    {
                        dsId = FABDataService.GetMisc(api_data, "select id " +
                        " from mst_sub_item " +
                        " where enterprise_id = '" + api_data.enterprise_id + "' and company_id = '" + api_data.company_id + "' limit 1 ",
                        DatabaseType.Online, out err_msg);
                    }
                    else if (barcode_type == AbBarcodeTypeNew.Stock)
                    {
                        // Stock combines one id from each of two tables with UNION ALL, so the
                        // request can hold two detail rows.
                        dsId = FABDataService.GetMisc(api_data,
                        "(select id " +
                        " from et_stock " +
                        " where enterprise_id = '" + api_data.enterprise_id + "' and company_id = '" + api_data.company_id + "' limit 1) " +
                        " UNION ALL " +
                        "(select id " +
                        " from tr_order_detail " +
                        " where enterprise_id = '" + api_data.enterprise_id + "' and company_id = '" + api_data.company_id + "' limit 1) "
                        ,
                        DatabaseType.Online, out err_msg);
                    }

                    // Barcode types with no branch above leave dsId null, so every company is
                    // skipped for them.
                    if (!AbValidateData.IsNotValidDataSet(dsId))
                    {
                        foreach (DataRow row in dsId.Tables[0].Rows)
                        {
                            AbGetBarcodePrintDataInputDetail detailRow = new AbGetBarcodePrintDataInputDetail();
                            detailRow.id = ABConvert.ToString(row["id"]);
                            // One label per id is enough for a preview.
                            detailRow.nos = 1;
                            request.detail.Add(detailRow);
                        }

                        var getResponse = GetBarcodePrintData(api_data, request);
                        if (getResponse.ReturnCode != APIReturnCode.Success)
                        {
                            // A failed barcode fetch moves on to the next company.
                            continue;
                        }

                        DataSet dsReportPrintData = ABConvert.JsonToClass(typeof(DataSet), getResponse.JsonDataTable) as DataSet;
                        if (!AbValidateData.IsNotValidDataSet(dsReportPrintData))
                        {
                            if (dsReportPrintData.Tables.Contains("CompanyData"))
                            {
                                dsReportPrintData.Tables.Remove("CompanyData");
                                dsReportPrintData.Tables.Add(dtCompany.Copy());
                                dsReportPrintData.Tables[dsReportPrintData.Tables.Count - 1].TableName = "CompanyData";
                            }
                            return dsReportPrintData;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds sample data among companies that printed this exact format. Busier companies are
        /// preferred by lowering the required print count in steps through drNumbers.
        /// </summary>
        private static DataSet GetSampleData(AbMenuMaster vtype, ABPrintType print_type, string format_id, DataSet dsAllDB, DataTable dtCompany)
        {
            // Thresholds tried in order. Example: if no database has a company with more than 20
            // prints of this format, the search repeats needing more than 10, then 5, then 2, and
            // finally more than 0, which is any print at all.
            List<int> drNumbers = new List<int>();
            drNumbers.Add(20);
            drNumbers.Add(10);
            drNumbers.Add(5);
            drNumbers.Add(2);
            drNumbers.Add(0);

            foreach (int drNumber in drNumbers)
            {
                foreach (DataRow rowDB in dsAllDB.Tables[0].Rows)
                {
                    APIExtendedData api_data = new APIExtendedData();
                    api_data.db_name = ABConvert.ToString(rowDB["db_name"]);
                    string err_msg = "";

                    var dsPrintLog = FABDataService.GetMisc(api_data, "select l.enterprise_id, l.company_id, count(*) as cnt " + Environment.NewLine +
                        "  from log_print l " + Environment.NewLine +
                        " where format_id = '" + MySqlHelper.EscapeString(format_id) + "' " +
                        " group by l.enterprise_id, l.company_id " +
                        " having count(*) > " + drNumber,
                        DatabaseType.Online, out err_msg);
                    if (AbValidateData.IsNotValidDataSet(dsPrintLog))
                    {
                        continue;
                    }

                    // Only the first grouped row is used; the query sets no order among the
                    // qualifying companies.
                    DataRow rowPrintLog = dsPrintLog.Tables[0].Rows[0];
                    api_data.enterprise_id = ABConvert.ToString(rowPrintLog["enterprise_id"]);
                    api_data.company_id = ABConvert.ToString(rowPrintLog["company_id"]);

                    // Lists that company's prints of this format newest first, so the most recent
                    // voucher is tried first.
                    dsPrintLog = FABDataService.GetMisc(api_data, "select l.vid, l.user_id " + Environment.NewLine +
                        "  from log_print l " + Environment.NewLine +
                        " where l.enterprise_id = '" + api_data.enterprise_id + "' and l.company_id = '" + api_data.company_id + "' " +
                        " and l.format_id = '" + MySqlHelper.EscapeString(format_id) + "' " + " order by l.updated_at desc ",
                        DatabaseType.Online, out err_msg);

                    // An empty list here ends the whole search with null instead of moving to the
                    // next database.
                    if (AbValidateData.IsNotValidDataSet(dsPrintLog))
                    {
                        return null;
                    }

                    // Vouchers are tried one by one until one yields a non-empty dataset. If all
                    // fail, the search goes on with the next database and may come back to this
                    // one at a lower threshold.
                    foreach (DataRow rowVoucherLog in dsPrintLog.Tables[0].Rows)
                    {
                        api_data.user_id = ABConvert.ToString(rowVoucherLog["user_id"]);

                        var getResponse = GetDocumentPrintData(api_data, (ABPrintMenuMaster)vtype, ABConvert.ToString(rowVoucherLog["vid"]), print_type.GetHashCode(), true);
                        if (getResponse.ReturnCode != APIReturnCode.Success)
                        {
                            continue;
                        }

                        DataSet dsReportPrintData = ABConvert.JsonToClass(typeof(DataSet), getResponse.JsonDataTable) as DataSet;
                        if (!AbValidateData.IsNotValidDataSet(dsReportPrintData))
                        {
                            if (dsReportPrintData.Tables.Contains("CompanyData"))
                            {
                                dsReportPrintData.Tables.Remove("CompanyData");
                                dsReportPrintData.Tables.Add(dtCompany.Copy());
                                dsReportPrintData.Tables[dsReportPrintData.Tables.Count - 1].TableName = "CompanyData";
                            }

                            return dsReportPrintData;
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Renders one voucher to PDF or JPG through its chain of formats, then uploads the file.
        /// Every return path disposes the combined report and all reports created. The packed
        /// result holds the file bytes, file names and a serialized ABPrintDocumentResponse.
        /// </summary>
        internal static ABServiceRetObject GetDocumentPrint(
            APIExtendedData apiData, string voucher_id, string format_id,
            ABPrintMenuMaster vtype, int copies,
            AbFileTypes fileType, bool category_default, bool digital_signature_selected)
        {
            if (voucher_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : voucher_id");
            }

            // For barcode prints and images, voucher_id becomes part of the output file name, so
            // it must be a single plain name.
            if ((vtype == ABPrintMenuMaster.Barcode || fileType == AbFileTypes.Image) && !IsPlainFileName(voucher_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputData, "Invalid Input : voucher_id");
            }

            // Zero or negative copies are treated as one copy.
            if (copies <= 0)
            {
                copies = 1;
            }

            string base_pdf_path = GetServiceSubDirectoryPath(AbFilePath.ABTempPDFPath);

            string resourceFilePath = string.Empty;
            string file_full_path = string.Empty;

            #region variables
            // The company setup is read once; it decides later whether and how the PDF is signed.
            var _companySetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            ABPrintDocumentResponse ret2 = new ABPrintDocumentResponse();
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.DataNotFound, "Error");
            ABPrintType print_type = ABPrintType.BUILT_IN_FORMAT;
            string next_format_id = "";
            DataSet dsReportPrintData = null;
            XtraReport xrTestReport = new XtraReport();
            xrTestReport.CreateDocument();

            XtraReport xrReport = new XtraReport();
            // The list starts with the first empty report so that it is disposed too.
            var createdReports = new List<XtraReport> { xrReport };
            var rowPrintFormat = new List<string>();
            string ifileName = string.Empty;
            #endregion

            while (true)
            {
                if (vtype == ABPrintMenuMaster.Barcode)
                {
                    // Barcode prints use one fixed template and name the PDF after voucher_id.
                    // next_format_id stays empty, so the loop runs only once.
                    resourceFilePath = GetServiceSubDirectoryPath(AbFilePath.ABReportTemplatePath) + @"\SubscriptionLicense.repx";
                    file_full_path = base_pdf_path + @"\" + voucher_id + ".pdf";
                }
                else
                {
                    // GetPrintFormatDetailNew packs its answer into the return object. Message
                    // holds the chosen format id, JsonDataTable the print type, IDValue the output
                    // path, JsonDataTableExtn the template path and JsonDataTableExtn2 the next
                    // format id.
                    ret = GetPrintFormatDetailNew(vtype.GetHashCode(), voucher_id, format_id, category_default);
                    if (ret.ReturnCode != APIReturnCode.Success)
                    {
                        if (xrTestReport != null) xrTestReport.Dispose();
                        foreach (var r in createdReports) { if (r != null) r.Dispose(); }
                        return ret;
                    }
                    // The chosen id replaces format_id only when the caller passed an empty
                    // string, so the chain, the signature lookup and the visited list use the real
                    // id.
                    if (format_id == "" && ret.Message != "")
                    {
                        format_id = ret.Message;
                    }
                    print_type = (ABPrintType)ABConvert.ToInt32(ret.JsonDataTable);
                    // The output path is taken again on every pass, so the PDF is written to the
                    // path given for the last format in the chain.
                    file_full_path = ret.IDValue;
                    resourceFilePath = ret.JsonDataTableExtn;
                    next_format_id = ret.JsonDataTableExtn2;
                }

                // Print data is fetched again for each format in the chain, because the print type
                // can differ between formats.
                ret = GetDocumentPrintData(apiData, vtype, voucher_id, print_type.GetHashCode(), true);

                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    if (xrTestReport != null) xrTestReport.Dispose();
                    foreach (var r in createdReports) { if (r != null) r.Dispose(); }
                    return new ABServiceRetObject(APIReturnCode.NoDataFound, "No record found to create file.");
                }

                AbReportCustomFunction.RegisterReportFunction();
                dsReportPrintData = ABConvert.JsonToClass(typeof(DataSet), ret.JsonDataTable) as DataSet;

                // These lines assume Tables[0] has at least one row.
                if (dsReportPrintData.Tables[0].Columns.Contains("voucher_number"))
                {
                    // Friendly name example: voucher "INV/24/7" and party "Sample Party" give
                    // "INV_24_7Sample_Party", cut to at most 40 characters.
                    ifileName = ABConvert.ToString(dsReportPrintData.Tables[0].Rows[0]["voucher_number"]).Replace("/", "_");
                }

                if (dsReportPrintData.Tables[0].Columns.Contains("party_name"))
                {
                    ifileName += ABConvert.ToString(dsReportPrintData.Tables[0].Rows[0]["party_name"]).Replace(" ", "_");
                }

                if (ifileName != "")
                {
                    ifileName = ABConvert.LeftString(ifileName, 40);
                }

                // The image path renders once and ignores copies. It attaches Report_BeforePrint
                // and writes a single JPG named "AbI" plus voucher_id in the temp folder.
                if (fileType == AbFileTypes.Image)
                {
                    xrReport = new XtraReport();
                    createdReports.Add(xrReport);
                    xrReport.BeginUpdate();
                    xrReport = XtraReport.FromFile(resourceFilePath, true);
                    createdReports.Add(xrReport);

                    xrReport.DataSource = dsReportPrintData;
                    xrReport.BeforePrint += Report_BeforePrint;
                    xrReport.CreateDocument();
                    xrReport.EndUpdate();

                    file_full_path = GetServiceSubDirectoryPath(AbFilePath.ABTempPDFPath) + @"\AbI" + voucher_id.ToString() + ".Jpg";
                    xrReport.ExportOptions.Image.ExportMode = ImageExportMode.SingleFile;
                    xrReport.ExportToImage(file_full_path);
                    xrTestReport.Pages.AddRange(xrReport.Pages);
                }
                else
                {
                    // Each copy reloads the template and, if it defines an ABCopy parameter, sets
                    // it to the copy number. Example: copies = 3 appends the pages for ABCopy 1, 2
                    // and 3 in that order.
                    for (int arrCopy = 1; arrCopy <= copies; arrCopy++)
                    {
                        xrReport = new XtraReport();
                        createdReports.Add(xrReport);
                        xrReport.BeginUpdate();
                        xrReport = XtraReport.FromFile(resourceFilePath, true);
                        createdReports.Add(xrReport);

                        // A template that fails to load adds no pages for that copy, and the loop
                        // goes on.
                        if (xrReport != null)
                        {
                            xrReport.DataSource = dsReportPrintData;

                            var _CopyParameter = xrReport.Parameters["ABCopy"];
                            if (_CopyParameter != null)
                            {
                                _CopyParameter.Value = arrCopy;
                            }

                            xrReport.CreateDocument();
                            int WatermarkAssignPageIndex = xrTestReport.Pages.Count;
                            xrTestReport.Pages.AddRange(xrReport.Pages);
                            xrReport.EndUpdate();

                            var wDefault = new XRWatermark();
                            wDefault.CopyFrom(xrReport.Watermark);
                            try
                            {
                                if (wDefault != null)
                                {
                                    for (int i = WatermarkAssignPageIndex; i < xrTestReport.Pages.Count; i++)
                                    {
                                        xrTestReport.Pages[i].AssignWatermark(wDefault);
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                    }

                }
                // The current format is marked as visited before the link check, so a format
                // linking to itself ends the loop.
                rowPrintFormat.Add(format_id);
                if (!AbValidateData.IsValidGUID(next_format_id) || rowPrintFormat.Contains(next_format_id))
                {
                    break;
                }

                rowPrintFormat.Add(next_format_id);
                // The next pass asks GetPrintFormatDetailNew for the linked format with the same
                // voucher.
                format_id = next_format_id;
            }

            // Signing needs all four conditions: the caller asked for it, the company requires a
            // mode, that mode applies to the product type and the user holds the permission.
            if (fileType != AbFileTypes.Image)
            {
                xrTestReport.ExportToPdf(file_full_path);
                if (digital_signature_selected
                    && _companySetup.digital_signature_required != ABDigitalSignature.ABNone
                    && ABConvertBusiness.IsDigitalSignatureApplicable(apiData.product_type, _companySetup.digital_signature_required)
                    && ServerStatic.GetUserPermission(apiData).allow_digital_signature)
                {
                    string location_city_name = "";
                    // The city printed with the signature comes from the first MainData row; it is
                    // empty when that table, row or column is missing.
                    if (dsReportPrintData != null && dsReportPrintData.Tables.Contains("MainData") && dsReportPrintData.Tables["MainData"].Rows.Count > 0 && dsReportPrintData.Tables["MainData"].Columns.Contains("location_city"))
                    {
                        location_city_name = ABConvert.ToString(dsReportPrintData.Tables["MainData"].Rows[0]["location_city"]);
                    }
                    ret2.digit_signature_info = GetDigitalSignatureInfo(apiData, vtype, format_id, location_city_name);
                    // Only the PFX mode signs the file here. Other signature modes only return the
                    // signature info in ret2.
                    if (_companySetup.digital_signature_required != ABDigitalSignature.Signzy)
                    {
                        if (_companySetup.digital_signature_required == ABDigitalSignature.ABPFX)
                        {
                            file_full_path = ApplyDigitalSignatureToPDF_PFXBased(apiData, vtype, format_id, file_full_path, ret2.digit_signature_info);
                        }
                    }
                }
            }

            Boolean isTooLongFile = false;
            // Reading is capped at ABConvert.MaxArrayLength. A larger file returns
            // FileSizeExceeded before anything is uploaded.
            ret.DocumentFile = ABConvert.FileToByteArray(file_full_path, ABConvert.MaxArrayLength, out isTooLongFile);
            if (isTooLongFile)
            {
                if (xrTestReport != null) xrTestReport.Dispose();
                foreach (var r in createdReports) { if (r != null) r.Dispose(); }
                return new ABServiceRetObject(APIReturnCode.FileSizeExceeded, "PDF File Size Exceeded");
            }

            string sFileName = Path.GetFileName(file_full_path);
            // The return object is repacked: JsonDataTableExtn holds the full local path, IDValue
            // the file name, JsonDataTableExtn2 the name from GetFileName and JsonDataTableExtn3
            // the friendly name.
            ret.JsonDataTableExtn = file_full_path;

            // The file bytes are sent under the temp PDF path with the bare file name.
            SaveAttachmentFileToFTPServer("", sFileName, ret.DocumentFile, AbFilePath.ABTempPDFPath);
            ret.IDValue = sFileName;
            ret.JsonDataTableExtn2 = GetFileName(apiData, voucher_id);
            ret.JsonDataTableExtn3 = ifileName;

            ret2.user_Freidly_fileName = ifileName;
            ret2.fileName = sFileName;
            ret2.fileName2 = ret.JsonDataTableExtn2;
            // Only the first table of the last format's dataset is serialized into the response.
            ret2.data_table = ABConvert.DataTableToJSon(dsReportPrintData.Tables[0]);
            ret2.destination_pdf_file_full_path = file_full_path;
            ret.JsonDataTable = ABConvert.ClassToJson(ret2);

            if (xrTestReport != null) xrTestReport.Dispose();
            foreach (var r in createdReports) { if (r != null) r.Dispose(); }
            return AbGeneralFunction.ReturnOK(ret);
        }


        /// <summary>
        /// Rejects empty names, "." and "..", and any name holding a character invalid in a file
        /// name. On Windows that set includes both slash characters, so voucher_id cannot point
        /// into another folder.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return name.Length > 0 && name != "." && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// Signs the PDF with the company's PFX certificate into a "_sign" file beside it. On
        /// success the unsigned file is deleted and the signed path returned. On a null apiData, a
        /// failed signing or a missing output file, the original path comes back and nothing is
        /// deleted.
        /// </summary>
        internal static string ApplyDigitalSignatureToPDF_PFXBased(APIExtendedData apiData, ABPrintMenuMaster vtype, string format_id, string pdf_file_path, ABPrintDocumentDigitalSignatureResponse digit_signature_info)
        {
            if (apiData == null)
            {
                return pdf_file_path;
            }

            string pdf_file_Name = Path.GetFileName(pdf_file_path);
            // "_sign" goes in before the extension. Example: "a.pdf" becomes "a_sign.pdf", and
            // "a.b.pdf" becomes "a.b_sign.pdf".
            string signed_pdf_file_Name = Path.GetFileNameWithoutExtension(pdf_file_Name) + "_sign" + Path.GetExtension(pdf_file_Name);
            string signed_pdf_file_path = pdf_file_path.Replace(pdf_file_Name, signed_pdf_file_Name);

            // The certificate is looked up by company id in the secure folder.
            string pfx_file_path = GetServiceSubDirectoryPath(AbFilePath.ABSecurePath) + @"\" + apiData.company_id.ToString() + ".pfx";
            // The password, box position and size, and city come from the signature info gathered
            // by the caller.
            var ret = Integration.Digital_sign.AddDigitalSignature(pdf_file_path, signed_pdf_file_path, pfx_file_path, digit_signature_info.pfx_password, digit_signature_info.x_location, digit_signature_info.y_location, digit_signature_info.height, digit_signature_info.width, digit_signature_info.location_city_name);
            if (ret.ReturnCode != Integration.IntegrationReturnCode.Success)
            {
                return pdf_file_path;
            }

            if (!File.Exists(signed_pdf_file_path))
            {
                return pdf_file_path;
            }

            // The original is deleted only after the signed file is confirmed to exist.
            File.Delete(pdf_file_path);
            return signed_pdf_file_path;
        }
    }
}
