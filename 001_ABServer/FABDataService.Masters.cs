/*
 * Routes each master type to the shared record helpers: most display methods call
 * DisplayMasterRecord or LoadMasterRecord with the table name, and most save methods call
 * SaveMasterRecord with the table and a menu value. Masters with lines or mappings (locations with
 * their warehouses, milestone plans, pick-pack lists, GST classifications) follow one pattern.
 * They pass a shared lstSetData to SaveMasterRecord, append their line or mapping statements to
 * it, and send the whole list in one DataAccess.SetData call. IDValue is set to the master's id
 * only when that call succeeds. A few displays reread columns after the shared loader, and
 * DisplayCharges builds a header and its lines from one result set by reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Save and display of the masters kept in one row of their table (categories, units,
    /// attributes, states, ports, transporters, warehouses, locations, ...), by the record mapping
    /// of FABDataService.RecordMapping.cs.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Single line masters















        internal static ABServiceRetObject Display_PartyCategory(AbMenuMaster master_type, string id)
        {
            // Party and price categories are read as AbISingleLineMaster, so only that class's
            // fields reach the reply.
            return DisplayMasterRecord<AbISingleLineMaster>(master_type, id, "mst_party_category");
        }

        internal static ABServiceRetObject Display_PriceCategory(AbMenuMaster master_type, string id)
        {
            return DisplayMasterRecord<AbISingleLineMaster>(master_type, id, "mst_price_category");
        }

        /// <summary>
        /// Work sites are saved by SaveUpdate_WorkSite (mst_work_site, the project in parent_id).
        /// </summary>
        internal static ABServiceRetObject Display_WorkSite(AbMenuMaster master_type, string id)
        {
            // The shared display runs first; a failure or an empty JSON reply is returned
            // unchanged, and only a filled reply is reread and extended below.
            ABServiceRetObject ret = DisplayMasterRecord<AbISingleLineMaster>(master_type, id, "mst_work_site");
            if (ret.ReturnCode != APIReturnCode.Success || string.IsNullOrWhiteSpace(ret.JsonDataTable)) return ret;
            AbISingleLineMaster master = ABConvert.JsonToClass(typeof(AbISingleLineMaster), ret.JsonDataTable) as AbISingleLineMaster;
            // A context is taken from the current call with a throwaway error object, because
            // GetMiscParam needs one for the query.
            APIExtendedData apiData = APIExtendedData.GetExtendedData(new ABServiceRetObject(APIReturnCode.Error, ""));
            string error;
            // The row is looked up by the work site's id alone; if it is missing or the JSON did
            // not deserialize, the reply goes back as the shared display made it.
            DataSet ds = GetMiscParam(apiData, "select parent_id, misc1 from mst_work_site where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, id));
            if (master != null && !ABConvert.IsEmptyDataSet(ds))
            {
                // The project id goes into parent and the master is serialized again, replacing
                // the JSON the shared display produced.
                master.parent = ABConvert.ToString(ds.Tables[0].Rows[0]["parent_id"]);
                ret.JsonDataTable = ABConvert.ClassToJson(master);
            }
            return ret;
        }

        #endregion

        #region Masters with their own class

        internal static ABServiceRetObject SaveUpdate_Brand(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, ABBrand master)
        {
            // Brands add nothing to the shared save: the caller's menu value and the table
            // mst_brand are passed straight through.
            return SaveMasterRecord(apiData, master_type, is_new_mode, master, "mst_brand");
        }

        internal static ABServiceRetObject SaveUpdate_DispatchFrom(APIExtendedData apiData, bool is_new_mode, AbIDispatchFromInformation master)
        {
            // The shipping (dispatch-from) addresses share the menu that FABUtilityService.GetTableName
            // maps to mst_dispatch_from.
            return SaveMasterRecord(apiData, AbMenuMaster.mst_license_master, is_new_mode, master, "mst_dispatch_from");
        }

        internal static ABServiceRetObject Display_ShippingAddress(AbMenuMaster vtype, string id)
        {
            return DisplayMasterRecord<AbIDispatchFromInformation>(vtype, id, "mst_dispatch_from");
        }

        internal static ABServiceRetObject SaveUpdate_DocumentCategory(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, ABDocumentCategory master)
        {
            return SaveMasterRecord(apiData, master_type, is_new_mode, master, "mst_document_category");
        }

        internal static ABServiceRetObject Display_DocumentCategory(AbMenuMaster master_type, string id)
        {
            return DisplayMasterRecord<ABDocumentCategory>(master_type, id, "mst_document_category");
        }


        internal static ABServiceRetObject SaveUpdate_Location(APIExtendedData apiData, bool is_new_mode, AbILocationInformation master)
        {
            // The null check comes first because allowed_warehouse_ids and id are read after the
            // header save.
            if (master == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : location");
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // lstSetData is handed to SaveMasterRecord and later extended with the warehouse
            // mapping, so the header and its mapping reach the database in the one SetData call
            // below; a failed header save returns before that call.
            ABServiceRetObject ret = SaveMasterRecord(apiData, AbMenuMaster.LocationAttribute, is_new_mode, master, "mst_location", null, lstSetData, false);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // Entries are split on commas or semicolons, trimmed of spaces and single quotes, and
            // anything not a valid GUID is dropped. Example: "'w1', ;w2" gives w1 and w2 when both
            // are GUIDs, and a null string gives an empty list.
            List<string> warehouses = (master.allowed_warehouse_ids ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim().Trim('\'')).Where(AbValidateData.IsValidGUID).ToList();
            // The Location_Warehouse mapping rows for this location are queued in the same list,
            // after the header statements.
            Save_MapCommon(apiData, ABMappingType.Location_Warehouse, master.id, warehouses, lstSetData);
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success)
            {
                ret.IDValue = master.id;
                // Only after a successful write is the user's data access in ServerStatic reset
                // for this company and user; a failed write leaves it as it was.
                ServerStatic.ResetUserDataAccess(apiData.company_id, apiData.user_id);
            }
            return ret;
        }

        internal static ABServiceRetObject SaveUpdate_PaymentStage(APIExtendedData apiData, bool is_new_mode, AbIPaymentStage master)
        {
            return SaveMasterRecord(apiData, AbMenuMaster.PaymentStage, is_new_mode, master, "mst_payment_stage");
        }

        internal static ABServiceRetObject Display_PaymentStage(string id)
        {
            return DisplayMasterRecord<AbIPaymentStage>(AbMenuMaster.PaymentStage, id, "mst_payment_stage");
        }

        internal static ABServiceRetObject SaveUpdate_PaymentTerms(APIExtendedData apiData, bool is_new_mode, AbIPaymentTerms master)
        {
            return SaveMasterRecord(apiData, AbMenuMaster.PaymentTerm, is_new_mode, master, "mst_payment_terms");
        }

        internal static ABServiceRetObject Display_PaymentTerms(string id)
        {
            return DisplayMasterRecord<AbIPaymentTerms>(AbMenuMaster.PaymentTerm, id, "mst_payment_terms");
        }

        /// <summary>
        /// A progress milestone payment plan and its stages (mst_progress_milestone_detail).
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ProgressMilestonePayment(APIExtendedData apiData, bool is_new_mode, AbIProgressMilestonePayment master)
        {
            // As with locations, the null check guards the reads of id and detail that follow the
            // header save.
            if (master == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : progress_milestone");
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject ret = SaveMasterRecord(apiData, AbMenuMaster.ProgressiveMileStone, is_new_mode, master, "mst_progress_milestone", null, lstSetData, false);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // The stage lines are queued against master.id after the header statements, so one
            // SetData call writes both and IDValue is set only if it succeeds.
            QueueDetailRows(apiData, "mst_progress_milestone_detail", master.id, master.detail, null, lstSetData);
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = master.id;
            return ret;
        }

        internal static ABServiceRetObject Display_ProgressMilestonePayment(string id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
            if (apiData == null) return ret;
            // The View right on the milestone menu is checked before any read; a refusal is
            // returned as it came.
            ret = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.ProgressiveMileStone, AbDocumentRightBasedAction.View);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            AbIProgressMilestonePayment master;
            // LoadMasterRecord fills master from mst_progress_milestone; its failure ends the
            // display before the lines are read.
            ret = LoadMasterRecord(apiData, AbMenuMaster.ProgressiveMileStone, id, "mst_progress_milestone", out master);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            string error;
            // Lines are read by company and vid (the plan's id), joined to mst_payment_stage for
            // the stage name, and ordered by sr_no; the left join keeps a line whose stage is
            // missing, with a null name.
            DataSet ds = GetMiscParam(apiData, "select d.*, s.name as payment_stage_name from mst_progress_milestone_detail d left outer join mst_payment_stage s on s.id = d.payment_stage_id " +
                " where d.company_id = @1 and d.vid = @2 order by d.sr_no", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
            // detail is always replaced by a fresh list, so a plan with no lines, or a failed line
            // query, gives an empty list in the reply.
            master.detail = new List<AbIProgressMilestonePaymentDetail>();
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbIProgressMilestonePaymentDetail line = new AbIProgressMilestonePaymentDetail();
                    // Each row's columns, payment_stage_name included, are copied into a new line
                    // by ColumnsToRecord.
                    ColumnsToRecord(dr, "", line);
                    master.detail.Add(line);
                }
            }
            ret.JsonDataTable = ABConvert.ClassToJson(master);
            return AbGeneralFunction.ReturnOK(ret);
        }

        internal static ABServiceRetObject SaveUpdate_PickPack(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, ABPickPack master)
        {
            if (master == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : pick_pack");
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            // Same pattern as locations: the header and the lst_detail lines are queued into one
            // list and written together by the SetData call below.
            ABServiceRetObject ret = SaveMasterRecord(apiData, master_type, is_new_mode, master, "mst_pick_pack", null, lstSetData, false);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            QueueDetailRows(apiData, "mst_pick_pack_detail", master.id, master.lst_detail, null, lstSetData);
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = master.id;
            return ret;
        }



        internal static ABServiceRetObject SaveUpdate_SubItem(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, ABSubItem master)
        {
            // The item check runs only for a non-null master; an item_id that is not a valid GUID,
            // blank included, stops the save before SaveMasterRecord.
            if (master != null && !AbValidateData.IsValidGUID(master.item_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Item cannot be left blank");
            }
            return SaveMasterRecord(apiData, master_type, is_new_mode, master, "mst_sub_item");
        }

        internal static ABServiceRetObject Display_SubItem(APIExtendedData apiData, string id)
        {
            // Unlike most displays here, this one takes the caller's context and passes it on to
            // DisplayMasterRecord.
            return DisplayMasterRecord<ABSubItem>(apiData, AbMenuMaster.SubItem, id, "mst_sub_item");
        }

        internal static ABServiceRetObject SaveUpdate_TaxCode(APIExtendedData apiData, bool is_new_mode, AbITaxCode master)
        {
            return SaveMasterRecord(apiData, AbMenuMaster.TaxCode, is_new_mode, master, "mst_tax_code");
        }

        internal static ABServiceRetObject Display_TaxCode(string id)
        {
            return DisplayMasterRecord<AbITaxCode>(AbMenuMaster.TaxCode, id, "mst_tax_code");
        }


        internal static ABServiceRetObject SaveUpdate_WabaCampaign(APIExtendedData apiData, bool is_new_mode, AbIWABA_CampaignInfo master)
        {
            // The parameters are kept as their numbers, comma separated, as Display_WabaCampaign reads them.
            Dictionary<string, QueryParamML> extra = new Dictionary<string, QueryParamML>();
            // A null parameter list gives an empty string, and a null master adds no extra column;
            // the key "paramaters" is used as spelled and goes to SaveMasterRecord beside the
            // mapped fields.
            if (master != null) extra["paramaters"] = new QueryParamML(ParamTypeML.String, string.Join(",", (master.parameters ?? new List<AbWABA_Campaign_Param>()).Select(p => ((int)p).ToString())));
            return SaveMasterRecord(apiData, AbMenuMaster.waba_campaign_master, is_new_mode, master, "mst_waba_campaign", extra);
        }


        /// <summary>
        /// The GST classification and its tax rates by date (mst_gst_tax, one row per rate line).
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_GSTClassification(APIExtendedData apiData, bool is_new_mode, AbIGSTClassification master)
        {
            if (master == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : gst_classification");
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject ret = SaveMasterRecord(apiData, AbMenuMaster.GSTClassification, is_new_mode, master, "mst_gst_classification", null, lstSetData, false);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            // All existing rate lines of the classification are deleted first, queued ahead of the
            // inserts, so a save replaces the lines as a whole; an empty or null tax_detail leaves
            // the classification with none.
            lstSetData.Add(MiscSet(DatabaseType.Online, "delete from mst_gst_tax where company_id = @1 and master_id = @2", new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master.id)));
            foreach (AbIGSTClassificationDetail detail in master.tax_detail ?? new List<AbIGSTClassificationDetail>())
            {
                Dictionary<string, QueryParamML> columns = new Dictionary<string, QueryParamML>();
                // The line's fields are mapped first and the key and ownership columns are set
                // over them, so a line never keeps its own id: every save gives each rate line a
                // new Guid.
                RecordToColumns(detail, "", columns);
                columns["id"] = new QueryParamML(ParamTypeML.Guid, Guid.NewGuid());
                columns["updated_at"] = new QueryParamML(ParamTypeML.DateTime, DateTime.Now);
                columns["enterprise_id"] = new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id);
                columns["company_id"] = new QueryParamML(ParamTypeML.Guid, apiData.company_id);
                columns["master_id"] = new QueryParamML(ParamTypeML.Guid, master.id);
                // Only names that HasColumn finds in mst_gst_tax are kept, so fields of the detail
                // class without a column are left out of the insert.
                List<string> names = columns.Keys.Where(c => HasColumn(apiData, "mst_gst_tax", c)).ToList();
                // Placeholders are numbered in the order of names and values are taken in that
                // same order; for names id, rate, company_id the statement reads (id, rate,
                // company_id) values (@1, @2, @3).
                lstSetData.Add(MiscSet(DatabaseType.Online, "insert into mst_gst_tax (" + string.Join(", ", names) + ") values (" + string.Join(", ", names.Select((c, i) => "@" + (i + 1))) + ")", names.Select(c => columns[c]).ToArray()));
            }
            // The header, the delete and every insert go in one SetData call; IDValue is set only
            // when it succeeds.
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = master.id;
            return ret;
        }

        /// <summary>
        /// An item group: the group row, then its unit and posting defaults are what items under it
        /// start with.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ItemGroup(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, ABItemGroup master)
        {
            // The ids are compared as strings, ordinal and case-sensitive; a match is refused
            // before SaveMasterRecord is called.
            if (master != null && master.parent_id == master.id)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "A group cannot be its own parent");
            }
            return SaveMasterRecord(apiData, master_type, is_new_mode, master, "mst_item_group");
        }

        /// <summary>
        /// The countries a company deals with are kept by SaveUpdate_Country (code per row); the
        /// display gives the row with the country's name.
        /// </summary>
        internal static ABServiceRetObject Display_Country(AbMenuMaster master_type, string id)
        {
            ABServiceRetObject ret = DisplayMasterRecord<AbICountry>(master_type, id, "mst_applicable_country");
            return ret;
        }

        /// <summary>
        /// The POS counter master (mst_pos_counter) with its location, warehouse, party, tender and
        /// default print format.
        /// </summary>
        internal static AbIPOSCounterMaster Display_POS_Counter(APIExtendedData apiData, string id)
        {
            AbIPOSCounterMaster counter;
            // Any failure of LoadMasterRecord gives an empty counter instead of null, so callers
            // get no error text and must judge by its empty fields.
            ABServiceRetObject ret = LoadMasterRecord(apiData, AbMenuMaster.Counter, id, "mst_pos_counter", out counter);
            if (ret.ReturnCode != APIReturnCode.Success) return new AbIPOSCounterMaster();
            return counter;
        }

        #endregion

        #region Charges by party and brand

        private static ABServiceRetObject DisplayCharges<T, TDetail>(AbMenuMaster master_type, string master_id, DataAccess.GetQuerySubType query) where T : class, new() where TDetail : class, new()
        {
            // Only null is refused here; an empty or malformed id reaches the query.
            if (master_id == null) return new ABServiceRetObject(APIReturnCode.InvalidUserInput, "Invalid Input : master_id");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret);
                if (apiData == null) return ret;
                string error;
                // Parameters go in this order: enterprise, company, master id, and the menu's
                // integer value (GetHashCode of an enum gives its underlying value).
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, query, out error, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master_id), new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()));
                // A query error is returned before the empty check, so it is never reported as "No
                // Record Found".
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                // No rows gives OK with that message and no JsonDataTable, not an error.
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");
                T info = new T();
                // Header fields come from the first row; every row carries the header columns with
                // its own line.
                ColumnsToRecord(ds.Tables[0].Rows[0], "", info);
                // If T has a public field master_id, it is set to the requested id by reflection,
                // whatever the row held.
                FieldInfo f = typeof(T).GetField("master_id");
                if (f != null) f.SetValue(info, master_id);
                FieldInfo fDetail = DetailField(typeof(T));
                if (fDetail != null)
                {
                    // The list is created from the detail field's own type, which needs a
                    // parameterless constructor; every row, the first included, becomes one
                    // TDetail line.
                    System.Collections.IList lines = (System.Collections.IList)Activator.CreateInstance(fDetail.FieldType);
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        TDetail line = new TDetail();
                        ColumnsToRecord(dr, "", line);
                        lines.Add(line);
                    }
                    fDetail.SetValue(info, lines);
                }
                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as an Error with their message; nothing is
                // thrown to the caller.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display charges" + Environment.NewLine + ex.Message);
            }
        }

        internal static ABServiceRetObject Display_BrandwiseCharges(AbMenuMaster master_type, string master_id)
        {
            // Brand and party charges differ only in their classes and the stored query chosen.
            return DisplayCharges<AbBrandwiseChargesMaster, AbBrandwiseChargesMasterDetail>(master_type, master_id, DataAccess.GetQuerySubType.Display_BrandwiseCharges);
        }

        internal static ABServiceRetObject Display_PartywiseCharges(AbMenuMaster master_type, string master_id)
        {
            return DisplayCharges<AbPartywiseChargesMaster, AbPartywiseChargesMasterDetail>(master_type, master_id, DataAccess.GetQuerySubType.Display_PartywiseCharges);
        }

        #endregion
    }
}
