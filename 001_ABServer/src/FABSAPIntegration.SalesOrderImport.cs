/*
 * Turns a SAP-style payload of customers, each carrying order lines, into flat sales order import
 * rows and passes them to the master transaction importer. Two lookups for the company are loaded
 * first: location ids keyed by other_license_2 (used as the warehouse code) and item id plus
 * latest GST tax name and rate keyed by barcode. Each customer entry then becomes one voucher, and
 * each of its lines becomes one row that repeats the header fields. The rows are serialized to
 * JSON and handed to FABImportService.Import_MasterTransaction, whose result is returned.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;


namespace ABServer
{
	internal static partial class FABSAPIntegration
	{
        /// <summary>
        /// Returns an error result early when Customers is null or either lookup query reports an
        /// error; a WebException becomes an error result, while any other exception leaves the
        /// method uncaught.
        /// </summary>
        private static ABServiceRetObject ImportFromSAP_SalesOrder(APIExtendedData apiData, dynamic obj)
        {
            ABServiceRetObject abServiceRetObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                List<AbIOrderImport> orderImports = new List<AbIOrderImport>();
                if (obj.Customers == null)
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "obj.Customers is null");
                }
                string error = string.Empty;
                // The company id is escaped because it is concatenated straight into both SQL
                // strings below.
                string companyId = MySqlHelper.EscapeString(ABConvert.ToString(apiData.company_id));
                DataSet misc = FABDataService.GetMisc(apiData, "select id, other_license_2 from mst_location where company_id = '" + companyId + "'", DatabaseType.Online, out error, true);
                if (!string.IsNullOrEmpty(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                // If several locations share a warehouse code, the first row read wins; a line
                // whose warehouse code has no match leaves branch unset.
                Dictionary<string, string> branchByWarehouseCode = new Dictionary<string, string>();
                if (!ABConvert.IsEmptyDataSet(misc))
                {
                    foreach (DataRow row in misc.Tables[0].Rows)
                    {
                        string warehouseCode = ABConvert.ToString(row["other_license_2"]);
                        if (!branchByWarehouseCode.ContainsKey(warehouseCode))
                        {
                            branchByWarehouseCode.Add(warehouseCode, ABConvert.ToString(row["id"]));
                        }
                    }
                }
                // The subquery takes the mst_gst_tax row with the newest effective_from for each
                // item's GST classification, and the LEFT OUTER JOINs keep items that have no tax
                // mapping.
                misc = FABDataService.GetMisc(apiData, "select i.id, i.barcode, mst_tax_code.name as tax_name, mst_tax_code.rate as tax_rate  from mst_item i  LEFT OUTER JOIN mst_gst_tax gst_tax on gst_tax.id = (select id from mst_gst_tax where master_id = i.gst_classification_id order by effective_from desc limit 1)  LEFT OUTER JOIN mst_tax_code ON mst_tax_code.ID = gst_tax.tax_id  where i.company_id = '" + companyId + "'", DatabaseType.Online, out error, true);
                if (!string.IsNullOrEmpty(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                // Keyed by barcode, so SAP ItemCode values are matched against barcodes; for
                // duplicate barcodes the first row read is kept.
                Dictionary<string, FABSAPIntegration.item_info> itemsByBarcode = new Dictionary<string, FABSAPIntegration.item_info>();
                if (!ABConvert.IsEmptyDataSet(misc))
                {
                    foreach (DataRow row in misc.Tables[0].Rows)
                    {
                        string barcode = ABConvert.ToString(row["barcode"]);
                        if (!itemsByBarcode.ContainsKey(barcode))
                        {
                            FABSAPIntegration.item_info item_info = new FABSAPIntegration.item_info();
                            item_info.item_id = ABConvert.ToString(row["id"]);
                            item_info.tax_name = ABConvert.ToString(row["tax_name"]);
                            item_info.tax_rate = ABConvert.ToDouble(row["tax_rate"]);
                            itemsByBarcode.Add(barcode, item_info);
                        }
                    }
                }
                // Voucher numbers are local to this request, starting at 1 and rising by one per
                // customer entry, so all rows of one customer share a vno.
                int voucherNumber = 1;
                foreach (var item in obj.Customers)
                {
                    double orderTotal = 0.0;
                    foreach (var orderLine in item.Line)
                    {
                        orderTotal += ((double)ABConvert.ToDouble(orderLine.Quantity) * ABConvert.ToDouble(orderLine.UnitPrice));
                    }
                    // A second pass is needed because every row carries the order total, which is
                    // only known once all lines have been summed.
                    foreach (var orderLine in item.Line)
                    {
                        AbIOrderImport abIOrderImport = new AbIOrderImport();
                        if (branchByWarehouseCode.ContainsKey(ABConvert.ToString(orderLine.WarehouseCode)))
                        {
                            abIOrderImport.branch = branchByWarehouseCode[ABConvert.ToString(orderLine.WarehouseCode)];
                        }
                        abIOrderImport.vno = voucherNumber.ToString();
                        abIOrderImport.party = ABConvert.ToString(item.CardCode);
                        abIOrderImport.party_contact_person = ABConvert.ToString(item.ContactPerson);
                        abIOrderImport.place_of_supply = ABConvert.ToString(item.PlaceofSupply);
                        abIOrderImport.ref_no = ABConvert.ToString(item.Documentnumber);
                        abIOrderImport.vdate = ABConvert.ToString(item.Documentdate);
                        abIOrderImport.narration = ABConvert.ToString(item.Remarks);
                        abIOrderImport.misc2_value = ABConvert.ToString(item.DocumentDiscount);
                        // Currency is fixed to INR at a conversion rate of 1 whatever the payload
                        // holds.
                        abIOrderImport.currency_code = "INR";
                        abIOrderImport.conv_rate = "1";
                        abIOrderImport.bill_value = orderTotal.ToString();
                        abIOrderImport.bill_amount = ABConvert.ToString(orderTotal - (double)ABConvert.ToDouble(item.DocumentDiscount));
                        // When the item code has no barcode match, detail_item, detail_tax and
                        // detail_tax_rate stay unset.
                        if (itemsByBarcode.ContainsKey(ABConvert.ToString(orderLine.ItemCode)))
                        {
                            FABSAPIntegration.item_info matchedItem = itemsByBarcode[ABConvert.ToString(orderLine.ItemCode)];
                            abIOrderImport.detail_item = matchedItem.item_id;
                            abIOrderImport.detail_tax = matchedItem.tax_name;
                            abIOrderImport.detail_tax_rate = ABConvert.ToString(matchedItem.tax_rate);
                        }
                        abIOrderImport.detail_qty = ABConvert.ToString(orderLine.Quantity);
                        abIOrderImport.detail_rate = ABConvert.ToString(orderLine.UnitPrice);
                        // Amount is recomputed from the stored string forms of quantity and rate;
                        // the line Discount goes only into detail_misc1_value and is not
                        // subtracted here.
                        abIOrderImport.detail_amount = ABConvert.ToString(ABConvert.ToDouble(abIOrderImport.detail_qty) * ABConvert.ToDouble(abIOrderImport.detail_rate));
                        abIOrderImport.detail_misc1_value = ABConvert.ToString(orderLine.Discount);
                        abIOrderImport.detail_sequence = ABConvert.ToString(orderLine.LineNum);
                        abIOrderImport.detail_taxable = abIOrderImport.detail_amount;
                        // Tax equals taxable times rate over 100, so a taxable 100 at rate 18
                        // gives 18.
                        abIOrderImport.detail_tax_amount = ABConvert.ToString(ABConvert.ToDouble(abIOrderImport.detail_taxable) * ABConvert.ToDouble(abIOrderImport.detail_tax_rate) / 100.0);
                        orderImports.Add(abIOrderImport);
                    }
                    voucherNumber++;
                }
                string orderJson = ABConvert.ClassToJson(orderImports);
                abServiceRetObject = FABImportService.Import_MasterTransaction(apiData, AbMenuMaster.SalesOrder, "", orderJson, "", "", CustomerSpecific.None);
                // The shared import flag is cleared only after the import call returns normally.
                ServerStatic.is_import = false;
            }
            catch (WebException ex)
            {
                // A message containing "302" or "Protocol" is reported with the WebException
                // status instead of the raw message.
                if (ex.Message.Contains("302") || ex.Message.Contains("Protocol"))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "Error: " + ex.Status);
                }
                return new ABServiceRetObject(APIReturnCode.Error, ex.Message);
            }
            return abServiceRetObject;
        }
    }
}
