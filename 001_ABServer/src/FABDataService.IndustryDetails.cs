/*
 * Queues the database writes for industry-specific rows of a saved document: optical
 * prescriptions, cashew production figures, jewellery tags with their images and diamond rows, and
 * jobber consumption lines. Nothing is executed here. Each save method appends SetDataInfo entries
 * to the caller's lstSetData, usually a delete of the document's existing rows (keyed by
 * enterprise, company and vid) and then one insert per qualifying item detail, so the list must be
 * run in order for the inserts to replace the old rows. Jewellery tag numbers come from a per-call
 * dictionary that is seeded by one database lookup per item and then incremented in memory. The
 * remaining helpers pick a file base path by path type, detect hosted mode from the service_url
 * app setting, and decide from the sales and purchase setups whether a document type posts stock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;
using System.Web;
using System.ServiceModel;
using System.Net.Mail;
using System.IO;
using System.Data;
using System.Timers;
using System.Windows.Forms;
using RestSharp;
using System.Configuration;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Security.Policy;

namespace ABServer
{
    using SetQuerySubType = DataAccess.SetQuerySubType;

    internal static partial class FABDataService
    {
        #region DocumentOpticalDetail

        /// <summary>
        /// Queues the optical rows for a document. Each row gets a fresh Guid and the current time,
        /// and the document type is sent as an Int through GetHashCode.
        /// </summary>
        private static void SaveDocumentOpticalDetail(APIExtendedData apiData, AbMenuMaster VType, string vid, bool is_new_mode, List<AbItemDetail> item_details, List<SetDataInfo> lstSetData)
        {
            // On an edit, the delete for the whole document is queued before any insert, so the
            // inserts replace the earlier rows instead of adding to them.
            if (is_new_mode == false)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                                               SetQuerySubType.DeleteEtOpticalDetail,
                                               new QueryParamML[] {
                                                                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                                    new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                                    new QueryParamML(ParamTypeML.Guid,vid,0),}));

            }

            // A null list stops here after the delete, so an edited document ends up with no
            // optical rows at all.
            if (item_details == null) return;

            foreach (AbItemDetail item_detail in item_details)
            {
                if (item_detail.optical_detail != null)
                {
                    // A row is written only when at least one of the fourteen fields (seven per
                    // eye: ucva, sph, cyl, axis, prism, add, cva) has non-whitespace text. A
                    // detail whose fields are all blank is skipped.
                    if (string.IsNullOrWhiteSpace(item_detail.optical_detail.left_ucva) == false || string.IsNullOrWhiteSpace(item_detail.optical_detail.left_sph) == false ||
                        string.IsNullOrWhiteSpace(item_detail.optical_detail.left_cyl) == false || string.IsNullOrWhiteSpace(item_detail.optical_detail.left_axis) == false ||
                        string.IsNullOrWhiteSpace(item_detail.optical_detail.left_prism) == false || string.IsNullOrWhiteSpace(item_detail.optical_detail.left_add) == false ||
                        string.IsNullOrWhiteSpace(item_detail.optical_detail.left_cva) == false || string.IsNullOrWhiteSpace(item_detail.optical_detail.right_ucva) == false ||
                        string.IsNullOrWhiteSpace(item_detail.optical_detail.right_sph) == false || string.IsNullOrWhiteSpace(item_detail.optical_detail.right_cyl) == false ||
                        string.IsNullOrWhiteSpace(item_detail.optical_detail.right_axis) == false || string.IsNullOrWhiteSpace(item_detail.optical_detail.right_prism) == false ||
                        string.IsNullOrWhiteSpace(item_detail.optical_detail.right_add) == false || string.IsNullOrWhiteSpace(item_detail.optical_detail.right_cva) == false)
                    {
                        // The parameter order must match the SaveEtOpticalDetail query. Every text
                        // field is sent with length 20, and item_detail.item must be set because
                        // its id is read here.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                            SetQuerySubType.SaveEtOpticalDetail,
                            new QueryParamML[] {
                                                    new QueryParamML(ParamTypeML.Guid,System.Guid.NewGuid().ToString(),0),
                                                    new QueryParamML(ParamTypeML.DateTime,DateTime.Now,0),
                                                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                    new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                    new QueryParamML(ParamTypeML.Int,VType.GetHashCode(),0),
                                                    new QueryParamML(ParamTypeML.Guid,vid,0),
                                                    new QueryParamML(ParamTypeML.Guid,item_detail.id,0),
                                                    new QueryParamML(ParamTypeML.Guid,item_detail.item.id,0),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.left_ucva,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.left_sph,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.left_cyl,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.left_axis,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.left_prism,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.left_add,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.left_cva,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.right_ucva,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.right_sph,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.right_cyl,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.right_axis,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.right_prism,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.right_add,20),
                                                    new QueryParamML(ParamTypeML.String,item_detail.optical_detail.right_cva,20),}));
                    }
                }
            }
        }
        #endregion

        #region DocumentCashewDetail
        /// <summary>
        /// Queues cashew production rows. Both early returns come before the delete, so for a
        /// company that is not item-based, or a document type that is not a cashew case, existing
        /// rows are left untouched.
        /// </summary>
        private static void SaveDocumentCashewDetail(APIExtendedData apiData, AbMenuMaster VType, string vid, bool is_new_mode, List<AbItemDetail> item_details, List<SetDataInfo> lstSetData)
        {
            // The company inventory setup is fetched through ServerStatic on each call. Only
            // ITEM-based production processes go on.
            if (ServerStatic.GetCompanyInventorySetup(apiData).production_process != ABProductionProcessBasedOn.ITEM) return;

            if (ABConvertBusiness.IsCashewCase(VType) == false) return;

            if (is_new_mode == false)
            {
                // On an edit, the old cashew rows of this document are removed first, and the
                // inserts below then replace them.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                                               SetQuerySubType.DeleteEtCashewDetail,
                                               new QueryParamML[] {
                                                                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                                    new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                                    new QueryParamML(ParamTypeML.Guid,vid,0),}));

            }

            if (item_details == null) return;
            // The same setup check runs again after the delete has been queued. With the check at
            // the top already passed, this returns only if the setup read now differs.
            if (ServerStatic.GetCompanyInventorySetup(apiData).production_process != ABProductionProcessBasedOn.ITEM) return;

            foreach (AbItemDetail item_detail in item_details)
            {
                // Only cashew_detail is checked for null. production_detail itself is read
                // directly, so each item detail here needs one.
                if (item_detail.production_detail.cashew_detail == null) continue;
                // A zero nut count skips the row even when moisture or out-turn values are set.
                if (item_detail.production_detail.cashew_detail.nut_count == 0) continue;
                // Nut count is sent as Int. Moisture, RBS out-turn and projected out-turn are sent
                // as Decimal, in the order SaveEtCashewDetail expects.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                    SetQuerySubType.SaveEtCashewDetail,
                    new QueryParamML[] {
                                                    new QueryParamML(ParamTypeML.Guid,System.Guid.NewGuid().ToString(),0),
                                                    new QueryParamML(ParamTypeML.DateTime,DateTime.Now,0),
                                                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                    new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                    new QueryParamML(ParamTypeML.Int,VType.GetHashCode(),0),
                                                    new QueryParamML(ParamTypeML.Guid,vid,0),
                                                    new QueryParamML(ParamTypeML.Guid,item_detail.id,0),
                                                    new QueryParamML(ParamTypeML.Guid,item_detail.item.id,0),
                                                    new QueryParamML(ParamTypeML.Int,item_detail.production_detail.cashew_detail.nut_count,0),
                                                    new QueryParamML(ParamTypeML.Decimal,item_detail.production_detail.cashew_detail.rcn_moisture,0),
                                                    new QueryParamML(ParamTypeML.Decimal,item_detail.production_detail.cashew_detail.rbs_out_turn,0),
                                                    new QueryParamML(ParamTypeML.Decimal,item_detail.production_detail.cashew_detail.projected_out_turn,0),}));
            }
        }
        #endregion

        #region SaveDocumentJwelleryDetail

        /// <summary>
        /// Returns the next tag in the form "barcode-N" for an item. The first call for an item
        /// reads the barcode and the highest saved tag_val, then caches the new tag in
        /// dicItemMaxTagNo. Later calls in the same save increment the cached value, so tags that
        /// are queued but not yet written are still counted. Example: barcode "B1" with max tag_val
        /// 7 gives "B1-8", then "B1-9".
        /// </summary>
        private static string GenerateJwelleryTagNo(APIExtendedData apiData, string item_id, Dictionary<string, string> dicItemMaxTagNo)
        {
            String vNo = "";
            string sqlCommandText = "";
            string barcode = "";
            int tag_val = 0;

            // The cached value always contains a '-' because both branches build it as barcode +
            // "-" + number.
            if (dicItemMaxTagNo.ContainsKey(item_id))
            {
                // The split is at the last '-', so a barcode that itself contains '-' stays whole.
                // Example: cached "AB-12-5" gives barcode "AB-12" and next value 6, stored and
                // returned as "AB-12-6".
                barcode = dicItemMaxTagNo[item_id].Substring(0, dicItemMaxTagNo[item_id].LastIndexOf('-'));
                tag_val = ABConvert.ToInt32(dicItemMaxTagNo[item_id].Substring(dicItemMaxTagNo[item_id].LastIndexOf('-') + 1)) + 1;
                dicItemMaxTagNo[item_id] = barcode + "-" + tag_val;

                return barcode + "-" + tag_val;
            }

            Guid parsedItemId;
            // An item id that does not parse as a Guid returns an empty tag without running the
            // lookup.
            if (Guid.TryParse(item_id, out parsedItemId) == false) return "";

            // A single row is expected: the item's barcode plus the highest tag_val already saved
            // in tr_jwellery_detail for that item.
            sqlCommandText = "select barcode, (select max(tag_val) from tr_jwellery_detail where item_id = mst_item.id) as max_tag_val "
                             + " from mst_item where id = '" + item_id + "'";

            // GetMisc runs the text query against the online database. The vNo out value is not
            // used here.
            DataSet ds = GetMisc(apiData, sqlCommandText, DatabaseType.Online, out vNo, true);
            // IsNotValidDataSet returning false means the data set is usable, so only the first
            // row of the first table is read.
            if (AbValidateData.IsNotValidDataSet(ds) == false)
            {
                DataRow drTitle = ds.Tables[0].Rows[0];

                // The next number is one above the stored maximum. That maximum is the tag_no_val
                // column written by SaveDocumentJwelleryDetail.
                tag_val = ABConvert.ToInt32(drTitle["max_tag_val"]) + 1;
                dicItemMaxTagNo.Add(item_id, ABConvert.ToString(drTitle["barcode"]) + "-" + tag_val);

                return dicItemMaxTagNo[item_id];
            }

            // With no matching item row, no tag is produced and nothing is cached, so the next
            // call for this item queries again.
            return "";
        }
        /// <summary>
        /// Queues the jewellery tag rows, image updates and diamond rows for a document. It returns
        /// FAILED_TO_SAVE when a jewellery-type item has no details. Entries already appended,
        /// including the delete and rows for earlier items, stay in lstSetData, and the caller
        /// decides what to do with them.
        /// </summary>
        private static ABServiceRetObject SaveDocumentJwelleryDetail(APIExtendedData apiData, AbMenuMaster VType, string vid, string vno, string vdate, bool is_new_mode, List<AbItemDetail> item_details, List<SetDataInfo> lstSetData)
        {
            // On an edit, the delete for the document's existing jewellery rows is queued before
            // any tag insert.
            if (is_new_mode == false)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                                               SetQuerySubType.DeleteEtJwelleryDetail,
                                               new QueryParamML[] {
                                                                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                                    new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                                    new QueryParamML(ParamTypeML.Guid,vid,0),}));

            }

            if (item_details == null) return new ABServiceRetObject(APIReturnCode.SUCCESS, ""); ;

            // The receipt or issue mode of the document type is worked out once and stored as an
            // Int on every tag row.
            int tag_function_int = AbGeneralFunction.GetReceiptIssueMode(VType).GetHashCode();

            // The cache lives for this call only, so tags generated for different item details of
            // the same item in one document keep counting up without clashing.
            Dictionary<string, string> dicItemMaxTagNo = new Dictionary<string, string>();

            foreach (AbItemDetail item_detail in item_details)
            {
                // Finished, semi-finished and raw jewellery items must carry at least one
                // jewellery detail, or the whole save is reported as failed.
                if (item_detail.item_info.garment_item_type == ABBusinessItemType.FINISHED_JEWELLERY || item_detail.item_info.garment_item_type == ABBusinessItemType.SEMI_FINISHED_JEWELLERY ||
                    item_detail.item_info.garment_item_type == ABBusinessItemType.RAW_JEWELLERY)
                {
                    if (item_detail.jwellery_details == null || item_detail.jwellery_details.Count <= 0)
                    {
                        return new ABServiceRetObject(APIReturnCode.FAILED_TO_SAVE, "Jwellery Detail cannot be left blank");
                    }
                }
                // Items of other types may still carry jewellery details, and those are saved the
                // same way.
                if (item_detail.jwellery_details == null || item_detail.jwellery_details.Count <= 0) continue;

                foreach (AbJwelleryInfo jd in item_detail.jwellery_details)
                {
                    // A zero gross weight skips the entry completely: no tag row, no images and no
                    // diamond rows.
                    if (jd.gross_weight == 0) continue;

                    // The id is created up front because the image updates and the diamond rows
                    // below all reference this tag row.
                    Guid obj_id = Guid.NewGuid();

                    // A tag typed by the user is kept as it is. Only a blank tag is generated, and
                    // that can still come back empty when the item lookup finds nothing.
                    if (string.IsNullOrWhiteSpace(jd.tag_no) == true)
                    {
                        jd.tag_no = GenerateJwelleryTagNo(apiData, item_detail.item.id, dicItemMaxTagNo);
                    }

                    // The numeric part is saved in its own column, and that column is what the
                    // max(tag_val) lookup reads. It is the part after the last '-', or 0 when the
                    // tag has no '-'.
                    int tag_no_val = jd.tag_no.LastIndexOf('-') < 0 ? 0 : ABConvert.ToInt32(jd.tag_no.Substring(jd.tag_no.LastIndexOf('-') + 1));

                    // Metal weight falls back to gross weight when it is zero. The voucher date is
                    // sent as Date and the voucher number as a string of length 30.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                        SetQuerySubType.SaveEtJwelleryDetail,
                        new QueryParamML[] {
                                                    new QueryParamML(ParamTypeML.Guid,obj_id.ToString(),0),
                                                    new QueryParamML(ParamTypeML.DateTime,DateTime.Now,0),
                                                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                    new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                    new QueryParamML(ParamTypeML.Int,VType.GetHashCode(),0),
                                                    new QueryParamML(ParamTypeML.Guid,vid,0),
                                                    new QueryParamML(ParamTypeML.Guid,item_detail.id,0),
                                                    new QueryParamML(ParamTypeML.Guid,item_detail.item.id,0),
                                                    new QueryParamML(ParamTypeML.String,jd.tag_no,50),
                                                    new QueryParamML(ParamTypeML.Int,tag_no_val,0),
                                                    new QueryParamML(ParamTypeML.Int,tag_function_int,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.gross_weight,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.rate,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.making_charges,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.other_charges,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.cost,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.mrp,0),
                                                    new QueryParamML(ParamTypeML.Int,jd.diamond_total_nos,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.diamond_total_carat,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.diamond_total_weight,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.diamond_total_purchase_amount,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.diamond_total_sales_amount,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jd.other_weight,0),
                                                    new QueryParamML(ParamTypeML.Decimal,(jd.metal_weight !=0? jd.metal_weight : jd.gross_weight),0),
                                                    new QueryParamML(ParamTypeML.Date,vdate,0),
                                                    new QueryParamML(ParamTypeML.String,vno,30),
                                                    new QueryParamML(ParamTypeML.String,jd.image1_url,150),
                                                    new QueryParamML(ParamTypeML.String,jd.image2_url,150),
                                                    new QueryParamML(ParamTypeML.String,jd.image3_url,150),
                                                    new QueryParamML(ParamTypeML.String,jd.hallmark,20),}));

                    // Up to three base64 images per tag. Position i maps to file suffix i + 1 and
                    // to the image slot in the update.
                    List<string> lstImages = new List<string>() { jd.image1_base64, jd.image2_base64, jd.image3_base64 };

                    for (int i = 0; i < lstImages.Count; i++)
                    {
                        if (string.IsNullOrWhiteSpace(lstImages[i]) == true) continue;

                        // Convert.FromBase64String throws FormatException on text that is not
                        // valid base64. Nothing here catches it, so the exception leaves this
                        // method.
                        byte[] byteImage = Convert.FromBase64String(lstImages[i]);

                        if (byteImage == null) continue;

                        // The file name is the tag number plus the image position. Example: tag
                        // "B1-8" and the second image give "B1-8_2".
                        string filePath = FABUtilityService.GetJwelleryTagPath(apiData, VType, jd.tag_no + "_" + (i + 1));

                        if (string.IsNullOrWhiteSpace(filePath) == true) continue;

                        // In online mode (neither MDB data mode nor offline), the image is written
                        // to disk and the row keeps only the attachment URL, with the bytes
                        // cleared. Otherwise the local path and the raw bytes both go into the
                        // row.
                        if (!offlineparameters.isMDBDataModeforService() && !offlineparameters.offlinemode)
                        {
                            FABUtilityService.SaveFile(filePath, byteImage);
                            filePath = GetAttachmentURL(apiData, VType, vid, URLType.JwelleryTagCase, Path.GetFileName(filePath), "");
                            byteImage = null;
                        }

                        // The update finds the tag row by obj_id, so it has to run after the
                        // SaveEtJwelleryDetail insert queued above, which the list order provides.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                                            SetQuerySubType.UpdateJwelleryTagImage,
                                            new QueryParamML[] {
                                                new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                new QueryParamML(ParamTypeML.Guid,obj_id.ToString(),0),
                                                new QueryParamML(ParamTypeML.ReplaceInQuery,"1",0),
                                                new QueryParamML(ParamTypeML.String,filePath,0),
                                                new QueryParamML(ParamTypeML.Binary,byteImage,0),}));
                    }

                    if (jd.diamond_detail != null)
                    {
                        // Each diamond line is linked to the item detail and to the tag row
                        // through obj_id. No line is skipped for zero values.
                        foreach (AbJwelleryDiamondDetail ds in jd.diamond_detail)
                        {
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                                SetQuerySubType.SaveEtJwelleryDiamondDetail,
                                new QueryParamML[] {
                                                        new QueryParamML(ParamTypeML.Guid,Guid.NewGuid().ToString(),0),
                                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now,0),
                                                        new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                        new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                        new QueryParamML(ParamTypeML.Int,VType.GetHashCode(),0),
                                                        new QueryParamML(ParamTypeML.Guid,vid,0),
                                                        new QueryParamML(ParamTypeML.Guid,item_detail.id,0),
                                                        new QueryParamML(ParamTypeML.Guid,obj_id,0),
                                                        new QueryParamML(ParamTypeML.Guid,item_detail.item.id,0),
                                                        new QueryParamML(ParamTypeML.String,ds.description,50),
                                                        new QueryParamML(ParamTypeML.Int,ds.nos,0),
                                                        new QueryParamML(ParamTypeML.Decimal,ds.carat,0),
                                                        new QueryParamML(ParamTypeML.Decimal,ds.weight,0),
                                                        new QueryParamML(ParamTypeML.Decimal,ds.purchase_rate,0),
                                                        new QueryParamML(ParamTypeML.Decimal,ds.purchase_amount,0),
                                                        new QueryParamML(ParamTypeML.Decimal,ds.sales_rate,0),
                                                        new QueryParamML(ParamTypeML.Decimal,ds.sales_amount,0),
                                                        new QueryParamML(ParamTypeML.String,ds.size,20),
                                                        new QueryParamML(ParamTypeML.String,ds.color,20),
                                                        new QueryParamML(ParamTypeML.String,ds.cut,20),
                                                        new QueryParamML(ParamTypeML.String,ds.clarity,20),
                                                        new QueryParamML(ParamTypeML.String,ds.certificate_no,50),}));
                        }
                    }
                }
            }

            // Success is returned even when no row was queued, for example when every detail had
            // zero gross weight.
            return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
        }

        #endregion

        #region SaveJobberConsumptionDetail

        /// <summary>
        /// Queues the jobber consumption rows. It takes no new-mode flag, so the delete of the
        /// document's existing rows is queued on every call, new documents included.
        /// </summary>
        private static void SaveJobberConsumptionDetail(APIExtendedData apiData, AbMenuMaster VType, string vid, List<AbItemDetail> item_details, List<SetDataInfo> lstSetData)
        {
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                                           SetQuerySubType.DeleteEtJobberConsumptionDetail,
                                           new QueryParamML[] {
                                                                new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                                new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                                new QueryParamML(ParamTypeML.Guid,vid,0),}));

            // A null list leaves only the delete queued, so the document ends with no consumption
            // rows.
            if (item_details == null) return;

            foreach (AbItemDetail item_detail in item_details)
            {
                if (item_detail.jobber_consumption_details == null || item_detail.jobber_consumption_details.Count <= 0) continue;

                foreach (AbIJobberConsumptionDetailRow jcgR in item_detail.jobber_consumption_details)
                {
                    // Lines with zero quantity are not saved, whatever their rate or amount.
                    if (jcgR.qty == 0) continue;

                    // Each row records the consumed item, sub-item and unit, so all three must be
                    // set. attribute_list is read at indexes 0 through 4, so it needs at least
                    // five entries, or indexing throws.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                        SetQuerySubType.SaveEtJobberConsumptionDetail,
                        new QueryParamML[] {
                                                    new QueryParamML(ParamTypeML.Guid,System.Guid.NewGuid().ToString(),0),
                                                    new QueryParamML(ParamTypeML.DateTime,DateTime.Now,0),
                                                    new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0),
                                                    new QueryParamML(ParamTypeML.Guid,apiData.company_id,0),
                                                    new QueryParamML(ParamTypeML.Int,VType.GetHashCode(),0),
                                                    new QueryParamML(ParamTypeML.Guid,vid,0),
                                                    new QueryParamML(ParamTypeML.Guid,item_detail.id,0),
                                                    new QueryParamML(ParamTypeML.Guid,jcgR.item.id,0),
                                                    new QueryParamML(ParamTypeML.Guid,jcgR.sub_item.id,0),
                                                    new QueryParamML(ParamTypeML.Guid,jcgR.unit.id,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jcgR.qty,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jcgR.rate,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jcgR.amount,0),
                                                    new QueryParamML(ParamTypeML.Guid,jcgR.attribute_list[0].id,0),
                                                    new QueryParamML(ParamTypeML.Guid,jcgR.attribute_list[1].id,0),
                                                    new QueryParamML(ParamTypeML.Guid,jcgR.attribute_list[2].id,0),
                                                    new QueryParamML(ParamTypeML.Guid,jcgR.attribute_list[3].id,0),
                                                    new QueryParamML(ParamTypeML.Guid,jcgR.attribute_list[4].id,0),
                                                    new QueryParamML(ParamTypeML.String,jcgR.item_master_udf1,50),
                                                    new QueryParamML(ParamTypeML.String,jcgR.item_master_udf2,50),
                                                    new QueryParamML(ParamTypeML.String,jcgR.item_master_udf3,50),
                                                    new QueryParamML(ParamTypeML.String,jcgR.item_master_udf4,50),
                                                    new QueryParamML(ParamTypeML.String,jcgR.item_master_udf5,50),
                                                    new QueryParamML(ParamTypeML.Decimal,jcgR.gpack_qty,0),
                                                    new QueryParamML(ParamTypeML.Decimal,jcgR.pack_qty,0),}));
                }
            }
        }
        #endregion

        #region FTPPath
        /// <summary>
        /// Returns the base location for stored files by path type. Document files go under a
        /// folder for the company code and then the vtype number, company logos share one fixed
        /// folder, document links use a fixed base, and any other path type gets an empty string.
        /// </summary>
        internal static string GetFTPBasePath(APIExtendedData apiData, AbFilePath pathType, int vtype)
        {
            // The company code is read for every path type, although only the non-logo
            // document-file branch uses it.
            string code = ServerStatic.GetCompanyBasicSetup(apiData).code;

            if (pathType == AbFilePath.DOCUMENT_FILE)
            {
                if (vtype == AbMenuMaster.COMPANY_LOGO.GetHashCode())
                {
                    return "https://docs.ledgerhost.example//DocumentAttachment//CompLogo//";
                }
                else
                {
                    // Example: company code "C01" and vtype 5 give the document-attachment base
                    // followed by "C01//5//". Each segment ends in a double slash.
                    return "https://docs.ledgerhost.example//DocumentAttachment//" + code + "//" + vtype + "//";
                }
            }
            else if (pathType == AbFilePath.DOCUMENT_LINK)
            {
                return "https://docs.ledgerhost.example/abdoclink/";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Offline mode always returns false. Otherwise the result is true only when the
        /// service_url app setting is non-empty and contains the hosted service host fragment.
        /// </summary>
        internal static bool IsCalveriaHostedMode()
        {
            if (offlineparameters.offlinemode == true)
            {
                return false;
            }

            // A missing setting goes through ABConvert.ToString. The null and empty checks below
            // turn both of those cases into false.
            string appsetting = (ABConvert.ToString((string)ConfigurationManager.AppSettings["service_url"]));
            if (appsetting != null && appsetting != "" && appsetting.Contains("service.ledgerhost") == true)
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Decides whether a document type posts stock. Each invoice-side type posts under
        /// WHILE_INVOICING, its material-transfer counterpart posts under WHILE_TRANSFER, and both
        /// post under WHILE_INVOICING_AND_TRANSFER. Example: sales stock_posting WHILE_TRANSFER
        /// gives false for SALES and true for SALES_MATERIAL_ISSUE.
        /// </summary>
        internal static bool IsStockUpdate(APIExtendedData apiData, AbMenuMaster VType)
        {
            // Both setups are fetched before the type is checked, even for types that use neither
            // of them.
            AbISalesSetup objSales = ServerStatic.GetCompanySalesSetup(apiData);
            AbIPurchaseSetup objPurchase = ServerStatic.GetCompanyPurchaseSetup(apiData);
            bool is_stock_update = true;
            //Sales
            if (VType == AbMenuMaster.SALES)
            {
                // Sales invoices post stock under invoicing-only or combined posting, and not
                // under transfer-only posting.
                is_stock_update = (objSales.stock_posting == ABSalesStockPostingOn.WHILE_INVOICING || objSales.stock_posting == ABSalesStockPostingOn.WHILE_INVOICING_AND_TRANSFER);
            }
            else if (VType == AbMenuMaster.SALES_MATERIAL_ISSUE)
            {
                // Material issues mirror the sales invoice case: they post under transfer-only or
                // combined posting.
                is_stock_update = (objSales.stock_posting == ABSalesStockPostingOn.WHILE_TRANSFER || objSales.stock_posting == ABSalesStockPostingOn.WHILE_INVOICING_AND_TRANSFER);
            }
            //Sales Return
            else if (VType == AbMenuMaster.SALES_RETURN)
            {
                // Sales returns have their own setting, separate from sales stock posting, with
                // the same invoicing, transfer and combined pairing.
                is_stock_update = (objSales.sales_return_stock_posting == ABSalesReturnStockPostingOn.WHILE_INVOICING || objSales.sales_return_stock_posting == ABSalesReturnStockPostingOn.WHILE_INVOICING_AND_TRANSFER);
            }
            else if (VType == AbMenuMaster.SALES_RETURN_MATERIAL_RECEIPT)
            {
                is_stock_update = (objSales.sales_return_stock_posting == ABSalesReturnStockPostingOn.WHILE_TRANSFER || objSales.sales_return_stock_posting == ABSalesReturnStockPostingOn.WHILE_INVOICING_AND_TRANSFER);
            }
            //Purchase Return
            else if (VType == AbMenuMaster.PURCHASE_RETURN)
            {
                // Purchase returns and purchased-material returns follow the same pairing, using
                // the purchase setup's return setting.
                is_stock_update = (objPurchase.purchase_return_stock_posting == ABPurchaseReturnStockPostingOn.WHILE_INVOICING || objPurchase.purchase_return_stock_posting == ABPurchaseReturnStockPostingOn.WHILE_INVOICING_AND_TRANSFER);
            }
            else if (VType == AbMenuMaster.PURCHASED_MATERIAL_RETURN)
            {
                is_stock_update = (objPurchase.purchase_return_stock_posting == ABPurchaseReturnStockPostingOn.WHILE_TRANSFER || objPurchase.purchase_return_stock_posting == ABPurchaseReturnStockPostingOn.WHILE_INVOICING_AND_TRANSFER);
            }
            else if (VType == AbMenuMaster.PURCHASE)
            {
                // Purchases and purchased-material receipts use the purchase setup's main
                // stock_posting setting.
                is_stock_update = (objPurchase.stock_posting == ABPurchaseStockPostingOn.WHILE_INVOICING || objPurchase.stock_posting == ABPurchaseStockPostingOn.WHILE_INVOICING_AND_TRANSFER);
            }
            else if (VType == AbMenuMaster.PURCHASED_MATERIAL_RECEIPT)
            {
                is_stock_update = (objPurchase.stock_posting == ABPurchaseStockPostingOn.WHILE_TRANSFER || objPurchase.stock_posting == ABPurchaseStockPostingOn.WHILE_INVOICING_AND_TRANSFER);
            }
            else if (VType == AbMenuMaster.SALES_DEBIT_NOTE || VType == AbMenuMaster.SALES_CREDIT_NOTE || VType == AbMenuMaster.SALES_ENQUIRY || VType == AbMenuMaster.PURCHASE_ENQUIRY
                 || VType == AbMenuMaster.PURCHASE_CREDIT_NOTE || VType == AbMenuMaster.PURCHASE_DEBIT_NOTE || VType == AbMenuMaster.JOB_WORK_ORDER || VType == AbMenuMaster.SALES_PROFORMA_INVOICE || VType == AbMenuMaster.SALES_ORDER || VType == AbMenuMaster.PURCHASE_ORDER || VType == AbMenuMaster.SALES_QUOTATION || VType == AbMenuMaster.PURCHASE_QUOTATION || VType == AbMenuMaster.PURCHASE_INDENT || VType == AbMenuMaster.MATERIAL_REQUISITION)
            {
                is_stock_update = false;
            }
            else //all others
            {
                // Any document type not named above posts stock whatever the setup says.
                is_stock_update = true;
            }

            return is_stock_update;
        }
    }
}
