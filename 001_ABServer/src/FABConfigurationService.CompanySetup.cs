/*
 * Loads a company's configuration from the online database and returns it as JSON inside
 * ABServiceRetObject results. Display_CompanyFinanceSetup and Display_CompanyBasicSetup each query
 * by company_id and copy the columns of the first row onto a typed object. Display_CompanySetup
 * calls these and eight other section loaders in turn, deserializes each successful section back
 * into one combined object, and collects failure messages instead of stopping.
 * Display_ApprovalAdvancement reads the approval settings for one menu and level.
 * DisplayUserMenuRights combines the menu list allowed by company setup, license and permissions
 * with the stored right rows for each menu. Every method except Display_CompanySetup catches
 * exceptions, logs them and returns Failure with the method name as a prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ABGeneral;
using MySql.Data.MySqlClient;
using System.Data;
using System.Reflection;
using System.Net.Http;

namespace ABServer
{
    internal static partial class FABConfigurationService
    {
        /// <summary>
        /// Builds the finance setup from three queries: the main setup row, the default
        /// ledger-group rows and the depreciation rows, plus the default ledger from
        /// GetDefaultLedger. A non-blank error string from any query returns Failure at once, so a
        /// partly filled object is never serialized. A null company_id is rejected before any query
        /// runs, but an empty string is passed through to the query.
        /// </summary>
        internal static ABServiceRetObject Display_CompanyFinanceSetup(APIExtendedData apiData, string company_id)
        {
            // Starts as Failure and changes only on the final ReturnOK path; it is also passed to
            // GetCustomField below.
            ABServiceRetObject oRec = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.ObjectDataValidationFail, "Invalid Input: company_id");
            }
            try
            {
                string strErr = string.Empty;
                // A non-blank strErr marks a failed query, and the dataset is not used in that
                // case.
                DataSet dsTemp = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetFinanceSetup, out strErr,
                                                    new QueryParamML(ParamTypeML.Guid, company_id));

                if (!string.IsNullOrWhiteSpace(strErr)) return new ABServiceRetObject(APIReturnCode.Failure, strErr);

                AbIFinanceSetup oData = new AbIFinanceSetup();

                // With no setup row, the enum and flag fields keep the values a new
                // AbIFinanceSetup holds and ledger_document_attribute is not loaded, but the
                // ledger, group and depreciation sections are still read.
                if (!ABConvert.IsEmptyDataSet(dsTemp))
                {
                    // Only the first row is read; any further rows are ignored.
                    DataRow dr = dsTemp.Tables[0].Rows[0];
                    // The stored integer is cast straight to the enum, so a number with no
                    // matching member gives an unnamed enum value instead of an exception.
                    oData.budget_exceed_control = (ABBudgetExceedControl)ABConvert.ToInt32(dr["budger_exceed_control"]);
                    oData.budget_action = (ABBudgetActionType)ABConvert.ToInt32(dr["budger_action"]);
                    oData.bank_reconciallation_option = (ABBankReconciallationOption)ABConvert.ToInt32(dr["bank_reconciallation_option"]);
                    oData.zoom_level_from_fin_statement = (ABZoomLevelFromFinStatement)ABConvert.ToInt32(dr["zoom_level_from_fin_statement"]);
                    oData.manage_outstanding_at = (ABManageOutstandingAt)ABConvert.ToInt32(dr["manage_outstanding_at"]);
                    oData.contract_revenue_recognition = (ABContractRevenueRecognition)ABConvert.ToInt32(dr["contract_revenue_recognition"]);
                    oData.cash_bank_receipt_payment = (ABCashBankReceiptPaymentOption)ABConvert.ToInt32(dr["cash_bank_receipt_payment"]);
                    oData.tds_applicable = ABConvert.ToBool(dr["tds_applicable"]);
                    oData.document_classification = ABConvert.ToBool(dr["document_classification"]);
                    oData.allow_negative_cash = ABConvert.ToBool(dr["allow_negative_cash"]);
                    oData.on_behalf_branch = ABConvert.ToBool(dr["on_behalf_branch"]);
                    oData.ledger_document_attribute = GetCustomField(apiData, oRec, company_id, ABCustomFieldsType.LedgerDocument);
                }
                // A separate result object lets GetDefaultLedger report an error without touching
                // oRec; any code other than OK ends the method with that result.
                ABServiceRetObject ledgerRet = new ABServiceRetObject(APIReturnCode.OK, "");
                oData.default_ledger = GetDefaultLedger(apiData, ledgerRet, company_id);
                if (ledgerRet.ReturnCode != APIReturnCode.OK) return ledgerRet;
                // Each row assigns one of four slots in default_project_expense_group by its type.
                // A row whose type matches none of the four is skipped, and a later row with the
                // same type overwrites an earlier one.
                dsTemp = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetFinanceSetup_DefaultLedgerGroup, out strErr,
                                                   new QueryParamML(ParamTypeML.Guid, company_id));
                if (!string.IsNullOrWhiteSpace(strErr)) return new ABServiceRetObject(APIReturnCode.Failure, strErr);
                if (!ABConvert.IsEmptyDataSet(dsTemp))
                {
                    foreach (DataRow dr in dsTemp.Tables[0].Rows)
                    {
                        // The stored integer type is compared with the enum member's GetHashCode
                        // value.
                        if (ABConvert.ToInt32(dr["type"]) == ABDefaultLedgerGroup.CostOfMaterials.GetHashCode())
                        {
                            oData.default_project_expense_group.cost_of_material.SetValue(dr["gl_group_id"], dr["gl_group_name"]);
                        }
                        else if (ABConvert.ToInt32(dr["type"]) == ABDefaultLedgerGroup.CostOfServices.GetHashCode())
                        {
                            oData.default_project_expense_group.cost_of_service.SetValue(dr["gl_group_id"], dr["gl_group_name"]);
                        }
                        else if (ABConvert.ToInt32(dr["type"]) == ABDefaultLedgerGroup.CostOfManpower.GetHashCode())
                        {
                            oData.default_project_expense_group.cost_of_manpower.SetValue(dr["gl_group_id"], dr["gl_group_name"]);
                        }
                        else if (ABConvert.ToInt32(dr["type"]) == ABDefaultLedgerGroup.CostOfOtherCost.GetHashCode())
                        {
                            oData.default_project_expense_group.other_cost.SetValue(dr["gl_group_id"], dr["gl_group_name"]);
                        }
                    }
                }

                // Set to a new list before the query, so the JSON always carries a list, which is
                // empty when no depreciation rows come back.
                oData.depericiation_detail = new List<AbIFinanceSetup_DepericiationDetail>();
                dsTemp = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetFinanceSetup_Depericiation, out strErr,
                                                    new QueryParamML(ParamTypeML.Guid, company_id));
                if (!string.IsNullOrWhiteSpace(strErr)) return new ABServiceRetObject(APIReturnCode.Failure, strErr);
                if (AbValidateData.IsNotValidDataSet(dsTemp) == false)
                {
                    foreach (DataRow dr in dsTemp.Tables[0].Rows)
                    {
                        // Each row becomes one entry, in row order, with its ledger id and name
                        // and four rates read as doubles.
                        AbIFinanceSetup_DepericiationDetail oData1 = new AbIFinanceSetup_DepericiationDetail();
                        oData1.GL.SetValue(
                            ABConvert.ToString(dr["gl_id"]),
                            ABConvert.ToString(dr["gl_name"])
                            );
                        oData1.ITRate_SLM = ABConvert.ToDouble(dr["it_rate_slm"]);
                        oData1.CompanyRate_SLM = ABConvert.ToDouble(dr["company_rate_slm"]);
                        oData1.ITRate_WD = ABConvert.ToDouble(dr["it_rate_wd"]);
                        oData1.CompanyRate_WD = ABConvert.ToDouble(dr["company_rate_wd"]);
                        oData.depericiation_detail.Add(oData1);
                    }
                }
                // Serialization happens only after every query above has succeeded.
                oRec.JsonDataTable = ABConvert.ClassToJson(oData);
                return oRec.ReturnOK();
            }
            catch (Exception ex)
            {
                // The caller receives the method name and the exception message on separate lines,
                // with no stack trace.
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failure, "API: Display_CompanyFinanceSetup" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the full company setup by calling ten section loaders in a fixed order. A section
        /// whose loader succeeds is deserialized from that loader's JSON. A section whose loader
        /// fails keeps the value a new ABICompanySetup holds, and the loader's message is appended.
        /// The method always returns Success, so callers must read Message to learn which sections
        /// failed. There is no try/catch here, so an exception from deserialization,
        /// DisplayCustomReport or ReplaceCaption reaches the caller.
        /// </summary>
        internal static ABServiceRetObject Display_CompanySetup(APIExtendedData apiData, string company_id)
        {
            ABServiceRetObject oRec = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            ABICompanySetup oData = new ABICompanySetup();
            string message = "";
            // oRec is replaced by each loader's result in turn, and the last one is reused as the
            // returned object, with its JsonDataTable overwritten at the end.
            oRec = Display_CompanyBasicSetup(apiData, company_id);
            if (oRec.ReturnCode == APIReturnCode.Success)
            {
                oData.Basic = ABConvert.JsonToClass(typeof(AbICompanyBasicInformation), oRec.JsonDataTable) as AbICompanyBasicInformation;
            }
            else { message += oRec.Message; }

            oRec = Display_CompanyFinanceSetup(apiData, company_id);
            if (oRec.ReturnCode == APIReturnCode.Success)
            {
                oData.FinanceSetup = ABConvert.JsonToClass(typeof(AbIFinanceSetup), oRec.JsonDataTable) as AbIFinanceSetup;
            }
            else { message += oRec.Message; }

            oRec = Display_CompanyGeneralSetup(apiData, company_id);
            if (oRec.ReturnCode == APIReturnCode.Success)
            {
                oData.GeneralSetup = ABConvert.JsonToClass(typeof(AbICompanyGeneralSetup), oRec.JsonDataTable) as AbICompanyGeneralSetup;
            }
            else { message += oRec.Message; }

            oRec = Display_CompanyInventorySetup(apiData, company_id);
            if (oRec.ReturnCode == APIReturnCode.Success)
            {
                oData.InventorySetup = ABConvert.JsonToClass(typeof(AbIInventorySetup), oRec.JsonDataTable) as AbIInventorySetup;
            }
            else { message += oRec.Message; }

            oRec = Display_CompanyPurchaseSetup(apiData, company_id);
            if (oRec.ReturnCode == APIReturnCode.Success)
            {
                oData.PurchaseSetup = ABConvert.JsonToClass(typeof(AbIPurchaseSetup), oRec.JsonDataTable) as AbIPurchaseSetup;
            }
            else { message += oRec.Message; }

            oRec = Display_CompanySalesSetup(apiData, company_id);
            if (oRec.ReturnCode == APIReturnCode.Success)
            {
                oData.SalesSetup = ABConvert.JsonToClass(typeof(AbISalesSetup), oRec.JsonDataTable) as AbISalesSetup;
            }
            else { message += oRec.Message; }

            oRec = Display_HROtherSetup(apiData, company_id);
            // Unlike the other sections, the HR other setup also needs non-null JSON; a Success
            // with null JSON goes to the else branch and appends that result's message.
            if (oRec.ReturnCode == APIReturnCode.Success && oRec.JsonDataTable != null)
            {
                oData.HRPayrollOthers = ABConvert.JsonToClass(typeof(AbIHRPayrollOthers), oRec.JsonDataTable) as AbIHRPayrollOthers;
            }
            else { message += oRec.Message; }

            oRec = Display_HROvertimeSetup(apiData, company_id);
            if (oRec.ReturnCode == APIReturnCode.Success)
            {
                oData.HRPayrollOvertime = ABConvert.JsonToClass(typeof(AbIHRPayrollOvertime), oRec.JsonDataTable) as AbIHRPayrollOvertime;
            }
            else { message += oRec.Message; }

            oRec = Display_HRSalarySetup(apiData, company_id);
            if (oRec.ReturnCode == APIReturnCode.Success)
            {
                // The salary setup is a list, so it is deserialized as List<AbIHRPayrollSalary>
                // and not as a single object.
                oData.HRPayrollSalary = ABConvert.JsonToClass(typeof(List<AbIHRPayrollSalary>), oRec.JsonDataTable) as List<AbIHRPayrollSalary>;
            }
            else { message += oRec.Message; }

            // The statutory setup is read as of the current server time, formatted by
            // ABConvert.ToDateTimeString.
            oRec = Display_HRStatutorySetup(apiData, company_id, ABConvert.ToDateTimeString(DateTime.Now));
            if (oRec.ReturnCode == APIReturnCode.Success)
            {
                oData.HRPayrollStatutory = ABConvert.JsonToClass(typeof(AbIHRPayrollStatutory), oRec.JsonDataTable) as AbIHRPayrollStatutory;
            }
            else { message += oRec.Message; }

            // Each value of AbMenuMaster is added once, so the menu list covers the
            // whole enum, not just the user's rights.
            oData.last_used_time = DateTime.Now;
            oData.lstMenuObjectInfo = new List<ABMenuOjectInfo>();

            // Enum.GetValues returns one entry for each name, so names that share a numeric value
            // would repeat without Distinct.
            foreach (AbMenuMaster item in Enum.GetValues(typeof(AbMenuMaster)).Cast<AbMenuMaster>().Distinct())
            {
                oData.lstMenuObjectInfo.Add(item.ToMenuString());
            }

            // ReplaceCaption runs before serialization, so the caption changes it makes from the
            // custom report list are carried in the returned JSON.
            List<ABCustomReportInfo> lstCReport = FABReportService.DisplayCustomReport(apiData, 0);
            oData.ReplaceCaption(lstCReport);
            oRec.JsonDataTable = ABConvert.ClassToJson(oData);

            // message joins the failed sections' messages with no separator and is empty when all
            // sections succeed; the return code is set to Success either way.
            oRec.Message = message;
            oRec.ReturnCode = APIReturnCode.Success;
            return oRec;
        }

        /// <summary>
        /// Reads the approval settings for one menu type and level, filtered by the enterprise and
        /// company in apiData. The header fields come from the first row, and every row also adds
        /// one location entry, so each row is expected to repeat the header beside its location
        /// user.
        /// </summary>
        internal static ABServiceRetObject Display_ApprovalAdvancement(APIExtendedData apiData, AbMenuMaster vtype, int level)
        {
            ABServiceRetObject oRec = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            ABApprovalAdvancement oData = new ABApprovalAdvancement();
            try
            {
                string strErr = string.Empty;
                DataSet dsTemp = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_ApprovalAdvancement, out strErr,
                                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                    new QueryParamML(ParamTypeML.Int, vtype.GetHashCode())
                                                    , new QueryParamML(ParamTypeML.Int, level));

                if (!string.IsNullOrWhiteSpace(strErr)) return new ABServiceRetObject(APIReturnCode.Failure, strErr);
                // With no rows, an empty ABApprovalAdvancement is returned as OK, and vtype and
                // level are not filled in.
                if (ABConvert.IsEmptyDataSet(dsTemp))
                {
                    oRec.JsonDataTable = ABConvert.ClassToJson(oData);
                    return oRec.ReturnOK();
                }

                // approval_type and the default approver are taken from the first row only.
                DataRow dr = dsTemp.Tables[0].Rows[0];

                oData.vtype = vtype;
                oData.level = level;
                oData.approval_type = (AbApprovalType)ABConvert.ToInt32(dr["approval_type"]);
                // Only the default approver's id is set here; its name is not read.
                oData.default_approver.id = ABConvert.ToString(dr["default_approver_id"]);

                oData.locationwise_users = new List<ABApprovalAdvancementLocationInfo>();
                // Every row, including the first, adds one location entry in query order;
                // duplicate location ids are kept as they are.
                foreach (DataRow dr1 in dsTemp.Tables[0].Rows)
                {
                    ABApprovalAdvancementLocationInfo oData1 = new ABApprovalAdvancementLocationInfo();
                    oData1.location_id = ABConvert.ToString(dr1["location_id"]);
                    oData1.user.id = ABConvert.ToString(dr1["location_user_id"]);
                    oData1.user.name = ABConvert.ToString(dr1["location_user_name"]);
                    oData.locationwise_users.Add(oData1);
                }

                oRec.JsonDataTable = ABConvert.ClassToJson(oData);
                return oRec.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failure, "API: Display_ApprovalAdvancement" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the company row by company_id and copies its columns into
        /// AbICompanyBasicInformation. It then adds company_fl_names from FABDataService.GetFLNames
        /// and looks up the enterprise's db_name in the static database.
        /// </summary>
        internal static ABServiceRetObject Display_CompanyBasicSetup(APIExtendedData apiData, string company_id)
        {
            ABServiceRetObject oRec = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            if (company_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.ObjectDataValidationFail, "Invalid Input : company_id");
            }
            try
            {
                string strErr = string.Empty;
                DataSet dsTemp = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetCompanyInfo, out strErr,
                                                    new QueryParamML(ParamTypeML.Guid, company_id));

                if (!string.IsNullOrWhiteSpace(strErr)) return new ABServiceRetObject(APIReturnCode.Failure, strErr);
                // A missing company is not treated as an error: the method returns Success with
                // the message CompanyInformationNotExist and no JSON.
                if (ABConvert.IsEmptyDataSet(dsTemp))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "CompanyInformationNotExist");
                }

                AbICompanyBasicInformation oData = new AbICompanyBasicInformation();
                DataRow dr = dsTemp.Tables[0].Rows[0];

                oData.company_name = ABConvert.ToString(dr["company_name"]);
                oData.short_name = ABConvert.ToString(dr["short_name"]);
                oData.code = ABConvert.ToString(dr["code"]);

                oData.address = new ABAddressInfo();
                oData.address.address = ABConvert.ToString(dr["address"]);
                oData.address.city = ABConvert.ToString(dr["city"]);
                oData.address.city_name = ABConvert.ToString(dr["city_name"]);
                oData.address.state = ABConvert.ToString(dr["state"]);
                oData.address.state_name = ABConvert.ToString(dr["state_name"]);
                oData.address.country = ABConvert.ToString(dr["country"]);
                oData.address.pin = ABConvert.ToString(dr["pin"]);
                oData.address.email = ABConvert.ToString(dr["email"]);
                oData.address.phone = ABConvert.ToString(dr["phone"]);
                oData.address.longitude = ABConvert.ToString(dr["longitude"]);
                oData.address.latitude = ABConvert.ToString(dr["latitude"]);

                oData.vat_gst_no = ABConvert.ToString(dr["vat_gst_no"]);
                oData.cin = ABConvert.ToString(dr["cin"]);
                // business_type stays a plain integer, unlike the status fields below, which are
                // cast to enums.
                oData.business_type = ABConvert.ToInt32(dr["business_type"]);

                oData.vat_gst_status = (AbVATGSTStatus)ABConvert.ToInt32(dr["vat_gst_status"]);
                oData.service_goods_type = (AbServiceGoodsType)ABConvert.ToInt32(dr["service_goods_type"]);

                oData.print_name = ABConvert.ToString(dr["print_name"]);
                oData.website = ABConvert.ToString(dr["website"]);

                oData.facebook = ABConvert.ToString(dr["facebook"]);
                oData.skype = ABConvert.ToString(dr["skype"]);
                oData.twitter = ABConvert.ToString(dr["twitter"]);
                oData.linkedin = ABConvert.ToString(dr["linkedin"]);

                oData.print_address = ABConvert.ToString(dr["print_address"]);
                oData.market_place_url = ABConvert.ToString(dr["market_place_url"]);
                oData.pan = ABConvert.ToString(dr["pan"]);

                oData.rate_of_tax = ABConvert.ToDouble(dr["rate_of_tax"]);
                oData.tan = ABConvert.ToString(dr["tan"]);
                oData.establishment_code = ABConvert.ToString(dr["establishment_code"]);

                oData.esi_no = ABConvert.ToString(dr["esi_no"]);
                oData.pf_no = ABConvert.ToString(dr["pf_no"]);
                oData.tds_person = ABConvert.ToString(dr["tds_person"]);

                oData.custom_license_no = ABConvert.ToString(dr["custom_license_no"]);
                oData.eway_user_name = ABConvert.ToString(dr["eway_user_name"]);
                oData.eway_password = ABConvert.ToString(dr["eway_password"]);

                oData.gstn_user_name = ABConvert.ToString(dr["gstn_user_name"]);
                oData.drug_license_no = ABConvert.ToString(dr["drug_license_no"]);

                oData.other_license_caption1 = ABConvert.ToString(dr["other_license_caption1"]);
                oData.other_license_caption2 = ABConvert.ToString(dr["other_license_caption2"]);

                oData.other_license_value1 = ABConvert.ToString(dr["other_license_value1"]);
                oData.other_license_value2 = ABConvert.ToString(dr["other_license_value2"]);
                // These flags are stored as integers and are true only when the value is exactly
                // 1; 0 or any other number gives false.
                oData.turnover_lessthan_5cr = ABConvert.ToInt32(dr["turnover_lessthan_5cr"]) == 1;
                oData.generate_einv_for_approved_voucher_only = ABConvert.ToInt32(dr["generate_einv_for_approved_voucher_only"]) == 1;
                oData.gstn_password = ABConvert.ToString(dr["gstn_password"]);

                oData.company_fl_names = FABDataService.GetFLNames(apiData, oRec, apiData.enterprise_id, company_id, company_id);

                // The enterprise_id from the company row is escaped with MySqlHelper.EscapeString
                // before it is joined into this text query. If the lookup gives no valid dataset,
                // online_db_name is left unset and the method still returns OK.
                dsTemp = FABDataService.GetMisc(null, "select db_name  from ent_enterprise  " +
                    "where id = '" + MySqlHelper.EscapeString(ABConvert.ToString(dr["enterprise_id"])) + "'", DatabaseType.Static, out strErr, true);
                if (AbValidateData.IsNotValidDataSet(dsTemp) == false)
                {
                    // dr is reused here and points at the enterprise row from now on.
                    dr = dsTemp.Tables[0].Rows[0];
                    oData.online_db_name = ABConvert.ToString(dr["db_name"]);
                }
                oRec.JsonDataTable = ABConvert.ClassToJson(oData);
                return oRec.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failure, "API: Display_CompanyBasicSetup" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns one AbUserMenuRightDetail for each menu that AbConvertBusiness.GetObjectList
        /// allows and that has one of five workflow types. Each detail's flags are filled from the
        /// stored right rows for the given id. right_based_on decides whether user_id is matched
        /// against the user_id or the user_role_id column, and whether the user's permissions are
        /// loaded.
        /// </summary>
        internal static ABServiceRetObject DisplayUserMenuRights(APIExtendedData apiData, AbUserDataRightBasedOn right_based_on, string user_id)
        {
            ABServiceRetObject oRec = new ABServiceRetObject(APIReturnCode.Failure, "Error");
            if (user_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.ObjectDataValidationFail, "Invalid Input : user_id");
            }
            try
            {
                string strErr = string.Empty;
                string condQUsers = "";
                // Users compares against the user_id column; any other right_based_on value
                // compares against user_role_id.
                string keyname = right_based_on == AbUserDataRightBasedOn.Users ? "user_id" : "user_role_id";
                // The condition is joined into the query through ReplaceInQuery, so it is written
                // in each database mode's own syntax and its value is escaped here.
                if (offlineparameters.isMDBDataModeforService())
                {
                    // Single quotes in user_id are doubled so the literal stays intact; for
                    // example O'Neil becomes 'O''Neil'.
                    condQUsers = " and (" + keyname + " & '') = '" + user_id.Replace("'", "''") + "'";
                }
                else
                {
                    // ifnull replaces a null key column with Guid.Empty before the comparison, and
                    // user_id is escaped with MySqlHelper.EscapeString.
                    condQUsers = " and ifnull(" + keyname + ", '" + Guid.Empty + "') = '" + MySqlHelper.EscapeString(user_id) + "'";
                }

                DataSet dsTemp = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayUserMenuRights, out strErr,
                                                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                    new QueryParamML(ParamTypeML.ReplaceInQuery, condQUsers));
                if (!string.IsNullOrWhiteSpace(strErr)) return new ABServiceRetObject(APIReturnCode.Failure, strErr);

                List<AbUserMenuRightDetail> lstUserRights = new List<AbUserMenuRightDetail>();

                // The company setups come from ServerStatic for apiData's company, not from the
                // Display_ methods in this file, and they drive the menu filtering in
                // GetObjectList.
                var _compGeneral = ServerStatic.GetCompanyGeneralSetup(apiData);
                var _compInv = ServerStatic.GetCompanyInventorySetup(apiData);
                var _compFinance = ServerStatic.GetCompanyFinanceSetup(apiData);
                var _compHR = ServerStatic.GetHRPayrollOthersSetup(apiData);
                var _compBasic = ServerStatic.GetCompanyBasicSetup(apiData);
                // All four country flags come from the basic setup's address country.
                bool isMiddleEast = _compBasic.address.country.IsMiddleEastCase();
                bool isNepal = FABDataService.IsNepalCase(_compBasic.address.country);
                bool isGhana = FABDataService.IsGhanaCase(_compBasic.address.country);
                bool isNigeria = FABDataService.IsNigeriaCase(_compBasic.address.country);

                ABLicenseMode licenseMode = offlineparameters.GetLicenseMode();

                AbIUserPermission userPerm = null;
                // For user-based rights, the permissions are loaded for apiData.company_id, and
                // oRec becomes that call's result and is reused as this method's return object;
                // its return code is not checked before the JSON is deserialized. Role-based
                // rights use a new, empty AbIUserPermission.
                if (right_based_on == AbUserDataRightBasedOn.Users)
                {
                    oRec = Display_UserPermission(apiData, user_id, apiData.company_id);
                    userPerm = ABConvert.JsonToClass(typeof(AbIUserPermission), oRec.JsonDataTable) as AbIUserPermission;
                }
                else
                {
                    userPerm = new AbIUserPermission();
                }

                Dictionary<AbMenuMaster, string> overriden_menu_caption = new Dictionary<AbMenuMaster, string>();
                List<AbMenuMaster> lstRights = AbConvertBusiness.GetObjectList(apiData.product_type, _compGeneral, _compInv,
                                                                        _compFinance, _compHR, isMiddleEast, isNepal, isGhana, isNigeria, licenseMode, userPerm, right_based_on,
                                                                        FABReportService.DisplayCustomReport(apiData, 0), overriden_menu_caption, apiData.enterprise_id, _compBasic.address.country, apiData.is_super_admin);
                // Menus are handled in the order GetObjectList returns them, and the output list
                // keeps that order.
                foreach (AbMenuMaster item in lstRights)
                {
                    // The workflow type is derived from the menu's numeric value obtained through
                    // GetHashCode.
                    AbMenuWorkFlowType menuType = ABConvertBusiness.ToWorkFlowType(item.GetHashCode());
                    if (menuType == AbMenuWorkFlowType.Master
                        || menuType == AbMenuWorkFlowType.Transaction || menuType == AbMenuWorkFlowType.Report
                        || menuType == AbMenuWorkFlowType.Page || menuType == AbMenuWorkFlowType.Widget)
                    {
                        // AA7300 is always left out, even when its workflow type passes the filter
                        // above.
                        if (item != AbMenuMaster.AA7300)
                        {
                            AbUserMenuRightDetail oDetail = new AbUserMenuRightDetail();
                            oDetail.menu_id = item;
                            oDetail.menu_name = item.ToMenuString().full_name;
                            oDetail.menu_type = menuType;
                            oDetail.group_name = item.ToModuleType().ToString();

                            // Widgets are grouped under Configuration whatever module they map to.
                            if (menuType == AbMenuWorkFlowType.Widget)
                            {
                                oDetail.group_name = "Configuration";
                            }

                            // With no right rows at all, every menu that passes the filter is
                            // still added, with its flags at the values a new
                            // AbUserMenuRightDetail holds.
                            if (!ABConvert.IsEmptyDataSet(dsTemp))
                            {
                                // DataTable.Select scans the whole table once per menu and keeps
                                // the rows whose menu_id equals this menu's numeric value.
                                DataRow[] drs = dsTemp.Tables[0].Select("menu_id = " + item.GetHashCode());

                                if (drs != null && drs.Length > 0)
                                {
                                    foreach (DataRow dr in drs)
                                    {
                                        // Each row sets one flag, which is true only when allowed
                                        // is exactly 1. If two rows have the same right_type, the
                                        // last one in Select order wins, and right types not
                                        // listed here go to default and are ignored.
                                        switch ((ABRightTypeMaster)ABConvert.ToInt32(dr["right_type"]))
                                        {
                                            case ABRightTypeMaster.MenuAvailable: oDetail.MenuAvailable = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.AdministrativeRight: oDetail.AdminAllowed = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;

                                            case ABRightTypeMaster.NEW_MASTER: oDetail.MasterNew = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.MODIFY_MASTER: oDetail.MasterModify = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.DELETE_MASTER: oDetail.MasterDelete = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.PRINT_MASTER: oDetail.MasterPrint = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.EXPORT_MASTER: oDetail.MasterExport = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;

                                            case ABRightTypeMaster.NEW_TRANSACTION: oDetail.TransactionNew = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.MODIFY_TRANSACTION: oDetail.TransactionModify = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.DELETE_TRANSACTION: oDetail.TransactionDelete = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.PRINT_TRANSACTION: oDetail.TransactionPrint = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.EXPORT_TRANSACTION: oDetail.TransactionExport = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.SCHEDULE_TRANSACTION: oDetail.TransactionSchedule = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.BULK_DELETE_TRANSACTION: oDetail.TransactionBulkDelete = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;

                                            case ABRightTypeMaster.PRINT_REPORT: oDetail.ReportPrint = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.EXPORT_REPORT: oDetail.ReportExport = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;
                                            case ABRightTypeMaster.SCHEDULE_REPORT: oDetail.ReportSchedule = ABConvert.ToInt32(dr["allowed"]) == 1;
                                                break;

                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                            // Added for every menu that passed the filters, whether or not any
                            // right row matched it.
                            lstUserRights.Add(oDetail);
                        }
                    }
                }
                oRec.JsonDataTable = ABConvert.ClassToJson(lstUserRights);
                return oRec.ReturnOK();
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Failure, "API: DisplayUserMenuRights" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

    }
}
