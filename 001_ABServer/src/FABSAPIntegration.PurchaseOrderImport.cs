/*
 * Turns a dynamic purchase-order payload, made of headers each holding DetailsPart lines, into a
 * flat list of AbIOrderImport rows with one row per detail line, and hands that list as JSON to
 * the purchase main-transaction import. Before it walks the payload, it loads two company-scoped
 * lookups from the online database: location id keyed by other_license_2, and item id plus current
 * tax code keyed by barcode. Each header gets a running voucher number, and its header fields and
 * bill totals are repeated on every one of its detail rows. EscapeSqlValue doubles quotes and
 * backslashes in the values spliced into those SQL strings.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Net;







namespace ABServer
{
    internal static partial class FABSAPIntegration
    {




        private static ABServiceRetObject ImportFromSAP_PurOrder(APIExtendedData apiData, dynamic obj)
        {
            ABServiceRetObject abret = new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "Error");

            try
            {

                List<AbIOrderImport> po_header = new List<AbIOrderImport>();

                if (obj.Header == null)
                {

                    return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "obj.Header is null");
                }

                string err = "";

                // Payload Warehouse codes are matched against other_license_2, and a lookup error
                // returns before any row is built.
                DataSet lds = FABDataService.GetMisc(apiData, "select id, other_license_2 from mst_location where company_id = '" + EscapeSqlValue(apiData.company_id) + "'", DatabaseType.Online, out err, debug_mode: true);

                if (!string.IsNullOrEmpty(err))
                {
                    return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, err);
                }

                Dictionary<string, string> lh = new Dictionary<string, string>();

                if (!ABConvert.IsEmptyDataSet(lds))
                {


                    foreach (DataRow dr in lds.Tables[0].Rows)
                    {
                        string Key = ABConvert.ToString(dr["other_license_2"]);

                        // When several locations share one other_license_2, the first row returned
                        // wins; later ones are skipped instead of making Add throw on a duplicate
                        // key.
                        if (!lh.ContainsKey(Key))
                        {
                            lh.Add(Key, ABConvert.ToString(dr["id"]));
                        }
                    }
                }

                // The correlated subquery picks the mst_gst_tax row with the latest effective_from
                // for the item's classification, so each item carries only its most recent tax
                // code. The LEFT OUTER JOINs keep items that have no tax, with null tax columns.
                DataSet ids = FABDataService.GetMisc(apiData, "select i.id, i.barcode, mst_tax_code.name as tax_name, mst_tax_code.rate as tax_rate " +
                    " from mst_item i " +
                    " LEFT OUTER JOIN mst_gst_tax gst_tax on gst_tax.id = (select id from mst_gst_tax where master_id = i.gst_classification_id order by effective_from desc limit 1) " +
                    " LEFT OUTER JOIN mst_tax_code ON mst_tax_code.ID = gst_tax.tax_id " +
                    " where i.company_id = '" + EscapeSqlValue(apiData.company_id) + "'", DatabaseType.Online, out err, debug_mode: true);

                if (!string.IsNullOrEmpty(err))
                {
                    return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, err);
                }

                Dictionary<string, item_info> ih = new Dictionary<string, item_info>();

                if (!ABConvert.IsEmptyDataSet(ids))
                {


                    foreach (DataRow dr in ids.Tables[0].Rows)
                    {
                        string Key = ABConvert.ToString(dr["barcode"]);

                        // Keyed by barcode, which is later matched against each line's ItemCode;
                        // for duplicate barcodes the first item is kept.
                        if (!ih.ContainsKey(Key))
                        {
                            item_info dal = new item_info();

                            dal.item_id = ABConvert.ToString(dr["id"]);
                            dal.tax_name = ABConvert.ToString(dr["tax_name"]);
                            dal.tax_rate = ABConvert.ToDouble(dr["tax_rate"]);

                            ih.Add(Key, dal);
                        }
                    }

                }




                // Voucher counter: it starts at 1 and rises once per header, so every line of the
                // second header gets vno "2".
                int i = 1;



                





                foreach (dynamic objHeader in obj.Header)
                {


                    // A header without DetailsPart aborts the whole call, including headers
                    // already converted, because nothing is imported until the loop finishes.
                    if (objHeader.DetailsPart == null)
                    {

                        return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "objDet.DetailsPart is null");
                    }

                    double bill_amount = 0.0;

                    foreach (dynamic objDet in objHeader.DetailsPart)
                    {


                        bill_amount += ABConvert.ToDouble(objDet.Quantity)*ABConvert.ToDouble(objDet.UnitPrice);

                    }



                    foreach (dynamic objDet in objHeader.DetailsPart)
                    {
                        AbIOrderImport dal = new AbIOrderImport();

                        // If the warehouse has no matching location, branch is left unset.
                        if (lh.ContainsKey(ABConvert.ToString(objDet.Warehouse)))
                        {
                            dal.branch = lh[ABConvert.ToString(objDet.Warehouse)];
                        }



                        dal.vno = i.ToString();
                        dal.party = ABConvert.ToString(objHeader.CardCode);
                        dal.party_contact_person = ABConvert.ToString(objHeader.ContactPerson);
                        dal.place_of_supply = ABConvert.ToString(objHeader.PlaceofSupply);
                        dal.ref_no = ABConvert.ToString(objHeader.VendorRefNo);
                        dal.vdate = ABConvert.ToString(objHeader.PostingDate);
                        dal.ref_date = ABConvert.ToString(objHeader.PostingDate);
                        dal.narration = ABConvert.ToString(objHeader.Remarks);
                        dal.misc2_value = ABConvert.ToString(objHeader.DocumentDiscount);
                        dal.currency_code = "INR";
                        dal.conv_rate = "1";
                        

                        // bill_value is the gross line total and bill_amount subtracts
                        // DocumentDiscount, so 130 with a discount of 10 gives 120; both are
                        // copied onto each line.
                        dal.bill_value = bill_amount.ToString();
                        dal.bill_amount = ABConvert.ToString(bill_amount - ABConvert.ToDouble(objHeader.DocumentDiscount));


                        //2. Check item by barcode from APP .ITEM tab =:

                        if (ih.ContainsKey(ABConvert.ToString(objDet.ItemCode)))
                        {
                            // This runs only when ItemCode matches a barcode; otherwise
                            // detail_item and the tax fields stay unset.
                            item_info tih = ih[ABConvert.ToString(objDet.ItemCode)];

                            dal.detail_item = tih.item_id;
                            dal.detail_tax = tih.tax_name;
                            dal.detail_tax_rate = ABConvert.ToString(tih.tax_rate);
                        }

                        


                        dal.detail_qty = ABConvert.ToString(objDet.Quantity);
                        dal.detail_rate = ABConvert.ToString(objDet.UnitPrice);
                        // The amount is recomputed from the string forms of qty and rate. Taxable
                        // equals amount, and tax amount is taxable × rate / 100, so 100 at rate 18
                        // gives 18.
                        dal.detail_amount = ABConvert.ToString(ABConvert.ToDouble(dal.detail_qty)*ABConvert.ToDouble(dal.detail_rate));
                        dal.detail_misc1_value = ABConvert.ToString(objDet.Discount);
                        dal.detail_sequence = ABConvert.ToString(objDet.LineNum);
                        dal.detail_taxable = dal.detail_amount;
                        dal.detail_tax_amount = ABConvert.ToString( (ABConvert.ToDouble(dal.detail_taxable)*ABConvert.ToDouble(dal.detail_tax_rate)/100.0));

                        po_header.Add(dal);


                    }



                    i++;
                }


               

                // The rows from all headers go into a single Import_MasterTransaction call under
                // the purchase menu.
                string po_header_json = ABConvert.ClassToJson(po_header);

                ABServiceRetObject lRetValImport_mt_Pur = FABImportService.Import_MasterTransaction(apiData, AbMenuMaster.am_MAINTRANSACTION_PURCHASE, "", po_header_json);

                // is_import is reset here only, after the import call returns.
                ServerStatic.is_import = false;
                return lRetValImport_mt_Pur;



            }
            catch (WebException webEx)
            {
                // Only WebException is caught, and other exceptions propagate to the caller. A
                // message containing "302" or "Protocol" returns the exception's Status instead of
                // its message.
                if (webEx.Message.Contains("302") || webEx.Message.Contains("Protocol"))
                {

                    
                    return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "Error: " + webEx.Status);
                }
                else
                {
                    return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, webEx.Message);
                }
            }
        }

        private static string EscapeSqlValue(object value)
        {
            // Backslashes are doubled first and single quotes second, so it's becomes it''s; a
            // null value gives an empty string.
            return Convert.ToString(value).Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
