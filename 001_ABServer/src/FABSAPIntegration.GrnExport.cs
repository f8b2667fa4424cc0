/*
 * Exports goods receipt notes (item receipts) in a date range to an SAP-facing REST service and
 * records which ones it accepted. ExportToSAP_GRN runs one flat joined query, in which each row is
 * a receipt, detail and multi-detail combination. It regroups the rows into one header per receipt
 * id, with detail lines and serial values, serializes each receipt to JSON and sends it through
 * postData. A receipt is logged with the "SAP POST" marker only after a successful post, and the
 * query excludes receipts already logged that way. GetDataSAP is a separate GET helper that
 * chooses an endpoint from the master type.
 */
using ABGeneral;
using System;
using System.Data;
using System.Reflection;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Net.Security;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using static ABServer.DataAccess;

namespace ABServer
{
    static partial class FABSAPIntegration
    {
        /// <summary>
        /// Posts each pending receipt as its own request, so one rejected receipt does not stop the
        /// rest. It returns Success once the loop finishes, with the per-receipt outcomes attached.
        /// Only WebException is handled here, and any other exception reaches the caller.
        /// </summary>
        static ABServiceRetObject ExportToSAP_GRN(APIExtendedData apiData, DateTime from_date, DateTime to_date)
        {
            // This default result is replaced only after every receipt has been tried.
            ABServiceRetObject retData = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string tmpStr = "";
                //
                string processedData = "";
                //
                DataTable dtFail = new DataTable();
                //
                DataSet dataSet = FABDataService.GetMisc(apiData, "select grn.id, grn.vno, mst_location.other_license_1, mst_location.other_license_2, mst_state.code_no as location_state_code,  det.id as detail_id, grn.vdate, grn.ref_no, grn.remark as narration, mst_item.barcode, mst_item.name as item_name, det.qty, det.rate, det.misc1_value, mst_tax_code.name as tax_code_name, md.value_1,  (case when parent_party.id is not null then parent_party.code else mst_party.code end) as party_code, (case when parent_party.id is not null then parent_party.name else mst_party.name end) as party_name,  mst_party.billing_address, mst_party.shipping_address, grn.round_off  from tr_delivery grn" +
                                  "  left outer join mst_party on mst_party.id = grn.party_id" +
                                  "  left outer join mst_party parent_party on parent_party.id = mst_party.under_party_id" +
                                  "  left outer join mst_location on mst_location.id = grn.branch_id" +
                                  "  left outer join mst_state on mst_state.id = mst_location.state_id" +
                                  "  left outer join tr_delivery_detail det on det.vid = grn.id" +
                                  "  left outer join mst_item on mst_item.id = det.item_id  left outer join mst_tax_code on mst_tax_code.id = det.tax_id  left outer join tr_multi_detail md on md.detail_id = det.id  where grn.enterprise_id = '" + ABConvert.ToString(apiData.enterprise_id).Replace("'", "''") + "' and grn.company_id = '" + ABConvert.ToString(apiData.company_id).Replace("'", "''") + "'" +
                                  "  and grn.vtype = " + (int)AbMenuMaster.ItemReceipt + " and grn.vdate >= '" + from_date.ToString("yyyy-MM-dd HH:mm:ss") + "' and grn.vdate <= '" + to_date.ToString("yyyy-MM-dd HH:mm:ss") + "' and grn.id not in (select vid from log_tally_import where vtype = " + (int)AbMenuMaster.ItemReceipt + " and ifnull(tally_id, '') = 'SAP POST') "
                                  , DatabaseType.Online, out tmpStr, true);
                //
                if (AbValidateData.IsNotValidDataSet(dataSet))
                {
                    // Returned before anything is posted when the query gives no usable data set.
                    return new ABServiceRetObject(APIReturnCode.Error, "No GRN Pending");
                }
                //
                List<string> guids = new List<string>();
                //
                foreach (DataRow drM in dataSet.Tables[0].Rows)
                {
                    // Header columns repeat on every joined row of a receipt. For example, a
                    // receipt with two details, one carrying three serials and the other none,
                    // gives 3 + 1 = 4 rows. Only the first row for an id builds the header, and
                    // later rows with the same id are skipped.
                    string guidStr = ABConvert.ToString(drM["id"]);
                    //
                    if (!guids.Contains(guidStr))
                    {
                        guids.Add(guidStr);
                        //
                        SAPGRNInfo item = new SAPGRNInfo();
                        //
                        item.SupplierCode = ABConvert.ToString(drM["party_code"]);
                        item.SupplierName = ABConvert.ToString(drM["party_name"]);
                        item.ContactPErson = "";
                        item.Branch = ABConvert.ToString(drM["other_license_1"]);
                        // Falls back to the voucher number when the reference is blank. This value
                        // is also the key under which the receipt's outcome is recorded.
                        item.PartyRefNo = (!String.IsNullOrWhiteSpace(ABConvert.ToString(drM["ref_no"])) ? ABConvert.ToString(drM["ref_no"]) : ABConvert.ToString(drM["vno"]));
                        item.SHipFrom = "";
                        item.INR = "";
                        item.BUyer = "";
                        // Converts the numeric state code of the receiving location into a state
                        // name.
                        item.PLaceofSupply = ABConvert.ToStateName(ABConvert.ToInt32(drM["location_state_code"]), true);
                        // Month-first date with a two-digit year, used for all three date fields.
                        item.VoucherDate = ABConvert.ToDateTime(drM["vdate"]).ToString("MM/dd/yy");
                        item.DUeDate = ABConvert.ToDateTime(drM["vdate"]).ToString("MM/dd/yy");
                        item.Voucherdate = ABConvert.ToDateTime(drM["vdate"]).ToString("MM/dd/yy");
                        item.SHipTo = ABConvert.ToString(drM["shipping_address"]);
                        item.PAyTo = ABConvert.ToString(drM["billing_address"]);
                        item.PAymentTerms = "";
                        item.DocumnentRemarks = ABConvert.ToString(drM["narration"]);
                        item.RoundingAmount = ABConvert.ToDouble(drM["round_off"]);
                        //
                        DataRow[] drI = dataSet.Tables[0].Select("id = '" + guidStr + "'");
                        //
                        List<string> detGuids = new List<string>();
                        //
                        foreach (DataRow dr in drI)
                        {
                            // Detail rows repeat once per multi-detail row, so each detail id
                            // within this receipt is turned into a line only once.
                            string detIdStr = ABConvert.ToString(dr["detail_id"]);
                            //
                            if (!detGuids.Contains(detIdStr))
                            {
                                detGuids.Add(detIdStr);
                                //
                                SAPGRNDetail itemd = new SAPGRNDetail();
                                //
                                itemd.Barcode = ABConvert.ToString(dr["barcode"]);
                                itemd.ITemDescription = ABConvert.ToString(dr["item_name"]);
                                itemd.QUantity = ABConvert.ToString(dr["qty"]);
                                itemd.UNitPrice = ABConvert.ToString(dr["rate"]);
                                // Adds quantity times rate for each distinct line, parsed back
                                // from the strings set just above, before any discount or tax. For
                                // example, quantity 2 at rate 150.5 adds 301 to the total.
                                item.Doctotal += (ABConvert.ToDouble(itemd.QUantity) * ABConvert.ToDouble(itemd.UNitPrice));
                                itemd.DIscount = ABConvert.ToString(dr["misc1_value"]);
                                itemd.TaxCode = "";
                                // The warehouse comes from the location's second licence field, so
                                // every line of one receipt gets the same value.
                                itemd.Warehouse = ABConvert.ToString(dr["other_license_2"]);
                                //
                                DataRow[] drs = dataSet.Tables[0].Select("detail_id = '" + detIdStr + "'");
                                //
                                foreach (DataRow drsS in drs)
                                {
                                    // A detail with no multi-detail rows still appears once
                                    // through the left join, with a blank value_1. Skipping blanks
                                    // leaves that line with an empty serial list instead of one
                                    // empty entry.
                                    if (!String.IsNullOrWhiteSpace(ABConvert.ToString(drsS["value_1"])))
                                    {
                                        SAPGRNSerialDetail itemds = new SAPGRNSerialDetail();
                                        itemds.serialies = ABConvert.ToString(drsS["value_1"]);
                                        itemd.SerialDic.Add(itemds);
                                    }
                                }

                                //
                                item.Item.Add(itemd);
                            }
                        }

                        //
                        SAPGRNMainInfo itemMain = new SAPGRNMainInfo();
                        // Each receipt is wrapped alone in a one-element data list and posted by
                        // itself.
                        itemMain.data = new List<SAPGRNInfo>();
                        itemMain.data.Add(item);
                        //
                        processedData = ABConvert.ClassToJson(itemMain);
                        //
                        string sapResult = postData(AbMenuMaster.ItemReceipt, processedData);
                        //
                        if (sapResult == "")
                        {
                            // The response is checked in order: empty, then prefixed "Error" (the
                            // form postData's catch returns) or containing "Service Unavailable",
                            // then lacking "Success". Only text that passes all three checks and
                            // contains "Success" counts as posted.
                            AbGeneralFunction.AddInFail(dtFail, 1, item.PartyRefNo, "Blank response");
                        }
                        else if (sapResult.StartsWith("Error") || sapResult.Contains("Service Unavailable"))
                        {
                            AbGeneralFunction.AddInFail(dtFail, 1, item.PartyRefNo, sapResult);
                        }
                        else if (!sapResult.Contains("Success"))
                        {
                            AbGeneralFunction.AddInFail(dtFail, 1, item.PartyRefNo, sapResult);
                        }
                        else
                        {
                            // Successes go into the same table with the message "Success", so the
                            // table lists every attempted receipt, not only failures. The log
                            // entry below carries the receipt id, the vtype and "SAP POST", which
                            // are the values the selection query's exclusion filter checks.
                            AbGeneralFunction.AddInFail(dtFail, 1, item.PartyRefNo, "Success");
                            //
                            List<SetDataInfo> instructions = new List<SetDataInfo>();
                            //
                            instructions.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.PlainQuery,
                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime, System.DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid, guidStr),
                            new QueryParamML(ParamTypeML.INT, (int)AbMenuMaster.ItemReceipt),
                            new QueryParamML(ParamTypeML.String, "SAP POST")));
                            //
                            DataAccess.SetData(apiData, instructions);
                        }
                    }
                }
                //
                retData = new ABServiceRetObject(APIReturnCode.Success, "");
                //
                if (dtFail != null && dtFail.Rows.Count > 0)
                {
                    // The table is attached only when it has rows. JsonDataTableExtn below gets
                    // just the last serialized payload, because processedData is overwritten for
                    // each receipt.
                    retData.JsonDataTable = ABConvert.DataTableToJSon(dtFail);
                }
                //
                retData.JsonDataTableExtn = processedData;
                //
                return retData;
            }
            catch (WebException webE)
            {
                // For messages containing "302" or "Protocol", the WebExceptionStatus name is
                // returned in place of the message text.
                if (webE.Message.Contains("302") || webE.Message.Contains("Protocol"))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Error: " + webE.Status);
                }
                return new ABServiceRetObject(APIReturnCode.Error, webE.Message);
            }
        }

        /// <summary>
        /// Maps the master type to a GET endpoint, and Customer and Retailer share one endpoint.
        /// Any other type returns an empty string without making a request. The response body is
        /// returned as raw text.
        /// </summary>
        static private string GetDataSAP(AbMenuMaster master_type)
        {
            string baseURL = ServiceBaseURL.SAP + "/api/";
            if (master_type == AbMenuMaster.ItemMaster)
            {
                baseURL += "CyvirexItem";
            }
            else if (master_type == AbMenuMaster.Customer || master_type == AbMenuMaster.Retailer)
            {
                baseURL += "CyvirexBP";
            }
            else if (master_type == AbMenuMaster.SalesOrder)
            {
                baseURL += "SaleOrder";
            }
            else if (master_type == AbMenuMaster.PurchaseOrder)
            {
                baseURL += "PurchaseOrder";
            }
            else
            {
                return "";
            }
            //
            string resStr = string.Empty;
            //
            try
            {
                // These ServicePointManager settings apply to the whole process, not only to this
                // request, and force TLS 1.2.
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(baseURL) as HttpWebRequest;
                // The timeout is in milliseconds, so 12,000,000 is 200 minutes.
                request.Timeout = 12000000;
                request.ContentType = "application/json";
                request.Method = "GET";

                //spit out the response
                WebResponse response = request.GetResponse();

                // Reads the whole body as text, and the reader disposes the response stream.
                if (response != null)
                {
                    using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                    {
                        resStr = stream.ReadToEnd();
                    }
                }

                return resStr;
            }
            catch (System.Web.HttpException ex)
            {
                // Only System.Web.HttpException is caught here. A WebException from GetResponse,
                // such as an error status, is not caught and propagates to the caller.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "SAP Integration : Exception: " + master_type.ToString() + " " + ex.Message + ", Ex.Data: " + ex.Data.ToString(), "SAP");
                return "Error: " + resStr;
            }
        }

        /// <summary>
        /// Chooses the POST endpoint from the master type. For a type not listed, the name stays
        /// empty and the URL ends at "/api/". It returns the response body, or "Error: " plus the
        /// message if the call throws.
        /// </summary>
        private static string postData(AbMenuMaster master_type, string dataString)
        {
            string endPointName = "";
            if (master_type == AbMenuMaster.ItemReceipt)
            {
                endPointName = "GRPO";
            }
            else if (master_type == AbMenuMaster.ItemTransfer)
            {
                endPointName = "InventoryTransfer";
            }
            else if (master_type == AbMenuMaster.Invoice)
            {
                endPointName = "CyvirexInvoice";
            }
            else if (master_type == AbMenuMaster.DebitNote)
            {
                endPointName = "CreditMemo";
            }
            else if (master_type == AbMenuMaster.Receipt)
            {
                endPointName = "InvoicePayment";
            }
            else if (master_type == AbMenuMaster.BPAsset)
            {
                endPointName = "CyvirexBPPost";
            }
            // Sets TLS 1.2 process-wide before the client is created.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            string baseURL = ServiceBaseURL.SAP + "/api/" + endPointName;
            string resStr = string.Empty;

            try
            {
                // Logs the full JSON payload before sending, under the "SAPPost_" log category.
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "******* Start Client: " + baseURL + Environment.NewLine + "payload: " + dataString, "SAPPost_");

                var client = new RestClient(baseURL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddParameter("application/json", dataString,
                    ParameterType.RequestBody);
                // RestSharp's Execute reports transport failures on the response instead of
                // throwing them. Such failures usually come back as empty content, which the
                // caller records as a blank response.
                IRestResponse response = client.Execute(request);

                string resMessage = response.Content;

                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "******* Client Response : " + resMessage, "SAPPost_");
                return (response.Content);
            }
            catch (Exception ex)
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Error: " + baseURL + " " + ex.Message, "SAPPost_");
                // The "Error: " prefix is what the caller tests with StartsWith to classify the
                // result as a failure.
                return "Error: " + ex.Message;
            }
        }

        internal class item_info
        {
            internal string item_id;
            internal string tax_name;
            internal double tax_rate;
        }
    }
}
