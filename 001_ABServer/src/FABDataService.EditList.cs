/*
 * Answers a request for the rows of an edit screen by menu type and sends back the first result
 * table, as a DataTable offline or as JSON online. It first reads the caller's enterprise,
 * company, user and caller type, then applies the branch rule and the back-days rule to
 * transaction types, rewriting branch_id and to_date before any case reads them. A switch on the
 * menu type picks one named query and builds its parameters in a fixed order, with WHERE fragments
 * built from master_id, branch_id and helper filters for salesman, employee, user rights and
 * territory. The user list also runs a second lookup and copies access columns into its own rows.
 * Query errors, empty results and exceptions each map to their own return code.
 */
using ABGeneral;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Web;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;
using RestSharp;
using RestSharp.Authenticators;
using System.Web.Configuration;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Returns the rows an edit screen lists for one master or transaction type. On success the
        /// rows go back as a DataTable in offline mode or as JSON otherwise. Query errors come back
        /// as Error, an empty result as NotOK "EditListDataNotExist", and any exception is logged
        /// and returned as Error with the menu name.
        /// </summary>
        internal static ABServiceRetObject GetEditList(AbMenuMaster master_type, string branch_id, string from_date, string to_date, string master_id, AbDocumentStatus document_status = AbDocumentStatus.NoChange)
        {
            #region variables

            // Starts as Error so that an early return from GetExtendedData hands back a failure
            // unless that call changes it.
            ABServiceRetObject ret_val = new ABServiceRetObject(APIReturnCode.Error, "Error");

            // Carries enterprise, company, user and caller type. Every query below is scoped by
            // these values.
            APIExtendedData apiData_General = null;

            // Holds the result of whichever case runs. Only its first table reaches the response,
            // and for the user list the rows of that table are changed in place before they are
            // returned.
            DataSet dsData = null;

            // Shared by several cases. Each case starts from the empty value or resets it, because
            // only one case runs per call.
            string _master_filter = "";

            // Declared without a value and assigned once the extended data has been read.
            // is_multi_location is the only setting this method reads from it, and only for
            // transaction types.
            AbICompanyGeneralSetup companySetup;
            // Declared here and assigned once the extended data has been read. allow_backdays_view
            // is the only permission this method takes from it, and it limits transaction lists
            // only.
            AbIUserPermission userPermission;

            // Filled through the out parameter of DataAccess.GetData. It is checked after the
            // switch, so a query error wins over an empty result.
            string _errorMessage = "";

            #endregion

            // All the work below, including every data access call and the row edits of the user
            // list, sits inside this try. An exception from any of them becomes an Error result in
            // the catch at the end and does not reach the caller.
            try
            {
                #region Checking Basic parameters

                // Has to run before anything else. The company setup, the user permission and
                // every query parameter below read enterprise, company, user and caller type from
                // the object this returns.
                apiData_General = APIExtendedData.GetExtendedData(ret_val);
                // When GetExtendedData fails, ret_val is returned as it stands.
                if (apiData_General == null) return ret_val;

                // How the branch rule plays out: a single-location company listing a non-Core
                // transaction gets branch_id cleared and no branch clause. A multi-location
                // company sending a zero branch gets NotOK "Branch required". A single-location
                // company listing a Core transaction other than POS tender settlement still falls
                // to the GUID check and needs a non-zero branch.
                companySetup = ServerStatic.GetCompanyGeneralSetup(apiData_General);
                // Example of the back-days limit: with a limit of 30 and the call made at 10:15,
                // the cut-off is 10:15 thirty days earlier. A from date at midnight of that
                // thirtieth day falls before it and is rejected, so the earliest midnight start
                // accepted is twenty-nine days back.
                userPermission = ServerStatic.GetUserPermission(apiData_General);

                // Moves the upper bound to the end of that day, so that records stamped later on
                // the last day stay inside the range.
                to_date = ABConvert.ToDateTime_DayEnd(to_date);

                // The branch check covers transaction types only. Physical stock taking and
                // customer complaint are exempt: they may be listed without a branch.
                if (ABConvertBusiness.ToWorkFlowType(master_type.GetHashCode()) == AbMenuWorkFlowType.Transaction && (master_type != AbMenuMaster.FormPhysicalStockTaking && master_type != AbMenuMaster.FormCustomerComplaint))
                {
                    //For a Single enteprise Single location , Branch_id variable is taken empty in some main MENU's
                    //for Single Location setup, Branch filter is not made mandatory.
                    if (companySetup.is_multi_location == false && (ABConvertBusiness.ToModuleType(master_type) != AbModules.Core || master_type == AbMenuMaster.FormPOSTenderSettlement))
                        branch_id = "";
                    else if (ABConvert.ToGuid(branch_id) == Guid.Empty)
                        return new ABServiceRetObject(APIReturnCode.NotOK, "Branch required");

                    // Turns a zero GUID into an empty string, so the later IsValidGUID checks
                    // leave out the branch clause instead of matching a zero id.
                    branch_id = branch_id.Replace(Guid.Empty.ToString(), "");
                }
                #endregion

                #region list cut off date limit
                // The back-days limit applies to transaction types only. Masters are never limited
                // by date.
                if (ABConvertBusiness.ToWorkFlowType(master_type.GetHashCode()) == AbMenuWorkFlowType.Transaction)
                {
                    // An open from date, which converts to DBMinimumDate, skips the check, and so
                    // does an allow_backdays_view of 0. Either case means no limit.
                    if (ABConvert.ToDateTimeFromString(from_date, "") != ABConvert.DBMinimumDate && userPermission.allow_backdays_view != 0)
                    {
                        // The cut-off counts back from the current time, not from midnight. With a
                        // limit of 30, the earliest allowed from date is 30 days before now, to
                        // the minute.
                        DateTime cut_off_date = DateTime.Now.AddDays(-1 * userPermission.allow_backdays_view);
                        // Only from_date is checked. Any to_date is accepted once the start lies
                        // inside the window.
                        if (ABConvert.ToDateTimeFromString(from_date, "") < cut_off_date)
                            return new ABServiceRetObject(APIReturnCode.Error, "User is allowed to view only " + userPermission.allow_backdays_view + " days back transactions");
                    }
                }
                #endregion

                #region Getting Master ID

                // Stays null for any master type that has no case below. The empty-dataset check
                // later reports that as "EditListDataNotExist".
                dsData = null;

                //Ignore NULL GUID parameters
                master_id = master_id.Replace(Guid.Empty.ToString(), "");

                // Only the user list sets this, as its last query fragment, and it resets the
                // value again there. No other case reads it.
                string _sub_query = string.Empty;

                // Collects the WHERE fragments that transaction cases and a few master cases pass
                // to their query. Several cases write their id clause with '=' and then append
                // with '+='. That works only because this starts empty and one case runs per call.
                // With an invalid id the '=' is skipped and the appends build on the empty string.
                string _filter_mst_type = string.Empty;


                #region Filter
                // Each case picks one named query and fills its ReplaceInQuery fragments. The
                // order of the QueryParamML arguments has to match the placeholders of that query
                // subtype, so reordering them changes which value lands where.
                switch (master_type)
                {
                    //General Masters
                    #region General Masters
                    case AbMenuMaster.FormAccountingSettings:
                        {
                            // Only a valid GUID adds the code clause. Any other text gives no
                            // filter and lists every row.
                            dsData = DataAccess.GetData(apiData_General,
                                                        DatabaseType.Online,
                                                        DataAccess.GetQuerySubType.fltApplicableCurrency,
                                                        out _errorMessage,
                                                        new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                    " And code = '" + master_id + "'"));
                            break;
                        }
                    // Gets master_id after the zero-GUID removal and with no IsValidGUID check
                    // here, so the helper alone decides what an empty or non-GUID id lists. The
                    // dataset it returns then goes through the same empty check and first-table
                    // response as the query results.
                    case AbMenuMaster.FormMiscMaster:
                        {
                            // This case does not use the shared GetData path, so _errorMessage is
                            // never set here.
                            dsData = GetAllMiscMasters(apiData_General, master_id);
                            break;
                        }
                    // Work activities and many masters below share one shape: enterprise and
                    // company as GUID parameters, then an id clause that stays empty unless
                    // master_id is a valid GUID. Branch, dates and document status are not passed,
                    // so these master lists ignore any period the caller sends.
                    case AbMenuMaster.FormWorkActivity:
                        {
                            // The clause names alias a, so the EditList_WorkActivity query has to
                            // use that alias for the table being listed. With no valid id, every
                            // activity of the company is returned.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_WorkActivity,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And a.id = '" + master_id + "'"));
                            break;
                        }
                    // Uses the same three parameters as work activity and the same alias a. Only
                    // the query subtype differs, so the two lists can change independently in
                    // their query text.
                    case AbMenuMaster.FormProjectRevenueCategory:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ProjectRevenueCategory,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And a.id = '" + master_id + "'"));
                            break;
                        }
                    // The four authorization masters from here take only enterprise and company.
                    // master_id is ignored, so a request for one record still returns every user
                    // group of the company, and the caller has to pick its row from the full list.
                    case AbMenuMaster.formauthorizationusergroup:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_AuthorizationUserGroup,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id));
                            break;
                        }
                    // Uses the same two-parameter call as the user group. There is no id filter,
                    // so the whole matrix of the company comes back whatever master_id holds.
                    case AbMenuMaster.formauthorizationlevelmatrix:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_AuthorizationLevelMatrix,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id)
                                                            );
                            break;
                        }
                    // Override rows are listed in the same way and are not filtered by master_id.
                    case AbMenuMaster.formauthorizationoverride:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_AuthorizationOverride,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id));
                            break;
                        }
                    // Criteria complete the four authorization lists that use this two-parameter
                    // form.
                    case AbMenuMaster.formauthorizationcriteria:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_AuthorizationCriteria,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id)
                                                            );
                            break;
                        }
                    // Tax codes filter on alias t. A master_id that is not a valid GUID, such as a
                    // code typed as text, does not narrow the list. All tax codes of the company
                    // are returned.
                    case AbMenuMaster.FormTaxCode:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_TaxCode,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And t.id = '" + master_id + "'"));
                            break;
                        }
                    // The brand list is the only simple master here that hides rows per user. The
                    // data-skip subquery is appended even when a single id is requested, so asking
                    // for a skipped brand by id returns no row and ends as "EditListDataNotExist".
                    case AbMenuMaster.FormBrand:
                        {
                            // The filter and the data-skip clause are appended in that order. Both
                            // start with " and", so either one can sit first in the query.
                            if (AbValidateData.IsValidGUID(master_id)) _master_filter += " And b.id = '" + master_id + "'";

                            // Hides brands listed in con_user_permission_data_skip for this user
                            // and company under the BRAND type.
                            _master_filter += " and b.id not in (select master_id from con_user_permission_data_skip where company_id = b.company_id and type = " + AbDataAccessRight.BRAND.GetHashCode() + " and user_id = '" + apiData_General.user_id + "') ";
                            // The fragment names alias b in both clauses and compares company_id
                            // with b.company_id, so the EditList_Brand query has to expose the
                            // brand table as b with that column. The user id in the subquery comes
                            // from the extended data, not from the request.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Brand,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _master_filter));
                            break;
                        }
                    // The id clause matches the p.master_id column, not p.id. All rows that share
                    // the requested value come back together, rather than one row picked by its
                    // own id.
                    case AbMenuMaster.FormPickPack:
                        {
                            // The ordering lookup keys on master_id. Without a valid id, every
                            // pick/pack row of the company is returned.
                            if (AbValidateData.IsValidGUID(master_id)) _master_filter += " And p.master_id = '" + master_id + "'";
                            //Filtered by master type in the query itself

                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_PickPack,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _master_filter));
                            break;
                        }
                    // Specification types filter on t.id. No caller-type, salesman or data-skip
                    // clause is added, so every caller gets the same company-wide list.
                    case AbMenuMaster.FormItemSpecificationType:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ItemSpecificationType,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And t.id = '" + master_id + "'"));
                            break;
                        }
                    // Item specifications filter on m.item_id. The id sent is therefore compared
                    // with the item column, and the result holds every specification row for that
                    // item rather than one specification.
                    case AbMenuMaster.FormItemSpecification:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ItemSpecification,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.item_id = '" + master_id + "'"));
                            break;
                        }
                    // Complaint masters filter on alias c. With no valid id the whole company list
                    // is returned.
                    case AbMenuMaster.FormComplaintMaster:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ComplaintMaster,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And c.id = '" + master_id + "'"));
                            break;
                        }
                    // Customer complaints sit in the masters group but are named as exempt from
                    // the branch check above. The call sends no branch or dates, so this list is
                    // narrowed only by company and the optional id.
                    case AbMenuMaster.FormCustomerComplaint:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_CustomerComplaint,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And c.id = '" + master_id + "'"));
                            break;
                        }
                    // Specification groups filter on g.id. Apart from the alias, the three
                    // parameters match the specification type call.
                    case AbMenuMaster.FormItemSpecificationGroup:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ItemSpecificationGroup,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And g.id = '" + master_id + "'"));
                            break;
                        }
                    // Complaint categories reuse alias c, as the complaint master does, each in
                    // its own query subtype.
                    case AbMenuMaster.FormComplaintCategory:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ComplaintCategory,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And c.id = '" + master_id + "'"));
                            break;
                        }
                    // CRM contacts filter on c.id. Unlike CRM leads, tasks and appointments
                    // further down, they take no branch clause or date range.
                    case AbMenuMaster.FormCRMContact:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ABCRM_Contact,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And c.id = '" + master_id + "'"));
                            break;
                        }
                    // Prospect customers use alias p. They get no salesman, party-login or
                    // territory narrowing, all of which the customer and vendor list receives.
                    case AbMenuMaster.FormCRMProspectCustomer:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ABCRM_ProspectCustomer,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // Specification values filter on v.id with the usual enterprise and company
                    // parameters first.
                    case AbMenuMaster.FormItemSpecificationValues:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ItemSpecificationValues,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And v.id = '" + master_id + "'"));
                            break;
                        }
                    // This template and the four after it filter on t.master_id. A valid id
                    // selects every template row that shares that value, not a single row by its
                    // own id.
                    case AbMenuMaster.FormItemSpecificationTemplate:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ItemSpecificationTemplate,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And t.master_id = '" + master_id + "'"));
                            break;
                        }

                    // Free-item templates use the same t.master_id filter as the specification
                    // template, in a query of their own.
                    case AbMenuMaster.FormFreeItemTemplate:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_FreeItemTemplate,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And t.master_id = '" + master_id + "'"));
                            break;
                        }
                    // The consumables menu reads the EditList_SuggestedItemTemplate query. The
                    // menu name and the subtype name differ, so a change to either side has to
                    // keep this pairing.
                    case AbMenuMaster.FormConsumablesTemplate:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_SuggestedItemTemplate,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And t.master_id = '" + master_id + "'"));
                            break;
                        }

                    // Similar-item templates share the t.master_id filter and the three-parameter
                    // form.
                    case AbMenuMaster.FormSimilarItemTemplate:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_SimilarItemTemplate,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And t.master_id = '" + master_id + "'"));
                            break;
                        }

                    // Item-set templates complete the five template lists. All of them pass
                    // enterprise, company and the master_id clause.
                    case AbMenuMaster.FormItemSetTemplate:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ItemSetTemplate,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And t.master_id = '" + master_id + "'"));
                            break;
                        }
                    // Coupons filter on c.id. With no valid id, every coupon of the company is
                    // listed.
                    case AbMenuMaster.FormCoupon:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Coupon,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And c.id = '" + master_id + "'"));
                            break;
                        }
                    // Tender types, loyalty cards and promotions write the id clause with a bare
                    // id column and no alias. The query for each has to keep id unambiguous where
                    // the fragment lands.
                    case AbMenuMaster.FormTenderType:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_TenderType,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And id = '" + master_id + "'"));
                            break;
                        }
                    // Loyalty cards use the same bare-id form as tender types.
                    case AbMenuMaster.FormLoyaltyCard:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_LoyaltyCard,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And id = '" + master_id + "'"));
                            break;
                        }
                    // Promotions use the same bare-id form, and no date range is passed.
                    case AbMenuMaster.FormPromotions:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Promotions,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And id = '" + master_id + "'"));
                            break;
                        }
                    // Customers and vendors share EditList_CustomerVendor. The master type sent as
                    // the third parameter keeps the two lists apart.
                    case AbMenuMaster.FormCustomer: case AbMenuMaster.FormVendor:
                        {
                            // Filters on the party alias mst_party, which the
                            // GetPartySkipForTerritoryFilter call below also uses.
                            if (AbValidateData.IsValidGUID(master_id)) _master_filter += " And " + ("mst_party") + ".id = '" + master_id + "'";
                            // This test is on the requested list, while the own-party clause below
                            // tests the caller's type. Example: a vendor login asking for the
                            // customer list gets the salesman filter and the own-id clause, so it
                            // sees a customer row only if that row's id equals its user id.
                            if (master_type == AbMenuMaster.FormCustomer)
                            {
                                // Only the customer list is narrowed by sales executive. Vendors
                                // have no salesman filter.
                                _master_filter += GetSalesmanFilter(apiData_General, "mst_party.sales_executive_id");
                            }
                            // Depends on the caller's own type, not on the list requested. A
                            // customer or vendor login sees only the party row whose id equals
                            // their user id.
                            if (apiData_General.master_type == AbMenuMaster.FormCustomer || apiData_General.master_type == AbMenuMaster.FormVendor)
                                _master_filter += " And mst_party.id = '" + apiData_General.user_id + "'";

                            // Appended last. It adds to, and does not replace, the id, salesman
                            // and self filters above.
                            _master_filter += GetPartySkipForTerritoryFilter(apiData_General, "mst_party");

                            // Takes five parameters in this order: enterprise, company, list type,
                            // filter fragment, caller's user id. Here the fragment goes in fourth,
                            // while in the three-parameter masters it comes last.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_CustomerVendor,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _master_filter),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.user_id));
                            break;
                        }
                    // Receivable and payable outstanding lists share one query. The vtype list
                    // built below decides which bills appear, not a separate type parameter.
                    case AbMenuMaster.FormOO_Receivable: case AbMenuMaster.FormOO_Payable://(for payment and receipts vouchers)
                        {
                            // Lists bills of this menu type together with opening-entry bills, so
                            // opening outstanding items show in both screens.
                            _filter_mst_type = " and os.vtype in (" + (master_type.GetHashCode()) + ", " + (AbMenuMaster.FormOpeningEntry.GetHashCode()) + ") ";
                            // Appended to the vtype clause, so a valid id narrows the list inside
                            // those two types and does not replace them. For the payable list, the
                            // fragment then holds the payable and opening-entry type values
                            // followed by the os.master_id match.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type += " And os.master_id = '" + master_id + "'";

                            // Only enterprise, company and the fragment are sent. from_date,
                            // to_date and branch_id are left out, so these bill lists ignore the
                            // period and branch the caller chose.
                            dsData = DataAccess.GetData(apiData_General,
                                                                      DatabaseType.Online,
                                                                      DataAccess.GetQuerySubType.EditList_OpeningOutstandingBills,
                                                                      out _errorMessage,
                                                                      new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                                      new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                                      new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;

                        }
                    // Employees are narrowed in two steps: by an optional id, then by whatever
                    // GetEmployeeFilter returns for this caller.
                    case AbMenuMaster.FormEmployee:
                        {
                            // Both clauses name the table mst_employee directly rather than an
                            // alias, so the query has to reference the table by that name.
                            if (AbValidateData.IsValidGUID(master_id)) _master_filter += " And mst_employee.id = '" + master_id + "'";
                            // Narrows the employee list by the user's employee rights, matched on
                            // the employee id column.
                            _master_filter += GetEmployeeFilter(apiData_General, "mst_employee.id");

                            // As with customers and vendors, the master type goes third and the
                            // fragment fourth. No user id follows here.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_EmployeeMaster,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _master_filter));
                            break;
                        }
                    // Locations send the caller's user id as a fourth parameter after the id
                    // clause. The port master, warehouse and POS counter calls do the same.
                    case AbMenuMaster.FormLocation:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Location,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And id = '" + master_id + "'"),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.user_id));
                            break;
                        }
                    // Campaigns for this menu filter on a bare id with the usual three parameters.
                    case AbMenuMaster.frmWABACampaignMaster:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_WABACampaign,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And id = '" + master_id + "'"));
                            break;
                        }
                    // Port masters filter on a bare id and send the user id fourth, after the id
                    // clause.
                    case AbMenuMaster.FormPortMaster:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_PortMaster,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                      " And id = '" + master_id + "'"),
                                                              new QueryParamML(ParamTypeML.Guid, apiData_General.user_id));
                            break;
                        }
                    // Payment stages and the milestone payment list below both use the bare-id
                    // form, with no user id.
                    case AbMenuMaster.FormPaymentStage:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                           DatabaseType.Online,
                                           DataAccess.GetQuerySubType.EditList_PaymentStage,
                                           out _errorMessage,
                                           new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                     " And id = '" + master_id + "'"));
                            break;
                        }
                    // Progress milestone payments use the same form as payment stages, in a
                    // separate query.
                    case AbMenuMaster.FormProgressMilestonePayment:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                           DatabaseType.Online,
                                           DataAccess.GetQuerySubType.EditList_ProgressMilestonePayment,
                                           out _errorMessage,
                                           new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                           new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                           new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                     " And id = '" + master_id + "'"));
                            break;
                        }
                    // Leave masters build the id clause in _filter_mst_type rather than inline.
                    // The call that results is the same three-parameter form.
                    case AbMenuMaster.FormLeaveMaster:
                        {
                            // Set to empty, which it already is, because one case runs per call.
                            // The '+=' below then starts from an empty string.
                            _filter_mst_type = "";
                            // A valid id gives a bare " And id = ..." clause with no alias.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type += " And id = '" + master_id + "'";

                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_LeaveMaster,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // Bills of material filter on tr_bom.master_id, so the id selects all BOM rows
                    // that share that value. The query has to name the table tr_bom itself.
                    case AbMenuMaster.FormBOM:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_BillOfMaterial,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And tr_bom.master_id = '" + master_id + "'"));
                            break;
                        }
                    // Flat and per-forward sales price lists share one query. The master_type
                    // value written into the fragment is what separates them. Example: for the
                    // flat list the fragment starts " and r.master_type = " followed by the flat
                    // type's enum value, which leaves out per-forward rows.
                    case AbMenuMaster.FormPriceSalesFlat: case AbMenuMaster.FormPriceSalesPerForward:
                        {
                            //Filtered by master type in the query itself
                            _master_filter = " and r.master_type = " + master_type.GetHashCode();
                            // The master_type clause goes first, so the optional id filter and the
                            // brand skip are appended after it.
                            if (AbValidateData.IsValidGUID(master_id)) _master_filter += " And r.master_id = '" + master_id + "'";

                            // A row with no brand is kept. Only rows whose brand is in the user's
                            // data-skip list are hidden.
                            _master_filter += " and (r.brand_id is null or r.brand_id not in (select master_id from con_user_permission_data_skip where company_id = r.company_id and type = " + AbDataAccessRight.BRAND.GetHashCode() + " and user_id = '" + apiData_General.user_id + "')) ";

                            // The whole fragment is the third and last parameter. Nothing else in
                            // the call tells the query which price list was asked for.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_PriceSales,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _master_filter));
                            break;
                        }
                    // Physical stock taking is exempt from the branch check and sends no branch or
                    // dates. It is narrowed by the master_type clause, an optional p.master_id
                    // match and the user id sent fourth.
                    case AbMenuMaster.FormPhysicalStockTaking:
                        {
                            //Filtered by master type in the query itself
                            _master_filter = " and p.master_type = " + master_type.GetHashCode();
                            // Matches p.master_id, so every row sharing that value comes back
                            // together.
                            if (AbValidateData.IsValidGUID(master_id)) _master_filter += " And p.master_id = '" + master_id + "'";

                            // The user id goes fourth, after the fragment.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_PhysicalStockTaking,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _master_filter),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.user_id));
                            break;
                        }
                    // Six partywise-charges menus, in sales, charges and purchase forms, each flat
                    // and forward, share the sales query.
                    case AbMenuMaster.FormPartywiseChargesFlat: case AbMenuMaster.FormPartywiseChargesForward: case AbMenuMaster.FormPartywiseChargesChargesFlat: case AbMenuMaster.FormPartywiseChargesChargesForward:
                    // The purchase forms join the same case. The master_type value in the fragment
                    // keeps each form's rows apart.
                    case AbMenuMaster.FormPartywiseChargesPurchaseFlat: case AbMenuMaster.FormPartywiseChargesPurchaseForward:
                        {
                            //Filtered by master type in the query itself
                            _master_filter = " and r.master_type = " + master_type.GetHashCode();
                            // Added after the type clause. A valid id then selects rows by
                            // r.master_id within that one type.
                            if (AbValidateData.IsValidGUID(master_id)) _master_filter += " And r.master_id = '" + master_id + "'";
                            // The fragment is the third and last parameter, as in the price lists.
                            dsData = DataAccess.GetData(apiData_General,
                                                          DatabaseType.Online,
                                                          DataAccess.GetQuerySubType.EditList_PartywiseChargesSales,
                                                          out _errorMessage,
                                                          new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                          new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                          new QueryParamML(ParamTypeML.ReplaceInQuery, _master_filter));
                            break;
                        }
                    // Conversion rates filter on r.master_id, so one id returns every rate row
                    // stored under it. No type clause is built in this case.
                    case AbMenuMaster.FormCurrencyConversionRate:
                        {
                            //Filtered by master type in the query itself
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_CurrencyConversionRate,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And r.master_id = '" + master_id + "'"));
                            break;
                        }
                    // Metal rates filter on r.id, so a valid id gives at most one row. Conversion
                    // rates, by contrast, match master_id.
                    case AbMenuMaster.FormMetalRate:
                        {
                            //Filtered by master type in the query itself
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_MetalRate,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And r.id = '" + master_id + "'"));
                            break;
                        }
                    // The user list is enterprise-wide. company_id is not among its parameters,
                    // and the key a caller sends joins user and company.
                    case AbMenuMaster.FormUsers:
                        {
                            // Both fragments are reset for this case. master_id has already lost
                            // any zero-GUID text, so a key made of a zero user id, '|' and a
                            // company id arrives here as '|' followed by the company id.
                            _master_filter = "";
                            // Stays empty unless one user is requested. It is sent fourth, after
                            // the user id.
                            _sub_query = "";

                            // Whitespace-only input is ignored. Unlike other cases, the key here
                            // is not checked as a GUID.
                            if (!string.IsNullOrWhiteSpace(master_id))
                            {
                                //Key is user id and company id, only GUID characters and the separator are kept
                                string _user_key = new string(master_id.Where(ch => Uri.IsHexDigit(ch) || ch == '-' || ch == '|').ToArray());

                                // The offline MDB store has no concat or ifnull. It uses the &
                                // operator and iif(ISNULL()) to build the same user|company key.
                                if (offlineparameters.isMDBDataModeforService())
                                {
                                    // Example of the key cleaning above: " A1-B2 | C3;" keeps only
                                    // hex digits, '-' and '|', and becomes "A1-B2|C3". The
                                    // fragment compares that text with U.id, '|' and the mapped
                                    // company id, so a caller has to send user id, '|' and company
                                    // id in that order to match a row.
                                    _master_filter = " And (U.id & '|' & " + "iif(ISNULL(map.company_id),'',map.company_id)" + ") = '" + _user_key + "'";
                                }
                                else
                                {
                                    // A user with no company mapping matches as "userid|", because
                                    // a null company becomes an empty string.
                                    _master_filter = " And concat(U.id, '|', " + "ifnull(map.company_id,'')" + ") = '" + _user_key + "'";
                                }

                                // With a single user requested, this fragment turns the second
                                // part of the query into a branch that returns no rows, so only
                                // the matched row comes back.
                                _sub_query = " and 1=2 ";
                            }

                            // Users are read from the Master database, unlike every other case,
                            // which reads Transaction.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_UserListofEnterprise,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _master_filter),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.user_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _sub_query));

                            #region Fetching Access Permission Details

                            // Access details are read only online and only when the user list has
                            // rows. Offline lists keep the columns as the base query returns them.
                            if (offlineparameters.isMDBDataModeforService() == false && AbValidateData.IsNotValidDataSet(dsData) == false)
                            {
                                //1. Access Permission Details
                                string _errorMessageAdditional = "";
                                // Reads every user of the enterprise, not just the listed rows,
                                // and uses left joins so users without a permission row still
                                // appear. Mapping: user_creation_type null or 0 gives
                                // "Administrator", 1 gives "ReportsOnly", and 2 or any other value
                                // gives "Custom". U.user_type 0 gives "User"; any other value,
                                // null included, gives "Guest".
                                DataSet dsDataAdditional = GetMisc(apiData_General, "select U.id as user_id, P.company_id, " +
                                                                " (case ifnull(P.user_creation_type,0) when 0 then 'Administrator'" +
                                                                " when 1 then 'ReportsOnly'" +
                                                                " when 2 then 'Custom'" +
                                                                " else 'Custom'" +
                                                                " end) as access, " +
                                                                " (case when U.user_type = 0 then 'User'" +
                                                                " else 'Guest'" +
                                                                " end) as user_type, mst_user_role.is_super_admin " +
                                                                " from ent_user U " +
                                                                " LEFT OUTER JOIN con_user_permission_others P ON P.user_id = U.id " +
                                                                " LEFT OUTER JOIN mst_user_role on mst_user_role.id = P.user_role_id " +
                                                                " where U.enterprise_id = '" + apiData_General.enterprise_id + "'"
                                                                , DatabaseType.Online, out _errorMessageAdditional, true);
                                // If the permissions lookup fails, the user rows are still
                                // returned without these enriched columns.
                                if (AbValidateData.IsNotValidDataSet(dsDataAdditional) == false)
                                {
                                    // Writes into the user_type, access and is_super_admin columns
                                    // of the base result, so the EditList_UserListofEnterprise
                                    // query has to return those columns. If one is absent, the
                                    // assignment throws and the call ends as Error in the catch.
                                    // is_super_admin also has to hold text, because "Yes" or "No"
                                    // is stored there.
                                    foreach (DataRow dtr in dsData.Tables[0].Rows)
                                    {
                                        // user_type depends on the user alone, so matching on
                                        // user_id is enough. Where a user appears more than once,
                                        // the first row wins.
                                        DataRow[] dr = dsDataAdditional.Tables[0].Select("user_id = '" + ABConvert.ToString(dtr["user_id"]) + "' ");
                                        // With no match, the row keeps the user_type the base
                                        // query returned. The filter text is built from the row's
                                        // own user_id value.
                                        if ((dr != null) && (dr.Length > 0)) dtr["user_type"] = dr[0]["user_type"];

                                        // Access level and super admin are per company, so both
                                        // user_id and company_id must match.
                                        dr = dsDataAdditional.Tables[0].Select("user_id = '" + ABConvert.ToString(dtr["user_id"]) + "' and company_id = '" + ABConvert.ToString(dtr["company_id"]) + "' ");
                                        // A user with no permission row for this company keeps the
                                        // access and is_super_admin values from the base query.
                                        if ((dr != null) && (dr.Length > 0))
                                        {
                                            // Example: a permission row with user_creation_type 1
                                            // sets access to "ReportsOnly" for that user and
                                            // company only. The same user's rows for other
                                            // companies are unchanged.
                                            dtr["access"] = dr[0]["access"];
                                            // Shown as Yes only when is_super_admin converts to 1.
                                            // Null, 0 or any other value shows as No.
                                            dtr["is_super_admin"] = ABConvert.ToInt32(dr[0]["is_super_admin"]) == 1 ? "Yes" : "No";
                                        }
                                    }
                                }
                            }
                            #endregion

                            break;
                        }
                    // Warehouses filter on a bare id and send the user id fourth, after the id
                    // clause.
                    case AbMenuMaster.FormWarehouse:
                        {
                            //Filtered in the query itself
                            dsData = DataAccess.GetData(apiData_General,
                                                          DatabaseType.Online,
                                                          DataAccess.GetQuerySubType.EditList_Warehouse,
                                                          out _errorMessage,
                                                          new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                          new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                          new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                      " And id = '" + master_id + "'"),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.user_id));
                            break;
                        }
                    // Items, sub items and asset items send five parameters: enterprise, company,
                    // id clause, master type, user id. Here the type comes after the clause, while
                    // the transaction cases send it third, before the branch clause. Each order
                    // follows its own query.
                    case AbMenuMaster.FormItem:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Item,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And i.id = '" + master_id + "'"),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.user_id));
                            break;
                        }
                    // Sub items filter on the table name mst_sub_item rather than an alias.
                    case AbMenuMaster.FormSubItem:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_SubItem,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                    " And mst_sub_item.id = '" + master_id + "'"),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.user_id));
                            break;
                        }
                    // Asset items use alias i, as items do, but read their own query.
                    case AbMenuMaster.FormAssetItem:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_AssetItem,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And i.id = '" + master_id + "'"),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.user_id));
                            break;
                        }
                    // POS counters filter on c.id and send the user id fourth.
                    case AbMenuMaster.FormPOS_Counter:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_POSCounter,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And c.id = '" + master_id + "'"),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.user_id));
                            break;
                        }
                    // Ledgers filter on L.id. No user, salesman or data-skip clause applies to
                    // this list.
                    case AbMenuMaster.FormLedger:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Ledger,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And L.id = '" + master_id + "'"));
                            break;
                        }
                    // Agents and brokers filter on a bare id.
                    case AbMenuMaster.FormAgentBroker:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Agent_Broker,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And id = '" + master_id + "'"));
                            break;
                        }
                    // Work projects and project stages both use alias p, each in its own query.
                    // Work sites use s.
                    case AbMenuMaster.FormWorkProject:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_WorkProject,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // Work sites filter on s.id with the usual three parameters.
                    case AbMenuMaster.FormWorkSite:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_WorkSite,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And s.id = '" + master_id + "'"));
                            break;
                        }
                    // Project stages filter on p.id in a query of their own.
                    case AbMenuMaster.FormWorkProjectStage:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_WorkProjectStage,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // Job card service items filter on J.id. The alias is an upper-case J in this
                    // fragment.
                    case AbMenuMaster.FormJobcardServiceItem:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                DatabaseType.Online,
                                DataAccess.GetQuerySubType.EditList_JobcardServiceItem,
                                out _errorMessage,
                                new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                            " And J.id = '" + master_id + "'"));
                            break;
                        }
                    // Shift types filter on a bare id in the Employee_Shift query.
                    case AbMenuMaster.FormAttendanceShiftType:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                DatabaseType.Online,
                                DataAccess.GetQuerySubType.EditList_Employee_Shift,
                                out _errorMessage,
                                new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                            " And id = '" + master_id + "'"));
                            break;
                        }
                    // Late and early rules share one query and the same three parameters. No
                    // master type is sent, so nothing in this call tells the query which of the
                    // two menus asked.
                    case AbMenuMaster.FormLateRule:
                    case AbMenuMaster.FormEarlyRule:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                DatabaseType.Online,
                                DataAccess.GetQuerySubType.EditList_Employee_LateEarlyRule,
                                out _errorMessage,
                                new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                           " And id = '" + master_id + "'"));
                            break;
                        }
                    // POS customers filter on a bare id only. The main customer list adds
                    // salesman, party-login and territory clauses that this one does not.
                    case AbMenuMaster.FormPOSCustomer:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                        DatabaseType.Online,
                                                        DataAccess.GetQuerySubType.EditList_POSCustomer,
                                                        out _errorMessage,
                                                        new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                    " And id = '" + master_id + "'"));
                            break;
                        }
                    // Sales executives filter on A.id.
                    case AbMenuMaster.FormSalesExecutive:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_SalesExecutive,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And A.id = '" + master_id + "'"));
                            break;
                        }
                    // Transporters filter on T.id. This is the last case in the masters group. All
                    // the transaction cases after it also pass a branch and a date range.
                    case AbMenuMaster.FormTransporter:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Transporter,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And T.id = '" + master_id + "'"));
                            break;
                        }
                    #endregion

                    #region Core Transactions

                    // Fourteen menu types read EditList_Invoice. Each sends enterprise, company, a
                    // document type, the branch clause, the from and to dates and the combined
                    // filter, in that order.
                    case AbMenuMaster.FormInvoiceSales:
                    case AbMenuMaster.FormInvoiceSalesReturn:
                    case AbMenuMaster.FormInvoicePurchase:
                    case AbMenuMaster.FormInvoicePurchaseReturn:
                    case AbMenuMaster.FormInvoiceArrival:
                    case AbMenuMaster.FormInvoiceTransferIn:
                    // StockTransferIn is listed in its own right, and FormInvoiceTransferIn is
                    // mapped to it below, so both menus read the same document type.
                    case AbMenuMaster.StockTransferIn:
                    case AbMenuMaster.FormCreditNoteSales:
                    case AbMenuMaster.FormCreditNotePurchaseReturn:
                    // FormCreditNotePurchaseReturn is mapped to PurchaseCreditNote below, so these
                    // two menus list the same documents.
                    case AbMenuMaster.PurchaseCreditNote:
                    case AbMenuMaster.FormDebitNotePurchase:
                    case AbMenuMaster.FormDebitNoteSalesReturn:
                    // FormDebitNoteSalesReturn is mapped to DebitNote below, so both menus list
                    // DebitNote documents.
                    case AbMenuMaster.DebitNote:
                    case AbMenuMaster.FormInvoiceImport:
                        {
                            // The sales-side types are narrowed by salesman. Purchase, arrival,
                            // transfer and import types are not.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And i.id = '" + master_id + "'";

                            // Tested on master_type as requested, before the mapping below.
                            // FormDebitNoteSalesReturn therefore gets the salesman filter under
                            // its own name, and FormCreditNotePurchaseReturn and
                            // PurchaseCreditNote never do.
                            if ((master_type == AbMenuMaster.FormInvoiceSales) || (master_type == AbMenuMaster.FormInvoiceSalesReturn) || (master_type == AbMenuMaster.FormCreditNoteSales) || (master_type == AbMenuMaster.FormDebitNoteSalesReturn) || (master_type == AbMenuMaster.DebitNote))
                            {
                                // The helper gets the column i.salesman_id, and whatever it
                                // returns is appended after any id clause.
                                _filter_mst_type += GetSalesmanFilter(apiData_General, "i.salesman_id");
                            }

                            // A customer or vendor login sees only invoices where it is the party.
                            if (apiData_General.master_type == AbMenuMaster.FormCustomer || apiData_General.master_type == AbMenuMaster.FormVendor)
                                _filter_mst_type += " And i.party_id = '" + apiData_General.user_id + "'";

                            // The query for this subtype has to expose the party table as
                            // mst_party for this clause to bind.
                            _filter_mst_type += GetPartySkipForTerritoryFilter(apiData_General, "mst_party");

                            // The transfer in and the two notes list the documents of the types they stand for, which are not their
                            // aliases: the forms' names would give those types another side or stock direction (ABConvertBusiness.WordsOf).
                            AbMenuMaster saved_type = master_type == AbMenuMaster.FormInvoiceTransferIn ? AbMenuMaster.StockTransferIn :
                                master_type == AbMenuMaster.FormDebitNoteSalesReturn ? AbMenuMaster.DebitNote : master_type == AbMenuMaster.FormCreditNotePurchaseReturn ? AbMenuMaster.PurchaseCreditNote : master_type;

                            // Only the type sent to the query is mapped. master_type keeps the
                            // requested form, so the checks above and the catch message still name
                            // it. Example: FormInvoiceTransferIn sends StockTransferIn's value as
                            // the third parameter, while FormInvoiceSales sends its own value.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Invoice,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, saved_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And i.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // Marketplace payments use the invoice-style parameters with their own query.
                    // They get only the optional id filter: no salesman, party-login or territory
                    // clause.
                    case AbMenuMaster.FormMarketPlacePayment:
                        {
                            // Written with '='. Nothing else is added to the fragment in this
                            // case.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And i.id = '" + master_id + "'";

                            // master_type is sent as requested. No type mapping applies to this
                            // list.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_MarketPlacePayment,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And i.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }

                    // Delivery orders, delivery receipts, inter-branch receipts and loading slips
                    // share EditList_InterBranch. The master type sent third tells them apart.
                    case AbMenuMaster.FormDeliveryOrder:
                    case AbMenuMaster.FormDeliveryReceipt:
                    case AbMenuMaster.InterBranchReceipt:
                    case AbMenuMaster.frmLoadingSlip:
                        {
                            // The id clause goes in directly as the last parameter, so these four
                            // lists get no caller-type or salesman narrowing.
                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_InterBranch,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                        " And i.branch_id = '" + branch_id + "'"),
                                             new QueryParamML(ParamTypeML.Date, from_date),
                                            new QueryParamML(ParamTypeML.Date, to_date),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                        " And i.id = '" + master_id + "'"));
                            break;
                        }
                    // POS invoices send eight parameters. branch_id is bound as a String value,
                    // not as a ReplaceInQuery clause. An empty branch, left by the single-location
                    // clearing, therefore reaches the query as an empty string rather than
                    // dropping out.
                    case AbMenuMaster.FormPOS_Invoice:
                        {
                            // The id clause is written with '=', and the salesman fragment is
                            // appended after it.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And i.id = '" + master_id + "'";
                            // Unlike the invoice case, POS invoices always get the salesman
                            // filter.
                            _filter_mst_type += GetSalesmanFilter(apiData_General, "i.salesman_id");

                            // document_status comes last as its enum integer. When the caller
                            // passes none, the default NoChange value is what the query receives.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_POSInvoice,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.String, branch_id),
                                                                new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type),
                                                            new QueryParamML(ParamTypeML.Int, document_status.GetHashCode()));
                            break;
                        }
                    // Leave applications use the same eight-parameter form as POS invoices: branch
                    // as a String, document status last.
                    case AbMenuMaster.FormEmployeeLeaveApplication:
                        {
                            // The id filter is assigned with '=' and the employee filter is then
                            // appended. Each call starts with an empty string, so nothing carries
                            // over.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And l.id = '" + master_id + "'";
                            // The employee fragment is keyed on l.employee_id and appended after
                            // the optional id clause.
                            _filter_mst_type += GetEmployeeFilter(apiData_General, "l.employee_id");

                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_LeaveApplication,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                        new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String, branch_id),
                                        new QueryParamML(ParamTypeML.Date, from_date),
                                        new QueryParamML(ParamTypeML.Date, to_date),
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type),
                                            new QueryParamML(ParamTypeML.Int, document_status.GetHashCode()));
                            break;
                        }
                    // Encashments use the eight-parameter form but pass the id clause inline and
                    // add no employee filter. Leave applications and adjustments both add one.
                    case AbMenuMaster.FormEmployeeLeaveEncashment:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_LeaveEncashment,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                         new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String, branch_id),
                                        new QueryParamML(ParamTypeML.Date, from_date),
                                        new QueryParamML(ParamTypeML.Date, to_date),
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                    " And c.id = '" + master_id + "'"),
                                         new QueryParamML(ParamTypeML.Int, document_status.GetHashCode()));
                            break;
                        }
                    // Adjustments get the id clause on c.id and the employee filter on
                    // c.employee_id.
                    case AbMenuMaster.FormEmployeeLeaveAdjustment:
                        {
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And c.id = '" + master_id + "'";
                            // Appended after the '=' above, so a valid id and the employee rights
                            // both apply.
                            _filter_mst_type += GetEmployeeFilter(apiData_General, "c.employee_id");

                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_LeaveAdjustment,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                         new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String, branch_id),
                                        new QueryParamML(ParamTypeML.Date, from_date),
                                        new QueryParamML(ParamTypeML.Date, to_date),
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type),
                                         new QueryParamML(ParamTypeML.Int, document_status.GetHashCode()));
                            break;
                        }
                    // Employee remarks use eight parameters with an inline id clause on c.id and
                    // no employee filter.
                    case AbMenuMaster.FormEmployeeRemark:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_EmployeeRemark,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                         new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String, branch_id),
                                        new QueryParamML(ParamTypeML.Date, from_date),
                                        new QueryParamML(ParamTypeML.Date, to_date),
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                    " And c.id = '" + master_id + "'"),
                                         new QueryParamML(ParamTypeML.Int, document_status.GetHashCode()));
                            break;
                        }
                    // Tours turn the branch into a clause on c.branch_id and send no document
                    // status, seven parameters in all. The other employee forms bind the branch as
                    // a String.
                    case AbMenuMaster.FormEmployeeTour:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_EmployeeTour,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                         new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                          new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                     " And c.branch_id = '" + branch_id + "'"),
                                        new QueryParamML(ParamTypeML.Date, from_date),
                                        new QueryParamML(ParamTypeML.Date, to_date),
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                    " And c.id = '" + master_id + "'"));
                            break;
                        }
                    // End of service uses alias s and the eight-parameter form, with document
                    // status last.
                    case AbMenuMaster.FormEmployeeEndOfService:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_EndOfService,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                         new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String, branch_id),
                                        new QueryParamML(ParamTypeML.Date, from_date),
                                        new QueryParamML(ParamTypeML.Date, to_date),
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                " And s.id = '" + master_id + "'"),
                                             new QueryParamML(ParamTypeML.Int, document_status.GetHashCode()));
                            break;
                        }

                    // Three material documents share one query, separated by the master type sent
                    // third. Branch and id clauses both use alias m.
                    case AbMenuMaster.FormMaterialAdjustment:
                    case AbMenuMaster.FormMaterialConsumption:
                    case AbMenuMaster.FormMaterialReceipt:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_MaterialAdjustment,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }

                    // The site variants of the same three documents share EditList_MaterialSite in
                    // the same way.
                    case AbMenuMaster.FormMaterialSiteAdjustment:
                    case AbMenuMaster.FormMaterialSiteConsumption:
                    case AbMenuMaster.FormMaterialSiteReceipt:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_MaterialSite,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }
                    // Site transfer has its own query with alias m and the same seven parameters.
                    case AbMenuMaster.FormMaterialSiteTransfer:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_MaterialSiteTransfer,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }
                    // Material BOQ lists use the seven-parameter transaction form with alias m.
                    case AbMenuMaster.FormProjectMaterialBOQ:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ProjectMaterialBOQ,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }

                    // Four job work menus, for issue, return and the two adjustments, share
                    // EditList_Jobwork and are separated by the master type parameter.
                    case AbMenuMaster.FormJobwork:
                    case AbMenuMaster.FormJobworkReturn:
                    case AbMenuMaster.frmJobWorkIssueAdjustment:
                    case AbMenuMaster.frmJobWorkReceiptAdjustment:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Jobwork,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }
                    // Job cards use alias m and the same seven-parameter form.
                    case AbMenuMaster.FormJobcard:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Jobcard,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }
                    // Job card material and dismantling material share one query, split by master
                    // type.
                    case AbMenuMaster.FormJobcardMaterial:
                    case AbMenuMaster.FormDismantlingJobcardMaterial:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Jobcard_Material,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }
                    // BOM planning and BOM-based production share one query with alias p.
                    case AbMenuMaster.frmBOMPlanning:
                    case AbMenuMaster.FormBOMProduction:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_BOMBasedProduction,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // This case and the five after it each have their own query and the
                    // seven-parameter form, with alias p for the branch and id clauses.
                    case AbMenuMaster.frmCPTProdPlan:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_CashewProductionPlanning,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // Boiling reads its own subtype with the same parameters as planning.
                    case AbMenuMaster.frmCPTProdBoiling:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_CashewProductionBoiling,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // Cutting reads its own subtype with the same parameters.
                    case AbMenuMaster.frmCPTProdCutting:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_CashewProductionCutting,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // The humidity menu reads the HumidityBorma subtype with the same parameters.
                    case AbMenuMaster.frmCPTProdHumidity: 
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_CashewProductionHumidityBorma,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // Peeling reads its own subtype with the same parameters.
                    case AbMenuMaster.frmCPTProdPeeling: 
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_CashewProductionPeeling,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // Grading reads its own subtype. It is the last of this production group.
                    case AbMenuMaster.frmCPTProdNanoGrading: 
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_CashewProductionNanoGrading,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And p.id = '" + master_id + "'"));
                            break;
                        }
                    // Cheque returns filter the branch and the id on alias c.
                    case AbMenuMaster.frmChequeReturn:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_ChequeReturn,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" : " And c.branch_id = '" + branch_id + "'"),
                                            new QueryParamML(ParamTypeML.Date, from_date),
                                            new QueryParamML(ParamTypeML.Date, to_date),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" : " And c.id = '" + master_id + "'"));
                            break;
                        }
                    // Three production-floor material menus share one query, split by master type,
                    // with alias m.
                    case AbMenuMaster.FormMaterialProdFloorMain:
                    case AbMenuMaster.FormMaterialProdFloorRetRem:
                    case AbMenuMaster.FormMaterialProdFloorProN8C:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ProductionFloorMaterial,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                           " And m.id = '" + master_id + "'"));
                            break;
                        }
                    // Sales and purchase quotations share one case and one query, told apart by
                    // the master type sent third.
                    case AbMenuMaster.FormQuotationSales:
                    case AbMenuMaster.FormQuotationPurchase:
                        {
                            // The id clause is set with '='. The party-login, salesman and
                            // territory fragments are then appended in that order.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And p.id = '" + master_id + "'";

                            // Tests the caller's own type, not the quotation type, so a vendor
                            // login sees in either list only the quotations that name it as the
                            // party.
                            if (apiData_General.master_type == AbMenuMaster.FormCustomer || apiData_General.master_type == AbMenuMaster.FormVendor)
                                _filter_mst_type += " And p.party_id = '" + apiData_General.user_id + "'";

                            // Quotation purchase also gets the salesman filter here, unlike the
                            // purchase-side invoice and order cases.
                            _filter_mst_type += GetSalesmanFilter(apiData_General, "p.salesman_id");

                            // The territory skip names mst_party, so the EditList_Payment query
                            // has to join the party table under that name for the clause to bind.
                            _filter_mst_type += GetPartySkipForTerritoryFilter(apiData_General, "mst_party");

                            // Both quotation types use the EditList_Payment subtype. Its filters
                            // use the alias p.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Payment,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // Payment, post-dated payment, receipt and post-dated receipt vouchers share
                    // one query, told apart by the master type sent third.
                    case AbMenuMaster.FormPaymentVoucher:
                    case AbMenuMaster.frmPostDatedPayment:
                    case AbMenuMaster.FormReceiptsVoucher:
                    case AbMenuMaster.frmPostDatedReceipt:
                        {
                            // Set to empty, which it already is. The id clause is then appended
                            // with '+='.
                            _filter_mst_type = "";

                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type += " And p.id = '" + master_id + "'";
                            // Restricts vouchers by the user's rights on the p.id column, appended
                            // after any id filter.
                            _filter_mst_type += GetUserFilter(apiData_General, "p.id");

                            // Vouchers get no party-login, salesman or territory clause. The user
                            // filter is the only narrowing by rights.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_PaymentVoucher,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // Builds the same id and user filter as the voucher case but reads
                    // EditList_ReceiptPaymentVoucher.
                    case AbMenuMaster.FormMYV_Receipts:
                        {
                            _filter_mst_type = "";

                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type += " And p.id = '" + master_id + "'";
                            // GetUserFilter is given p.id here too, and its fragment follows any
                            // id clause.
                            _filter_mst_type += GetUserFilter(apiData_General, "p.id");

                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ReceiptPaymentVoucher,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And p.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // Journal vouchers filter the branch and the id on alias j.
                    case AbMenuMaster.FormJVJournalVoucher:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_JournalVoucher,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                       " And j.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                       " And j.id = '" + master_id + "'"));
                            break;
                        }
                    // Adjustment entries for this menu use alias a for both clauses.
                    case AbMenuMaster.frmMYMAdjustmentEntry:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_MYMAdjustmentEntry,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                       " And a.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                       " And a.id = '" + master_id + "'"));
                            break;
                        }
                    // Expense journals use alias j in their own query.
                    case AbMenuMaster.FormExpenseJournalVoucher:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ExpenseJournalVoucher,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                       " And j.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                       " And j.id = '" + master_id + "'"));
                            break;
                        }
                    // Transfer journals use alias j and the seven-parameter form.
                    case AbMenuMaster.FormTransferJournalVoucher:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_TransferJournalVoucher,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                       " And j.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                       " And j.id = '" + master_id + "'"));
                            break;
                        }
                    // Inter-branch fund transfers filter only on j.branch_id, the branch column of
                    // the transfer row itself.
                    case AbMenuMaster.FormInterBranchFundTransfer:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_InterBranchFundTransfer,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                       " And j.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                       " And j.id = '" + master_id + "'"));
                            break;
                        }
                    // Five delivery menus, GRN among them, share EditList_Delivery and are
                    // separated by the master type parameter.
                    case AbMenuMaster.FormDeliverySales:
                    case AbMenuMaster.FormDeliverySalesReturn:
                    case AbMenuMaster.FormDeliveryPurchase:
                    case AbMenuMaster.GRN:
                    case AbMenuMaster.FormDeliveryPurchaseReturn:
                        {
                            // Delivery lists get the party self-filter and the territory skip, but
                            // no salesman filter.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And d.id = '" + master_id + "'";

                            // A customer or vendor login is limited by d.party_id in every one of
                            // these five lists.
                            if (apiData_General.master_type == AbMenuMaster.FormCustomer || apiData_General.master_type == AbMenuMaster.FormVendor)
                                _filter_mst_type += " And d.party_id = '" + apiData_General.user_id + "'";

                            // The delivery query has to expose the party table as mst_party for
                            // this fragment.
                            _filter_mst_type += GetPartySkipForTerritoryFilter(apiData_General, "mst_party");

                            // The branch clause on d.branch_id goes fourth and the combined filter
                            // last.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Delivery,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And d.branch_id = '" + branch_id + "'"),
                                                            new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // Sales and purchase orders share EditList_Order. Every fragment uses alias o.
                    case AbMenuMaster.FormSOSalesOrder:
                    case AbMenuMaster.FormPONPurchaseOrder:
                        {
                            // Written with '='. The later clauses append to it.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And o.id = '" + master_id + "'";

                            // Tests the caller's type, so a customer or vendor login sees only
                            // orders where it is the party.
                            if (apiData_General.master_type == AbMenuMaster.FormCustomer || apiData_General.master_type == AbMenuMaster.FormVendor)
                                _filter_mst_type += " And o.party_id = '" + apiData_General.user_id + "'";

                            // Only sales orders are narrowed by salesman. Purchase orders are not.
                            if (master_type == AbMenuMaster.FormSOSalesOrder)
                            {
                                // Appended after the party-login clause, so for a customer login
                                // both the own-party and the salesman rules hold.
                                _filter_mst_type += GetSalesmanFilter(apiData_General, "o.salesman_id");
                            }

                            // The territory skip comes last, after the salesman fragment.
                            _filter_mst_type += GetPartySkipForTerritoryFilter(apiData_General, "mst_party");

                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Order,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And o.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // Requisitions use alias r and pass the id clause inline.
                    case AbMenuMaster.FormStockRequisition:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Requisition,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And r.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And r.id = '" + master_id + "'"));
                            break;
                        }

                    // POS orders bind the branch as a String, as POS invoices do, but send no
                    // document status: seven parameters.
                    case AbMenuMaster.FormPOS_Order:
                        {
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And o.id = '" + master_id + "'";
                            // The salesman fragment on o.salesman_id is always appended.
                            _filter_mst_type += GetSalesmanFilter(apiData_General, "o.salesman_id");

                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_POSOrder,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                            new QueryParamML(ParamTypeML.String, branch_id),
                                            new QueryParamML(ParamTypeML.Date, from_date),
                                            new QueryParamML(ParamTypeML.Date, to_date),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }

                    // For a single-location company, branch_id was cleared above for this type
                    // even though it is Core. The branch clause is then empty and settlements of
                    // all branches are listed.
                    case AbMenuMaster.FormPOSTenderSettlement:
                        {
                            // Written with '=', and nothing is appended after it in this case.
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And t.id = '" + master_id + "'";

                            // The branch goes in as a ReplaceInQuery clause on t.branch_id, not as
                            // a bound String, unlike the other POS lists.
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_POSTenderSettlement,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And t.branch_id = '" + branch_id + "'"),
                                                            new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // POS payment receipts bind the branch as a String and filter the id on p.id.
                    // No salesman filter is added.
                    case AbMenuMaster.FormPOSPaymentReceipt:
                        {
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And p.id = '" + master_id + "'";

                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_POSPaymentReceipt,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                            new QueryParamML(ParamTypeML.String, branch_id),
                                            new QueryParamML(ParamTypeML.Date, from_date),
                                            new QueryParamML(ParamTypeML.Date, to_date),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // Alteration orders pass the id clause inline on o.id and bind the branch as a
                    // String.
                    case AbMenuMaster.FormPOSAlterationOrder:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_POSAlterationOrder,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.String, branch_id),
                                                            new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And o.id = '" + master_id + "'"));
                            break;
                        }
                    // Alteration deliveries use d.id and otherwise match the alteration order
                    // call.
                    case AbMenuMaster.FormPOSAlterationDelivery:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_POSAlterationDelivery,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.String, branch_id),
                                                            new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And d.id = '" + master_id + "'"));
                            break;
                        }
                    // Estimates use alias e throughout.
                    case AbMenuMaster.FormEstimateSales:
                        {
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And e.id = '" + master_id + "'";

                            // A party login sees only its own estimates.
                            if (apiData_General.master_type == AbMenuMaster.FormCustomer || apiData_General.master_type == AbMenuMaster.FormVendor)
                                _filter_mst_type += " And e.party_id = '" + apiData_General.user_id + "'";

                            // The salesman filter is always added. Estimates get no territory
                            // skip, while quotations and orders do.
                            _filter_mst_type += GetSalesmanFilter(apiData_General, "e.salesman_id");

                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_Estimate,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And e.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));
                            break;
                        }
                    // Inventory-to-asset moves use alias m and the seven-parameter form.
                    case AbMenuMaster.FormInvAnalysisInventoryToAsset:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_InventoryToAsset,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }
                    // Asset-to-inventory moves mirror the case above with their own query.
                    case AbMenuMaster.FormInvAnalysisAssetToInventory:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_AssetToInventory,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }
                    // Timesheets combine the id clause with the employee filter.
                    case AbMenuMaster.FormEmployeeTimesheet:
                        {
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And m.id = '" + master_id + "'";
                            // Employee rights are applied on m.emp_id, after the optional id
                            // clause.
                            _filter_mst_type += GetEmployeeFilter(apiData_General, "m.emp_id");

                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_Timesheet,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                    " And m.branch_id = '" + branch_id + "'"),
                                            new QueryParamML(ParamTypeML.Date, from_date),
                                            new QueryParamML(ParamTypeML.Date, to_date),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));

                            break;
                        }
                    // Expense claims use alias E for branch, id and employee.
                    case AbMenuMaster.FormEmployeeExpenseClaim:
                        {
                            if (AbValidateData.IsValidGUID(master_id)) _filter_mst_type = " And E.id = '" + master_id + "'";
                            // The employee filter is keyed on E.emp_id.
                            _filter_mst_type += GetEmployeeFilter(apiData_General, "E.emp_id");

                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_ExpenseClaim,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                    " And E.branch_id = '" + branch_id + "'"),
                                            new QueryParamML(ParamTypeML.Date, from_date),
                                            new QueryParamML(ParamTypeML.Date, to_date),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, _filter_mst_type));

                            break;
                        }
                    // Receipt and payment post-dated cheques share EditList_PDC, split by master
                    // type, with alias pdc.
                    case AbMenuMaster.FormPDCReceipt:
                    case AbMenuMaster.FormPDCPayment:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_PDC,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And pdc.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And pdc.id = '" + master_id + "'"));
                            break;
                        }
                    // The branch clause is joined from pieces but reads " And E.branch_id = ...",
                    // the same alias E as the id clause.
                    case AbMenuMaster.FormGSTADJv:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_GSTAdjustmentVoucher,
                                            out _errorMessage,
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                   " And " + "E" + ".branch_id = '" + branch_id + "'"),
                                            new QueryParamML(ParamTypeML.Date, from_date),
                                            new QueryParamML(ParamTypeML.Date, to_date),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                    " And E.id = '" + master_id + "'"));
                            break;
                        }
                    // ITC reversals use alias j for both clauses.
                    case AbMenuMaster.FormGSTITCReverse:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                            DatabaseType.Online,
                                            DataAccess.GetQuerySubType.EditList_GSTITCReverse,
                                            out _errorMessage,
                                             new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                   " And j.branch_id = '" + branch_id + "'"),
                                            new QueryParamML(ParamTypeML.Date, from_date),
                                            new QueryParamML(ParamTypeML.Date, to_date),
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                   " And j.id = '" + master_id + "'"));
                            break;
                        }
                    // Asset transfers use alias m and the seven-parameter form.
                    case AbMenuMaster.FormAssetTransfer:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_AssetTransfer,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And m.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And m.id = '" + master_id + "'"));
                            break;
                        }
                        #endregion
                        #region CRM Activity
                    // CRM leads take a branch and date range, unlike CRM contacts, and use alias
                    // d.
                    case AbMenuMaster.FormCRMLead:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ABCRM_Lead,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And d.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And d.id = '" + master_id + "'"));
                            break;
                        }
                    // CRM tasks use alias t for the branch and the id.
                    case AbMenuMaster.FormCRMTask:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ABCRM_Task,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And t.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And t.id = '" + master_id + "'"));

                            break;
                        }
                    // Appointments use alias t, like tasks, in their own query.
                    case AbMenuMaster.FormCRMAppointment:
                        {
                            dsData = DataAccess.GetData(apiData_General,
                                                            DatabaseType.Online,
                                                            DataAccess.GetQuerySubType.EditList_ABCRM_Appointment,
                                                            out _errorMessage,
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData_General.company_id),
                                                            new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(branch_id) == false ? "" :
                                                                                                        " And t.branch_id = '" + branch_id + "'"),
                                                             new QueryParamML(ParamTypeML.Date, from_date),
                                                            new QueryParamML(ParamTypeML.Date, to_date),
                                                            new QueryParamML(ParamTypeML.ReplaceInQuery, AbValidateData.IsValidGUID(master_id) == false ? "" :
                                                                                                        " And t.id = '" + master_id + "'"));

                            break;
                        }
                        #endregion
                }
                #endregion

                // A query error takes precedence and is returned as Error with the data-access
                // message.
                if (!string.IsNullOrWhiteSpace(_errorMessage))
                    return new ABServiceRetObject(APIReturnCode.Error, _errorMessage);

                // A null dataset, for a type with no case, or an empty result both come back as
                // NotOK, not Error.
                if (ABConvert.IsEmptyDataSet(dsData))
                {
                    // Returned before the offline check, so neither objDataTable nor JsonDataTable
                    // is filled for an empty list.
                    return new ABServiceRetObject(APIReturnCode.NotOK, "EditListDataNotExist");
                }

                // Offline callers get the DataTable object. Online callers get the same first
                // table serialized as JSON.
                if (offlineparameters.offlinemode)
                {
                    // Only the first table is returned, and any further tables in dsData are
                    // dropped. Offline sets objDataTable only; online sets JsonDataTable only.
                    ret_val.objDataTable = dsData.Tables[0];
                }
                else
                    ret_val.JsonDataTable = ABConvert.DataTableToJSon(dsData.Tables[0]);

                #endregion

                // ReturnOK marks ret_val as successful and keeps the data set above.
                return AbGeneralFunction.ReturnOK(ret_val);

            }
            catch (Exception ex)
            {
                // The menu type goes into both the log and the response, so the failing screen can
                // be identified.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "API: GetEditList " + master_type.ToString() + System.Environment.NewLine + ex.Message, "");
                // Example: an exception while listing ledgers returns a message that starts "API:
                // GetEditList FormLedger", then a new line and the exception text, the same text
                // that was logged.
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetEditList " + master_type.ToString() + System.Environment.NewLine + ex.Message.ToString());
            }
        }
    }

}
