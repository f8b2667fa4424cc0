using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Saves of the single-line and small masters (ledger groups, attributes, categories, units,
    /// territories, states, transporters, sales executives, ports, warehouses). Each runs the common
    /// master checks (DataValidationMaster), queues its row on the SetQuerySubType of its master and
    /// commits, as the given SaveUpdate_City / SaveUpdate_WorkSite do. Every statement takes the
    /// values in the order listed in its summary (@0..@n) and inserts the row or updates it when the
    /// id exists.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Common

        /// <summary>
        /// The head of a master row: id, updated_at, enterprise_id, company_id, name, master_type,
        /// code, code_no, inactive; the master's own columns follow.
        /// </summary>
        private static List<QueryParamML> MasterHeadParams(APIExtendedData apiData, string id, string name, AbMenuMaster master_type, ABMasterCodeConfig code_config, bool inactive, int name_length = 50)
        {
            if (code_config == null) code_config = new ABMasterCodeConfig();
            return new List<QueryParamML> {
                new QueryParamML(ParamTypeML.Guid, id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, name, name_length),
                new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                new QueryParamML(ParamTypeML.String, code_config.code, 20),
                new QueryParamML(ParamTypeML.Int, code_config.code_no != 0 ? code_config.code_no : ABConvert.ToInt32(code_config.code)),
                new QueryParamML(ParamTypeML.Bool, inactive) };
        }

        /// <summary>
        /// Checks, names and queues one single-line master: the common checks, a name unique among
        /// the masters of its kind (and attribute slot), then the row (head columns and extra) on
        /// query. With no list given the row is committed at once; with a list the caller commits.
        /// </summary>
        private static ABServiceRetObject SaveSingleLineMaster(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, AbISingleLineMaster master,
            DataAccess.SetQuerySubType query, List<SetDataInfo> lstSetData, params QueryParamML[] extra)
        {
            bool commit = lstSetData == null;
            List<SetDataInfo> lst = lstSetData ?? new List<SetDataInfo>();
            ABServiceRetObject ret = CheckSingleLineMaster(apiData, master_type, is_new_mode, master, lst);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            List<QueryParamML> values = MasterHeadParams(apiData, master.id, master.name, master_type, master.code_config, master.inactive);
            values.AddRange(extra);
            lst.Add(new SetDataInfo(DatabaseType.Online, query, values.ToArray()));
            if (!commit)
            {
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            ret = DataAccess.SetData(apiData, lst);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = master.id;
            return ret;
        }

        /// <summary>
        /// The checks of a single-line master before its row is queued: the common master checks,
        /// then a name unique among the masters of its kind (and attribute slot).
        /// </summary>
        private static ABServiceRetObject CheckSingleLineMaster(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, AbISingleLineMaster master, List<SetDataInfo> lst, int? attribute_index = null)
        {
            if (master == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : master");
            }
            if (master.code_config == null) master.code_config = new ABMasterCodeConfig();
            AbApprovalStatus approval_status = AbApprovalStatus.Approved;
            ABServiceRetObject ret = DataValidationMaster(apiData, master_type, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, lst);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            return FABGenericService.IsDuplicateMasterName(apiData, master_type, master.id, master.name, attribute_index ?? master.sequence, master.parent);
        }

        /// <summary>
        /// The stored row of an edited master (null for a new one), so that the columns of the
        /// shared statement that the saved object does not carry keep their values.
        /// </summary>
        private static DataRow StoredMasterRow(APIExtendedData apiData, string table, string columns, string id, out string error)
        {
            DataSet ds = GetMiscParam(apiData, "select " + columns + " from " + table + " where company_id = @1 and id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
            return ABConvert.IsEmptyDataSet(ds) ? null : ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// An image kept in the table's image_data column when attachments are kept in the database;
        /// otherwise the column stays empty and the file is written beside the others.
        /// </summary>
        private static QueryParamML ImageParam(byte[] image)
        {
            return new QueryParamML(ParamTypeML.Binary, IsAttachmentSaveInDatabase() && image != null && image.Length > 0 ? image : null);
        }

        #endregion

        #region Ledger group and ledger attribute

        /// <summary>
        /// A ledger group (mst_ledger_group) under a parent group of the company's chart. A group
        /// takes its parent's nature unless it names one, and its parent's main group code; a group
        /// cannot sit under itself or under one of its own sub groups, and a predefined group keeps
        /// its place in the chart. SaveMstLedgerGroup: id, updated_at, enterprise_id, company_id,
        /// name, code, code_prefix, code_no, parent_id, nature_type, predefined, inactive,
        /// master_type, main_parent_code, lanreria_mdb_id (the order the chart of accounts is written
        /// in).
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_LedgerGroup(APIExtendedData apiData, bool is_new_mode, AbILedgerGroup ledger_group)
        {
            if (ledger_group == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : ledger_group");
            }
            if (ledger_group.code_config == null) ledger_group.code_config = new ABMasterCodeConfig();

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.Approved;
            ABServiceRetObject ret = DataValidationMaster(apiData, AbMenuMaster.LedgerGroup, is_new_mode, ledger_group, ref ledger_group.code_config, ref approval_status, ledger_group.id, ledger_group.name, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }

            string companies = GetRecursiveParentCompany(apiData, ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id);
            string error;
            DataSet dsGroups = GetMisc(apiData, "select id, parent_id, nature_type, main_parent_code, predefined from mst_ledger_group where company_id in (" + companies + ")", DatabaseType.Online, out error);
            if (!string.IsNullOrWhiteSpace(error))
            {
                return new ABServiceRetObject(APIReturnCode.Error, error);
            }
            Dictionary<string, DataRow> groups = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);
            if (!ABConvert.IsEmptyDataSet(dsGroups))
            {
                foreach (DataRow dr in dsGroups.Tables[0].Rows) groups[ABConvert.ToGuid(dr["id"]).ToString()] = dr;
            }
            string id = ABConvert.ToGuid(ledger_group.id).ToString();
            string parent_id = ABConvert.ToGuid(ledger_group.parent_id).ToString();
            DataRow parent;
            if (!groups.TryGetValue(parent_id, out parent))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Parent group cannot be left blank");
            }
            // Walk up from the parent: meeting the group itself means a loop.
            string walk = parent_id;
            for (int level = 0; AbValidateData.IsValidGUID(walk) && level < 50; level++)
            {
                if (walk == id)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "A group cannot be placed under itself or its own sub group");
                }
                DataRow up;
                walk = groups.TryGetValue(walk, out up) ? ABConvert.ToGuid(up["parent_id"]).ToString() : "";
            }
            DataRow existing;
            bool predefined = groups.TryGetValue(id, out existing) && ABConvert.ToBoolean(existing["predefined"]);
            if (predefined && ABConvert.ToGuid(existing["parent_id"]).ToString() != parent_id)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "The parent of a predefined group cannot be changed");
            }

            int nature_type = ledger_group.nature_type != 0 ? ledger_group.nature_type : ABConvert.ToInt32(parent["nature_type"]);
            if (predefined) nature_type = ABConvert.ToInt32(existing["nature_type"]);
            string main_parent_code = ABConvert.ToString(parent["main_parent_code"]);

            ret = FABGenericService.IsDuplicateMasterName(apiData, AbMenuMaster.LedgerGroup, ledger_group.id, ledger_group.name, 0, parent_id);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }

            // The chart's statement only inserts: an edited group's row is written again.
            if (existing != null)
            {
                lstSetData.Add(MiscSet(DatabaseType.Online, "delete from mst_ledger_group where company_id = @1 and id = @2",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, ledger_group.id)));
            }
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveMstLedgerGroup,
                new QueryParamML(ParamTypeML.Guid, ledger_group.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, ledger_group.name, 50),
                new QueryParamML(ParamTypeML.String, ledger_group.code_config.code, 20),
                new QueryParamML(ParamTypeML.String, ledger_group.code_config.code_prefix, 10),
                new QueryParamML(ParamTypeML.Int, ledger_group.code_config.code_no),
                new QueryParamML(ParamTypeML.Guid, parent_id),
                new QueryParamML(ParamTypeML.Int, nature_type),
                new QueryParamML(ParamTypeML.Int, predefined ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, ledger_group.inactive ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, AbMenuMaster.LedgerGroupParameters.GetHashCode()),
                new QueryParamML(ParamTypeML.String, main_parent_code, 20),
                new QueryParamML(ParamTypeML.String, "")));
            SaveFLNames(ledger_group.fl_names, apiData.enterprise_id, apiData.company_id, ledger_group.id, AbMenuMaster.LedgerGroup, lstSetData);

            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = ledger_group.id;
            return ret;
        }

        /// <summary>
        /// A value of one of the five ledger attributes (sequence 1..5). SaveLedgerAttribute: the
        /// master head, then sequence.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_LedgerAttribute(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            if (master != null && (master.sequence < 1 || master.sequence > 5))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Attribute number must be 1 to 5");
            }
            return SaveSingleLineMaster(apiData, AbMenuMaster.LedgerAttribute, is_new_mode, master, DataAccess.SetQuerySubType.SaveLedgerAttribute, null,
                new QueryParamML(ParamTypeML.Int, master == null ? 0 : master.sequence));
        }

        #endregion

        #region Item attributes, category, unit

        /// <summary>
        /// A value of an item attribute (sequence is the attribute's number); parent is the item it
        /// belongs to, if any. SaveItemAttribute: head, sequence, item_id.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ItemAttribute(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master, List<SetDataInfo> lstSetData)
        {
            return SaveSingleLineMaster(apiData, AbMenuMaster.ItemAttribute, is_new_mode, master, DataAccess.SetQuerySubType.SaveItemAttribute, lstSetData,
                new QueryParamML(ParamTypeML.Int, master == null ? 0 : master.sequence),
                new QueryParamML(ParamTypeML.Guid, master == null ? "" : master.parent));
        }

        /// <summary>SaveFixedAssetAttribute: head, sequence.</summary>
        internal static ABServiceRetObject SaveUpdate_FixedAssetAttribute(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            return SaveSingleLineMaster(apiData, AbMenuMaster.FixedAssetAttribute, is_new_mode, master, DataAccess.SetQuerySubType.SaveFixedAssetAttribute, null,
                new QueryParamML(ParamTypeML.Int, master == null ? 0 : master.sequence));
        }

        /// <summary>SaveItemMasterAttribute: head, sequence.</summary>
        internal static ABServiceRetObject SaveUpdate_ItemMasterAttribute(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master, List<SetDataInfo> lstSetData)
        {
            return SaveSingleLineMaster(apiData, AbMenuMaster.ItemMasterAttribute, is_new_mode, master, DataAccess.SetQuerySubType.SaveItemMasterAttribute, lstSetData,
                new QueryParamML(ParamTypeML.Int, master == null ? 0 : master.sequence));
        }

        /// <summary>SaveSubItemMasterAttribute: head, sequence.</summary>
        internal static ABServiceRetObject SaveUpdate_SubItemMasterAttribute(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master, List<SetDataInfo> lstSetData)
        {
            return SaveSingleLineMaster(apiData, AbMenuMaster.SubItemMasterAttribute, is_new_mode, master, DataAccess.SetQuerySubType.SaveSubItemMasterAttribute, lstSetData,
                new QueryParamML(ParamTypeML.Int, master == null ? 0 : master.sequence));
        }

        /// <summary>
        /// An item category with its picture. SaveItemCategory (the company creation's layout):
        /// head, description, image.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ItemCategory(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject ret = SaveSingleLineMaster(apiData, (AbMenuMaster)FAB.ItemCategory, is_new_mode, master, DataAccess.SetQuerySubType.SaveItemCategory, null,
                new QueryParamML(ParamTypeML.String, master == null ? "" : master.description),
                ImageParam(master == null ? null : master.image_data));
            if (ret.ReturnCode == APIReturnCode.Success)
            {
                SaveBinaryToPath(apiData, (AbMenuMaster)FAB.ItemCategory, master.id, master.image_data, master.image_url, true, is_new_mode);
            }
            return ret;
        }

        /// <summary>
        /// A unit: name is the short name, description the full name, misc1 the GST unit code
        /// (UQC) and sequence the number of decimals quantities take. SaveItemUnit (= SaveUnitType,
        /// the company creation's layout): id, updated_at, enterprise_id, company_id, name,
        /// master_type, code, code_no, is_default, print_name (the full name), decimal_digit,
        /// uqc_description, uqc. is_default stays as stored (a new unit is not the default one);
        /// inactive, not in that statement, is written after it.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ItemUnit(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            if (master != null && (master.sequence < 0 || master.sequence > 6))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Decimal digits must be 0 to 6");
            }
            AbMenuMaster master_type = (AbMenuMaster)FAB.ItemUnit;
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject ret = CheckSingleLineMaster(apiData, master_type, is_new_mode, master, lstSetData, 0);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            string error;
            DataRow stored = StoredMasterRow(apiData, "mst_item_unit", "is_default", master.id, out error);
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            string uqc = (master.misc1 ?? "").Trim();
            string uqc_description;
            Integration.GSPIntegrationService.GetDefaultItemUnits(true).TryGetValue(uqc, out uqc_description);
            List<QueryParamML> values = MasterHeadParams(apiData, master.id, master.name, master_type, master.code_config, master.inactive);
            values[8] = new QueryParamML(ParamTypeML.Bool, stored != null && ABConvert.ToBoolean(stored["is_default"]));
            values.Add(new QueryParamML(ParamTypeML.String, master.description));
            values.Add(new QueryParamML(ParamTypeML.Int, master.sequence));
            values.Add(new QueryParamML(ParamTypeML.String, uqc_description ?? "", 30));
            values.Add(new QueryParamML(ParamTypeML.String, uqc, 5));
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveItemUnit, values.ToArray()));
            lstSetData.Add(MiscSet(DatabaseType.Online, "update mst_item_unit set inactive = @1 where company_id = @2 and id = @3",
                new QueryParamML(ParamTypeML.Int, master.inactive ? 1 : 0), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, master.id)));
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = master.id;
            return ret;
        }

        #endregion

        #region Territory, state, common, floors, categories

        /// <summary>SaveTerritory: head.</summary>
        internal static ABServiceRetObject SaveUpdate_Territory(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            return SaveSingleLineMaster(apiData, AbMenuMaster.MstTerritory, is_new_mode, master, DataAccess.SetQuerySubType.SaveTerritory, null);
        }

        /// <summary>
        /// A state of a country (parent is the country code). SaveStateMaster (= SaveState, the
        /// company creation's layout): id, updated_at, name, country_code, enterprise_id,
        /// company_id, master_type, code, code_no, inactive.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_State(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            if (master != null && string.IsNullOrWhiteSpace(master.parent))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Country cannot be left blank");
            }
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            ABServiceRetObject ret = CheckSingleLineMaster(apiData, AbMenuMaster.MstState, is_new_mode, master, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            List<QueryParamML> head = MasterHeadParams(apiData, master.id, master.name, AbMenuMaster.MstState, master.code_config, master.inactive);
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveStateMaster,
                head[0], head[1], head[4], new QueryParamML(ParamTypeML.String, master.parent, 10), head[2], head[3], head[5], head[6], head[7], head[8]));
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = master.id;
            return ret;
        }

        /// <summary>
        /// A value of one of the common masters (product hierarchy, categories, ...): the kind is
        /// master.master_type. SaveCommonMaster: head (master_type is the kind).
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_CommonMaster(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            if (master == null || master.master_type == AbMenuMaster.None)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : master_type");
            }
            // The HR masters among them have their own tables, which the employee's posting reads.
            switch (master.master_type)
            {
                case AbMenuMaster.DEPARTMENT:
                    return FABHRPayroll.SaveUpdate_EmployeeDepartment(apiData, is_new_mode, master);
                case AbMenuMaster.DESIGNATION:
                    return FABHRPayroll.SaveUpdate_EmployeeDesignation(apiData, is_new_mode, master);
                case AbMenuMaster.EMPLOYEE_CATEGORY_MASTER:
                    return FABHRPayroll.SaveUpdate_EmployeeCategory(apiData, is_new_mode, master);
                case AbMenuMaster.SkillSet:
                    return FABHRPayroll.SaveUpdate_SkillSet(apiData, is_new_mode, master);
            }
            return SaveSingleLineMaster(apiData, master.master_type, is_new_mode, master, DataAccess.SetQuerySubType.SaveCommonMaster, null);
        }

        /// <summary>SaveProductionFloor: head.</summary>
        internal static ABServiceRetObject SaveUpdate_ProductionFloor(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            return SaveSingleLineMaster(apiData, AbMenuMaster.ProductionFloor, is_new_mode, master, DataAccess.SetQuerySubType.SaveProductionFloor, null);
        }

        /// <summary>
        /// A party category (customer or supplier kind by master_type). SavePartyCategory: head.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_PartyCategory(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, AbISingleLineMaster info)
        {
            return SaveSingleLineMaster(apiData, master_type, is_new_mode, info, DataAccess.SetQuerySubType.SavePartyCategory, null);
        }

        /// <summary>
        /// A price category (sales or purchase by master_type). SavePriceCategory: head.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_PriceCategory(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, AbISingleLineMaster info)
        {
            return SaveSingleLineMaster(apiData, master_type, is_new_mode, info, DataAccess.SetQuerySubType.SavePriceCategory, null);
        }

        #endregion

        #region Transporter, sales executive, port, warehouse

        /// <summary>
        /// A transporter; a GST number, when given, must be a valid one. SaveTransporter: head,
        /// gst_no, website_url, predefined.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Transporter(APIExtendedData apiData, bool is_new_mode, AbITransporter transporter)
        {
            if (transporter == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : transporter");
            }
            if (transporter.code_config == null) transporter.code_config = new ABMasterCodeConfig();
            AbMenuMaster master_type = (AbMenuMaster)FAB.Transporter;
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.Approved;
            ABServiceRetObject ret = DataValidationMaster(apiData, master_type, is_new_mode, transporter, ref transporter.code_config, ref approval_status, transporter.id, transporter.name, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            transporter.gst_no = (transporter.gst_no ?? "").Trim().ToUpper();
            if (transporter.gst_no.Length > 0 && transporter.gst_no.Length != 15)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid GST No. " + transporter.gst_no);
            }
            List<QueryParamML> values = MasterHeadParams(apiData, transporter.id, transporter.name, master_type, transporter.code_config, transporter.inactive, 100);
            values.Add(new QueryParamML(ParamTypeML.String, transporter.gst_no, 15));
            values.Add(new QueryParamML(ParamTypeML.String, transporter.website_url, 200));
            values.Add(new QueryParamML(ParamTypeML.Bool, transporter.predefined));
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTransporter, values.ToArray()));
            SaveFLNames(transporter.fl_names, apiData.enterprise_id, apiData.company_id, transporter.id, master_type, lstSetData);
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = transporter.id;
            return ret;
        }

        /// <summary>
        /// A sales executive with the one it reports to and its commission. SaveSalesExecutive:
        /// head, phone, email, reporting_to_id, commission_rate, rate_on, amount_type.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_SalesExecutive(APIExtendedData apiData, bool is_new_mode, AbISalesExecutive executive)
        {
            if (executive == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : executive");
            }
            if (executive.code_config == null) executive.code_config = new ABMasterCodeConfig();
            if (executive.reporting_to == null) executive.reporting_to = new AbIIDValue();
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.Approved;
            ABServiceRetObject ret = DataValidationMaster(apiData, AbMenuMaster.SalesExecutiveMaster, is_new_mode, executive, ref executive.code_config, ref approval_status, executive.id, executive.name, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            if (ABConvert.ToGuid(executive.reporting_to.id) == ABConvert.ToGuid(executive.id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "A sales executive cannot report to itself");
            }
            if (executive.commission_rate < 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Commission rate cannot be negative");
            }
            List<QueryParamML> values = MasterHeadParams(apiData, executive.id, executive.name, AbMenuMaster.SalesExecutiveMaster, executive.code_config, executive.inactive, 100);
            values.Add(new QueryParamML(ParamTypeML.String, executive.phone, 20));
            values.Add(new QueryParamML(ParamTypeML.String, executive.email, 100));
            values.Add(new QueryParamML(ParamTypeML.Guid, executive.reporting_to.id));
            values.Add(new QueryParamML(ParamTypeML.Decimal, executive.commission_rate));
            values.Add(new QueryParamML(ParamTypeML.Int, executive.rate_on.GetHashCode()));
            values.Add(new QueryParamML(ParamTypeML.Int, executive.amount_type.GetHashCode()));
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveSalesExecutive, values.ToArray()));
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = executive.id;
            return ret;
        }

        private static void AddAddressParams(List<QueryParamML> values, ABAddressInfo address)
        {
            if (address == null) address = new ABAddressInfo();
            values.Add(new QueryParamML(ParamTypeML.String, address.address, 500));
            values.Add(new QueryParamML(ParamTypeML.String, address.country, 10));
            values.Add(new QueryParamML(ParamTypeML.Guid, address.state));
            values.Add(new QueryParamML(ParamTypeML.Guid, address.city));
            values.Add(new QueryParamML(ParamTypeML.String, address.pin, 20));
            values.Add(new QueryParamML(ParamTypeML.String, address.phone, 50));
            values.Add(new QueryParamML(ParamTypeML.String, address.email, 100));
            values.Add(new QueryParamML(ParamTypeML.String, address.longitude, 30));
            values.Add(new QueryParamML(ParamTypeML.String, address.latitude, 30));
        }

        /// <summary>
        /// A port (of loading or discharge, on export documents). SavePort: head, address, country,
        /// state_id, city_id, pin, phone, email, longitude, latitude.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Port(APIExtendedData apiData, bool is_new_mode, AbPort info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }
            if (info.code_config == null) info.code_config = new ABMasterCodeConfig();
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.Approved;
            ABServiceRetObject ret = DataValidationMaster(apiData, AbMenuMaster.Port, is_new_mode, info, ref info.code_config, ref approval_status, info.id, info.name, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            List<QueryParamML> values = MasterHeadParams(apiData, info.id, info.name, AbMenuMaster.Port, info.code_config, info.inactive, 100);
            AddAddressParams(values, info.address);
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePort, values.ToArray()));
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = info.id;
            return ret;
        }

        /// <summary>
        /// A warehouse (godown) with its address; a job worker's or party's warehouse (type other
        /// than own) names its party. SaveWarehouse (the company creation's layout): id,
        /// updated_at, enterprise_id, company_id, name, code, code_no, print_name, country, state_id,
        /// city_id, address, pin, phone, email, gst_no, contact_person, is_default,
        /// allow_negative_stock, master_type, branch_id, other_license_1, other_license_2,
        /// longitude, latitude, fssai_no, drug_license_no, udf1..udf5, image. The columns the
        /// object does not carry keep their stored values (a new warehouse takes its name as print
        /// name, is not the default one and allows negative stock, as the company's first does);
        /// type, party_id and predefined, not in that statement, are written after it.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Warehouse(APIExtendedData apiData, bool is_new_mode, AbIWarehouseInformation warehouse_information)
        {
            if (warehouse_information == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : warehouse_information");
            }
            AbIWarehouseInformation w = warehouse_information;
            if (w.code_config == null) w.code_config = new ABMasterCodeConfig();
            if (w.party == null) w.party = new AbIIDValue();
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.Approved;
            ABServiceRetObject ret = DataValidationMaster(apiData, AbMenuMaster.Warehouse, is_new_mode, w, ref w.code_config, ref approval_status, w.id, w.name, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            if (w.type != 0 && !AbValidateData.IsValidGUID(w.party.id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Party cannot be left blank for this warehouse type");
            }
            ret = FABGenericService.IsDuplicateMasterName(apiData, AbMenuMaster.Warehouse, w.id, w.name);
            if (ret.ReturnCode != APIReturnCode.Success) return ret;
            string error;
            DataRow stored = StoredMasterRow(apiData, "mst_warehouse", "print_name, gst_no, contact_person, is_default, allow_negative_stock, branch_id, other_license_1, " +
                "other_license_2, fssai_no, drug_license_no, udf1, udf2, udf3, udf4, udf5, image", w.id, out error);
            if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
            Func<string, ParamTypeML, object, QueryParamML> kept = (column, type, new_value) => new QueryParamML(type, stored == null ? new_value : stored[column]);
            ABAddressInfo address = w.address ?? new ABAddressInfo();
            List<QueryParamML> head = MasterHeadParams(apiData, w.id, w.name, AbMenuMaster.Warehouse, w.code_config, false, 100);
            List<QueryParamML> values = new List<QueryParamML> { head[0], head[1], head[2], head[3], head[4], head[6], head[7],
                kept("print_name", ParamTypeML.String, w.name),
                new QueryParamML(ParamTypeML.String, address.country, 10),
                new QueryParamML(ParamTypeML.Guid, address.state),
                new QueryParamML(ParamTypeML.Guid, address.city),
                new QueryParamML(ParamTypeML.String, address.address, 500),
                new QueryParamML(ParamTypeML.String, address.pin, 20),
                new QueryParamML(ParamTypeML.String, address.phone, 50),
                new QueryParamML(ParamTypeML.String, address.email, 100),
                kept("gst_no", ParamTypeML.String, ""),
                kept("contact_person", ParamTypeML.String, ""),
                kept("is_default", ParamTypeML.Bool, false),
                kept("allow_negative_stock", ParamTypeML.Bool, true),
                head[5],
                kept("branch_id", ParamTypeML.Guid, Guid.Empty),
                kept("other_license_1", ParamTypeML.String, ""),
                kept("other_license_2", ParamTypeML.String, ""),
                new QueryParamML(ParamTypeML.String, address.longitude, 30),
                new QueryParamML(ParamTypeML.String, address.latitude, 30) };
            foreach (string column in new[] { "fssai_no", "drug_license_no", "udf1", "udf2", "udf3", "udf4", "udf5" })
            {
                values.Add(kept(column, ParamTypeML.String, ""));
            }
            values.Add(kept("image", ParamTypeML.Binary, null));
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveWarehouse, values.ToArray()));
            lstSetData.Add(MiscSet(DatabaseType.Online, "update mst_warehouse set type = @1, party_id = @2, predefined = @3 where company_id = @4 and id = @5",
                new QueryParamML(ParamTypeML.Int, w.type), new QueryParamML(ParamTypeML.Guid, w.type == 0 ? "" : w.party.id),
                new QueryParamML(ParamTypeML.Bool, w.predefined), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, w.id)));
            SaveFLNames(w.fl_names, apiData.enterprise_id, apiData.company_id, w.id, AbMenuMaster.Warehouse, lstSetData);
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success) ret.IDValue = w.id;
            return ret;
        }

        #endregion
    }
}
