/*
 * Saves and loads authorization setup: amount bands tied to level matrices, ordered user-group
 * levels, user scope rows, criteria scopes and dated approver overrides. It also runs approval for
 * masters and vouchers. Save methods queue SetDataInfo commands and pass them to
 * DataAccess.SetData in one call. The approval helpers only append to the caller's list, so
 * approval rows are written together with the caller's own data. Display methods check VIEW
 * rights, read one joined table, take master fields from row 0 and details from every row, and
 * return JSON. A voucher save opens level 1, and each SaveVoucherApproval either finishes approval
 * in the main table or opens the next level.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace ABServer
{
    /// <summary>
    /// Every member is static and receives the request context (APIExtendedData) as an argument.
    /// Tenant scoping by enterprise_id and company_id is therefore passed into each query and
    /// command rather than held in the class.
    /// </summary>
    internal static class FABAuthorization
    {
        #region Range & Level Matrix

        // SaveUpdate_RangeLevelMatrix
        internal static ABServiceRetObject SaveUpdate_RangeLevelMatrix(APIExtendedData apiData, bool is_new_mode,
            AbAuthRangeLevelMatrixInfo info)
        {
            // Rewrites a range/level matrix as a whole. The queued order is: delete every existing
            // detail band, upsert the master keyed on info.id, then insert the submitted bands.
            // The delete must stay first, or it would remove the rows added after it. Nothing
            // reaches the database until SetData receives the whole list at the end. info.name
            // must be non-null because it is trimmed before being sent with a length of 200. The
            // module is stored as the integer from the enum's GetHashCode.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_RangeLevelMatrixDetail,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.id)
                ));

            // Master
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_RangeLevelMatrix,
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, info.name.Trim(), 200),
                new QueryParamML(ParamTypeML.Int, info.module.GetHashCode())
                ));
            // Detail
            if (info.detail != null)
            {
                // Each submitted band becomes a new row with a fresh Guid, so detail ids change on
                // every save. A null detail list saves the master with no bands, so no bands
                // remain after the delete. Each band's level_matrix must be non-null because its
                // id is read. from_value and to_value are sent as decimals.
                foreach (AbAuthRageLevelMatrixDetailInfo det in info.detail)
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_AuthRangeLevelMatrixDetail,
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, info.id),
                        new QueryParamML(ParamTypeML.Decimal, det.from_value),
                        new QueryParamML(ParamTypeML.Decimal, det.to_value),
                        new QueryParamML(ParamTypeML.Guid, det.level_matrix.id)
                        ));
                }
            }
            // Returns SetData's result object for the whole queued batch unchanged.
            return DataAccess.SetData(apiData, lstSetData);
        }

        // Display_RangeLevelMatrix
        internal static ABServiceRetObject Display_RangeLevelMatrix(APIExtendedData apiData, string id)
        {
            // Starts as a generic Error result. The permission check's result replaces it, and the
            // OK path reuses that same object to carry the JSON.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // Only null is rejected here; an empty string is not caught and is passed on to the
            // query as is.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id");
            }
            AbAuthRangeLevelMatrixInfo info = new AbAuthRangeLevelMatrixInfo();
            try
            {
                // Viewing a range/level matrix needs VIEW rights on the ANY_VOUCHER_SECURITY_SETUP
                // menu entry. Any non-OK result from the check is returned to the caller
                // unchanged.
                retObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.ANY_VOUCHER_SECURITY_SETUP, AbDocumentRightBasedAction.VIEW);
                if (retObject.ReturnCode != APIReturnCode.OK)
                {
                    return retObject;
                }
                string sqlError = string.Empty;
                // The query is scoped by enterprise, company and matrix id. GetData fills
                // sqlError, which is checked before the data set is touched.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_RangeLevelMatrix, out sqlError,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                if (!string.IsNullOrWhiteSpace(sqlError))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, sqlError);
                }
                // An empty data set is reported as Error_NoRecordFound rather than as an empty
                // object.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error_NoRecordFound, "No Record Found");
                }
                // Master fields are read from row 0 only, while every row, row 0 included, yields
                // one band. Each row of the table is therefore expected to carry both the master
                // columns and the detail columns.
                DataRow row = ds.Tables[0].Rows[0];
                info.id = ABConvert.ToGuid(row["id"]).ToString();
                info.name = ABConvert.ToString(row["name"]);
                // The save path stores module as an integer; it is cast back to AbModules here.
                info.module = (AbModules)ABConvert.ToInt32(row["module"]);
                foreach (DataRow detRow in ds.Tables[0].Rows)
                {
                    AbAuthRageLevelMatrixDetailInfo det = new AbAuthRageLevelMatrixDetailInfo();
                    // Bands are read back as doubles, although the save path sends them as
                    // decimals.
                    det.from_value = ABConvert.ToDouble(detRow["from_value"]);
                    det.to_value = ABConvert.ToDouble(detRow["to_value"]);
                    // level_matrix receives both its id and the display name from the joined
                    // level_matrix_name column. info.detail and det.level_matrix are used without
                    // being created here, so the info types must create them in their
                    // constructors.
                    det.level_matrix.SetValue(ABConvert.ToString(detRow["level_matrix_id"]), ABConvert.ToString(detRow["level_matrix_name"]));
                    info.detail.Add(det);
                }
                // The filled object is serialised into JsonDataTable before ReturnOK wraps up the
                // result.
                retObject.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                // Any exception is logged with the current method. It is turned into an Error
                // result whose message names this API and then gives the exception text, so the
                // exception does not reach the caller.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_RangeLevelMatrix" + Environment.NewLine + ex.Message.ToString());
            }
        }

        // SaveUpdate_AuthLevelUserGroupMatrix
        internal static ABServiceRetObject SaveUpdate_AuthLevelUserGroupMatrix(APIExtendedData apiData, bool is_new_mode,
            AbAuthLevelUserGroupMatrixInfo info)
        {
            // Replaces the ordered user-group list of a level matrix. All existing rows for
            // info.id are deleted first. Then one row per group is inserted, with a fresh Guid,
            // the matrix name repeated on each row, and a level number. info.user_group_list must
            // be non-null; an empty list leaves the matrix with no rows after the delete.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_AuthLevelMatrixDetail,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.id)
                ));
            // Levels follow list order starting at 1. Groups [A, B, C] are stored as A at level 1,
            // B at level 2 and C at level 3, so reordering the list changes which group approves
            // at which level.
            int level = 1;
            foreach (AbIIDValue item in info.user_group_list)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_AuthLevelUserGroupMatrix,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, info.id),
                    new QueryParamML(ParamTypeML.String, info.name),
                    new QueryParamML(ParamTypeML.Int, level),
                    new QueryParamML(ParamTypeML.Guid, item.id)
                    ));
                // The counter is incremented after each insert, so the next group gets the next
                // level; a group listed twice gets two separate levels.
                level++;
            }
            return DataAccess.SetData(apiData, lstSetData);
        }

        // Display_AuthLevelUserGroupMatrix
        internal static ABServiceRetObject Display_AuthLevelUserGroupMatrix(APIExtendedData apiData, string id)
        {
            // Uses the same read pattern as Display_RangeLevelMatrix. It is gated on VIEW rights
            // for AB_AUTH_LEVEL_USER_GROUP_MATRIX.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id");
            }
            AbAuthLevelUserGroupMatrixInfo info = new AbAuthLevelUserGroupMatrixInfo();
            try
            {
                retObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.AB_AUTH_LEVEL_USER_GROUP_MATRIX, AbDocumentRightBasedAction.VIEW);
                if (retObject.ReturnCode != APIReturnCode.OK)
                {
                    return retObject;
                }
                string sqlError = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_AuthLevelUserGroupMatrix, out sqlError,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                if (!string.IsNullOrWhiteSpace(sqlError))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, sqlError);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error_NoRecordFound, "No Record Found");
                }
                // The id and name are taken from row 0; the save path writes the same name on
                // every level row.
                DataRow row = ds.Tables[0].Rows[0];
                info.id = ABConvert.ToGuid(row["id"]).ToString();
                info.name = ABConvert.ToString(row["name"]);
                // Every row adds one user group with its id and name, in the order the query
                // returns them. No level column is read, so on the next save each group's level
                // comes only from its position in this list.
                foreach (DataRow detRow in ds.Tables[0].Rows)
                {
                    info.user_group_list.Add(new AbIIDValue(ABConvert.ToString(detRow["user_group_id"]),
                        ABConvert.ToString(detRow["user_group_name"])));
                }
                retObject.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_AuthLevelUserGroupMatrix" + Environment.NewLine + ex.Message.ToString());
            }
        }

        // SaveUpdate_AuthUserScopeMatrix
        internal static ABServiceRetObject SaveUpdate_AuthUserScopeMatrix(APIExtendedData apiData, bool is_new_mode,
            AbAuthUserScopeMatrixInfo info)
        {
            // Replaces all scope rows of a user scope matrix. Every existing detail is deleted
            // first, then each submitted detail is inserted with the matrix id and name. A null
            // detail list leaves the matrix empty after the delete.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_AuthUserScopeMatrixDetail,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.id)
                ));
            
            // Detail
            if (info.detail != null)
            {
                foreach (AbAuthUserScopeMatrixInfoDetail det in info.detail)
                {
                    // A detail keeps its own id when that id parses as a non-empty Guid; otherwise
                    // it gets a new one. The new id is written back into det, so the caller's
                    // object shows it after the call.
                    if (ABConvert.ToGuid(det.id) == Guid.Empty)
                        det.id = Guid.NewGuid().ToString();

                    // Each row ties a user, an alternate user and a criteria record to the matrix,
                    // with the email, SMS and WhatsApp flags stored as 1 or 0. user,
                    // alternate_user and criteria must be non-null because their ids are read.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_AuthUserScopeMatrixDetail,
                        new QueryParamML(ParamTypeML.Guid, det.id),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, info.id),
                        new QueryParamML(ParamTypeML.String, info.name),
                        new QueryParamML(ParamTypeML.Guid, det.user.id),
                        new QueryParamML(ParamTypeML.Guid, det.alternate_user.id),
                        new QueryParamML(ParamTypeML.Guid, det.criteria.id),
                        new QueryParamML(ParamTypeML.Int, det.send_email ? 1 : 0),
                        new QueryParamML(ParamTypeML.Int, det.send_sms ? 1 : 0),
                        new QueryParamML(ParamTypeML.Int, det.send_whats_app ? 1 : 0)
                        ));
                }
            }
            return DataAccess.SetData(apiData, lstSetData);
        }

        // Display_AuthUserScopeMatrix
        internal static ABServiceRetObject Display_AuthUserScopeMatrix(APIExtendedData apiData, string id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id");
            }
            AbAuthUserScopeMatrixInfo info = new AbAuthUserScopeMatrixInfo();
            try
            {
                // Gated on VIEW rights for AB_AUTH_USER_SCOPE_MATRIX. The read uses the same
                // layout as the other Display methods: master from row 0, one detail per row.
                retObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.AB_AUTH_USER_SCOPE_MATRIX, AbDocumentRightBasedAction.VIEW);
                if (retObject.ReturnCode != APIReturnCode.OK)
                {
                    return retObject;
                }
                string sqlError = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_AuthUserScopeMatrix, out sqlError,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                if (!string.IsNullOrWhiteSpace(sqlError))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, sqlError);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error_NoRecordFound, "No Record Found");
                }
                DataRow row = ds.Tables[0].Rows[0];
                info.id = ABConvert.ToGuid(row["id"]).ToString();
                info.name = ABConvert.ToString(row["name"]);
                foreach (DataRow detRow in ds.Tables[0].Rows)
                {
                    AbAuthUserScopeMatrixInfoDetail det = new AbAuthUserScopeMatrixInfoDetail();
                    // The detail id comes from each row's detail_id, and the save path keeps ids
                    // it can parse, so loading and saving again preserves detail ids.
                    det.id = ABConvert.ToString(detRow["detail_id"]);
                    det.user.SetValue(ABConvert.ToString(detRow["user_id"]), ABConvert.ToString(detRow["user_name"]));
                    det.alternate_user.SetValue(ABConvert.ToString(detRow["alternate_user_id"]), ABConvert.ToString(detRow["alternate_user_name"]));
                    det.criteria.SetValue(ABConvert.ToString(detRow["criteria_id"]), ABConvert.ToString(detRow["criteria_name"]));
                    // A channel flag reads as true only when the stored value is 1; any other
                    // value reads as false.
                    det.send_email = ABConvert.ToInt32(detRow["send_email"]) == 1;
                    det.send_sms = ABConvert.ToInt32(detRow["send_sms"]) == 1;
                    // The column read here is send_whatsapp, while the object field is
                    // send_whats_app.
                    det.send_whats_app = ABConvert.ToInt32(detRow["send_whatsapp"]) == 1;
                    info.detail.Add(det);
                }
                retObject.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_AuthUserScopeMatrix" + Environment.NewLine + ex.Message.ToString());
            }
        }

        // SaveUpdate_AuthScope
        internal static ABServiceRetObject SaveUpdate_AuthScope(APIExtendedData apiData, bool is_new_mode,
            AbAuthorizationScopeInfo info)
        {
            // Rewrites a criteria scope in four steps. Delete all its criteria mapping rows, then
            // upsert the master with the name, the module and nine 'all' flags, then insert the
            // mapping ids for each dimension. A dimension flagged all still has its ids saved. On
            // display, GetAuthMappingDetail ignores those ids while the flag is set, and
            // IsRuleApplicable passes the dimension before looking at them. Each dimension object
            // and its ids list must be non-null.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_AuthCriteriaMapping,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, info.id)
                ));

            // Master
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_AuthScope,
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, info.name.Trim(), 200),
                new QueryParamML(ParamTypeML.Int, info.module.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, info.branch.all ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, info.brand.all ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, info.document_category.all ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, info.item_category.all ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, info.item_group.all ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, info.party_category.all ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, info.project.all ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, info.salesman.all ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, info.warehouse.all ? 1 : 0)
                ));
            // Detail
            SaveAuthScopeMapping(apiData, AbMenuMaster.BRANCH, info.id, info.branch.ids, lstSetData);
            // All nine dimensions share one mapping table and are told apart only by the integer
            // of the AbMenuMaster value passed as mapping_type. The value used here must match the
            // one that Display_AuthScope and IsRuleApplicable filter on.
            SaveAuthScopeMapping(apiData, AbMenuMaster.BRAND, info.id, info.brand.ids, lstSetData);
            SaveAuthScopeMapping(apiData, AbMenuMaster.DOCUMENT_CATEGORY, info.id, info.document_category.ids, lstSetData);
            SaveAuthScopeMapping(apiData, AbMenuMaster.ITEM_CATEGORY, info.id, info.item_category.ids, lstSetData);
            SaveAuthScopeMapping(apiData, AbMenuMaster.ITEM_GROUP, info.id, info.item_group.ids, lstSetData);
            SaveAuthScopeMapping(apiData, AbMenuMaster.PARTY_CATEGORY, info.id, info.party_category.ids, lstSetData);
            SaveAuthScopeMapping(apiData, AbMenuMaster.PROJECT, info.id, info.project.ids, lstSetData);
            SaveAuthScopeMapping(apiData, AbMenuMaster.SALESMAN, info.id, info.salesman.ids, lstSetData);
            SaveAuthScopeMapping(apiData, AbMenuMaster.WAREHOUSE, info.id, info.warehouse.ids, lstSetData);
            // The helper calls appended all nine mapping batches to lstSetData, so this single
            // SetData sends the delete, the master and every mapping row together.
            return DataAccess.SetData(apiData, lstSetData);
        }

        // Display_AuthScope
        internal static ABServiceRetObject Display_AuthScope(APIExtendedData apiData, string id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id");
            }
            AbAuthorizationScopeInfo info = new AbAuthorizationScopeInfo();
            try
            {
                // Gated on VIEW rights for AB_AUTH_SCOPE; any non-OK result is returned as is.
                retObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.AB_AUTH_SCOPE, AbDocumentRightBasedAction.VIEW);
                if (retObject.ReturnCode != APIReturnCode.OK)
                {
                    return retObject;
                }
                string sqlError = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_AuthScope, out sqlError,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                if (!string.IsNullOrWhiteSpace(sqlError))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, sqlError);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error_NoRecordFound, "No Record Found");
                }
                // The master values and the nine all_* flags are read from row 0. Each dimension's
                // ids are collected from every row of the same table, filtered by mapping_type.
                DataRow row = ds.Tables[0].Rows[0];
                info.id = ABConvert.ToGuid(row["id"]).ToString();
                info.name = ABConvert.ToString(row["name"]);
                info.module = (AbModules)ABConvert.ToInt32(row["module"]);
                // Each call returns an object whose all is set from the flag. Only when the flag
                // is not 1 does it also collect that dimension's mapping ids. For example,
                // all_branch = 0 with two rows of the branch mapping type gives all=false and
                // those two ids.
                info.branch = GetAuthMappingDetail(ABConvert.ToInt32(row["all_branch"]), ds, AbMenuMaster.BRANCH);
                info.brand = GetAuthMappingDetail(ABConvert.ToInt32(row["all_brand"]), ds, AbMenuMaster.BRAND);
                info.document_category = GetAuthMappingDetail(ABConvert.ToInt32(row["all_document_category"]), ds, AbMenuMaster.DOCUMENT_CATEGORY);
                info.item_category = GetAuthMappingDetail(ABConvert.ToInt32(row["all_item_category"]), ds, AbMenuMaster.ITEM_CATEGORY);
                info.item_group = GetAuthMappingDetail(ABConvert.ToInt32(row["all_item_group"]), ds, AbMenuMaster.ITEM_GROUP);
                info.party_category = GetAuthMappingDetail(ABConvert.ToInt32(row["all_party_category"]), ds, AbMenuMaster.PARTY_CATEGORY);
                info.project = GetAuthMappingDetail(ABConvert.ToInt32(row["all_project"]), ds, AbMenuMaster.PROJECT);
                info.salesman = GetAuthMappingDetail(ABConvert.ToInt32(row["all_salesman"]), ds, AbMenuMaster.SALESMAN);
                info.warehouse = GetAuthMappingDetail(ABConvert.ToInt32(row["all_warehouse"]), ds, AbMenuMaster.WAREHOUSE);
                retObject.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_AuthScope" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Appends one mapping row per id, each with a fresh Guid, the master id, and the dimension
        /// as mapping_type's integer. An empty list adds nothing, a repeated id adds a repeated
        /// row, and a null list throws when enumerated.
        /// </summary>
        private static void SaveAuthScopeMapping(APIExtendedData apiData, AbMenuMaster mapping_type, string master_id,
            List<string> ids, List<SetDataInfo> lstSetData)
        {
            foreach (string id in ids)
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_AuthRuleMappingDetail,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, master_id),
                    new QueryParamML(ParamTypeML.Int, mapping_type.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, id)
                    ));
            }
        }

        /// <summary>
        /// Builds one dimension of a scope from a mapping data set filtered by both detail_id and
        /// mapping_type; GetAuthMappingDetail filters by mapping_type only. When IsAll is 1, or the
        /// data set is not valid, the ids list is left as created.
        /// </summary>
        private static AbAuthRuleMappingItemDetail DisplayAuthRuleMapping(int IsAll, DataSet dsMap, string detail_id, AbMenuMaster mapping_type)
        {
            AbAuthRuleMappingItemDetail retObject = new AbAuthRuleMappingItemDetail();
            retObject.all = IsAll == 1;
            if (!AbValidateData.IsNotValidDataSet(dsMap))
            {
                if (!retObject.all)
                {
                    // The DataTable.Select expression matches detail_id as quoted text and
                    // mapping_type as its integer.
                    DataRow[] drs = dsMap.Tables[0].Select("detail_id = '" + detail_id + "' and mapping_type = " + mapping_type.GetHashCode());
                    if (drs != null && drs.Length > 0)
                    {
                        foreach (DataRow dr in drs)
                        {
                            retObject.ids.Add(ABConvert.ToString(dr["mapping_id"]));
                        }
                    }
                }
            }
            return retObject;
        }

        #endregion

        #region Authorization


        /// <summary>
        /// Stores one approver override. Between from_date and to_date, approver is replaced by
        /// assigned_to, and GetOverrideUser applies that replacement to pending approver lists.
        /// Only the master row is upserted, keyed on info.id. approver and assigned_to must be
        /// non-null.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_AuthOverride(APIExtendedData apiData, bool is_new_mode,
            AbAuthorizationOverrideInfo info)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            // Master
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_AuthOverride,
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Date, info.from_date),
                new QueryParamML(ParamTypeML.Date, info.to_date),
                new QueryParamML(ParamTypeML.Guid, info.approver.id),
                new QueryParamML(ParamTypeML.Guid, info.assigned_to.id)
                ));

            return DataAccess.SetData(apiData, lstSetData);
        }

        internal static ABServiceRetObject Display_AuthOverride(string id)
        {
            // This is the only Display method here that takes no request context. It builds one
            // with GetExtendedData from retObject; if that returns null, retObject is returned in
            // whatever state the call left it.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id");
            }
            AbAuthorizationOverrideInfo info = new AbAuthorizationOverrideInfo();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiData == null)
                {
                    return retObject;
                }
                // Gated on VIEW rights for AUTHORIZATION_OVERRIDE.
                retObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.AUTHORIZATION_OVERRIDE, AbDocumentRightBasedAction.VIEW);
                if (retObject.ReturnCode != APIReturnCode.OK)
                {
                    return retObject;
                }
                string sqlError = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_AuthOverride, out sqlError,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                if (!string.IsNullOrWhiteSpace(sqlError))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, sqlError);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error_NoRecordFound, "No Record Found");
                }
                // Only row 0 is read, since an override has no detail rows. The dates come back as
                // strings through ToDateTimeString.
                DataRow row = ds.Tables[0].Rows[0];
                info.id = ABConvert.ToGuid(row["id"]).ToString();
                info.from_date = ABConvert.ToDateTimeString(row["from_date"]);
                info.to_date = ABConvert.ToDateTimeString(row["to_date"]);
                info.approver.SetValue(ABConvert.ToString(row["approver_id"]), ABConvert.ToString(row["approver_name"]));
                info.assigned_to.SetValue(ABConvert.ToString(row["assigned_to_id"]), ABConvert.ToString(row["assigned_to_name"]));
                retObject.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: Display_AuthOverride" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Check and save approval record for master approval on data save if required.
        /// If the master is auto approved, previous approval records are deleted.
        /// </summary>
        internal static void SaveApprovalOnMasterSave(APIExtendedData apiData, AbIVoucherApprovalInfo voucher_info,
            bool is_new_mode, object data, ref AbApprovalStatus approval_status, List<SetDataInfo> lstSetData)
        {
            // With no request context, or with vtype NONE, there is nothing to approve: the master
            // is reported APPROVED and no command is queued.
            if (apiData == null || voucher_info.vtype == AbMenuMaster.NONE)
            {
                approval_status = AbApprovalStatus.APPROVED;
                return;
            }

            // Check Configuration for Approval
            ABMasterApprovalConfiguration cfg = ServerStatic.GetMasterConfiguration(apiData, voucher_info.vtype);
            // A missing configuration is handled the same way as auto approval for the saving
            // user. The queued delete matches both the master type integer and the vid.
            if (cfg == null || cfg.IsAutoApproved(apiData.user_id))
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteMasterApproval,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, voucher_info.vtype.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, voucher_info.vid)
                    ));
                approval_status = AbApprovalStatus.APPROVED;
                return;
            }

            // From this point the status is PENDING, even when a pending row already exists and
            // nothing further is queued.
            approval_status = AbApprovalStatus.PENDING;

            // Check if any approval entry exist. if no record found then record will be added
            // If record already exist then again just check status is pending. because any approved/rejected record means which record is already proceeded
            string sqlError = "";
            // GetMisc queries directly for a PENDING row of this master. A new row is queued only
            // when IsNotValidDataSet reports no result. Re-saving a pending master therefore adds
            // no second row, while a master whose earlier rows are all settled gets a new one.
            if (AbValidateData.IsNotValidDataSet(FABDataService.GetMisc(apiData,
                "select approved_by_id " +
                " from con_approval_master " +
                " where enterprise_id = '" + apiData.enterprise_id + "'" +
                " and company_id = '" + apiData.company_id + "' and master_type = " + voucher_info.vtype.GetHashCode() +
                " and master_id = '" + ABConvert.ToGuid(voucher_info.vid) + "' " + // Use VID for Checking. because document number Has a possibilty to generate again after deletion of same document and vice versa
                " and status = " + AbApprovalStatus.PENDING.GetHashCode(), DatabaseType.Online, out sqlError, true)))
            {
                // The new row gets a fresh id, the voucher number (length 200) and code (length
                // 30), an empty approver Guid, the PENDING status integer and an empty remark.
                // SaveMasterApproval later updates it by its id with the acting user, status and
                // remark.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveMasterApproval,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, voucher_info.vtype.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, voucher_info.vno, 200),
                    new QueryParamML(ParamTypeML.String, voucher_info.code, 30),
                    new QueryParamML(ParamTypeML.Guid, voucher_info.vid),
                    new QueryParamML(ParamTypeML.Guid, ""),
                    new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, "", 200)
                    ));
            }
        }

        /// <summary>
        /// Check and save approval record for voucher approival on data save if required.
        /// In case of approval, it will delete vouchers's prev approval record to generate new record for next authenticate level.
        /// If approved then, it will update the same in voucher master record.
        /// </summary>
        internal static void SaveApprovalOnVoucherSave(APIExtendedData apiData, AbIVoucherApprovalInfo voucher_info,
            bool is_new_mode, object data, ref AbApprovalStatus approval_status, List<SetDataInfo> lstSetData)
        {
            // approval_status is a ref value that the caller seeds. This method only ever sets it
            // to APPROVED, either directly or through SaveVoucherApproval, so a caller that wants
            // PENDING must pass PENDING in. Returning here leaves it untouched.
            if (apiData == null || voucher_info.vtype == AbMenuMaster.NONE)
            {
                // Approval is for voucher application. Status is passed for master application. Set Data status is not checked for Vouchers
                return;
            }

            // Check Configuration for Approval
            ABDocumentApprovalConfiguration cfg = ServerStatic.GetVoucherConfiguration(apiData, voucher_info.vtype);
            // No document configuration for this voucher type means no approval: the status
            // becomes APPROVED and nothing is queued.
            if (cfg == null)
            {
                approval_status = AbApprovalStatus.APPROVED;
                return;
            }
            // Auto approval by amount only sets the status here. The method still goes on to the
            // payment voucher check and then to the APPROVED branch below.
            if (cfg.IsAutoApproved(voucher_info.amount))
            {
                approval_status = AbApprovalStatus.APPROVED;
            }
            
            // Check For PV Skip Approval Rule
            if(voucher_info.vtype == AbMenuMaster.PAYMENT_VOUCHER && !string.IsNullOrWhiteSpace(cfg.skip_vouchers))
            {
                // The skip rule applies only when data is an AbIPaymentVoucher; any other object
                // leaves the status as it was.
                AbIPaymentVoucher pv = data as AbIPaymentVoucher;
                if(pv != null)
                {
                    // cfg.skip_vouchers is a comma list of payment voucher type integers, turned
                    // into bracketed tokens so that only whole values match. For example, "2, 5"
                    // becomes "2][ 5", then "[2][ 5]", then "[2][5]" once the spaces are removed.
                    // Type 5 then finds "[5]" and is approved, while type 15 looks for "[15]" and
                    // finds nothing.
                    string skip_vouchers = ("[" + cfg.skip_vouchers.Replace(",", "][") + "]").Replace(" ", "");
                    if(skip_vouchers.Contains("[" + pv.payment_voucher_type.GetHashCode() + "]"))
                    {
                        approval_status = AbApprovalStatus.APPROVED;
                    }
                }
            }
            
            // If voucher is auto approved then delete all approval record if previously exist.
            // No need for Add Mode because row will not exist unless Authenticated first level
            if (approval_status == AbApprovalStatus.APPROVED)
            {
                // On the approved path, old approval rows are deleted only in edit mode and only
                // when the configuration requires no approval. When approval levels are
                // configured, existing rows for an approved voucher are left in place.
                if ((cfg.approval_required_at == ABApprovalRequiredAt.NONE) && !is_new_mode)
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteApproval,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Guid, voucher_info.vid)
                                ));
                }
                return;
            }

            // If Auth is Not Required
            if (cfg.approval_required_at == ABApprovalRequiredAt.NONE)
            {
                // A configuration that requires no approval, but did not auto approve, leaves
                // approval_status exactly as the caller passed it, and queues nothing.
                return;
            }
            
            // Edit Mode Delete Pending Record. because for pending status only editing allowed
            if (!is_new_mode)
            {
                // Deleting every approval row for this vid before the new level-1 row means a
                // re-save restarts approval at level 1 instead of adding a second chain.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteApproval,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.vid) // Use VID for Checking. because document number Has a possibilty to generate again after deletion of same document and vice versa
                            ));
            }

            // First fills in a missing party category, and the item category, group and brand,
            // from the party and item masters, because both the approver lookup and the approval
            // row below use them. The level-1 approvers are then found and passed through
            // GetOverrideUser, which swaps in any override assignee active on the voucher date.
            UpdateIndirectVoucherInfo(apiData, voucher_info);
            List<UserNotificationInfo> lstPendingApprover = GetOverrideUser(apiData, voucher_info.vdate, GetApprovalPendingForUser(apiData, cfg, voucher_info, 1));
            // If no approver is found, nothing more is queued and the status stays as it was, so
            // the voucher is saved without an approval row.
            if (lstPendingApprover == null || lstPendingApprover.Count <= 0)
            {
                return;
            }

            // New Mode Save Pending Record. because for pending status only editing allowed
            // Add new in edit mode after deletion of previous one
            Guid auth_id = Guid.NewGuid();
            // The approval header carries level 1, an empty approver, status integer 0, the
            // voucher description and every scope field. Its id, auth_id, links the approver rows
            // below and the auto-approval copy. An empty document_category_id is sent as null
            // rather than as an empty Guid.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveApproval,
                            new QueryParamML(ParamTypeML.Guid, auth_id),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Int, voucher_info.vtype.GetHashCode()),
                            new QueryParamML(ParamTypeML.String, voucher_info.vno, 45),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.vid),
                            new QueryParamML(ParamTypeML.Date, voucher_info.vdate),
                            new QueryParamML(ParamTypeML.Int, 1),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.String, voucher_info.voucher_detail, 200),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.location_id),
                            new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(voucher_info.document_category_id) == Guid.Empty ? null : voucher_info.document_category_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.project_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.salesman_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.warehouse_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.employee_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.brand_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.item_category_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.item_group_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.party_category_id),
                            new QueryParamML(ParamTypeML.Decimal, voucher_info.amount),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.party_id)
                            ));

            
            // Save Approval Pending for Main User Only for Level 1
            bool level_1_auto_approved = false;
            // Queues one approver row for each listed user with a non-empty id, all tied to
            // auth_id and the vid. For configurations other than AMOUNT, level 1 is approved at
            // once through SaveVoucherApproval the first time either test holds: the listed user
            // is the saving user, or the saving user is in users_at_level_2. The level-2 test does
            // not depend on the listed user, so it holds on the first non-empty entry.
            foreach (UserNotificationInfo user in lstPendingApprover)
            {
                if (ABConvert.ToGuid(user.user_id) == Guid.Empty)
                    continue;

                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveApprovalUser,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, auth_id),
                    new QueryParamML(ParamTypeML.Guid, user.user_id),
                    new QueryParamML(ParamTypeML.Guid, voucher_info.vid)
                    ));

                if (cfg.approval_required_at != ABApprovalRequiredAt.AMOUNT)
                {
                    // if Voucher Save User is Main Approver so need not to send approval notification to him. Auto Approved Authenticate
                    if (!level_1_auto_approved && (user.user_id == apiData.user_id || 
                        (cfg.users_at_level_2 != null && cfg.users_at_level_2.Count > 0 && cfg.users_at_level_2.Contains(apiData.user_id))))
                    {
                        // The flag is set before the call, so at most one automatic approval is
                        // queued per save.
                        level_1_auto_approved = true;
                        AbIVoucherApprovalInfo voucher_info_approved = new AbIVoucherApprovalInfo();
                        // A deep copy is made by a JSON round trip, so the remark, auth_id, level
                        // and status set for the automatic approval do not change the caller's
                        // voucher_info. Passing the copy as APPROVED at level 1 lets
                        // SaveVoucherApproval decide whether level 1 is final or whether to queue
                        // level 2, and it may set approval_status to APPROVED.
                        voucher_info_approved = ABConvert.JsonToClass(typeof(AbIVoucherApprovalInfo), ABConvert.ClassToJson(voucher_info)) as AbIVoucherApprovalInfo;
                        voucher_info_approved.approver_remark = "Auto approved through logined user";
                        voucher_info_approved.auth_id = auth_id.ToString();
                        voucher_info_approved.current_level = 1;
                        voucher_info_approved.status = AbApprovalStatus.APPROVED;
                        SaveVoucherApproval(apiData, voucher_info_approved, cfg, ref approval_status, lstSetData);
                    }
                }
            }
        }

        /// <summary>
        /// Check and save approval record for master approval. Update status in main table.
        /// </summary>
        internal static bool SaveMasterApproval(APIExtendedData apiData, AbIVoucherApprovalInfo voucher_info, ABMasterApprovalConfiguration ApprovalConfiguration,
            List<SetDataInfo> lstSetData)
        {
            // Single-step counterpart of SaveVoucherApproval for masters. The approval row
            // identified by voucher_info.auth_id gets the acting user, the new status and the
            // remark (length 200).
            string main_table_name = FABUtilityService.GetTableName(voucher_info.vtype);

            // Update Status in approval table
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateApprovalStatusMaster,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, voucher_info.auth_id),
                new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                new QueryParamML(ParamTypeML.Int, voucher_info.status.GetHashCode()),
                new QueryParamML(ParamTypeML.String, voucher_info.approver_remark, 200)
                ));

            // The main table is updated whatever the status, so a rejection is written there too.
            UpdateStatusInMainTable(apiData, voucher_info.vtype, voucher_info.vid, voucher_info.status, lstSetData);

            // Check for Approved
            if (voucher_info.status == AbApprovalStatus.APPROVED)
            {
                // true tells the caller the master is now approved. Every other status returns
                // false after the same two updates.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Decides whether approving at current_level completes the voucher; NONE is always final.
        /// AMOUNT looks up the highest level in the level matrix of the workflow band whose
        /// from_value and to_value enclose the amount. With a band whose highest level is 3,
        /// approval at level 2 returns false and approval at level 3 returns true. If that lookup
        /// gives no valid data set, the voucher counts as final. Any other setting compares its own
        /// integer with current_level: a setting of value 2 is final from level 2 on.
        /// </summary>
        private static bool GetIsVoucherFinallyApproved(APIExtendedData apiData, ABDocumentApprovalConfiguration ApprovalConfiguration, int current_level, double amount)
        {
            if (ApprovalConfiguration.approval_required_at == ABApprovalRequiredAt.NONE)
            {
                return true;
            }
            else if (ApprovalConfiguration.approval_required_at == ABApprovalRequiredAt.AMOUNT)
            {
                #region Check For Amount

                string sqlError = "";

                // Query carries two spellings of the same statement, the second wrapping each join
                // in parentheses. The amount is concatenated in as a number, and the tenant and
                // workflow ids as quoted strings.
                DataSet ds = FABDataService.GetMisc(apiData,
                    new Query("select max(m.level) as max_level " +
                        " from auth_mst_workflow wf" +
                        " left outer join auth_mst_workflow_detail det on det.master_id = wf.id" +
                        " left outer join auth_mst_level_matrix m on m.master_id = det.level_matrix_id" +
                        " where wf.enterprise_id = '" + apiData.enterprise_id + "' and wf.company_id = '" + apiData.company_id + "' and wf.id = '"+ApprovalConfiguration.work_flow_id+"' "+
                        " and det.from_value <= " + amount + " and det.to_value >= " + amount + " "
                        ,
                        " select max(m.level) as max_level " +
                        " from ((auth_mst_workflow wf" +
                        " left outer join auth_mst_workflow_detail det on det.master_id = wf.id)" +
                        " left outer join auth_mst_level_matrix m on m.master_id = det.level_matrix_id)" +
                        " where wf.enterprise_id = '" + apiData.enterprise_id + "' and wf.company_id = '" + apiData.company_id + "' and wf.id = '"+ApprovalConfiguration.work_flow_id+"' "+
                        " and det.from_value <= " + amount + " and det.to_value >= " + amount + " "
                        ),
                    DatabaseType.Online, out sqlError, true);

                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return true;
                }
                
                else
                {
                    // The voucher is final once current_level reaches the highest level found. A
                    // lower level returns false, so the caller opens the next level.
                    return (current_level >= ABConvert.ToInt32(ds.Tables[0].Rows[0]["max_level"]));
                }
                #endregion
            }
            else
            {
                if (ApprovalConfiguration.approval_required_at.GetHashCode() <= current_level)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Check and save approval record for voucher approival
        /// </summary>
        internal static bool SaveVoucherApproval(APIExtendedData apiData, AbIVoucherApprovalInfo voucher_info, ABDocumentApprovalConfiguration ApprovalConfiguration,
            ref AbApprovalStatus approval_status,
            List<SetDataInfo> lstSetData)
        {
            // Applies one approver's decision. The approval row auth_id is updated first with the
            // acting user, status and remark. APPROVED then either finishes (at the final level)
            // or clears later levels and opens current_level + 1. REJECTED writes the rejection to
            // the main table, and any other status only updates the approval row. Returns true
            // only when the voucher is finally approved.
            bool IsAuthenticated = false;

            string main_table_name = FABUtilityService.GetTableName(voucher_info.vtype);

            // Update Status in approval table
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateApprovalStatus,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, voucher_info.auth_id),
                new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                new QueryParamML(ParamTypeML.Int, voucher_info.status.GetHashCode()),
                new QueryParamML(ParamTypeML.String, voucher_info.approver_remark, 200)
                ));

            // Update Status in indent main table. if authenticated then update in main table on final level
            if (voucher_info.status == AbApprovalStatus.APPROVED)
            {
                // On a final approval, approval_status takes the voucher status, which is APPROVED
                // on this path, and the main table is updated when vtype has a table name.
                IsAuthenticated = GetIsVoucherFinallyApproved(apiData, ApprovalConfiguration, voucher_info.current_level, voucher_info.amount);
                
                if (IsAuthenticated)
                {
                    approval_status = voucher_info.status;
                    if (!string.IsNullOrWhiteSpace(main_table_name))
                    {
                        UpdateStatusInMainTable(apiData, voucher_info.vtype, voucher_info.vid, voucher_info.status, lstSetData);
                    }
                }
                else
                {
                    // Delete Current User from Later Level to Favour Later Level User Only to Approve
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Delete from con_approval " +
                        " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                        " and vid = '" + ABConvert.ToGuid(voucher_info.vid) + "' and auth_level >= " + (voucher_info.current_level + 1) + ""
                        )
                        ));
                    // Save for Next Level
                    UpdateIndirectVoucherInfo(apiData, voucher_info);
                    // Before this, a raw delete removes every con_approval row of this vid at
                    // level current_level + 1 or above, so approving the same level again does not
                    // leave two next-level rows. The next level's approvers are found for
                    // current_level + 1, with override assignees applied. For level-based
                    // configurations, any level other than 1 reads users_at_level_2 and
                    // approval_advanacement_2.
                    List<UserNotificationInfo> lstPendingApprover = GetOverrideUser(apiData, voucher_info.vdate, GetApprovalPendingForUser(apiData, ApprovalConfiguration, voucher_info, voucher_info.current_level + 1));
                    // If no next-level approver is found, nothing more is queued; the voucher
                    // keeps its earlier rows and the method returns false.
                    if (lstPendingApprover != null && lstPendingApprover.Count > 0)
                    {
                        Guid auth_id = Guid.NewGuid();
                        // The next-level header mirrors the level-1 header, with the level set to
                        // current_level + 1 and a new auth_id that the approver rows below point
                        // to.
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveApproval,
                            new QueryParamML(ParamTypeML.Guid, auth_id),
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Int, voucher_info.vtype.GetHashCode()),
                            new QueryParamML(ParamTypeML.String, voucher_info.vno, 45),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.vid),
                            new QueryParamML(ParamTypeML.Date, voucher_info.vdate),
                            new QueryParamML(ParamTypeML.Int, voucher_info.current_level + 1),
                            new QueryParamML(ParamTypeML.Guid, ""),
                            new QueryParamML(ParamTypeML.Int, 0),
                            new QueryParamML(ParamTypeML.String, voucher_info.voucher_detail, 200),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.location_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.document_category_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.project_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.salesman_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.warehouse_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.employee_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.brand_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.item_category_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.item_group_id),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.party_category_id),
                            new QueryParamML(ParamTypeML.Decimal, voucher_info.amount),
                            new QueryParamML(ParamTypeML.Guid, voucher_info.party_id)
                            ));

                        // Queues one approver row per returned user, all pointing at the new
                        // auth_id and the vid.
                        foreach (UserNotificationInfo user in lstPendingApprover)
                        {
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveApprovalUser,
                                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                new QueryParamML(ParamTypeML.Guid, auth_id),
                                new QueryParamML(ParamTypeML.Guid, user.user_id),
                                new QueryParamML(ParamTypeML.Guid, voucher_info.vid)
                                ));
                        }
                    }
                }
            }
            else if (voucher_info.status == AbApprovalStatus.REJECTED)
            {
                // A rejection at any level is written straight to the main table; no further level
                // is opened and the method returns false.
                if (!string.IsNullOrWhiteSpace(main_table_name))
                {
                    UpdateStatusInMainTable(apiData, voucher_info.vtype, voucher_info.vid, voucher_info.status, lstSetData);
                }
            }
            return IsAuthenticated;
        }

        /// <summary>
        /// Sends a pending-approval message to one user on each channel whose flag is set. The
        /// user's name, email and phone number are read from ent_user by id; if the user is not
        /// found, nothing is sent. The subject is the voucher number plus the voucher date
        /// formatted dd/MM/yyyy, and the body greets the user by full name. SMS and WhatsApp both
        /// use the phone_no column.
        /// </summary>
        private static void SendNotification(APIExtendedData apiData, AbIVoucherApprovalInfo voucher_info, UserNotificationInfo user)
        {
            // Send Email
            if (!user.send_email && !user.send_sms && !user.send_whatsapp)
                return;

            string sqlError = "";
            DataSet dsUser = FABDataService.GetMisc(apiData,
                "select full_name, email, phone_no " +
                " from ent_user " +
                " where id = '" + ABConvert.ToGuid(user.user_id) + "'", DatabaseType.Online, out sqlError, true);
            if (AbValidateData.IsNotValidDataSet(dsUser))
            {
                return;
            }
            DataRow dr = dsUser.Tables[0].Rows[0];


            string strSubject = "Voucher : " + voucher_info.vno + " Dated: " + ABConvert.ToDateTimeFromString(voucher_info.vdate).ToString("dd/MM/yyyy");
            string strMessage = "Dear " + ABConvert.ToString(dr["full_name"]) + Environment.NewLine + "Voucher is pending for Approval";

            string whatsapp_no = ABConvert.ToString(dr["phone_no"]);
            string email = ABConvert.ToString(dr["email"]);
            if (user.send_email)
            {
                MailDetail mailDetail = new MailDetail();
                mailDetail.emailAddressTo = email;
                mailDetail.mailtype = mailtypes.Application;
                mailDetail.strMessage = strMessage;
                mailDetail.strSubject = strSubject;
                ABEmailUtility.SendEmail(apiData, mailDetail, apiData.user_id);
            }

            // Send Sms
            if (user.send_sms)
            {
                string mobile_no = "";
                // SendSMS receives phone_no in the argument position before mobile_no, with
                // mobile_no left empty.
                ABEmailUtility.SendSMS(apiData, voucher_info.vtype, "", strMessage, whatsapp_no, mobile_no, 
                        default(ABMessageType), out sqlError);
            }

            // Send WhatApp
            if (user.send_whatsapp)
            {
                ABEmailUtility.SendWhatsAppMessage(apiData, whatsapp_no, strMessage, default(ABMessageType));
            }
        }

        /// <summary>
        /// Carries one approver and the channels on which to notify them. The one-argument
        /// constructor leaves all three flags false. Approvers from level lists, location rules,
        /// default approvers and reporting lines therefore carry no channels; only amount-band
        /// approvers get flags, taken from the user group row. GetOverrideUser changes user_id in
        /// place on these objects.
        /// </summary>
        private class UserNotificationInfo
        {
            internal string user_id;
            internal bool send_email;
            internal bool send_sms;
            internal bool send_whatsapp;
            public UserNotificationInfo()
            {

            }
            public UserNotificationInfo(string _user_id)
            {
                user_id = _user_id;
            }
            public UserNotificationInfo(string _user_id, bool _send_email, bool _send_sms, bool _send_whatsapp)
            {
                user_id = _user_id;
                send_email = _send_email;
                send_sms = _send_sms;
                send_whatsapp = _send_whatsapp;
            }
        }

        /// <summary>
        /// Builds one dimension of a criteria scope for Display_AuthScope. all is true only for a
        /// stored 1. Only when all is false are the mapping_id values of every row with this
        /// mapping_type collected, in table order. Rows of other dimensions share the table and are
        /// filtered out by the Select.
        /// </summary>
        private static AbAuthRuleMappingItemDetail GetAuthMappingDetail(int is_all, DataSet ds, AbMenuMaster mapping_type)
        {
            AbAuthRuleMappingItemDetail detail = new AbAuthRuleMappingItemDetail();
            detail.all = is_all == 1;
            if (!detail.all)
            {
                DataRow[] drc = ds.Tables[0].Select("mapping_type = " + mapping_type.GetHashCode());
                if (drc != null && drc.Length > 0)
                {
                    foreach (DataRow row in drc)
                        detail.ids.Add(ABConvert.ToString(row["mapping_id"]));
                }
            }
            return detail;
        }

        /// <summary>
        /// Fills in scope fields the caller may have left empty, changing voucher_info in place.
        /// party_category_id is looked up from the party only when a party is set and the category
        /// is empty. When an item is set and any of item category, group or brand is empty, all
        /// three are overwritten from the item master, including any that were already set. A
        /// lookup that returns nothing leaves the fields as they were.
        /// </summary>
        private static void UpdateIndirectVoucherInfo(APIExtendedData apiData, AbIVoucherApprovalInfo voucher_info)
        {
            string sqlError;
            if (ABConvert.ToGuid(voucher_info.party_id) != Guid.Empty && ABConvert.ToGuid(voucher_info.party_category_id) == Guid.Empty)
            {
                DataSet ds_party = FABDataService.GetMisc(apiData,
                "select party_category_id " +
                " from mst_party " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                "and id = '" + ABConvert.ToGuid(voucher_info.party_id) + "'", DatabaseType.Online, out sqlError, true);
                if (!AbValidateData.IsNotValidDataSet(ds_party))
                {
                    DataRow row_party = ds_party.Tables[0].Rows[0];
                    voucher_info.party_category_id = ABConvert.ToString(row_party["party_category_id"]);
                }
            }
            if (ABConvert.ToGuid(voucher_info.item_id) != Guid.Empty)
            {
                if (ABConvert.ToGuid(voucher_info.item_category_id) == Guid.Empty || ABConvert.ToGuid(voucher_info.item_group_id) == Guid.Empty ||
                    ABConvert.ToGuid(voucher_info.brand_id) == Guid.Empty)
                {
                    DataSet ds_item = FABDataService.GetMisc(apiData,
                    "select item_category_id, group_id, brand_id " +
                    " from mst_item " +
                    " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                    "and id = '" + ABConvert.ToGuid(voucher_info.item_id) + "'", DatabaseType.Online, out sqlError, true);
                    if (!AbValidateData.IsNotValidDataSet(ds_item))
                    {
                        DataRow row_item = ds_item.Tables[0].Rows[0];
                        voucher_info.item_category_id = ABConvert.ToString(row_item["item_category_id"]);
                        voucher_info.item_group_id = ABConvert.ToString(row_item["group_id"]);
                        voucher_info.brand_id = ABConvert.ToString(row_item["brand_id"]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the approvers for one level. For LEVEL_1 and LEVEL_2 configurations, the level
        /// list is used first. When its first entry is empty, the advancement rule picks a location
        /// approver, the reporting-to user of the voucher's salesman or employee, or the default
        /// approver. For AMOUNT, the workflow band and level matrix decide. Every path returns a
        /// list, empty when no one is found, and never null.
        /// </summary>
        private static List<UserNotificationInfo> GetApprovalPendingForUser(APIExtendedData apiData,
            ABDocumentApprovalConfiguration ApprovalConfiguration,
            AbIVoucherApprovalInfo voucher_info, int level)
        {
            #region Return Default from Config

            string sqlError = "";

            List<UserNotificationInfo> lstUsers = new List<UserNotificationInfo>();

            if (ApprovalConfiguration.approval_required_at == ABApprovalRequiredAt.LEVEL_1 ||
                ApprovalConfiguration.approval_required_at == ABApprovalRequiredAt.LEVEL_2)
            {
                // Level 1 selects users_at_level_1 and approval_advanacement_1; any other level
                // number selects the level-2 settings.
                List<string> level_users = level == 1 ? ApprovalConfiguration.users_at_level_1 : ApprovalConfiguration.users_at_level_2;
                ABApprovalAdvancement approval_advancement = level == 1 ? ApprovalConfiguration.approval_advanacement_1 : ApprovalConfiguration.approval_advanacement_2;
                
                // For Main Level // For Parallel Approval users
                #region For Main Level // For Parallel Approval users

                string approver_id_one = "";
                // Non-empty ids are collected in list order. The list is returned at once when at
                // least one id was added and the first entry is itself a non-empty Guid, so [U1,
                // U2] returns [U1, U2]. With [empty, U2], U2 is kept and the advancement rule
                // below is consulted as well.
                if (level_users != null && level_users.Count > 0)
                {
                    approver_id_one = level_users[0];
                    // Add Main Level Users
                    foreach (string approver_id in level_users)
                    {
                        if (ABConvert.ToGuid(approver_id) == Guid.Empty)
                            continue;

                        lstUsers.Add(new UserNotificationInfo(approver_id));
                    }
                    if (lstUsers.Count > 0 && ABConvert.ToGuid(approver_id_one) != Guid.Empty)
                        return lstUsers;
                }
                #endregion

                // Get Level 1 Pending User
                if (approval_advancement == null || ABConvert.ToGuid(approver_id_one) != Guid.Empty)
                    return lstUsers;

                // The advancement rules are reached only with a non-null advancement and an empty
                // first list entry; with a null advancement, whatever was collected is returned. A
                // rule that ends without its own return falls through to the final new empty list,
                // so users collected above are not returned.
                if (approval_advancement.approval_type == AbApprovalType.LOCATIONWISE)
                {
                    #region For Locationwise Approver
                    // Location approvers are used only when the company is set up as
                    // multi-location. The first entry whose location_id equals the voucher's
                    // location and whose user is non-empty wins; otherwise the default approver is
                    // used when one is set.
                    if (approval_advancement.locationwise_users != null && approval_advancement.locationwise_users.Count > 0)
                    {
                        if (ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location)
                        {
                            foreach (ABApprovalAdvancementLocationInfo info in approval_advancement.locationwise_users)
                            {
                                if (info.location_id == voucher_info.location_id && ABConvert.ToGuid(info.user.id) != Guid.Empty)
                                {
                                    lstUsers.Add(new UserNotificationInfo(info.user.id));
                                    return lstUsers;
                                }
                            }
                        }
                    }
                    if (ABConvert.ToGuid(approval_advancement.default_approver.id) != Guid.Empty)
                    {
                        lstUsers.Add(new UserNotificationInfo(approval_advancement.default_approver.id));
                        return lstUsers;
                    }
                    #endregion
                }
                else if (approval_advancement.approval_type == AbApprovalType.SALES_EXECUTIVEWISE)
                {
                    #region For SalesExecutivewise Approval
                    // The list length is remembered to tell whether AddReportingToUser added
                    // anyone. If it did, those reporting-to users are returned; otherwise the
                    // default approver is returned when one is set.
                    int lstUsers_count = lstUsers.Count;
                    AddReportingToUser(apiData, AbMenuMaster.SALESMAN, voucher_info.salesman_id, lstUsers);
                    if (lstUsers.Count <= lstUsers_count)
                    {
                        if (ABConvert.ToGuid(approval_advancement.default_approver.id) != Guid.Empty)
                        {
                            lstUsers.Add(new UserNotificationInfo(approval_advancement.default_approver.id));
                            return lstUsers;
                        }
                    }
                    else
                    {
                        return lstUsers;
                    }

                    #endregion
                }
                else if (approval_advancement.approval_type == AbApprovalType.EMPLOYEEWISE)
                {
                    #region For Employeewise Approval
                    // Works like the salesman rule, but finds whom the employee reports to through
                    // the employee's latest posting.
                    int lstUsers_count = lstUsers.Count;
                    AddReportingToUser(apiData, AbMenuMaster.EMPLOYEE, voucher_info.employee_id, lstUsers);
                    if (lstUsers.Count <= lstUsers_count)
                    {
                        if (ABConvert.ToGuid(approval_advancement.default_approver.id) != Guid.Empty)
                        {
                            lstUsers.Add(new UserNotificationInfo(approval_advancement.default_approver.id));
                            return lstUsers;
                        }
                    }
                    else
                    {
                        return lstUsers;
                    }
                    #endregion
                }
            }
            else if (ApprovalConfiguration.approval_required_at == ABApprovalRequiredAt.AMOUNT)
            {
                #region For Amount

                // Reads the approvers of the level after current_level within the workflow band
                // that encloses the amount. It joins the level matrix, the user group detail, its
                // criteria record and that record's mappings. The level used here is
                // voucher_info.current_level + 1, not the level argument. One row comes back per
                // mapping, so the users, flags and all_* values are taken from row 0, while the
                // mapping rows of the whole table feed IsRuleApplicable.
                DataSet ds = FABDataService.GetMisc(apiData,
                    new Query("select m.user_group_id, user_group.user_id, user_group.alternate_user_id, user_group.criteria_id," +
                        " user_group.send_email, user_group.send_sms, user_group.send_whatsapp, " +
                        " crit.all_branch, crit.all_brand, crit.all_document_category, crit.all_item_category, crit.all_item_group, " +
                        " crit.all_party_category, crit.all_project, crit.all_salesman, crit.all_warehouse, " +
                        " crit_map.mapping_type, crit_map.mapping_id" +
                        " from auth_mst_workflow wf" +
                        " left outer join auth_mst_workflow_detail det on det.master_id = wf.id" +
                        " left outer join auth_mst_level_matrix m on m.master_id = det.level_matrix_id" +
                        " left outer join auth_mst_user_group_detail user_group on user_group.master_id = m.user_group_id" +
                        " left outer join auth_mst_criteria crit on crit.id = user_group.criteria_id" +
                        " left outer join auth_mst_criteria_mapping crit_map on crit_map.master_id = crit.id" +
                        " where wf.enterprise_id = '" + apiData.enterprise_id + "' and wf.company_id = '" + apiData.company_id + "' and wf.id = '"+ApprovalConfiguration.work_flow_id+"' " +
                        " and det.from_value <= " + voucher_info.amount + " and det.to_value >= " + voucher_info.amount + " and m.level = " + (voucher_info.current_level + 1) + " "
                        ,
                        " select m.user_group_id, user_group.user_id, user_group.alternate_user_id, user_group.criteria_id," +
                        " user_group.send_email, user_group.send_sms, user_group.send_whatsapp, " +
                        " crit.all_branch, crit.all_brand, crit.all_document_category, crit.all_item_category, crit.all_item_group, " +
                        " crit.all_party_category, crit.all_project, crit.all_salesman, crit.all_warehouse, " +
                        " crit_map.mapping_type, crit_map.mapping_id" +
                        " from (((((auth_mst_workflow wf" +
                        " left outer join auth_mst_workflow_detail det on det.master_id = wf.id)" +
                        " left outer join auth_mst_level_matrix m on m.master_id = det.level_matrix_id)" +
                        " left outer join auth_mst_user_group_detail user_group on user_group.master_id = m.user_group_id)" +
                        " left outer join auth_mst_criteria crit on crit.id = user_group.criteria_id)" +
                        " left outer join auth_mst_criteria_mapping crit_map on crit_map.master_id = crit.id)" +
                        " where wf.enterprise_id = '" + apiData.enterprise_id + "' and wf.company_id = '" + apiData.company_id + "' and wf.id = '"+ApprovalConfiguration.work_flow_id+"' " +
                        " and det.from_value <= " + voucher_info.amount + " and det.to_value >= " + voucher_info.amount + " and m.level = " + (voucher_info.current_level + 1) + " "
                        ),
                    DatabaseType.Online, out sqlError, true);

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    // Two fixed user group ids switch to reporting-line approvers: one uses the
                    // salesman's reporting-to user, the other the employee's. Any other group goes
                    // through the criteria check.
                    if (ABConvert.ToGuid(dr["user_group_id"]) == ABConvert.ToGuid("b694d0ca-dec6-11ef-a4c4-0050569823ac"))
                    {
                        AddReportingToUser(apiData, AbMenuMaster.SALESMAN, voucher_info.salesman_id, lstUsers);
                    }
                    else if (ABConvert.ToGuid(dr["user_group_id"]) == ABConvert.ToGuid("8afe25c0-dec6-11ef-a4c4-0050569823ac"))
                    {
                        AddReportingToUser(apiData, AbMenuMaster.EMPLOYEE, voucher_info.employee_id, lstUsers);
                    }
                    else
                    {
                        DateTime vdate = ABConvert.ToDateTimeFromString(voucher_info.vdate);
                        // The group's main user and alternate user are both added, with the
                        // group's channel flags, only when all nine dimensions pass
                        // IsRuleApplicable. One failing dimension leaves the list empty for this
                        // level.
                        if (IsRuleApplicable(ABConvert.ToInt32(dr["all_branch"]), ds, AbMenuMaster.BRANCH, voucher_info.location_id)
                           && IsRuleApplicable(ABConvert.ToInt32(dr["all_brand"]), ds, AbMenuMaster.BRAND, voucher_info.brand_id)
                           && IsRuleApplicable(ABConvert.ToInt32(dr["all_document_category"]), ds, AbMenuMaster.DOCUMENT_CATEGORY, voucher_info.document_category_id)
                           && IsRuleApplicable(ABConvert.ToInt32(dr["all_item_category"]), ds, AbMenuMaster.ITEM_CATEGORY, voucher_info.item_category_id)
                           && IsRuleApplicable(ABConvert.ToInt32(dr["all_item_group"]), ds, AbMenuMaster.ITEM_GROUP, voucher_info.item_group_id)
                           && IsRuleApplicable(ABConvert.ToInt32(dr["all_party_category"]), ds, AbMenuMaster.PARTY_CATEGORY, voucher_info.party_category_id)
                           && IsRuleApplicable(ABConvert.ToInt32(dr["all_project"]), ds, AbMenuMaster.PROJECT, voucher_info.project_id)
                           && IsRuleApplicable(ABConvert.ToInt32(dr["all_salesman"]), ds, AbMenuMaster.SALESMAN, voucher_info.salesman_id)
                           && IsRuleApplicable(ABConvert.ToInt32(dr["all_warehouse"]), ds, AbMenuMaster.WAREHOUSE, voucher_info.warehouse_id))
                        {
                            if (ABConvert.ToGuid(dr["user_id"]) != Guid.Empty)
                            {
                                lstUsers.Add(new UserNotificationInfo(ABConvert.ToString(dr["user_id"]), 
                                    ABConvert.ToInt32(dr["send_email"]) == 1, 
                                    ABConvert.ToInt32(dr["send_sms"]) == 1, 
                                    ABConvert.ToInt32(dr["send_whatsapp"]) == 1));
                            }
                            if (ABConvert.ToGuid(dr["alternate_user_id"]) != Guid.Empty)
                            {
                                lstUsers.Add(new UserNotificationInfo(ABConvert.ToString(dr["alternate_user_id"]), 
                                    ABConvert.ToInt32(dr["send_email"]) == 1,
                                    ABConvert.ToInt32(dr["send_sms"]) == 1,
                                    ABConvert.ToInt32(dr["send_whatsapp"]) == 1));
                            }
                        }
                    }
                    // With a valid data set the list is returned even when empty, so amount-based
                    // approval has no default approver fallback.
                    return lstUsers;
                }


                #endregion
            }

            #endregion

            // This return is reached for configurations that are neither level-based nor AMOUNT,
            // for an AMOUNT lookup without valid data, and for level rules that found no one.
            return new List<UserNotificationInfo>();
        }

        /// <summary>
        /// Appends the user account of whoever the given salesman or employee reports to, matched
        /// by phone number within the enterprise. An empty id adds nothing, and only SALESMAN and
        /// EMPLOYEE build a query. Every returned row with a non-empty user id is added; for a
        /// salesman, several users sharing the phone number would all become approvers.
        /// </summary>
        private static void AddReportingToUser(APIExtendedData apiData, AbMenuMaster master_type,
            string id, List<UserNotificationInfo> lstUsers)
        {
            if (ABConvert.ToGuid(id) == Guid.Empty)
            {
                return;
            }
            string sqlQuery = "";
            string sqlError = "";
            if (master_type == AbMenuMaster.SALESMAN)
            {
                    sqlQuery = " select u.id as user_id " +
                        " from mst_sales_executive s " +
                        " left outer join mst_sales_executive r on r.id = s.reporting_to_id" +
                        " left outer join ent_user u on (u.phone_no = r.phone and u.enterprise_id = s.enterprise_id) " +

                        " where s.enterprise_id = '" + apiData.enterprise_id + "' and s.company_id = '" + apiData.company_id + "' " +
                        "and s.id = '" + ABConvert.ToGuid(id) + "'";
            }

            else if (master_type == AbMenuMaster.EMPLOYEE)
            {
                // For employees, the most recent posting by effective_from is taken (limit 1), and
                // the reporting employee's current_phone is matched against ent_user.phone_no.
                sqlQuery = " select u.id as user_id " +
                        " from mst_employee_posting e " +
                        " left outer join mst_employee r on r.id = e.reporting_to_id" +
                        " left outer join ent_user u on (u.phone_no = r.current_phone and u.enterprise_id = e.enterprise_id) " +
                        " where e.enterprise_id = '" + apiData.enterprise_id + "' and e.company_id = '" + apiData.company_id + "' " +
                        "and e.emp_id = '" + ABConvert.ToGuid(id) + "' order by e.effective_from desc " +
                        " limit 1";
            }

            DataSet ds = FABDataService.GetMisc(apiData,
                    sqlQuery,
                    DatabaseType.Online, out sqlError, true);
            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (ABConvert.ToGuid(dr["user_id"]) != Guid.Empty)
                    {
                        lstUsers.Add(new UserNotificationInfo(ABConvert.ToString(dr["user_id"])));
                    }
                }
            }
        }

        /// <summary>
        /// Applies the approver overrides active on the voucher date. Each listed user who appears
        /// as an approver_id is replaced by the assigned_to_id of the first matching row. The same
        /// objects are changed and returned in a new list, in the same order. A null or empty list,
        /// or no active overrides, returns the input as is. Replacement is a single step: if A maps
        /// to B and B to C, A ends as B.
        /// </summary>
        private static List<UserNotificationInfo> GetOverrideUser(APIExtendedData apiData, string vdate, List<UserNotificationInfo> lstUser)
        {
            if (lstUser == null || lstUser.Count <= 0)
            {
                return lstUser;
            }
            string sqlError = "";
            // The voucher date is inserted into the query as quoted yyyy-MM-dd literals for both
            // bounds.
            DateTime vdate_dt = ABConvert.ToDateTimeFromString(vdate);
            DataSet ds = FABDataService.GetMisc(apiData,
                "select approver_id, assigned_to_id " +
                " from auth_mst_override " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' " +
                " and from_date <= '" + vdate_dt.ToString("yyyy-MM-dd") + "' and to_date >= '" + vdate_dt.ToString("yyyy-MM-dd") + "' "

                , DatabaseType.Online, out sqlError, true);

            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return lstUser;
            }

            List<UserNotificationInfo> lstReturn = new List<UserNotificationInfo>();
            foreach (UserNotificationInfo voucher_info in lstUser)
            {
                DataRow[] drRow = ds.Tables[0].Select("approver_id = '" + voucher_info.user_id + "'");
                if (drRow != null && drRow.Length > 0)
                {
                    voucher_info.user_id = ABConvert.ToString(drRow[0]["assigned_to_id"]);
                }
                lstReturn.Add(voucher_info);
            }
            return lstReturn;
        }

        /// <summary>
        /// Decides whether a criteria record allows the voucher's value for one dimension. It
        /// allows the value when the dimension is flagged all, when the voucher has no value for
        /// it, or when the criteria has no mapping rows of that type. Otherwise the value must be
        /// among that type's mapping_id values. With branch mappings {B1, B2}, a voucher at B2
        /// passes, one at B3 fails, and one with no location passes.
        /// </summary>
        private static bool IsRuleApplicable(int is_all, DataSet ds, AbMenuMaster mapping_type, string MappingID)
        {
            if (is_all == 1)
            {
                return true;
            }
            if (ABConvert.ToGuid(MappingID) == Guid.Empty)
            {
                return true;
            }
            DataRow[] drRows = ds.Tables[0].Select("mapping_type = " + mapping_type.GetHashCode());
            if (drRows == null || drRows.Length == 0)
            {
                return true;
            }
            drRows = ds.Tables[0].Select("mapping_type = " + mapping_type.GetHashCode() + " and mapping_id = '" + MappingID + "'");
            if (drRows != null && drRows.Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Queues the status write on the voucher's or master's own table, named by GetTableName
        /// for vtype; an empty name queues nothing. The table name is put into the statement
        /// through a ReplaceInQuery parameter. Types under master approval use the master sub-type;
        /// all others use the voucher sub-type, and invoices also get an invoice-specific status
        /// update.
        /// </summary>
        private static void UpdateStatusInMainTable(APIExtendedData apiData, AbMenuMaster vtype, string vid, AbApprovalStatus status,
            List<SetDataInfo> lstSetData)
        {
            string main_table_name = FABUtilityService.GetTableName(vtype);
            if (!string.IsNullOrWhiteSpace(main_table_name))
            {
                if (ABConvertBusiness.MasterApprovalConfigApplicable(vtype))
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateApprovalStatusInMainTableMaster,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, vid),
                    new QueryParamML(ParamTypeML.Int, status.GetHashCode()),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, main_table_name)
                    ));
                }
                else
                {
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateApprovalStatusInMainTable,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, vid),
                    new QueryParamML(ParamTypeML.Int, status.GetHashCode()),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, main_table_name)
                    ));

                    if(vtype == AbMenuMaster.INVOICE)
                    {
                        lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateApprovalStatusInInvoice,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                            new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                            new QueryParamML(ParamTypeML.Guid, vid),
                            new QueryParamML(ParamTypeML.Int, status.GetHashCode())
                        ));
                    }
                }
            }
        }

        #endregion
    }
}
