/*
 * Turns JSON from two outside sources into rows of this program. The SAP item list is walked one
 * item at a time. Codes already stored as barcodes of the company, or saved earlier in the same
 * run, are skipped. Each new item is saved as an item master while the global import flag is set,
 * and failures are gathered into a table that is returned as JSON. The GSTR-2B reply is parsed and
 * written as one list passed to SetData: the delete of the month's rows for the GSTIN comes first,
 * then an insert for each item line of every b2b invoice and cdnr note.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;
using Newtonsoft.Json.Linq;

namespace ABServer
{
    /// <summary>
    /// Item masters from the SAP item list: an item is kept under its SAP ItemCode as barcode (the
    /// code the SAP orders name it by); items already kept are left, new ones are saved with the
    /// SAP name, group and unit (the company's default group and unit when SAP gives none).
    /// </summary>
    internal static partial class FABSAPIntegration
    {
        /// <summary>
        /// Reads a property of an object token as trimmed text. A missing property, a JSON null or
        /// a token that is not an object all give "", which the caller treats as no value.
        /// </summary>
        private static string SAPText(JToken t, string name)
        {
            JToken v = t is JObject ? ((JObject)t)[name] : null;
            return v == null || v.Type == JTokenType.Null ? "" : v.ToString().Trim();
        }

        private static ABServiceRetObject ImportFromSAP_Item(APIExtendedData apiData, dynamic obj)
        {
            JToken root = obj as JToken;
            // Accepts either shape of payload: a top-level array, or an object whose Items
            // property is an array. Anything else gives no items and a result of "Success 0".
            IEnumerable<JToken> items = root is JArray ? (IEnumerable<JToken>)root
                : root is JObject && ((JObject)root)["Items"] is JArray ? (JArray)((JObject)root)["Items"] : Enumerable.Empty<JToken>();
            string error;
            // Loads every non-empty barcode of the company once, so duplicates are checked in
            // memory rather than with a query per item.
            DataSet ds = FABDataService.GetMiscParam(apiData, "select barcode from mst_item where company_id = @1 and ifnull(barcode, '') <> ''", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id));
            HashSet<string> existing = new HashSet<string>(ABConvert.IsEmptyDataSet(ds) ? Enumerable.Empty<string>() : ds.Tables[0].Rows.Cast<DataRow>().Select(r => ABConvert.ToString(r[0])));
            DataTable dtFailed = new DataTable();
            // row_no counts every token, skipped ones too, so a failure row gives the item's
            // position in the SAP list. If the third item fails, it is row 3 even when the first
            // two were skipped.
            int success = 0, row_no = 0;
            // The flag is cleared in finally, so an exception from a save does not leave it set.
            ServerStatic.is_import = true;
            try
            {
                foreach (JToken item in items)
                {
                    row_no++;
                    string code = SAPText(item, "ItemCode");
                    string name = SAPText(item, "ItemName");
                    // Items without a code are skipped and are not listed as failures.
                    if (code == "" || existing.Contains(code)) continue;
                    AbIItemMaster master = new AbIItemMaster();
                    master.id = Guid.NewGuid().ToString();
                    // The name falls back to the code when SAP gives none, and it is cut to 100
                    // characters. The master code keeps only the first 20 characters of ItemCode,
                    // while the barcode keeps it whole.
                    master.name = name == "" ? code : ABConvert.LeftString(name, 100);
                    master.barcode = code;
                    master.code_config = new ABMasterCodeConfig();
                    master.code_config.code = ABConvert.LeftString(code, 20);
                    master.sales_description = master.name;
                    master.purchase_description = master.name;
                    master.item_group_id = FABImportService.GetID(apiData, AbMasterListType.Inventory_ItemGroup, SAPText(item, "ItmsGrpNam"), "", true);
                    // When the lookup by the SAP group name gives no valid GUID, the call with
                    // only the list type supplies the group. The unit below is chosen the same
                    // way.
                    if (!AbValidateData.IsValidGUID(master.item_group_id)) master.item_group_id = FABImportService.GetID(apiData, AbMasterListType.Inventory_ItemGroup);
                    master.stock_unit_id = FABImportService.GetID(apiData, AbMasterListType.Inventory_Unit, SAPText(item, "InvntryUom"), "", true);
                    if (!AbValidateData.IsValidGUID(master.stock_unit_id)) master.stock_unit_id = FABImportService.GetID(apiData, AbMasterListType.Inventory_Unit);
                    master.is_import_mode = true;
                    ABServiceRetObject ret = FABDataService.SaveUpdate_Item(apiData, AbMenuMaster.Item, true, master);
                    if (ret.ReturnCode == APIReturnCode.Success)
                    {
                        success++;
                        // Adding the code only after a successful save means a later duplicate in
                        // the same list is skipped. A code whose save failed stays out, so a
                        // repeat of it is tried again.
                        existing.Add(code);
                    }
                    else
                    {
                        AbGeneralFunction.AddInFail(dtFailed, row_no, code, ret.Message);
                    }
                }
            }
            finally
            {
                ServerStatic.is_import = false;
            }
            // The return code is Success even when every item failed. The failure count is in the
            // message and the failed rows are in JsonDataTable.
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Success, "Item Import Result: Success " + success + (dtFailed.Rows.Count > 0 ? " Failed " + dtFailed.Rows.Count : ""));
            result.JsonDataTable = ABConvert.DataTableToJSon(dtFailed);
            return result;
        }
    }

    internal static partial class ABGSPIntegrationService
    {
        internal partial class TaxPro
        {
            internal partial class GSTR2B
            {
                /// <summary>
                /// A missing or null property reads as 0, so an absent tax head such as cess is
                /// stored as zero.
                /// </summary>
                private static double Num(JToken t, string name)
                {
                    JToken v = t is JObject ? ((JObject)t)[name] : null;
                    return v == null || v.Type == JTokenType.Null ? 0 : ABConvert.ToDouble(v.ToString());
                }

                /// <summary>
                /// Same lookup as Num, but returns the raw text untrimmed, with "" for a missing or
                /// null property.
                /// </summary>
                private static string Str(JToken t, string name)
                {
                    JToken v = t is JObject ? ((JObject)t)[name] : null;
                    return v == null || v.Type == JTokenType.Null ? "" : v.ToString();
                }

                /// <summary>
                /// Replaces the month's GSTR-2B lines of a GSTIN with the statement the portal gives:
                /// a line per tax rate of each invoice (b2b) and of each credit or debit note (cdnr),
                /// as the GSTR-2A lines are kept, for the reconciliation reports.
                /// </summary>
                internal static ABServiceRetObject UpdateGSTR2B(APIExtendedData apiData, string gstin, int month, int year, string otp)
                {
                    // A failed fetch is returned as it is; only a null reply is replaced by an
                    // error.
                    ABServiceRetObject ret = GetGstr2B(apiData, gstin, month, year, otp);
                    if (ret == null || ret.ReturnCode != APIReturnCode.Success)
                    {
                        return ret ?? new ABServiceRetObject(APIReturnCode.Error, "GSTR2B not received");
                    }
                    JObject data;
                    try
                    {
                        data = JObject.Parse(ret.JsonDataTable);
                    }
                    catch (Exception ex)
                    {
                        return new ABServiceRetObject(APIReturnCode.Error, "Invalid GSTR2B data: " + ex.Message);
                    }
                    // The sections may sit under docdata, under data.docdata or at the top level;
                    // the first one found is used.
                    JToken docdata = data.SelectToken("docdata") ?? data.SelectToken("data.docdata") ?? data;
                    // Single quotes are removed once, so the delete and the inserts use the same
                    // GSTIN value.
                    string safe_gstin = ABConvert.ToString(gstin).Replace("'", "");
                    List<SetDataInfo> setData = new List<SetDataInfo>();
                    // The delete is queued before the inserts, so importing the same month again
                    // replaces its lines rather than adding to them.
                    setData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteTaxproGSTR2B,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.String, safe_gstin),
                        new QueryParamML(ParamTypeML.Int, month),
                        new QueryParamML(ParamTypeML.Int, year)));
                    // b2b suppliers list invoices under inv with numbers in inum; cdnr suppliers
                    // list notes under nt with numbers in ntnum. A missing array at any level is
                    // taken as empty.
                    foreach (string section in new[] { "b2b", "cdnr" })
                    {
                        foreach (JToken supplier in (docdata[section] as JArray) ?? new JArray())
                        {
                            string docs = section == "b2b" ? "inv" : "nt";
                            foreach (JToken doc in (supplier[docs] as JArray) ?? new JArray())
                            {
                                foreach (JToken line in (doc["items"] as JArray) ?? new JArray())
                                {
                                    // One row per rate line. It holds the line's taxable value,
                                    // rate and tax amounts, and repeats the document's value,
                                    // type, place, date, reverse-charge flag, number and ITC
                                    // availability. An invoice with two rates gives two rows that
                                    // share its number.
                                    setData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTaxproGSTR2B,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString()),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                        new QueryParamML(ParamTypeML.String, safe_gstin, 45),
                                        new QueryParamML(ParamTypeML.Int, month),
                                        new QueryParamML(ParamTypeML.Int, year),
                                        new QueryParamML(ParamTypeML.String, Str(supplier, "ctin"), 50),
                                        new QueryParamML(ParamTypeML.Decimal, Num(line, "cess")),
                                        new QueryParamML(ParamTypeML.Decimal, Num(line, "sgst")),
                                        new QueryParamML(ParamTypeML.Decimal, Num(line, "rt")),
                                        new QueryParamML(ParamTypeML.Decimal, Num(line, "txval")),
                                        new QueryParamML(ParamTypeML.Decimal, Num(line, "cgst")),
                                        new QueryParamML(ParamTypeML.Decimal, Num(line, "igst")),
                                        new QueryParamML(ParamTypeML.Decimal, Num(doc, "val")),
                                        new QueryParamML(ParamTypeML.String, Str(doc, "typ")),
                                        new QueryParamML(ParamTypeML.String, Str(doc, "pos")),
                                        new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFrom_DDMMYYYY(Str(doc, "dt"))),
                                        new QueryParamML(ParamTypeML.String, Str(doc, "rev")),
                                        new QueryParamML(ParamTypeML.String, section == "b2b" ? Str(doc, "inum") : Str(doc, "ntnum"), 50),
                                        new QueryParamML(ParamTypeML.String, Str(doc, "itcavl"), 70)));
                                }
                            }
                        }
                    }
                    // All queued statements go to SetData together, and its result is returned as
                    // it is.
                    return DataAccess.SetData(apiData, setData);
                }
            }
        }
    }
}
