/*
 * Copies a fixed template company's item groups, brands and items into the company of the caller's
 * context (ed1), giving every copied row a fresh GUID. Template rows are read through a context
 * built by hand (ed), while units, tax codes and GST classifications are read from the target
 * company and matched by name. The group and brand old-to-new id maps are filled before their
 * saves so that parent, group and brand links can be rewritten. The group and brand sections must
 * therefore run before the items section that reads those maps. After each successful save, a
 * source image named by the old id is copied into the target's image folder under the new id.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region POS 162

        /// <summary>
        /// Seeds the company in the caller's context (ed1) with the item groups, brands and items
        /// of a fixed template company. Nothing is wrapped in one transaction, so a failure partway
        /// leaves the rows saved so far in place, and running it twice saves a second copy under
        /// fresh ids, whose saves the first copy's codes refuse. Returns OK once every section has
        /// run; when a group, brand or item save inside the loops failed, the first such failure
        /// is returned instead.
        /// </summary>
        public ABServiceRetObject CreateGroceryStore()
        {
            // Stays InvalidData until the very end; the loops overwrite it with each save result,
            // and the first failed save is kept in FailedRet for the caller.
            ABServiceRetObject RetObject = new ABServiceRetObject(APIReturnCode.InvalidData, "Error");
            // Holds only the first failed save; a later failure never replaces it, and every loop
            // keeps going after a failure.
            ABServiceRetObject FailedRet = null;
            try
            {
                string strQuery = "";
                APIExtendedData ed1 = APIExtendedData.GetExtendedData(RetObject, false, "");
                // Without a caller context there is no target company, so the initial InvalidData
                // "Error" result is returned before any query runs.
                if (ed1 == null)
                {
                    return RetObject;
                }

                // get file path
                string source_company_id = "004603";

                // get pos pathInfo
                ABIPathInfo pathInfo = ServerStatic.GetCompanyBasicSetup(ed1);
                // Target image root: the POS images folder plus the target company's code from its
                // basic setup, ending in a backslash so a subfolder and file name can be appended
                // directly.
                string v1 = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.ImagesPos) + "\\" + pathInfo.code + "\\";
                // Source image root, built the same way but from source_company_id; images are
                // read from here by each row's old id.
                string v2 = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.ImagesPos) + "\\" + source_company_id + "\\";


                // take source id for getting data from source company
                APIExtendedData ed = new APIExtendedData();
                // This source context is set by hand and not taken from the request; every query
                // for template rows uses ed, and every save uses ed1.
                ed.enterprise_id = "51c6b80a-2256-4f11-aab7-d08f83bd0978";
                ed.company_id = "17c84956-ae4f-434e-a02a-0a8a677e0550";
                ed.db_name = "BDump006";


                // item group
                //------------------------------------------------------------------------------------
                DataSet ds1 = FABDataService.GetMisc(ed, "Select * from mst_item_group " +
                                    " where enterprise_id = '" + ed.enterprise_id + "' and company_id = '" + ed.company_id + "'", DatabaseType.Online, out strQuery);
                // Maps each source group id to its new GUID. It stays empty when the query returns
                // no valid data set, and then no item gets a group.
                Dictionary<string, string> dct_itemGroup_parent_replaceID = new Dictionary<string, string>();
                if (!AbValidateData.IsNotValidDataSet(ds1))
                {
                    // First pass: every id is mapped before any save, so a child row listed ahead
                    // of its parent still finds the parent's new id in the second pass. A repeated
                    // source id makes Add throw, which ends the whole run in the outer catch.
                    foreach (DataRow dr in ds1.Tables[0].Rows)
                    {
                        string old_id = ABConvert.ToString(dr["id"]);
                        string new_id = Guid.NewGuid().ToString();
                        dct_itemGroup_parent_replaceID.Add(old_id, new_id);
                    }
                    foreach (DataRow dr in ds1.Tables[0].Rows)
                    {
                        ABItemGroup obj = new ABItemGroup();
                        obj.id = dct_itemGroup_parent_replaceID[ABConvert.ToString(dr["id"])];
                        obj.name = ABConvert.ToString(dr["name"]);
                        obj.description = ABConvert.ToString(dr["description"]);
                        FABDataService.DisplayCode(ref obj.code_config, dr);
                        // A parent link is carried over only when it is a valid GUID that belongs
                        // to the same source set of groups; otherwise parent_id is left as the new
                        // object had it.
                        if (AbValidateData.IsValidGUID(ABConvert.ToString(dr["parent_id"])) && dct_itemGroup_parent_replaceID.ContainsKey(ABConvert.ToString(dr["parent_id"])))
                        {
                            obj.parent_id = dct_itemGroup_parent_replaceID[ABConvert.ToString(dr["parent_id"])];
                        }
                        obj.predefined = ABConvert.ToBoolean(dr["predefined"]);
                        obj.inactive = ABConvert.ToBoolean(dr["inactive"]);

                        // Saved as new (true) into the target under the ItemGroup menu type;
                        // RetObject is overwritten by each save.
                        RetObject = FABDataService.SaveUpdate_ItemGroup(ed1, AbMenuMaster.ItemGroup, true, obj);
                        if (RetObject.ReturnCode != APIReturnCode.OK && FailedRet == null) FailedRet = RetObject;

                        // Images are copied only for rows the target accepted, so a rejected row
                        // leaves no image behind under its new id.
                        if (RetObject.ReturnCode == APIReturnCode.OK)
                        {
                            //copy image file
                            string p1 = v2 + AbMenuMaster.ItemGroup.GetHashCode() + "\\" + ABConvert.ToString(dr["id"]) + ".jpg";
                            if (System.IO.File.Exists(p1))
                            {
                                // Same layout under the target root, but named by the new id so
                                // the image follows the remapped row.
                                string p2 = v1 + AbMenuMaster.ItemGroup.GetHashCode() + "\\" + obj.id + ".jpg";
                                // File.Copy needs the destination folder to exist, so the path is
                                // prepared first; overwrite true replaces any image already at
                                // that name.
                                FABUtilityService.checkAndCreatePath(p2);
                                try
                                {
                                    System.IO.File.Copy(p1, p2, true);
                                }
                                catch (Exception)
                                {

                                }
                            }

                        }
                    }
                }

                // brand
                //------------------------------------------------------------------------------------
                ds1 = FABDataService.GetMisc(ed, "Select * from mst_brand " +
                                    " where enterprise_id = '" + ed.enterprise_id + "' and company_id = '" + ed.company_id + "'", DatabaseType.Online, out strQuery);
                // Brand ids are remapped the same way as groups. Brands have no parent link, so
                // this map is read again only by the items section.
                Dictionary<string, string> dct_Brand_parent_replaceID = new Dictionary<string, string>();
                if (!AbValidateData.IsNotValidDataSet(ds1))
                {
                    foreach (DataRow dr in ds1.Tables[0].Rows)
                    {
                        string old_id = ABConvert.ToString(dr["id"]);
                        string new_id = Guid.NewGuid().ToString();
                        dct_Brand_parent_replaceID.Add(old_id, new_id);
                    }
                    foreach (DataRow dr in ds1.Tables[0].Rows)
                    {
                        ABBrand obj = new ABBrand();
                        obj.id = dct_Brand_parent_replaceID[ABConvert.ToString(dr["id"])];
                        obj.name = ABConvert.ToString(dr["name"]);
                        FABDataService.DisplayCode(ref obj.code_config, dr);
                        obj.inactive = ABConvert.ToBoolean(dr["inactive"]);

                        // Brands get the same save, failure capture and image copy as groups,
                        // under the Brand menu type.
                        RetObject = FABDataService.SaveUpdate_Brand(ed1, AbMenuMaster.Brand, true, obj);
                        if (RetObject.ReturnCode != APIReturnCode.OK && FailedRet == null) FailedRet = RetObject;
                        if (RetObject.ReturnCode == APIReturnCode.OK)
                        {
                            //copy image file
                            string p1 = v2 + AbMenuMaster.Brand.GetHashCode() + "\\" + ABConvert.ToString(dr["id"]) + ".jpg";
                            if (System.IO.File.Exists(p1))
                            {
                                string p2 = v1 + AbMenuMaster.Brand.GetHashCode() + "\\" + obj.id + ".jpg";
                                FABUtilityService.checkAndCreatePath(p2);
                                try
                                {
                                    System.IO.File.Copy(p1, p2, true);
                                }
                                catch (Exception)
                                {

                                }
                            }

                        }
                    }
                }

                // Units, tax codes and GST classifications come from the target company (ed1),
                // because the copied items must point to target ids. The items query turns source
                // ids into names, and those names are matched back here.
                DataSet ds5 = FABDataService.GetMisc(ed1, "select id, name from mst_item_unit" +
                    " where enterprise_id = '" + ed1.enterprise_id + "' and company_id = '" + ed1.company_id + "'", DatabaseType.Online, out strQuery);

                DataSet ds6 = FABDataService.GetMisc(ed1, "select * from mst_tax_code " +
                    " where enterprise_id = '" + ed1.enterprise_id + "' and company_id = '" + ed1.company_id + "'", DatabaseType.Online, out strQuery);

                // The joins give one row per classification and tax detail, so a classification
                // with several details appears more than once; the name lookups below take the
                // first matching row.
                DataSet ds_gst = FABDataService.GetMisc(ed1, "select HSN.*, mst_tax_code.name as tax_name, det.effective_from, det.cess_rate, ptax.name as purchase_tax_name, " +
                                 " det.cess_calculation,det.state_cess_rate, det.state_cess_calculation,  det.state_cess_on,  " +
                                 " th_tax.name as tax_code_name_below_threshold,det.threshold_price " +
                                 " from mst_gst_classification HSN " +
                                 " LEFT OUTER JOIN mst_gst_tax det on det.master_id = HSN.id " +
                                 " left outer join mst_tax_code on mst_tax_code.id = det.tax_id " +
                                 " left outer join mst_tax_code ptax on ptax.id = det.purchase_tax_id " +
                                 " left outer join mst_tax_code th_tax on th_tax.id = det.tax_code_id_below_threshold " +
                                 " where HSN.enterprise_id = '" + ed1.enterprise_id + "' and HSN.company_id = '" + ed1.company_id + "'", DatabaseType.Online, out strQuery);

                // get items
                //------------------------------------------------------------------------------------
                ds1 = FABDataService.GetMisc(ed, @"Select i.*,  
                            stock_unit.name as stock_unit_name, 
                            pack_unit.name as pack_unit_name,
                            gpack_unit.name as gpack_unit_name,
                            mst_tax_code.name as vat_tax_name, 
                            mst_gst_classification.name as gst_classification_name,
                            gst_tax_code.name as gst_tax_name,
                            gst_ptax_code.name as gst_ptax_name,
                            gst_tax.effective_from, gst_tax.cess_rate, gst_tax.cess_calculation, 
                            gst_tax.state_cess_rate, gst_tax.state_cess_calculation,  gst_tax.state_cess_on,  
                            gst_tax.threshold_price
                            from mst_item i 
                            left outer join mst_item_unit stock_unit on stock_unit.id = i.stock_unit_id 
                            left outer join mst_item_unit pack_unit on pack_unit.id = i.pack_unit_id 
                            left outer join mst_item_unit gpack_unit on gpack_unit.id = i.gpack_unit_id 
                            left outer join mst_tax_code on mst_tax_code.id = i.vat_tax_id 
                            left outer join mst_gst_classification on mst_gst_classification.id = i.gst_classification_id 
                            left outer join mst_gst_tax gst_tax on gst_tax.id = (select id from mst_gst_tax where master_id = i.gst_classification_id order by effective_from desc limit 1) 
                            left outer join mst_tax_code gst_tax_code on gst_tax_code.id = gst_tax.tax_id 
                            left outer join mst_tax_code gst_ptax_code on gst_ptax_code.id = gst_tax.purchase_tax_id 
                            where i.enterprise_id = '" + ed.enterprise_id + "' and i.company_id = '" + ed.company_id + "'", DatabaseType.Online, out strQuery);
                // The items query joins each item to its unit, tax and classification names and to
                // the classification's latest tax detail (highest effective_from, one row by limit
                // 1), so the GST fields read later describe that latest detail.
                if (!AbValidateData.IsNotValidDataSet(ds1))
                {
                    // The finance setup is read once for all items; its default ledgers are
                    // assigned to every item below.
                    AbIFinanceSetup setup = ServerStatic.GetCompanyFinanceSetup(ed1);
                    foreach (DataRow dr in ds1.Tables[0].Rows)
                    {
                        // Each row's master_type becomes the menu type used for both the save and
                        // the image subfolder, so different item kinds are copied in one pass.
                        AbMenuMaster menu_type = (AbMenuMaster)ABConvert.ToInt32(dr["master_type"]);
                        AbIItemMaster obj = new AbIItemMaster();

                        // Items always get a fresh GUID and, unlike groups and brands, no
                        // old-to-new map, because nothing later in this method refers to an item's
                        // id.
                        obj.id = Guid.NewGuid().ToString();
                        obj.name = ABConvert.ToString(dr["name"]);
                        FABDataService.DisplayCode(ref obj.code_config, dr);
                        obj.inactive = ABConvert.ToBoolean(dr["inactive"]);
                        // Group and brand links are rewritten only when the source id was copied
                        // in the sections above; otherwise the item is saved with no group or
                        // brand.
                        if (dct_itemGroup_parent_replaceID.ContainsKey(ABConvert.ToString(dr["group_id"])))
                        {
                            obj.item_group_id = dct_itemGroup_parent_replaceID[ABConvert.ToString(dr["group_id"])];
                        }
                        if (dct_Brand_parent_replaceID.ContainsKey(ABConvert.ToString(dr["brand_id"])))
                        {
                            obj.brand_id = dct_Brand_parent_replaceID[ABConvert.ToString(dr["brand_id"])];
                        }
                        obj.type = ABConvert.ToInt32(dr["type"]);
                        obj.item_mode = ABConvert.ToInt32(dr["item_mode"]);
                        FABDataService.DisplayCode(ref obj.code_config, dr);
                        obj.inactive = ABConvert.ToBoolean(dr["inactive"]);

                        obj.unit_option = (ABUnitOption)ABConvert.ToInt32(dr["Separate_pack_unit"]);
                        obj.gst_input_not_applicable = ABConvert.ToBoolean(dr["gst_input_not_applicable"]);
                        obj.ask_udf_in_document = ABConvert.ToBoolean(dr["ask_udf_in_document"]);

                        obj.stock_vs_pack = ABConvert.ToDouble(dr["stock_vs_pack"]);
                        // A zero factor becomes 1. For example, a source value of 0 is saved as 1
                        // while 12 stays 12, so no item is saved with a zero stock-to-pack factor.
                        if (obj.stock_vs_pack == 0)
                        {
                            obj.stock_vs_pack = 1;
                        }

                        obj.rate_per = ABConvert.ToDouble(dr["rate_per"]);
                        // rate_per gets the same zero-to-1 rule.
                        if (obj.rate_per == 0)
                        {
                            obj.rate_per = 1;
                        }

                        // Units are matched by name against ds5, which is loaded once before the
                        // loop. A name not found there is resolved through FABImportService.GetID
                        // each time it appears, and a blank unit name leaves that unit id unset.
                        if (!AbValidateData.IsNotValidDataSet(ds5))
                        {
                            DataRow[] dr1 = null;
                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["stock_unit_name"])))
                            {
                                // Single quotes are doubled because Select takes a filter
                                // expression literal; for example, Kid's becomes name = 'Kid''s'.
                                dr1 = ds5.Tables[0].Select("name = '" + ABConvert.ToString(dr["stock_unit_name"]).Replace("'", "''") + "'");
                                if (dr1 != null && dr1.Length > 0)
                                {
                                    obj.stock_unit_id = ABConvert.ToString(dr1[0]["id"]);
                                }
                                else
                                {
                                    obj.stock_unit_id = FABImportService.GetID(ed1, AbMasterListType.ItemUnit, ABConvert.ToString(dr["stock_unit_name"]));
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["pack_unit_name"])))
                            {
                                dr1 = ds5.Tables[0].Select("name = '" + ABConvert.ToString(dr["pack_unit_name"]).Replace("'", "''") + "'");
                                if (dr1 != null && dr1.Length > 0)
                                {
                                    obj.pack_unit_id = ABConvert.ToString(dr1[0]["id"]);
                                }
                                else
                                {
                                    obj.pack_unit_id = FABImportService.GetID(ed1, AbMasterListType.ItemUnit, ABConvert.ToString(dr["pack_unit_name"]));
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["gpack_unit_name"])))
                            {
                                dr1 = ds5.Tables[0].Select("name = '" + ABConvert.ToString(dr["gpack_unit_name"]).Replace("'", "''") + "'");
                                if (dr1 != null && dr1.Length > 0)
                                {
                                    obj.grand_pack_unit_id = ABConvert.ToString(dr1[0]["id"]);
                                }
                                else
                                {
                                    obj.grand_pack_unit_id = FABImportService.GetID(ed1, AbMasterListType.ItemUnit, ABConvert.ToString(dr["gpack_unit_name"]));
                                }
                            }
                        }
                        else
                        {
                            // With no valid unit list, every non-blank unit name goes straight to
                            // GetID.
                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["stock_unit_name"])))
                            {
                                obj.stock_unit_id = FABImportService.GetID(ed1, AbMasterListType.ItemUnit, ABConvert.ToString(dr["stock_unit_name"]));
                            }

                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["pack_unit_name"])))
                            {
                                obj.pack_unit_id = FABImportService.GetID(ed1, AbMasterListType.ItemUnit, ABConvert.ToString(dr["pack_unit_name"]));
                            }
                            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["gpack_unit_name"])))
                            {
                                obj.grand_pack_unit_id = FABImportService.GetID(ed1, AbMasterListType.ItemUnit, ABConvert.ToString(dr["gpack_unit_name"]));
                            }
                        }
                        // The VAT tax code is linked only on a name match; with no match, or no
                        // tax list, vat_tax_id is not set.
                        if (!AbValidateData.IsNotValidDataSet(ds6))
                        {
                            DataRow[] dr1 = ds6.Tables[0].Select("name = '" + ABConvert.ToString(dr["vat_tax_name"]).Replace("'", "''") + "'");
                            if (dr1 != null && dr1.Length > 0)
                            {
                                obj.vat_tax_id = ABConvert.ToString(dr1[0]["id"]);
                            }
                        }

                        // new_gst stays true unless the classification name is already present in
                        // the target, in which case the first matching row's id is used and
                        // nothing is created.
                        bool new_gst = true;
                        if (!AbValidateData.IsNotValidDataSet(ds_gst))
                        {
                            DataRow[] dr1 = ds_gst.Tables[0].Select("name = '" + ABConvert.ToString(dr["gst_classification_name"]).Replace("'", "''") + "'");
                            if (dr1 != null && dr1.Length > 0)
                            {
                                obj.gst_classification_id = ABConvert.ToString(dr1[0]["id"]);
                                new_gst = false;
                            }
                        }
                        if (new_gst)
                        {
                            // A classification missing from the target is created with a fresh
                            // GUID, type NA and active, and with one tax detail built from the
                            // item row's latest source detail.
                            AbIGSTClassification newClassification = new AbIGSTClassification();
                            newClassification.id = Guid.NewGuid().ToString();
                            newClassification.name = ABConvert.ToString(dr["gst_classification_name"]);
                            newClassification.code_config = new ABMasterCodeConfig();
                            newClassification.inactive = false;
                            newClassification.type = AbGSTMasterType.NA;

                            AbIGSTClassificationDetail tax_info = new AbIGSTClassificationDetail();
                            // All detail fields are filled only when the tax code list is valid;
                            // otherwise the single detail is saved as constructed.
                            if (!AbValidateData.IsNotValidDataSet(ds6))
                            {
                                // Sales and purchase tax codes are linked by name against the
                                // target's tax codes; each is set only when found.
                                DataRow[] dr_tax = ds6.Tables[0].Select("name = '" + ABConvert.ToString(dr["gst_tax_name"]).Replace("'", "''") + "'");
                                if (dr_tax != null && dr_tax.Length > 0)
                                {
                                    tax_info.tax_code.id = ABConvert.ToString(dr_tax[0]["id"]);
                                }
                                dr_tax = ds6.Tables[0].Select("name = '" + ABConvert.ToString(dr["gst_ptax_name"]).Replace("'", "''") + "'");
                                if (dr_tax != null && dr_tax.Length > 0)
                                {
                                    tax_info.tax_code_purchase.id = ABConvert.ToString(dr_tax[0]["id"]);
                                }
                                // effective_from and the cess and threshold values come from the
                                // items query's latest-detail join, not from ds_gst.
                                tax_info.effective_from = ABConvert.ToDateTimeString(dr["effective_from"]);

                                tax_info.cess_rate = ABConvert.ToDouble(dr["cess_rate"]);
                                tax_info.state_cess_rate = ABConvert.ToDouble(dr["state_cess_rate"]);
                                tax_info.threshold_price = ABConvert.ToDouble(dr["threshold_price"]);
                                tax_info.cess_calculation = (AbCessCalculation)ABConvert.ToInt32(dr["cess_calculation"]);
                                tax_info.state_cess_calculation = (AbCessCalculation)ABConvert.ToInt32(dr["state_cess_calculation"]);
                                tax_info.state_cess_on = (AbStateCessOn)ABConvert.ToInt32(dr["state_cess_on"]);
                            }
                            newClassification.tax_detail = new List<AbIGSTClassificationDetail> { tax_info };

                            // The item links to newClassification.id only when the save returned OK.
                            ABServiceRetObject gstRet = FABDataService.SaveUpdate_GSTClassification(ed1, true, newClassification);

                            // The classification list is reloaded after each creation attempt, so
                            // a later item with the same classification name finds it once the
                            // save succeeded. For example, two items that share a missing name
                            // create it only once.
                            ds_gst = FABDataService.GetMisc(ed1, "select HSN.*, mst_tax_code.name as tax_name, det.effective_from, det.cess_rate, ptax.name as purchase_tax_name, " +
                                     " det.cess_calculation,det.state_cess_rate, det.state_cess_calculation,  det.state_cess_on,  " +
                                     " th_tax.name as tax_code_name_below_threshold,det.threshold_price " +
                                     " from mst_gst_classification HSN " +
                                     " LEFT OUTER JOIN mst_gst_tax det on det.master_id = HSN.id " +
                                     " left outer join mst_tax_code on mst_tax_code.id = det.tax_id " +
                                     " left outer join mst_tax_code ptax on ptax.id = det.purchase_tax_id " +
                                     " left outer join mst_tax_code th_tax on th_tax.id = det.tax_code_id_below_threshold " +
                                     " where HSN.enterprise_id = '" + ed1.enterprise_id + "' and HSN.company_id = '" + ed1.company_id + "'", DatabaseType.Online, out strQuery);

                            if (gstRet != null && gstRet.ReturnCode == APIReturnCode.OK)
                            {
                                obj.gst_classification_id = newClassification.id;
                            }
                        }


                        obj.procurement = (ABItemProcurementType)ABConvert.ToInt32(dr["procurement"]);
                        obj.garment_item_type = (ABBusinessItemType)ABConvert.ToInt32(dr["garment_item_type"]);
                        obj.sales_description = ABConvert.ToString(dr["sales_description"]);
                        obj.barcode = ABConvert.ToString(dr["barcode"]);
                        // Prices, rates and stock settings are copied as read, without the zero
                        // check used for stock_vs_pack and rate_per.
                        obj.sales_rate = ABConvert.ToDouble(dr["sales_rate"]);
                        obj.markup_percentage = ABConvert.ToDouble(dr["markup_percentage"]);
                        obj.mrp = ABConvert.ToDouble(dr["mrp"]);
                        obj.min_rate = ABConvert.ToDouble(dr["min_rate"]);
                        obj.sales_misc_1 = ABConvert.ToDouble(dr["sales_misc_1"]);
                        obj.sales_misc_2 = ABConvert.ToDouble(dr["sales_misc_2"]);
                        obj.sales_misc_3 = ABConvert.ToDouble(dr["sales_misc_3"]);
                        obj.purchase_description = ABConvert.ToString(dr["purchase_description"]);
                        obj.salt = ABConvert.ToString(dr["salt"]);
                        obj.rack_box = ABConvert.ToString(dr["rack_box"]);
                        obj.purchase_rate = ABConvert.ToDouble(dr["purchase_rate"]);
                        obj.purchase_misc_1 = ABConvert.ToDouble(dr["purchase_misc_1"]);
                        obj.purchase_misc_2 = ABConvert.ToDouble(dr["purchase_misc_2"]);
                        obj.purchase_misc_3 = ABConvert.ToDouble(dr["purchase_misc_3"]);
                        obj.minimum_level = ABConvert.ToDouble(dr["minimum_level"]);
                        obj.metal_purity = ABConvert.ToDouble(dr["metal_purity"]);
                        obj.batch_wise_inventory = ABConvert.ToBoolean(dr["batch_wise_inventory"]);
                        obj.sub_item_applicable = ABConvert.ToBoolean(dr["sub_item_applicable"]);
                        obj.batch_wise_rate = ABConvert.ToBoolean(dr["batch_wise_rate"]);
                        obj.serial_tracking = ABConvert.ToBoolean(dr["serial_tracking"]);
                        obj.input_dimension = ABConvert.ToBoolean(dr["input_dimension"]);
                        obj.predefined = ABConvert.ToBoolean(dr["predefined"]);

                        // Always five entries in udf1 to udf5 order, blank values included.
                        obj.udf_list = new List<string>();
                        obj.udf_list.Add(ABConvert.ToString(dr["udf1"]));
                        obj.udf_list.Add(ABConvert.ToString(dr["udf2"]));
                        obj.udf_list.Add(ABConvert.ToString(dr["udf3"]));
                        obj.udf_list.Add(ABConvert.ToString(dr["udf4"]));
                        obj.udf_list.Add(ABConvert.ToString(dr["udf5"]));

                        // These references are cleared instead of being copied from the source
                        // row, so the new item points to no salesman, template, raw-material item
                        // or category.
                        obj.salesman_id = "";
                        obj.specification_template_id = "";
                        obj.free_template_id = "";
                        obj.suggested_template_id = "";
                        obj.rm_item_id = "";
                        obj.item_category_id = "";

                        // Ledgers come from the target's default ledgers, not from the source
                        // item.
                        obj.sales_gl_id = setup.GetDefaultLedger(ABDefaultLedger.SalesAccount).id;
                        obj.purchase_gl_id = setup.GetDefaultLedger(ABDefaultLedger.PurchaseAccount).id;
                        obj.inventory_gl_id = setup.GetDefaultLedger(ABDefaultLedger.Inventory).id;

                        // RetObject takes this item's result; a failure is kept for the final
                        // statement at the end of the method.
                        RetObject = FABDataService.SaveUpdate_Item(ed1, menu_type, true, obj);
                        if (RetObject.ReturnCode != APIReturnCode.OK && FailedRet == null) FailedRet = RetObject;

                        // The image copy follows the same rule as for groups, with the row's menu
                        // type as the subfolder.
                        if (RetObject.ReturnCode == APIReturnCode.OK)
                        {
                            //copy image file
                            string p1 = v2 + menu_type.GetHashCode() + "\\" + ABConvert.ToString(dr["id"]) + ".jpg";
                            if (System.IO.File.Exists(p1))
                            {
                                string p2 = v1 + menu_type.GetHashCode() + "\\" + obj.id + ".jpg";
                                FABUtilityService.checkAndCreatePath(p2);
                                try
                                {
                                    System.IO.File.Copy(p1, p2, true);
                                }
                                catch (Exception)
                                {

                                }
                            }

                        }
                    }
                }

                // Reached only when no exception escaped: OK, or the first save that failed.
                RetObject = FailedRet ?? new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                // Any exception, such as Add meeting a repeated source id, ends the run while rows
                // already saved stay. The returned InvalidData result, carrying the method name
                // and message, takes the place of any failure kept in FailedRet.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                RetObject = new ABServiceRetObject(APIReturnCode.InvalidData, "API: CreateGroceryStore" + Environment.NewLine + ex.Message.ToString());
            }
            return RetObject;
        }

        #endregion
    }

}
