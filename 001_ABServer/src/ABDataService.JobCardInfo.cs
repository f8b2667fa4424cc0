/*
 * Three service calls read records from the online database, shape them into result objects and
 * return them serialized as JSON. Each query is scoped by the enterprise and company ids from
 * APIExtendedData, except the diamond-detail query, which uses only the tag row's id.
 * GetJwelleryTagInfo reads a single tag row and re-prices its mrp from the latest metal rate. It
 * then adds diamond lines from a second query keyed on that row's id. The two job card calls take
 * the header from the first row, turn every row into an item line and enrich each line from the
 * item master through Display_Item; the billing variant also fills in tax data. Bad input returns
 * InVaildRequest, while data-layer errors and caught exceptions return OperationFailed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Security.Cryptography;
using ABGeneral;
namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Returns one jewellery tag with a recomputed mrp and its diamond lines; tag_no must be
        /// non-blank, item_id and vdate only non-null, and vid is passed to the query unchecked.
        /// </summary>
        public ABServiceRetObject GetJwelleryTagInfo(string tag_no, string item_id, string vdate, string vid)
        {
            // Starts as a failure; it is handed to GetExtendedData and returned unchanged when
            // that yields null, otherwise it becomes the success result.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            // Whitespace-only tag numbers are rejected here, before any database call.
            if (tag_no == null || string.IsNullOrWhiteSpace(tag_no))
            {
                return new ABServiceRetObject(APIReturnCode.InVaildRequest, "Invalid Input : tag_no");
            }
            // Only null is rejected, so an empty item_id still reaches the query as a Guid
            // parameter.
            if (item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InVaildRequest, "Invalid Input : item_id");
            }
            if (vdate == null)
            {
                return new ABServiceRetObject(APIReturnCode.InVaildRequest, "Invalid Input : vdate");
            }
            try
            {
                var extData = APIExtendedData.GetExtendedData(retObject);
                if (extData == null)
                {
                    return retObject;
                }
                string CustomError;
                // Parameter order must match the query's numbered placeholders [1] to [6].
                DataSet ds = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.GetJwelleryTagInfo, out CustomError,
                    new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),   // [1]	enterprise_id
                    new QueryParamML(ParamTypeML.Guid, extData.company_id),     // [2]	company_id
                    new QueryParamML(ParamTypeML.String, tag_no),               // [3]	tag_no
                    new QueryParamML(ParamTypeML.Guid, item_id),                 // [4]	item_id
                    new QueryParamML(ParamTypeML.Date, vdate),                     // [5]	vdate
                    new QueryParamML(ParamTypeML.Guid, vid)                      // [6]	vid

                );
                // A non-blank CustomError from the data layer wins over whatever dataset came
                // back.
                if (!string.IsNullOrWhiteSpace(CustomError))
                {
                    return new ABServiceRetObject(APIReturnCode.OperationFailed, CustomError);
                }
                // An empty result is reported as a failure with a message, whereas the job card
                // calls below return an empty object as success.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    retObject.ReturnCode = APIReturnCode.OperationFailed;
                    retObject.Message = "Jwellery Tag info not found";
                    return retObject;
                }
                // Only the first row is used, even if the query returns several.
                DataRow dr = ds.Tables[0].Rows[0];
                AbJwelleryInfo jinfo = new AbJwelleryInfo();
                jinfo.tag_no = ABConvert.ToString(dr["tag_no"]);
                // The item id is echoed from the input rather than read from the row.
                jinfo.item_id = item_id;
                jinfo.gross_weight = ABConvert.ToDouble(dr["weight"]);
                jinfo.rate = ABConvert.ToDouble(dr["rate"]);
                jinfo.making_charges = ABConvert.ToDouble(dr["making_charges"]);
                jinfo.other_charges = ABConvert.ToDouble(dr["other_charges"]);
                jinfo.cost = ABConvert.ToDouble(dr["cost"]);
                jinfo.mrp = ABConvert.ToDouble(dr["mrp"]);
                jinfo.diamond_total_nos = ABConvert.ToInt32(dr["diamond_nos"]);
                jinfo.diamond_total_carat = ABConvert.ToDouble(dr["diamond_carat"]);
                jinfo.diamond_total_weight = ABConvert.ToDouble(dr["diamond_weight"]);
                jinfo.diamond_total_purchase_amount = ABConvert.ToDouble(dr["diamond_purchase_amount"]);
                jinfo.diamond_total_sales_amount = ABConvert.ToDouble(dr["diamond_sales_amount"]);
                jinfo.other_weight = ABConvert.ToDouble(dr["other_weight"]);
                jinfo.metal_weight = ABConvert.ToDouble(dr["metal_weight"]);
                jinfo.hallmark = ABConvert.ToString(dr["hallmark"]);

                // Re-pricing only happens when the latest rate for vdate is found; otherwise the
                // stored mrp is returned as read.
                ABServiceRetObject retObject2 = FABDataService.GetLatestMetalRate(vdate);
                if (retObject2.ReturnCode == APIReturnCode.Success)
                {
                    AbMetalRate rate_info = ABConvert.JsonToClass(typeof(AbMetalRate), retObject2.JsonDataTable) as AbMetalRate;
                    // Only the two gold item types use gold_rate; every other type, including zero
                    // from a null column, falls back to silver_rate.
                    ABBusinessItemType garment_item_type = (ABBusinessItemType)ABConvert.ToInt32(dr["garment_item_type"]);
                    double base_rate = (garment_item_type == ABBusinessItemType.GoldJeweller
                        || garment_item_type == ABBusinessItemType.GoldJewellerProdAgainstOrder)
                        ? rate_info.gold_rate : rate_info.silver_rate;

                    // Purity is a percentage that scales the base rate, e.g. gold 6000 at purity
                    // 92 gives 6000*92/100 = 5520; zero purity keeps the full rate.
                    double metal_purity = ABConvert.ToDouble(dr["metal_purity"]); // 92,80 etc
                    if (metal_purity != 0)
                    {
                        base_rate = (base_rate * metal_purity) / 100;
                    }
                    double mrp = jinfo.mrp;
                    // A zero base rate leaves mrp exactly as stored.
                    if (base_rate != 0)
                    {
                        if (mrp != 0)
                        {
                            // A stored mrp is shifted by the rate change on the metal only, e.g.
                            // mrp 50000, metal weight 10, base 5520, stored rate 5400 gives 50000
                            // + 10*120 = 51200.
                            jinfo.mrp = mrp + (jinfo.metal_weight * (base_rate - jinfo.rate));
                        }
                        else
                        {
                            // Without a stored mrp, one is built from diamond sales, other charges
                            // and metal value, e.g. 20000 + 1500 + 10*5520 = 76700.
                            jinfo.mrp = jinfo.diamond_total_sales_amount + jinfo.other_charges + (jinfo.metal_weight * base_rate);
                        }
                    }

                }

                // The list is created before the detail query, so the JSON carries an empty list
                // when there are no diamond rows.
                jinfo.diamond_detail = new List<AbJwelleryDiamondDetail>();

                // Keyed by the tag row's own id column, so it must run after the first query has
                // succeeded.
                DataSet ds2 = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.GetJwelleryTagInfo_DiamondDetail, out CustomError,
                                    new QueryParamML(ParamTypeML.Guid, dr["id"])   // [1]	id
                                );
                // Detail lines are added only when the second dataset passes validation; otherwise
                // the tag is still returned without them.
                if (!AbValidateData.IsNotValidDataSet(ds2))
                {
                    foreach (DataRow dr2 in ds2.Tables[0].Rows)
                    {
                        AbJwelleryDiamondDetail d = new AbJwelleryDiamondDetail();
                        d.description = ABConvert.ToString(dr2["d_description"]);
                        d.nos = ABConvert.ToInt32(dr2["nos"]);
                        d.carat = ABConvert.ToInt32(dr2["carat"]);
                        d.weight = ABConvert.ToInt32(dr2["weight"]);
                        d.purchase_rate = ABConvert.ToInt32(dr2["purchase_rate"]);
                        d.purchase_amount = ABConvert.ToInt32(dr2["purchase_amount"]);
                        d.sales_rate = ABConvert.ToInt32(dr2["sales_rate"]);
                        d.sales_amount = ABConvert.ToInt32(dr2["sales_amount"]);
                        d.size = ABConvert.ToString(dr2["d_size"]);
                        d.color = ABConvert.ToString(dr2["color"]);
                        d.cut = ABConvert.ToString(dr2["cut"]);
                        d.clarity = ABConvert.ToString(dr2["clarity"]);
                        d.certificate_no = ABConvert.ToString(dr2["certificate_no"]);
                        jinfo.diamond_detail.Add(d);
                    }
                } //detail add
                // The whole object, including the recomputed mrp, is serialized into the original
                // retObject before ReturnOK marks it successful.
                retObject.JsonDataTable = ABConvert.ClassToJson(jinfo);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                // The exception is logged, and the caller gets the method name plus the exception
                // message as the failure text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.OperationFailed, "API: " + MethodBase.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns a job card with its header and item lines for a non-blank id; an id with no rows
        /// still succeeds with a default object.
        /// </summary>
        public ABServiceRetObject GetJobCardInfo(string id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            if (id == null || string.IsNullOrWhiteSpace(id))
            {
                return new ABServiceRetObject(APIReturnCode.InVaildRequest, "Invalid Input : id");
            }
            try
            {
                var extData = APIExtendedData.GetExtendedData(retObject);
                if (extData == null)
                {
                    return retObject;
                }
                string CustomError;
                DataSet ds = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.GetJobCardInfo, out CustomError,
                    new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),   // [1]	enterprise_id
                    new QueryParamML(ParamTypeML.Guid, extData.company_id),   // [2]	company_id
                    new QueryParamML(ParamTypeML.Guid, id)   // [3]	id
                );
                if (!string.IsNullOrWhiteSpace(CustomError))
                {
                    return new ABServiceRetObject(APIReturnCode.OperationFailed, CustomError);
                }
                // Created before the emptiness check, so an empty dataset serializes this default
                // instance.
                AbIJobcardInfo jobcardInfo = new AbIJobcardInfo();
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    // Header fields come from the first row; the loop below goes over all rows,
                    // including this one, to build the item lines.
                    DataRow row = ds.Tables[0].Rows[0];
                    jobcardInfo.customer.SetValue(row["customer_id"], row["customer_name"]);
                    jobcardInfo.account_manager.SetValue(row["account_manager_id"], row["account_manager_name"]);
                    jobcardInfo.salesman.SetValue(row["salesman_id"], row["salesman_name"]);
                    jobcardInfo.description_of_item = ABConvert.ToString(row["description_of_item"]);
                    jobcardInfo.service_item = ABConvert.ToString(row["service_item_name"]);
                    jobcardInfo.issue_reported = ABConvert.ToString(row["issue_reported"]);
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        AbItemDetail item = new AbItemDetail();
                        item.item.SetValue(dr["item_id"], dr["item_name"]);
                        item.sub_item.SetValue(dr["sub_item_id"], dr["sub_item_name"]);
                        item.print_description = ABConvert.ToString(dr["item_name"]);
                        // One Display_Item call per row, so the cost grows with the number of
                        // lines on the job card.
                        var retObject2 = FABDataService.Display_Item(extData, item.item.id);
                        AbIItemMaster itemInfo = ABConvert.JsonToClass(typeof(AbIItemMaster), retObject2.JsonDataTable) as AbIItemMaster;
                        // When the item master cannot be read, the line keeps the row's item name
                        // as its print description and skips the master fields.
                        if (itemInfo != null)
                        {
                            item.item_info.CopyFrom(itemInfo);
                            // Assumes udf_list has at least five entries; a shorter list throws,
                            // and the catch block below turns that into a failure for the whole
                            // call.
                            item.item_master_udf1 = itemInfo.udf_list[0];
                            item.item_master_udf2 = itemInfo.udf_list[1];
                            item.item_master_udf3 = itemInfo.udf_list[2];
                            item.item_master_udf4 = itemInfo.udf_list[3];
                            item.item_master_udf5 = itemInfo.udf_list[4];
                            item.pack_unit.id = itemInfo.pack_unit_id;
                            item.grand_pack_unit.id = itemInfo.grand_pack_unit_id;
                            item.posting_gl.id = itemInfo.sales_gl_id;
                            // Replaces the item name set earlier with the master's sales
                            // description.
                            item.print_description = itemInfo.sales_description;
                        }
                        item.attribute_list = new List<AbIIDValue>();
                        item.attribute_list.Add(new AbIIDValue(dr["attribute1_id"], ""));
                        item.attribute_list.Add(new AbIIDValue(dr["attribute2_id"], ""));
                        item.attribute_list.Add(new AbIIDValue(dr["attribute3_id"], ""));
                        item.attribute_list.Add(new AbIIDValue(dr["attribute4_id"], ""));
                        item.attribute_list.Add(new AbIIDValue(dr["attribute5_id"], ""));
                        // These row columns overwrite the master UDF values set above, so the job
                        // card's own values always win.
                        item.item_master_udf1 = ABConvert.ToString(dr["item_master_udf1"]);
                        item.item_master_udf2 = ABConvert.ToString(dr["item_master_udf2"]);
                        item.item_master_udf3 = ABConvert.ToString(dr["item_master_udf3"]);
                        item.item_master_udf4 = ABConvert.ToString(dr["item_master_udf4"]);
                        item.item_master_udf5 = ABConvert.ToString(dr["item_master_udf5"]);
                        item.unit.SetValue(dr["unit_id"], dr["unit_name"]);
                        item.qty = ABConvert.ToDouble(dr["qty"]);
                        item.amount = ABConvert.ToDouble(dr["amount"]);
                        // The whole amount is treated as taxable, and the tax is taken as a
                        // percentage of it.
                        item.taxable = item.amount;
                        item.tax_amount = (item.taxable * item.tax_rate) / 100.0;
                        // The unit rate is derived from the line amount, e.g. 1000 / 4 = 250; with
                        // zero qty, double division gives Infinity or NaN rather than throwing.
                        item.rate = item.amount / item.qty;
                        jobcardInfo.detail.Add(item);
                    }
                }
                retObject.JsonDataTable = ABConvert.ClassToJson(jobcardInfo);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.OperationFailed, "API: " + MethodBase.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Like GetJobCardInfo, but it builds billing lines with full item settings and tax rates,
        /// and it fails outright if any line's item master is missing.
        /// </summary>
        public ABServiceRetObject GetJobCardBillingInfo(string id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            if (id == null || string.IsNullOrWhiteSpace(id))
            {
                return new ABServiceRetObject(APIReturnCode.InVaildRequest, "Invalid Input : id");
            }
            try
            {
                var extData = APIExtendedData.GetExtendedData(retObject);
                if (extData == null)
                {
                    return retObject;
                }
                string CustomError;
                DataSet ds = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.GetJobCardBillingInfo, out CustomError,
                    new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),   // [1]	enterprise_id
                    new QueryParamML(ParamTypeML.Guid, extData.company_id),   // [2]	company_id
                    new QueryParamML(ParamTypeML.Guid, id)   // [3]	id
                );
                if (!string.IsNullOrWhiteSpace(CustomError))
                {
                    return new ABServiceRetObject(APIReturnCode.OperationFailed, CustomError);
                }
                AbIJobcardBillingInfo jobcardInfo = new AbIJobcardBillingInfo();
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    jobcardInfo.customer.SetValue(row["customer_id"], row["customer_name"]);
                    jobcardInfo.salesman.SetValue(row["salesman_id"], row["salesman_name"]);
                    // The five header UDF columns are kept in order as positions 0 to 4.
                    jobcardInfo.udf_list = new List<string>() { ABConvert.ToString(row["udf1"]), ABConvert.ToString(row["udf2"]), ABConvert.ToString(row["udf3"]), ABConvert.ToString(row["udf4"]), ABConvert.ToString(row["udf5"]) };
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        AbItemDetail item = new AbItemDetail();
                        item.item.SetValue(dr["item_id"], dr["item_name"]);
                        item.sub_item.SetValue(dr["sub_item_id"], dr["sub_item_name"]);
                        item.print_description = ABConvert.ToString(dr["item_name"]);
                        var retObject2 = FABDataService.Display_Item(extData, item.item.id);
                        // A single missing item master aborts the whole request, discarding the
                        // lines already built.
                        if (retObject2.JsonDataTable == null)
                        {
                            return new ABServiceRetObject(APIReturnCode.OperationFailed, "Item Info not found for item in jobcard");
                        }
                        // Master fields are copied one by one into item_info instead of through
                        // CopyFrom.
                        AbIItemMaster itemInfo = ABConvert.JsonToClass(typeof(AbIItemMaster), retObject2.JsonDataTable) as AbIItemMaster;
                        item.item_info.item_name = itemInfo.name;
                        item.item_info.item_code = itemInfo.code_config.code;
                        item.item_info.item_barcode = itemInfo.barcode;
                        item.item_info.brand = itemInfo.brand_id;
                        item.item_info.unit_option = itemInfo.unit_option;
                        item.item_info.SetPackUnitApplicable();
                        item.item_info.sub_item_applicable = itemInfo.sub_item_applicable;
                        item.item_info.garment_item_type = itemInfo.garment_item_type;
                        item.item_info.ask_udf_in_document = itemInfo.ask_udf_in_document;
                        // The boolean flag is stored as 1 or 0.
                        item.item_info.serial_tracking = itemInfo.serial_tracking ? 1 : 0;
                        item.item_info.input_dimension = itemInfo.input_dimension;
                        item.item_info.skip_multi_mrp = itemInfo.skip_multi_mrp;
                        item.item_info.stock_vs_pack = itemInfo.stock_vs_pack;
                        // Zero conversion factors default to 1, e.g. stock_vs_pack 0 becomes 1
                        // while 12 stays 12; the same applies to pack_vs_gpack and rate_per below.
                        if (item.item_info.stock_vs_pack == 0)
                        {
                            item.item_info.stock_vs_pack = 1;
                        }
                        item.item_info.pack_vs_gpack = itemInfo.pack_vs_gpack;
                        if (item.item_info.pack_vs_gpack == 0)
                        {
                            item.item_info.pack_vs_gpack = 1;
                        }
                        item.item_info.rate_per = itemInfo.rate_per;
                        if (item.item_info.rate_per == 0)
                        {
                            item.item_info.rate_per = 1;
                        }
                        // As in GetJobCardInfo, at least five master UDF entries are required, or
                        // the call fails through the catch block.
                        item.item_master_udf1 = itemInfo.udf_list[0];
                        item.item_master_udf2 = itemInfo.udf_list[1];
                        item.item_master_udf3 = itemInfo.udf_list[2];
                        item.item_master_udf4 = itemInfo.udf_list[3];
                        item.item_master_udf5 = itemInfo.udf_list[4];
                        item.pack_unit.id = itemInfo.pack_unit_id;
                        item.grand_pack_unit.id = itemInfo.grand_pack_unit_id;
                        item.posting_gl.id = itemInfo.sales_gl_id;
                        item.print_description = itemInfo.sales_description;

                        // In MDB data mode, tax settings come from GetItemInfo as of now for
                        // service billing; otherwise they come from the job card row's own
                        // columns.
                        if (offlineparameters.isMDBDataModeforService())
                        {
                            // This reassigns retObject; on success the final JSON is written into
                            // this object, and on failure it is returned as-is, ending the
                            // request.
                            retObject = FABDataService.GetItemInfo(extData, item.item.id, 0, "", "", "", "", ABConvert.ToDateTimeString(DateTime.Now), AbMenuMaster.ServiceBilling,
                                                                                "", "", 0, "", "", AbGetItemInfoCallingFrom.Other_Requirement);
                            if (retObject.ReturnCode != APIReturnCode.Success)
                            {
                                return retObject;
                            }
                            AbIItemInfo iteminfo = (ABConvert.JsonToClass(typeof(AbIItemInfo), retObject.JsonDataTable)) as AbIItemInfo;
                            // Tax code, rates and cess settings are all taken from the item info
                            // result, including other_cess_rate.
                            item.tax.id = iteminfo.tax_code_id;
                            item.tax_rate = iteminfo.tax_rate;
                            item.cess_rate = iteminfo.cess_rate;
                            item.state_cess_rate = iteminfo.state_cess_rate;
                            item.other_cess_rate = iteminfo.other_cess_rate;
                            item.item_info.cess_calculation = iteminfo.cess_calculation;
                            item.item_info.state_cess_calculation = iteminfo.state_cess_calculation;
                            item.item_info.state_cess_rate = iteminfo.state_cess_rate;
                            item.item_info.state_cess_on = iteminfo.state_cess_on;
                        }
                        else
                        {
                            // Row-based branch: other_cess_rate is not set here, and the
                            // state_cess_rate column feeds both the line and item_info.
                            item.tax.id = ABConvert.ToString(dr["tax_id"]);
                            item.tax_rate = ABConvert.ToDouble(dr["tax_rate"]);
                            item.cess_rate = ABConvert.ToDouble(dr["cess_rate"]);
                            item.item_info.cess_calculation = (AbCessCalculation)ABConvert.ToInt32(dr["cess_calculation"]);
                            item.state_cess_rate = ABConvert.ToDouble(dr["state_cess_rate"]);
                            item.item_info.state_cess_calculation = (AbCessCalculation)ABConvert.ToInt32(dr["state_cess_calculation"]);
                            item.item_info.state_cess_rate = ABConvert.ToDouble(dr["state_cess_rate"]);
                            item.item_info.state_cess_on = (AbStateCessOn)ABConvert.ToInt32(dr["state_cess_on"]);
                        }
                        // These master-derived settings apply in both tax branches.
                        item.item_info.minLevel = itemInfo.minimum_level;
                        item.item_info.item_group.SetValue(itemInfo.item_group_id, "");
                        item.item_info.batch_wise_inventory = itemInfo.batch_wise_inventory;
                        item.item_info.batch_wise_rate = itemInfo.batch_wise_rate;
                        item.unit.SetValue(dr["unit_id"], dr["unit_name"]);
                        item.qty = ABConvert.ToDouble(dr["qty"]);
                        item.amount = ABConvert.ToDouble(dr["amount"]);
                        item.taxable = item.amount;
                        // The tax is a percentage of the taxable amount, e.g. 1000 at 18 gives
                        // 1000*18/100 = 180.
                        item.tax_amount = (item.taxable * item.tax_rate) / 100.0;
                        // Same derivation as in GetJobCardInfo: amount over qty, with zero qty
                        // giving Infinity or NaN.
                        item.rate = item.amount / item.qty;
                        jobcardInfo.detail.Add(item);
                    }
                }
                // Serialized into whichever retObject is current, which is the GetItemInfo result
                // in MDB mode, before ReturnOK.
                retObject.JsonDataTable = ABConvert.ClassToJson(jobcardInfo);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.OperationFailed, "API: " + MethodBase.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
