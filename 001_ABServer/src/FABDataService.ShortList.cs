/*
 * Builds one short lookup list, such as ledgers, parties, items or fixed reason codes, for the
 * requested list type and returns its first table. GetShortList settles the request context,
 * strips zero-Guid text from new_id and parent_id, and loads five company setups. A single switch
 * then picks a query or builds a table in memory. Most branches bind enterprise and company ids as
 * typed parameters and splice filter text into ReplaceInQuery slots, whose order must match each
 * query. A shared exit reports errors, empty results or the table, while attribute branches may
 * return early or defer to GetMasterList.
 */
using System;
using System.Data;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Builds one short lookup list for the list type asked for. It returns the first table as
        /// JSON, or as a DataTable in offline mode. new_id narrows the list to one record,
        /// parent_id carries a parent or context value, and with_inactive keeps inactive rows.
        /// </summary>
        internal static ABServiceRetObject GetShortList(APIExtendedData apiData, AbMasterListType master_list_type, string new_id, AbMenuMaster master_type = AbMenuMaster.None, string parent_id = "", string vid = "", string vdate = "", bool with_inactive = false)
        {
            // The result object starts as a failure with a generic message. It is handed to
            // GetExtendedData below, and later it is reused only by the two exits that report data
            // or the lack of it. Every failure return in this method builds a new object instead,
            // so this preset "Error" text reaches the caller only if GetExtendedData changes the
            // object and a later path returns it unchanged.
            ABServiceRetObject aBServiceRetObject = new ABServiceRetObject(APIReturnCode.TransactionFailed, "Error");
            // With no request data given, it is rebuilt from the current call context, and the
            // call fails when that is not possible.
            if (apiData == null)
            {
                // GetExtendedData gets the preset result object, a false flag and an empty string.
                // Whatever it returns replaces the null argument, and the check right after
                // decides whether the call can go on at all.
                apiData = APIExtendedData.GetExtendedData(aBServiceRetObject, false, "");
            }
            // This second check catches the case where rebuilding from the call context also gave
            // null. The method then stops before touching any setup or database, so nothing below
            // ever has to guard against a null apiData.
            if (apiData == null)
            {
                // The message carries the list type's enum name. For example, a request for
                // Country that cannot get its context answers "Cannot get apiData for Country"
                // with TransactionFailed.
                return new ABServiceRetObject(APIReturnCode.TransactionFailed, "Cannot get apiData for " + master_list_type.ToString());
            }
            // The text form of an all-zero Guid is removed, so such an id counts as "no id".
            // IsValidGUID then fails and no single-record clause is added.
            new_id = ABConvert.ToString(new_id).Replace(Guid.Empty.ToString(), "");
            // parent_id gets the same treatment, so a zero Guid adds no parent filter.
            parent_id = ABConvert.ToString(parent_id).Replace(Guid.Empty.ToString(), "");          
            // mm is the menu-master form of the requested list type, worked out once. Many shared
            // queries take it as an Int parameter to tell apart list types that run the same SQL,
            // such as the eight invoice and return kinds under fltInvoice. Prefix passes the
            // master_type argument instead, and the party branches convert master_list_type again
            // inline.
            AbMenuMaster mm = ABConvertBusiness.ToMenuMaster(master_list_type);
            // This is read once and decides between MDB and MySQL expressions in the filters
            // below.
            bool offlinemodeforservice = offlineparameters.isMDBDataModeforService();
            // str_condition collects extra WHERE text. Only one case of the switch runs, so every
            // case starts with it empty. The cases that reset it with = "" and the cases that
            // append with += therefore begin from the same empty text.
            string str_condition = string.Empty;         
            // Everything from loading setups to building the response runs inside this try. A
            // failure in any query helper, row loop, cast or column rename ends in the catch at
            // the bottom and is returned as a failed result, not thrown to the caller.
            try
            {
                // Every setup must load even when the requested list does not use it. Any missing
                // setup fails the whole call.
                AbICompanyGeneralSetup company_general_setup = ServerStatic.GetCompanyGeneralSetup(apiData);
                // The general setup is the most used of the five. Its multi-location flag, SMS
                // URL, parent company and chart-of-accounts flag all steer filters further down.
                if (company_general_setup == null)
                {
                    // Each setup failure names both the missing setup and the list type. For
                    // example, a missing inventory setup during an Item request answers "Cannot
                    // get InventorySetup for Item".
                    return new ABServiceRetObject(APIReturnCode.TransactionFailed, "Cannot get GeneralSetup for " + master_list_type.ToString());
                }
                // inventory_setup is read later by the item, fixed-asset, item-master and sub-item
                // attribute branches, and by the warehouse filter of ItemWithBalance_Today.
                AbIInventorySetup inventory_setup = ServerStatic.GetCompanyInventorySetup(apiData);
                if (inventory_setup == null)
                {
                    return new ABServiceRetObject(APIReturnCode.TransactionFailed, "Cannot get InventorySetup for " + master_list_type.ToString());
                }
                // Within this method, finance_setup feeds only the ledger attribute branch, which
                // reads its ledger_document_attribute array by slot index.
                AbIFinanceSetup finance_setup = ServerStatic.GetCompanyFinanceSetup(apiData);
                if (finance_setup == null)
                {
                    return new ABServiceRetObject(APIReturnCode.TransactionFailed, "Cannot get FinanceSetup for " + master_list_type.ToString());
                }
                // hrsetup supplies the timesheet_attribute array used by the timesheet attribute
                // branch. A null setup stops the call here, before any list type is looked at.
                AbIHRPayrollOthers hrsetup = ServerStatic.GetHRPayrollOthersSetup(apiData);
                if (hrsetup == null)
                {
                    return new ABServiceRetObject(APIReturnCode.TransactionFailed, "Cannot get HRPayrollOthers for " + master_list_type.ToString());
                }
                AbICompanyBasicInformation company_basic_setup = ServerStatic.GetCompanyBasicSetup(apiData);                
                if (company_basic_setup == null)
                {
                    return new ABServiceRetObject(APIReturnCode.TransactionFailed, "Cannot get BasicSetup for " + master_list_type.ToString());
                }
                // The company id list is worked out once and passed into every item, group, unit,
                // tax and attribute query that takes it.
                string companyids = GetRecursiveParentCompany(apiData, company_general_setup.parent_company_id);
                // dataSetData holds whatever the chosen case produced, from a query or built in
                // memory. Only its first table is ever returned, so any extra tables a query
                // yields are dropped at the exit.
                DataSet dataSetData = null;
                // errorMsg is the out target of each DataAccess.GetData call. When a case makes
                // more than one call, only the text left by the last call reaches the check after
                // the switch. Any non-empty value turns the whole result into TransactionFailed,
                // even when rows came back.
                string errorMsg = string.Empty;                
                // Each case sets dataSetData and breaks to the shared exit below. The attribute
                // cases differ: they return directly when the attribute is not applicable or
                // points to another master list.
                switch (master_list_type)
                {
                    case AbMasterListType.CustomReport:
                        // The saved custom reports for this enterprise and company are read first.
                        // Their errorMsg is kept, so a failing read fails the whole call even
                        // though the 20 numbered rows would still be built from nothing.
                        DataSet dt_Custom = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltCustomReport, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            );                       
                        // Columns added by name alone are string columns in a DataTable. The int
                        // id assigned below is stored as its text form, so callers receive "id" as
                        // text in this list.
                        DataTable dtcustom = new DataTable();
                        dtcustom.Columns.Add("id");
                        dtcustom.Columns.Add("name");
                        dtcustom.Columns.Add("code");
                        // There are always 20 slots, with ids running from CustomReport to
                        // CustomReport + 19 and names numbered 1 to 20. code holds the saved
                        // report name, or stays empty when no saved report has that type.
                        for (int i = 0; i < 20; i++)
                        {
                            // One row is created per slot whether or not a saved report exists for
                            // it, so the table always has exactly 20 rows.
                            DataRow rowCustom = dtcustom.NewRow();
                            // For i = 0 the id is the CustomReport value itself and the name is
                            // "Custom Report 1". For i = 19 the id is CustomReport + 19 and the
                            // name is "Custom Report 20".
                            rowCustom["id"] = (int)AbMenuMaster.CustomReport + i;
                            rowCustom["name"] = "Custom Report " + (i + 1);
                            // With no saved custom reports, all 20 rows are still returned with an
                            // empty code.
                            if (!AbValidateData.IsNotValidDataSet(dt_Custom))
                            {
                                // The Select expression compares report_type with this slot's id.
                                // If several saved reports share the same type, only the first
                                // match's report_name is copied into code.
                                DataRow[] dr_Custom = dt_Custom.Tables[0].Select("report_type = " + ((int)AbMenuMaster.CustomReport + i));
                                if (dr_Custom != null && dr_Custom.Length > 0)
                                {
                                    rowCustom["code"] = dr_Custom[0]["report_name"];
                                }
                            }
                            // The row is added after its code is settled, so a slot with no saved
                            // report keeps its code cell empty.
                            dtcustom.Rows.Add(rowCustom);
                        }
                        // The built table is wrapped in a new DataSet, so the shared exit can read
                        // Tables[0] the same way it does for query results.
                        dataSetData = new DataSet();
                        dataSetData.Tables.Add(dtcustom);
                        break;
                    case AbMasterListType.GSTIN:
                        // Single-location companies read the GSTIN from the company record, and
                        // multi-location companies read it per location.
                        if (company_general_setup.is_multi_location == false)
                        {
                            // Both GSTIN queries get the same enterprise and company parameters.
                            // Only the query chosen differs, and new_id and with_inactive play no
                            // part here.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltGSTIN_Company, out errorMsg,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                              , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                              );
                        }
                        else
                        {
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltGSTIN_Location, out errorMsg,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                              , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                              );
                        }
                        break;
                    case AbMasterListType.Prefix:
                        // Prefix builds its whole condition into one ReplaceInQuery value: the id
                        // clause first, then the inactive filter with no table alias. With no
                        // valid new_id, only the inactive text remains.
                        str_condition += (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : "");
                        str_condition += GetInactiveString(with_inactive, "");
                        // The last parameter is the master_type argument, not mm, so the prefixes
                        // depend on the document type the caller passes. With the default None,
                        // the number of None is sent.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPrefix, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                          , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                          , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                          , new QueryParamML(ParamTypeML.Int, master_type.GetHashCode())
                          );
                        break;
                    case AbMasterListType.City:
                        // City passes the id clause and the inactive filter as two separate
                        // ReplaceInQuery values. Their order must match the two slots in the
                        // fltCity text.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltCity, out errorMsg,
                         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                         , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                         );
                        break;
                    case AbMasterListType.Port:
                        // Port's id clause and inactive filter both name a table alias, so the
                        // port query text must define that alias for the spliced clauses to work.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPort, out errorMsg,
                         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                         , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And p.id = '" + new_id + "'" : ""))
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "P"))
                         );
                        // combined_address is built for each row from its address parts and the
                        // country name.
                        if (!AbValidateData.IsNotValidDataSet(dataSetData))
                        {
                            // Each returned row is changed in place. The query must therefore
                            // return a writable combined_address column alongside the address,
                            // country, state_name, city_name and pin columns read here.
                            foreach (DataRow dr in dataSetData.Tables[0].Rows)
                            {
                                // The country column is looked up through GetCountryInfo and only
                                // its name is used. The address parts and that name go to
                                // GetCombinedAddress, whose result replaces the cell.
                                dr["combined_address"] = GetCombinedAddress(ABConvert.ToString(dr["address"]
                                    ), FABUtilityService.GetCountryInfo(ABConvert.ToString(dr["country"])).name
                                    , ABConvert.ToString(dr["state_name"]), ABConvert.ToString(dr["city_name"]), ABConvert.ToString(dr["pin"]));
                            }
                        }
                        break;
                    case AbMasterListType.ExpenseHead:
                        // ExpenseHead ignores with_inactive. The fixed clause " And E.Inactive =0"
                        // is sent in every case, so inactive heads are left out even when the
                        // caller asks for them.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltExpenseHeadMaster, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And E.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, " And E.Inactive =0")
                        );
                        break;
                    case AbMasterListType.Investment:
                        // Investment follows the common pattern of an optional id clause plus the
                        // inactive filter with no alias, each in its own slot after the two ids.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltInvestment, out errorMsg,
                         new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                         , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                         );
                        break;
                    case AbMasterListType.ContactList:
                    case AbMasterListType.LeadList:
                    case AbMasterListType.ProspectList:
                    case AbMasterListType.ABCRM_Contact_NotInInternalTeam:
                        // Leads are rows of the lead contact type, prospects are every other type,
                        // the internal team the employees' contacts, and ContactList has no type filter.
                        if (master_list_type == AbMasterListType.ABCRM_Contact_NotInInternalTeam)
                        {
                            // The internal-team variant keeps every contact whose type differs
                            // from the internal contact type. Its clause is assigned, not
                            // appended, which is the same because the condition is empty here.
                            str_condition = " and contact_type <> " + ABCRM_ContactType.CRM_LEAD_CONTACT_TYPE_INTERNAL.GetHashCode();
                        }
                        else if (master_list_type == AbMasterListType.LeadList)
                        {
                            // LeadList keeps only rows whose contact_type equals the Lead number.
                            // For example, the text becomes " and contact_type = " followed by
                            // that number.
                            str_condition = " and contact_type = " + ABCRM_ContactType.Lead.GetHashCode();
                        }
                        else if (master_list_type == AbMasterListType.ProspectList)
                        {
                            // ProspectList is the exact complement of LeadList over contact_type:
                            // every type except Lead.
                            str_condition = " and contact_type <> " + ABCRM_ContactType.Lead.GetHashCode();
                        }

                        // ContactList reaches this point with an empty condition, so its final
                        // text is only the inactive filter qualified by the table name
                        // abcrm_mst_contact.
                        str_condition += GetInactiveString(with_inactive, "abcrm_mst_contact");
                        // The id clause and the type-plus-inactive text go into two separate slots
                        // after the ids, so both must find matching placeholders in
                        // fltABCRM_Contact.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltABCRM_Contact, out errorMsg,
                          new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                          , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                          , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And abcrm_mst_contact.id = '" + new_id + "'" : "")
                          ), new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                          );
                        if (dataSetData != null)
                        {
                            // UpdateMenuString receives the first table with the column names
                            // Master_type and vtype. It runs only when GetData returned a DataSet.
                            FABUtilityService.UpdateMenuString(apiData, dataSetData.Tables[0], "Master_type", "vtype");
                        }
                        break;
                    case AbMasterListType.ProspectCustomer:
                        // ProspectCustomer sends no inactive filter, so with_inactive has no
                        // effect on this list. new_id is matched against the alias c.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltABCRM_ProspectCustomer, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And c.id = '" + new_id + "'" : ""))
                       );
                        break;                   
                    case AbMasterListType.Lead:
                        // Lead likewise has no inactive slot. It only narrows by id when new_id is
                        // a valid Guid.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltABCRM_Lead, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.LeadStage:
                    case AbMasterListType.ProspectStage:
                        // Lead and prospect stages share one query. mm, sent last, is what
                        // separates the two lists, while the id clause and inactive filter work
                        // the same for both.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltABCRM_LeadStage, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : "")
                       ), new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                       , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                       );
                        break;
                    case AbMasterListType.MessageTemplate:
                    case AbMasterListType.SMSTemplate:
                    case AbMasterListType.EmailTemplate:                        
                        // The id clause is added first, so it comes before the scope, mode and
                        // document-type clauses in the final text for all three template kinds.
                        if (AbValidateData.IsValidGUID(new_id))
                        {
                            str_condition = str_condition + " And id = '" + new_id + "'";
                        }
                        // This is set when default SMS templates are built in memory, so the
                        // database query below is skipped.
                        bool bypassCode = false;
                        if (master_list_type == AbMasterListType.MessageTemplate)
                        {
                            // The template query gets no enterprise or company parameters, so this
                            // scoping must live in the condition text.
                            str_condition = str_condition + " and enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' ";
                            // Each template kind ends its block with a mode clause. Here it is "
                            // and mode = " followed by the WhatsApp number, so WhatsApp templates
                            // never mix with SMS or email ones.
                            str_condition = str_condition + " and mode = " + ABCommunicationMode.WhatsApp.GetHashCode();
                        }
                        else if (master_list_type == AbMasterListType.SMSTemplate)
                        {
                            // Without an SMS URL the company has no own templates. Built-in
                            // defaults for the document type are used when there are any.
                            // Otherwise the query reads shared rows whose enterprise and company
                            // are null.
                            if (string.IsNullOrWhiteSpace(company_general_setup.sms_url))
                            {
                                // Defaults are looked up only for a specific document type. With
                                // master_type None this block is skipped, and the shared rows with
                                // null enterprise and company are queried instead.
                                if (master_type != AbMenuMaster.None)
                                {
                                    // The returned list supplies id and name for each default.
                                    // Only those two fields are copied into the new table.
                                    var lstSMSTemplate = FABUtilityService.GetDefaultSMSTemplate(master_type);
                                    // An empty default list leaves bypassCode false. The query
                                    // then still runs with the null scope, the SMS mode and the
                                    // vtype clause added below.
                                    if (lstSMSTemplate.Count > 0)
                                    {
                                        DataTable dtTemplate = new DataTable();
                                        dtTemplate.Columns.Add("id");
                                        dtTemplate.Columns.Add("name");
                                        foreach (var aSMSTemplate in lstSMSTemplate)
                                        {
                                            DataRow newRow = dtTemplate.NewRow();
                                            newRow["id"] = aSMSTemplate.id;
                                            newRow["name"] = aSMSTemplate.name;
                                            dtTemplate.Rows.Add(newRow);
                                        }
                                        dataSetData = new DataSet();                                        
                                        dataSetData.Tables.Add(dtTemplate);
                                        bypassCode = true;
                                    }
                                }
                                // This is added even when the in-memory defaults were used, but it
                                // has no effect then because the query is skipped.
                                str_condition += " and enterprise_id is null and company_id is null ";
                            }
                            else
                            { str_condition = str_condition + " and enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' "; }
                            // Trace for SMS with no sms_url and master_type None: the condition is
                            // the null-scope text, then " and mode = " plus the SMS number, with
                            // no vtype clause.
                            str_condition = str_condition + " and mode = " + ABCommunicationMode.SMS.GetHashCode();
                        }
                        else if (master_list_type == AbMasterListType.EmailTemplate)
                        {
                            // Email templates are scoped to the caller's enterprise and company in
                            // the same way as WhatsApp templates. Only the mode number differs.
                            str_condition = str_condition + " and enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' ";
                            str_condition = str_condition + " and mode = " + ABCommunicationMode.Email.GetHashCode();
                        }
                        // The document-type filter applies to all three template kinds when
                        // master_type is given.
                        if (master_type != AbMenuMaster.None)
                        {
                            // For example, an SMS request from a company with an sms_url and
                            // master_type set ends with the company scope, the SMS mode clause and
                            // " and vtype = " plus that document type's number.
                            str_condition = str_condition + " and vtype = " + master_type.GetHashCode();
                        }
                        // When the in-memory table was built, dataSetData is already set and
                        // errorMsg stays empty. The exit then returns the defaults directly.
                        if (!bypassCode)
                        { 
                            // fltEmailSMSTemplate takes the assembled condition as its only
                            // parameter. All scoping for templates therefore lives in
                            // str_condition.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltEmailSMSTemplate, out errorMsg,
                            new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition));
                        }
                        break;
                    case AbMasterListType.ItemMasterTypeMaster:
                        // Both item-master lists come from the Support database with no parameters
                        // at all. They do not receive the caller's enterprise, company, new_id or
                        // with_inactive.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Support, DataAccess.GetQuerySubType.fltABSupport_ItemMasterBusiness, out errorMsg);
                        break;
                    case AbMasterListType.ItemMasterBrandMaster:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Support, DataAccess.GetQuerySubType.fltABSupport_ItemMasterBrand, out errorMsg);
                        break;
                    case AbMasterListType.Company:
                        // Company takes only the enterprise and company ids. Neither this list nor
                        // ChildCompany uses new_id or with_inactive.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltCompany, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        );
                        break;
                    case AbMasterListType.ChildCompany:
                        // ChildCompany runs its own query with the same two ids, so the difference
                        // from Company lies wholly in the query text.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltChildCompany, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        );
                        break;
                    case AbMasterListType.BankReference:
                        // Bank references follow the common pattern: an optional id clause and the
                        // unaliased inactive filter in separate slots.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltBankRef, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.WorkProject:
                        // WorkProject resets the condition and builds both optional clauses
                        // itself. The inactive filter, aliased p, goes in a separate final slot.
                        str_condition = "";
                        if (!string.IsNullOrWhiteSpace(parent_id))
                        {
                            // parent_id is tested only for being non-blank and is then passed
                            // through ABConvert.ToGuid. The clause therefore holds the converted
                            // Guid's text, not the raw argument.
                            str_condition = str_condition + " and p.party_id = '" + ABConvert.ToGuid(parent_id) + "'";
                        }
                        // Unlike parent_id, new_id must pass IsValidGUID before its clause is
                        // added. With both present, the party clause comes first.
                        if (AbValidateData.IsValidGUID(new_id))
                        {
                            str_condition = str_condition + " And p.id = '" + new_id + "' ";
                        }
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWorkProject, out errorMsg,
                          new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "p"))
                        );
                        break;
                    case AbMasterListType.WorkActivity:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWorkActivity, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                       );
                        break;
                    case AbMasterListType.ProjectRevenueCategory:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltProjectRevenueCategory, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                       );
                        break;
                    case AbMasterListType.WorkSite:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWorkSite, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                       );
                        break;
                    case AbMasterListType.SalesInvoice:
                    case AbMasterListType.SalesReturn:
                    case AbMasterListType.PurchaseInvoice:
                    case AbMasterListType.PurchaseReturn:
                    case AbMasterListType.DebitNote:
                    case AbMasterListType.PurchaseOrderInvoice:
                    case AbMasterListType.CreditNote:                        
                    case AbMasterListType.PurchaseOrderReturn:
                        // Eight sales and purchase document kinds share fltInvoice. The id clause
                        // uses alias i, and mm, sent last, selects the kind. No inactive filter is
                        // sent, so with_inactive is not used here.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltInvoice, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And i.id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                       );
                        break;
                    case AbMasterListType.SalesDispatch:
                    case AbMasterListType.PurchaseReceipt:
                        // Dispatches and receipts share fltDelivery and are told apart by mm. The
                        // id clause uses alias d, and there is no inactive slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltDelivery, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And d.id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                       );
                        break;

                    case AbMasterListType.Estimate:
                        // Estimate takes only the id clause after the two ids. It gets neither mm
                        // nor an inactive filter.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltEstimate, out errorMsg,
                      new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                      , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                      , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And e.id = '" + new_id + "'" : ""))
                      );
                        break;                   
                    case AbMasterListType.SalesOrder:
                    case AbMasterListType.PurchaseOrder:
                        // Sales and purchase orders share fltOrder and are told apart by mm.
                        // new_id is matched against alias o.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltOrder, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And o.id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                       );
                        break;
                    case AbMasterListType.POSOrder:
                        // POSOrder passes parent_id as a bound String value instead of building a
                        // clause from it, so the query text decides how it is used. An empty
                        // parent_id is still sent.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPOSOrder, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And o.id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.String, parent_id)
                       );
                        break;
                    case AbMasterListType.POSAlterationOrder:
                        // The alteration order query takes parent_id and vid as two String values
                        // after the id clause, in that order. vid is used by this branch only.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPOSAlterationOrder, out errorMsg,
                      new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                      , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                      , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And o.id = '" + new_id + "'" : ""))
                      , new QueryParamML(ParamTypeML.String, parent_id)
                      , new QueryParamML(ParamTypeML.String, vid)
                      );
                        break;
                    case AbMasterListType.POSAlterationDelivery:
                        // The alteration delivery matches new_id against alias d and takes
                        // parent_id as a String value in the last slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPOSAlterationDelivery, out errorMsg,
                     new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                     , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                     , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And d.id = '" + new_id + "'" : ""))
                     , new QueryParamML(ParamTypeML.String, parent_id)
                     );
                        break;
                    case AbMasterListType.ItemSpecificationType:
                        // The specification type list sends only the id clause after the two ids.
                        // It has no inactive filter and no company id list.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemSpecificationType, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And S.ID = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.Brand:
                    case AbMasterListType.BrandException:
                        // The id clause is appended first, so for Brand the per-user skip subquery
                        // follows it. BrandException ends with just the optional id clause.
                        str_condition += (AbValidateData.IsValidGUID(new_id) ? " And b.ID = '" + new_id + "'" : "");
                        // Only Brand removes the brands the user is told to skip, while
                        // BrandException lists them all.
                        if (master_list_type == AbMasterListType.Brand)
                        {
                            // The subquery matches skip rows on the brand row's own company_id,
                            // the Brand data-access type number and the caller's user_id. Brands
                            // listed there for this user are dropped.
                            str_condition = str_condition + " and b.id not in (select master_id from con_user_permission_data_skip where company_id = b.company_id and type = " +
                                AbDataAccessRight.Brand.GetHashCode() + " and user_id = '" + apiData.user_id + "') ";
                        }
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltBrand, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                       );
                        break;
                    case AbMasterListType.BrandWithImage:
                        // BrandWithImage applies the same per-user brand skip as Brand before
                        // images are resolved.
                        str_condition += (AbValidateData.IsValidGUID(new_id) ? " And b.ID = '" + new_id + "'" : "");
                        if (master_list_type == AbMasterListType.BrandWithImage)
                        {
                            str_condition = str_condition + " and b.id not in (select master_id from con_user_permission_data_skip where company_id = b.company_id and type = " +
                                AbDataAccessRight.Brand.GetHashCode() + " and user_id = '" + apiData.user_id + "') ";
                        }
                        // The image query takes the same three parameters as fltBrand, so the id
                        // and skip clauses travel together in one slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltBrandWithImage, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                       );

                        if (!AbValidateData.IsNotValidDataSet(dataSetData))
                        {
                            foreach (DataRow dr in dataSetData.Tables[0].Rows)
                            {
                                // Each brand row's url column is overwritten with an attachment
                                // URL for the BrandWithImage master, keyed by the row id. Both
                                // trailing arguments are empty here, while the item image lists
                                // pass the row's company_code.
                                dr["url"] = GetAttachmentURL(apiData
                                  , AbMenuMaster.BrandWithImage
                                  , ABConvert.ToString(dr["id"])
                                    , URLType.MasterImageCase
                                    , "", "");
                            }
                        }
                        break;
                    case AbMasterListType.PickPack:
                        // PickPack matches new_id against p.master_id, not an id column, so new_id
                        // selects by the master record.
                        str_condition += (AbValidateData.IsValidGUID(new_id) ? " And p.master_id = '" + new_id + "'" : "");
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPickPack, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                       );
                        break;
                    case AbMasterListType.ItemSpecificationTypeTextBox:
                        // The text-box variant reuses fltItemSpecificationType and adds an
                        // input_type clause after the optional id clause.
                        str_condition = (AbValidateData.IsValidGUID(new_id) ? " And S.ID = '" + new_id + "'" : "");
                        // Example: with no new_id, the condition is just " And S.input_type = "
                        // followed by the TextBoxOnly number. Only text-box specification types
                        // come back.
                        str_condition = str_condition + " And S.input_type = " + ABSpecificationInputType.TextBoxOnly.GetHashCode();
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemSpecificationType, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                       );
                        break;
                    case AbMasterListType.ComplaintMaster:
                        // Complaint masters and categories both use alias C for the id clause and
                        // send no inactive filter.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltComplaintMaster, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And C.ID = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.ItemSpecificationGroup:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemSpecificationGroup, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And G.ID = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.ComplaintCategory:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltComplaintCategory, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And C.ID = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.ProspectCategory:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltProspectCategory, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And P.ID = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.ItemSpecificationTemplate:
                        // The five item template lists that follow match new_id against
                        // T.master_id, not an id column. None of them sends an inactive filter.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemSpecificationTemplate, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And T.master_id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.ItemSpecificationValues:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemSpecificationValues, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And V.ID = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.FreeItemTemplate:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltFreeItemTemplate, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And T.master_id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.SuggestedItemTemplate:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltSuggestedItemTemplate, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And T.master_id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.SimilarItemTemplate:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltSimilarItemTemplate, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And T.master_id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.ItemSetTemplate:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemSetTemplate, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And T.master_id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.ApplicableCurrency:
                        // ApplicableCurrency treats new_id as a currency code, not a Guid.
                        // Backslashes are stripped and each single quote is doubled before the
                        // text is spliced in, so an input such as O'K becomes O''K. A blank new_id
                        // adds no clause.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltApplicableCurrency, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (string.IsNullOrWhiteSpace(new_id) ? "" : " And code = '" + new_id.Replace("\\", "").Replace("'", "''") + "'"))
                        );
                        break;
                    case AbMasterListType.PaymentTerms:
                        // Payment terms, stages and milestone payments each pair the optional id
                        // clause with the unaliased inactive filter, in that slot order.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPaymentTerms, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.PaymentStage:                        
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPaymentStage, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                            );                        
                        break;
                    case AbMasterListType.ProgressMilestonePayment:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltProgressMilestonePayment, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.BillOfMaterial:
                        // Bill of materials uses new_id as tr_bom.master_id. When parent_id is
                        // non-blank, it also filters on the finished item converted by ToGuid. The
                        // two clauses go into separate slots.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltBillOfMaterial, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And tr_bom.master_id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, ((!string.IsNullOrWhiteSpace(parent_id) ? " And tr_bom.finish_item_id = '" + ABConvert.ToGuid(parent_id) + "'" : "")))
                        );
                        break;
                    case AbMasterListType.AssetNo:
                        // AssetNo does not use new_id. It filters only by item, taking parent_id
                        // as the item id when it is a valid Guid. Otherwise no item clause is
                        // added.
                        if (AbValidateData.IsValidGUID(parent_id))
                        {
                            str_condition = " and item_id = '" + parent_id + "' ";
                        }
                        // The condition is either empty or the item clause, spliced into the third
                        // slot of fltAssetNo.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltAssetNo, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.TDSSection:
                        // GetAllTDSSection produces the data itself and does not write errorMsg.
                        // errorMsg stays empty, so only an empty result can change the answer to
                        // "Data Not Exist".
                        dataSetData = GetAllTDSSection(apiData, with_inactive);
                        break;
                    case AbMasterListType.MappingCode:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltMappingCode, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        );
                        break;
                    case AbMasterListType.Agent:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltAgent, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.ServiceItem:
                        // ServiceItem reads job-card service items and gets no inactive filter, so
                        // inactive rows depend only on the query text.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltJobcardServiceItem, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        );
                        break;
                    case AbMasterListType.EmployeeShift:                        
                        // EmployeeShift puts the inactive filter in the last slot after the
                        // optional id clause, closing the call on the same line.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltEmployeeShift, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "")));
                        break;
                    case AbMasterListType.EmployeeLateEarlyRule:
                    case AbMasterListType.EmployeeLateEarlyRule_All:
                            // Both late/early rule lists run the same query with the same
                            // parameters, so they return the same rows.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltEmployeeLateEarlyRule, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                            );
                        break;
                    case AbMasterListType.LeaveMaster:                       
                            str_condition = "";
                            if (AbValidateData.IsValidGUID(new_id))
                            {
                                // The leave id clause is added first. The employee clause, when
                                // present, follows it.
                                str_condition = str_condition + " And id = '" + new_id + "'";
                            }
                            if (AbValidateData.IsValidGUID(parent_id))
                            {
                                // parent_id is taken as an employee id. Only leaves listed as
                                // applicable to that employee within the caller's enterprise are
                                // kept. With both ids valid, both clauses apply together.
                                str_condition = str_condition + " And id in (select leave_id from mst_employee_leave_applicable where enterprise_id = '" + apiData.enterprise_id + "' and emp_id = '" + parent_id + "')";
                            }
                            // LeaveMaster sends no inactive filter. The whole condition goes into
                            // a single slot after the two ids.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLeaveMaster, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                            );                        
                        break;
                    case AbMasterListType.LeaveCashable:                        
                            // Cashable and transferable leave lists each take only the optional id
                            // clause.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLeaveCashable, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            );
                        break;
                    case AbMasterListType.LeaveTransferable:                        
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLeaveTransferable, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            );                       
                        break;
                    case AbMasterListType.DashboardKeyFigureGroup:
                        // The dashboard key figure groups, widgets and WhatsApp plans come from
                        // helpers that take no arguments. errorMsg stays empty for these three.
                        dataSetData = GetDashboardKeyFigureGroup();
                        break;
                    case AbMasterListType.DashboardWidget:
                        dataSetData = GetDashboardWidget();
                        break;
                    case AbMasterListType.WhatsAppPlan:
                        dataSetData = GetWhatsAppPlan();
                        break;
                    case AbMasterListType.Company_SelectionList:
                        // The selection list comes from the Static database. It is keyed by
                        // enterprise and user, not by company.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Static, DataAccess.GetQuerySubType.GetCompanySelectionList, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        );
                        if (dataSetData != null)
                        {
                            // The columns are renamed to id and name so this list has the same
                            // shape as the other lists.
                            dataSetData.Tables[0].Columns["company_id"].ColumnName = "id";
                            dataSetData.Tables[0].Columns["company_name"].ColumnName = "name";
                        }

                        break;                    
                    case AbMasterListType.LoyaltyCard:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLoyaltyCard, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        );                       
                        break;
                    case AbMasterListType.POSCustomer:
                        // POSCustomer matches new_id against alias c and sends no inactive filter.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPOSCustomer, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And c.id = '" + new_id + "'" : ""))
                        );
                        break;
                    case AbMasterListType.Employee:
                        // The caller's employee visibility filter is added after the optional id
                        // clause.
                        str_condition = (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : "");
                        // GetEmployeeFilter is given the column name id, so its returned text must
                        // refer to that column of the employee query.
                        str_condition += GetEmployeeFilter(apiData, "id");
                        // The last parameter is the end of the month containing the current server
                        // date, from ABConvert.ToMonthEndDate(DateTime.Now). The result can
                        // therefore change from month to month.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltEmployee, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        , new QueryParamML(ParamTypeML.DateTime, ABConvert.ToMonthEndDate(DateTime.Now))
                        );
                        break;                    
                    case AbMasterListType.Employee_All:
                        // Employee_All uses a separate query and does not apply GetEmployeeFilter.
                        // Only the portal-user rule below can narrow it besides new_id.
                        str_condition = (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : "");
                        // A progress-portal user sees only their own employee row.
                        if (apiData.master_type == AbMenuMaster.ProgressPortalUser)
                        { str_condition = str_condition + " and id = '" + apiData.user_id + "'"; }
                        // The optional id clause and the portal clause share one slot, so a portal
                        // user asking for another id gets no rows.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltEmployeeAll, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.TenderType:
                    case AbMasterListType.TenderTypeDueOnVendor:
                    case AbMasterListType.TenderTypePurchaseParty:
                    case AbMasterListType.TenderCreditType:
                        // The tender condition starts with the inactive filter. The three narrowed
                        // variants then add a type clause, while plain TenderType keeps only the
                        // inactive filter.
                        str_condition = GetInactiveString(with_inactive, "");
                        if (master_list_type == AbMasterListType.TenderTypeDueOnVendor)
                        {
                            // Example: TenderTypeDueOnVendor gives " And mst_tender_type.type in
                            // (" followed by the All, PaymentTerms and ChequeOnPayment numbers
                            // separated by commas.
                            str_condition = str_condition + " And mst_tender_type.type in (" + ABTenderType.All.GetHashCode() + ", " +
                                ABTenderType.PaymentTerms.GetHashCode() + ", " + ABTenderType.ChequeOnPayment.GetHashCode() + ") ";
                        }
                        else if (master_list_type == AbMasterListType.TenderTypePurchaseParty)
                        {
                            // Purchase-party tenders keep only the All type.
                            str_condition = str_condition + " And mst_tender_type.type in (" + ABTenderType.All.GetHashCode() + ") ";
                        }
                        else if (master_list_type == AbMasterListType.TenderCreditType)
                        {
                            // TenderCreditType keeps only the Credit type.
                            str_condition = str_condition + " And mst_tender_type.type in (" + ABTenderType.Credit.GetHashCode() + ") ";
                        }
                        // The id clause and the type condition go into separate slots. new_id is
                        // matched against id with no alias.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltTenderType, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.POSCounter:
                        // POSCounter adds the caller's user_id as a Guid parameter after the id
                        // clause. POSCounterAll below does not send it.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPOSCounter, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And c.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        );
                        break;
                    case AbMasterListType.POSCounterAll:
                        // POSCounterAll has the same id clause under alias c but no user
                        // parameter.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPOSCounterAll, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And c.id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.Country:                      
                            // GetAllCountry gets false here and true for Country_All. No request
                            // data is passed, and errorMsg is left empty.
                            dataSetData = FABUtilityService.GetAllCountry(false);
                            break;                    
                    case AbMasterListType.Country_All:  
                            // Country_All differs from Country only in the flag passed to
                            // GetAllCountry.
                            dataSetData = FABUtilityService.GetAllCountry(true);
                            break;
                    case AbMasterListType.SalesExecutive:
                        // The salesman filter limits the list to executives the caller may see.
                        str_condition += GetSalesmanFilter(apiData, "s.id");
                        // The id clause comes after the salesman filter. The inactive filter, with
                        // alias s, goes into its own slot.
                        str_condition += (AbValidateData.IsValidGUID(new_id) ? " And s.id = '" + new_id + "'" : "");
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltSalesExecutive, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "s"))
                       );
                        break;
                    case AbMasterListType.Transporter:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltTransporter, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.Customer:
                    case AbMasterListType.Vendor:
                    case AbMasterListType.CustomerVendor_Parties:
                        // Party lists start from the inactive filter on alias P. The salesman,
                        // portal and territory clauses follow in that order.
                        str_condition = GetInactiveString(with_inactive, "P");                        
                        if (master_list_type == AbMasterListType.Customer)
                        {
                            // Only the customer list applies the salesman filter. Vendors and
                            // combined parties do not.
                            str_condition += GetSalesmanFilter(apiData, "P.sales_executive_id");
                        }
                        // Portal employee and HR logins see only the party whose id equals their
                        // own user id.
                        if (apiData.master_type == AbMenuMaster.ProgressPortal_Employee || apiData.master_type == AbMenuMaster.ProgressPortal_HR)
                        {
                            str_condition = str_condition + " And P.id = '" + apiData.user_id + "'";
                        }

                        // Parties in territories the user must skip are removed.
                        str_condition += GetPartySkipForTerritoryFilter(apiData, "P");

                        // The party id clause, the menu-master number computed again from
                        // master_list_type, and the combined condition are sent in this order
                        // after the two ids.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPartyWithAddress, out errorMsg,
                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                         , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And P.id = '" + new_id + "'" : ""))
                         , new QueryParamML(ParamTypeML.Int, ABConvertBusiness.ToMenuMaster(master_list_type).GetHashCode())
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                         );                       
                        break;
                    case AbMasterListType.ACTypeCustomer:
                        // ACTypeCustomer takes the inactive and portal clauses only. It applies
                        // neither the salesman filter nor the territory skip.
                        str_condition = GetInactiveString(with_inactive, "P");
                        if (apiData.master_type == AbMenuMaster.ProgressPortal_Employee || apiData.master_type == AbMenuMaster.ProgressPortal_HR)
                        {
                            str_condition = str_condition + " And P.id = '" + apiData.user_id + "'";
                        }                        
                        // fltCustomerWithBalance gets the id clause and the condition in separate
                        // slots after the two ids.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltCustomerWithBalance, out errorMsg,
                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                         , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And P.id = '" + new_id + "'" : ""))
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                         );                         
                        break;

                    case AbMasterListType.ACTypeSalesParty:
                    case AbMasterListType.ACTypePurchaseParty:
                        // Sales parties get the salesman filter and purchase parties do not.
                        // Neither variant applies the territory skip.
                        str_condition = GetInactiveString(with_inactive, "P");
                        if (master_list_type == AbMasterListType.ACTypeSalesParty)
                        {
                            str_condition += GetSalesmanFilter(apiData, "P.sales_executive_id");
                        }
                        if (apiData.master_type == AbMenuMaster.ProgressPortal_Employee || apiData.master_type == AbMenuMaster.ProgressPortal_HR)
                        {
                            str_condition = str_condition + " And P.id = '" + apiData.user_id + "'";
                        }
                        // This query is sent the enterprise id but no company id. The id clause,
                        // the menu-master number and the condition follow.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltCustomerVendorWithBalance, out errorMsg,
                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And P.id = '" + new_id + "'" : ""))
                         , new QueryParamML(ParamTypeML.Int, ABConvertBusiness.ToMenuMaster(master_list_type).GetHashCode())
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                         );                       
                        break;                    
                    case AbMasterListType.VendorPriceChart:
                    case AbMasterListType.CustomerPriceChart:
                        // Both price-chart lists use alias SP and are told apart by the
                        // menu-master number of the list type.
                        str_condition = GetInactiveString(with_inactive, "SP");
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltSellingPriceChartWithBalance, out errorMsg,
                           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                         , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And SP.id = '" + new_id + "'" : ""))
                         , new QueryParamML(ParamTypeML.Int, ABConvertBusiness.ToMenuMaster(master_list_type).GetHashCode())
                         , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                         );
                        break;
                    case AbMasterListType.CustomerVendor_Parties_Addresses:
                        // The address list applies the inactive, portal and territory-skip
                        // clauses, but no salesman filter.
                        str_condition = GetInactiveString(with_inactive, "P");
                        if (apiData.master_type == AbMenuMaster.ProgressPortal_Employee || apiData.master_type == AbMenuMaster.ProgressPortal_HR)
                        {
                            str_condition = str_condition + " And P.id = '" + apiData.user_id + "'";
                        }
                        str_condition += GetPartySkipForTerritoryFilter(apiData, "P");
                        // fltCustomerVendor gets no menu-master number, so customer and vendor
                        // addresses come from one query.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltCustomerVendor, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                     , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                     , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And P.id = '" + new_id + "'" : ""))
                     , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                     );                       
                        break;
                    case AbMasterListType.SalesParty:
                    case AbMasterListType.CustomerWithoutSubParty:
                    case AbMasterListType.PurchaseParty:
                        // SalesParty and CustomerWithoutSubParty get the salesman filter.
                        // PurchaseParty does not.
                        if (master_list_type != AbMasterListType.PurchaseParty)
                        {
                            str_condition += GetSalesmanFilter(apiData, "P.sales_executive_id");
                        }
                        // ifnull treats a missing is_subparty as 0, so parties with no value count
                        // as main parties and stay in the list.
                        if (master_list_type == AbMasterListType.CustomerWithoutSubParty) str_condition += " And ifnull(P.is_subparty, 0) = 0";
                        // Unlike the other party lists, the id clause is folded into str_condition
                        // here. The inactive filter travels in its own last slot.
                        str_condition += (AbValidateData.IsValidGUID(new_id) ? " And P.id = '" + new_id + "'" : "");
                        if (apiData.master_type == AbMenuMaster.ProgressPortal_Employee || apiData.master_type == AbMenuMaster.ProgressPortal_HR)
                        {
                            str_condition = str_condition + " And P.id = '" + apiData.user_id + "'";
                        }
                        str_condition += GetPartySkipForTerritoryFilter(apiData, "P");
                        // The slot order here is condition, menu-master number, then inactive
                        // filter. It differs from fltPartyWithAddress, so each query text must
                        // match its own order.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltCustomerVendorWithAddress, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                       new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                       new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition),
                       new QueryParamML(ParamTypeML.Int, ABConvertBusiness.ToMenuMaster(master_list_type).GetHashCode()),
                       new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "P"))
                       );                       
                        break;                    
                    case AbMasterListType.State:
                            // State follows the common pattern with the id clause and the
                            // unaliased inactive filter.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltState, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                            );                        
                        break;
                    case AbMasterListType.ItemGroupParent:
                    case AbMasterListType.ItemGroup:
                    case AbMasterListType.Inventory_ItemGroup:
                        // The three item group lists share fltItemGroup, and mm selects the
                        // variant. The companyids text is spliced raw into the last slot, not
                        // bound as a value.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemGroup, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And G.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "G"))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        );
                        break;
                    case AbMasterListType.ItemGroupWithImage:
                        // The image variant takes the same six parameters as fltItemGroup, in the
                        // same order.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemGroupWithImage, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And G.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "G"))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        );
                        if (!AbValidateData.IsNotValidDataSet(dataSetData))
                        {
                            foreach (DataRow dr in dataSetData.Tables[0].Rows)
                            {
                                // The image URL is built per row from its id and company_code
                                // columns. The query must return both, plus a writable url column.
                                dr["url"] = GetAttachmentURL(apiData
                                  , AbMenuMaster.ItemGroupWithImage
                                  , ABConvert.ToString(dr["id"])
                                    , URLType.MasterImageCase
                                    , "", ABConvert.ToString(dr["company_code"]));
                            }
                        }
                        break;                    
                    case AbMasterListType.SubItem:
                        // Sub items use the full table name mst_sub_item in both the id clause and
                        // the inactive filter, and also receive mm and companyids.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltSubItem, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And mst_sub_item.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "mst_sub_item"))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        );
                        break;                    
                    case AbMasterListType.ItemGroupWithItem:
                        // ItemGroupWithItem sends no companyids, unlike the other item group
                        // lists.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemGroupWithItem, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And G.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "G"))
                        );                        
                        break;
                    case AbMasterListType.Ledger:
                    case AbMasterListType.LedgerCashBank:
                    case AbMasterListType.LedgerReceivable:
                    case AbMasterListType.LedgerPayable:
                    case AbMasterListType.LedgerParty:
                    case AbMasterListType.LedgerNonCashBank:
                    case AbMasterListType.LedgerStock:
                    case AbMasterListType.LedgerBank:
                    case AbMasterListType.LedgerLoan:
                    case AbMasterListType.LedgerDuties:
                    case AbMasterListType.LedgerExcludingStockDuties:
                    case AbMasterListType.LedgerCash:
                    case AbMasterListType.LedgerExpense:
                    case AbMasterListType.LedgerFixAsset:
                        // All fourteen ledger lists share this path: company scope, optional id,
                        // inactive filter on L, then at most one sub-filter picked by the list
                        // type. Plain Ledger gets no sub-filter.
                        str_condition = "";
                        // When the chart of accounts comes from the parent company and a parent
                        // exists, the parent's ledgers are listed alongside this company's.
                        if (company_general_setup.coa_from_parent_company && ABConvert.ToGuid(company_general_setup.parent_company_id) != Guid.Empty)
                        {
                            // Example: with coa_from_parent_company on and parent P, the clause is
                            // " And L.company_id in (" with the company and P quoted. With the
                            // flag off, or with no parent, only the company itself is used.
                            str_condition = str_condition + " And L.company_id in ('" + apiData.company_id + "', '" + company_general_setup.parent_company_id + "') ";
                        }
                        else
                        { str_condition = str_condition + " And L.company_id = '" + apiData.company_id + "' "; }
                        // The ledger id clause follows the company scope, so a new_id outside the
                        // scoped companies returns no row.
                        if (AbValidateData.IsValidGUID(new_id))
                        {
                            str_condition = str_condition + " And L.id = '" + new_id + "'";
                        }
                        // The inactive filter is qualified by L, the ledger alias, and added
                        // before any sub-filter.
                        str_condition += GetInactiveString(with_inactive, "L");
                        if (master_list_type == AbMasterListType.LedgerCashBank)
                        {
                            // Offline MDB syntax and MySQL syntax must stay equivalent in every
                            // ledger sub-filter below.
                            if (offlinemodeforservice)
                            { str_condition = str_condition + " and val(L.cash_bank_type & '') IN (" + AbCashBankType.Cash.GetHashCode() + ", " + AbCashBankType.Bank.GetHashCode() + ") "; }
                            else
                            { str_condition = str_condition + " and IFNULL(L.cash_bank_type,0) IN (" + AbCashBankType.Cash.GetHashCode() + ", " + AbCashBankType.Bank.GetHashCode() + ") "; }
                        }
                        else if (master_list_type == AbMasterListType.LedgerDuties)
                        {
                            // Nature filters go against G, the group alias, so fltLedger must
                            // expose each ledger's group under that alias.
                            str_condition = str_condition + " and G.nature_type IN (" + AbLedgerNature.Duties.GetHashCode() + ") ";
                        }
                        else if (master_list_type == AbMasterListType.LedgerExpense)
                        {
                            str_condition = str_condition + " and G.nature_type IN (" + AbLedgerNature.Expense.GetHashCode() + ") ";
                        }
                        else if (master_list_type == AbMasterListType.LedgerFixAsset)
                        {
                            str_condition = str_condition + " and G.nature_type IN (" + AbLedgerNature.FIXED_ASSET.GetHashCode() + ") ";
                        }
                        else if (master_list_type == AbMasterListType.LedgerExcludingStockDuties)
                        {
                            // This keeps every nature except stock and duties. Ledgers with any
                            // other nature all pass.
                            str_condition = str_condition + " and G.nature_type Not IN (" + AbLedgerNature.Stock.GetHashCode() + ", " + AbLedgerNature.Duties.GetHashCode() + ") ";
                        }
                        else if (master_list_type == AbMasterListType.LedgerLoan)
                        {
                            // In the MDB form, concatenating with '' turns a null field into an
                            // empty string, and val then gives 0. This matches IFNULL(..., 0) in
                            // MySQL, so a missing loan flag counts as not a loan account.
                            if (offlinemodeforservice)
                            { str_condition += " and val(ext.is_loan_account & '') = 1 "; }
                            else
                            { str_condition += " and IFNULL(ext.is_loan_account, 0) = 1 "; }
                        }
                        else if (master_list_type == AbMasterListType.LedgerBank)
                        {
                            // Bank ledgers alone: cash_bank_type must equal the Bank number, with
                            // a missing value read as 0.
                            if (offlinemodeforservice)
                            { str_condition = str_condition + " and val(L.cash_bank_type & '') IN (" + AbCashBankType.Bank.GetHashCode() + ") "; }
                            else
                            { str_condition = str_condition + " and IFNULL(L.cash_bank_type,0) IN (" + AbCashBankType.Bank.GetHashCode() + ") "; }
                        }
                        else if (master_list_type == AbMasterListType.LedgerCash)
                        {
                            // Cash ledgers alone, using the same null-as-zero reading as the bank
                            // filter.
                            if (offlinemodeforservice)
                            { str_condition = str_condition + " and val(L.cash_bank_type & '') IN (" + AbCashBankType.Cash.GetHashCode() + ") "; }
                            else
                            { str_condition = str_condition + " and IFNULL(L.cash_bank_type,0) IN (" + AbCashBankType.Cash.GetHashCode() + ") "; }
                        }
                        else if (master_list_type == AbMasterListType.LedgerNonCashBank)
                        {
                            // Non-cash-bank keeps every ledger whose type, with null read as 0, is
                            // neither Cash nor Bank.
                            if (offlinemodeforservice)
                            { str_condition = str_condition + " and val(L.cash_bank_type & '') Not IN (" + AbCashBankType.Cash.GetHashCode() + ", " + AbCashBankType.Bank.GetHashCode() + ") "; }
                            else
                            { str_condition = str_condition + " and IFNULL(L.cash_bank_type,0) Not IN (" + AbCashBankType.Cash.GetHashCode() + ", " + AbCashBankType.Bank.GetHashCode() + ") "; }
                        }
                        else if (master_list_type == AbMasterListType.LedgerReceivable)
                        {
                            // Receivable ledgers also include ledgers set up as default
                            // receivable-type ledgers for this company.
                            str_condition = str_condition + " and (G.nature_type IN (" + AbLedgerNature.SundryDebtors.GetHashCode() + ") OR L.ID IN (Select gl_id From con_setup_def_ledger where enterprise_id = '" + apiData.enterprise_id
                                + "' And company_id = '" + apiData.company_id + "' And type IN (" + DataAccess.extra_party_receivable_gl_types + "))) ";
                        }
                        else if (master_list_type == AbMasterListType.LedgerStock)
                        {
                            // Stock ledgers are picked by the group's nature alone, with no extra
                            // default-ledger list.
                            str_condition = str_condition + " and G.nature_type IN (" + AbLedgerNature.Stock.GetHashCode() + ") ";
                        }
                        else if (master_list_type == AbMasterListType.LedgerPayable)
                        {
                            // Payable ledgers also include default payable-type ledgers.
                            str_condition = str_condition + " and (G.nature_type IN (" + AbLedgerNature.SundryCreditors.GetHashCode() + ") OR L.ID IN (Select gl_id From con_setup_def_ledger where enterprise_id = '" + apiData.enterprise_id
                                + "' And company_id = '" + apiData.company_id + "' And type IN (" + DataAccess.extra_party_payable_gl_types + ") )) ";
                        }
                        else if (master_list_type == AbMasterListType.LedgerParty)
                        {
                            // Party ledgers take debtor and creditor natures plus the extra party
                            // default ledgers.
                            str_condition = str_condition + " and (G.nature_type IN (" + AbLedgerNature.SundryDebtors.GetHashCode() + ", " + AbLedgerNature.SundryCreditors.GetHashCode() + ") OR L.ID IN (Select gl_id From con_setup_def_ledger where enterprise_id = '" + apiData.enterprise_id
                                + "' And company_id = '" + apiData.company_id + "' And type IN (" + DataAccess.extra_party_gl_types + ")) ) ";
                        }
                        // fltLedger gets no company parameter, so the company restriction above is
                        // the only company scope.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLedger, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.ShopifyShopName:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltShopifyShopName, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        );
                        break;
                    case AbMasterListType.WooCommerceShopName:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWooCommerceShopName, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        );
                        break;
                    case AbMasterListType.LedgerBankOnlinePayment:
                        // The online-payment ledger list repeats the ledger company scope, id and
                        // inactive steps, then keeps bank ledgers only.
                        if (company_general_setup.coa_from_parent_company && ABConvert.ToGuid(company_general_setup.parent_company_id) != Guid.Empty)
                        {
                            str_condition = str_condition + " And L.company_id in ('" + apiData.company_id + "', '" + company_general_setup.parent_company_id + "') ";
                        }
                        else
                        { str_condition = str_condition + " And L.company_id = '" + apiData.company_id + "' "; }
                        // As in the main ledger path, the id clause comes after the company scope.
                        if (AbValidateData.IsValidGUID(new_id))
                        {
                            str_condition = str_condition + " And L.id = '" + new_id + "'";
                        }
                        str_condition += GetInactiveString(with_inactive, "L");
                        // The bank-only filter here uses the same MDB and MySQL pair as
                        // LedgerBank.
                        if (offlinemodeforservice)
                        { str_condition = str_condition + " and val(L.cash_bank_type & '') IN (" + AbCashBankType.Bank.GetHashCode() + ") "; }
                        else
                        { str_condition = str_condition + " and IFNULL(L.cash_bank_type,0) IN (" + AbCashBankType.Bank.GetHashCode() + ") "; }
                        // Only bank ledgers linked to a payout or payment-gateway integration for
                        // this company are listed.
                        str_condition = str_condition + " and L.id in (select bank_id from con_setup_integration where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id
                            + "' and int_type in (" + Integration.AbIntegrationType.BankPayout.GetHashCode() + ", " + Integration.AbIntegrationType.PaymentGateway.GetHashCode() + ")) ";
                        // The integration clause and everything before it share one slot, so
                        // fltLedgerBankOnlinePayment gets only the enterprise id besides it.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLedgerBankOnlinePayment, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.LedgerWithoutSubLedger:
                        // Ledgers without sub-ledgers get the company scope, id and inactive
                        // clauses, but no nature or cash/bank filter.
                        str_condition = "";
                        if (company_general_setup.coa_from_parent_company && ABConvert.ToGuid(company_general_setup.parent_company_id) != Guid.Empty)
                        {
                            str_condition = str_condition + " And L.company_id in ('" + apiData.company_id + "', '" + company_general_setup.parent_company_id + "') ";
                        }
                        else
                        { str_condition = str_condition + " And L.company_id = '" + apiData.company_id + "' "; }
                        if (AbValidateData.IsValidGUID(new_id))
                        {
                            str_condition = str_condition + " And L.id = '" + new_id + "'";
                        }
                        str_condition += GetInactiveString(with_inactive, "L");
                        // The separate query decides which ledgers count as having no sub-ledger.
                        // This branch only supplies the scope text.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLedgerWithoutSubLedger, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.LedgerGroup:
                    case AbMasterListType.LedgerGroupBalanceSheet:
                    case AbMasterListType.LedgerGroupProfitLoss:
                        // Ledger groups use alias G for scope, id and inactive filter, following
                        // the same parent-company rule as ledgers.
                        str_condition = "";
                        if (company_general_setup.coa_from_parent_company && ABConvert.ToGuid(company_general_setup.parent_company_id) != Guid.Empty)
                        {
                            str_condition = str_condition + " And G.company_id in ('" + apiData.company_id + "', '" + company_general_setup.parent_company_id + "') ";
                        }
                        else
                        { str_condition = str_condition + " And G.company_id = '" + apiData.company_id + "' "; }
                        if (AbValidateData.IsValidGUID(new_id))
                        {
                            str_condition = str_condition + " And G.id = '" + new_id + "'";
                        }
                        str_condition += GetInactiveString(with_inactive, "G");
                        // The balance-sheet and profit-and-loss variants add a main_parent_code
                        // clause. Plain LedgerGroup adds none.
                        if (master_list_type == AbMasterListType.LedgerGroupBalanceSheet)
                        {
                            // Balance-sheet groups are limited by top-level parent code to these
                            // two roots, and profit-and-loss groups to the other two.
                            str_condition += " and G.main_parent_code in ('20000000', '10000000') ";
                        }
                        else if (master_list_type == AbMasterListType.LedgerGroupProfitLoss)
                        {
                            str_condition += " and G.main_parent_code in ('30000000', '40000000') ";
                        }
                        // fltLedgerGroup, like the ledger queries, gets only the enterprise id and
                        // the condition.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLedgerGroup, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.SubLedger:
                        // Sub-ledgers follow the same scope rule under alias SL, so a chart taken
                        // from the parent company also brings in the parent's sub-ledgers.
                        str_condition = "";
                        if (company_general_setup.coa_from_parent_company && ABConvert.ToGuid(company_general_setup.parent_company_id) != Guid.Empty)
                        {
                            str_condition = str_condition + " And SL.company_id in ('" + apiData.company_id + "', '" + company_general_setup.parent_company_id + "') ";
                        }
                        else
                        { str_condition = str_condition + " And SL.company_id = '" + apiData.company_id + "' "; }
                        if (AbValidateData.IsValidGUID(new_id))
                        {
                            str_condition = str_condition + " And SL.id = '" + new_id + "'";
                        }
                        str_condition += GetInactiveString(with_inactive, "SL");
                        // The sub-ledger condition holds scope, id and inactive filter in one
                        // slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltSubLedger, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.Item:
                    case AbMasterListType.ItemWithDescription:
                    case AbMasterListType.ItemWithDescriptionWithStock:
                        // The item condition starts with the inactive filter on alias i. Plain
                        // Item adds nothing else.
                        str_condition = GetInactiveString(with_inactive, "i");                        
                        if (master_list_type == AbMasterListType.ItemWithDescription)
                        {
                            // ItemWithDescription keeps items with a non-zero garment type, and
                            // the stock variant drops items marked exclude_in_cvss.
                            if (offlinemodeforservice)
                            { str_condition += " and val(i.garment_item_type & '') <> 0 "; }
                            else
                            { str_condition += " and ifnull(i.garment_item_type, 0) <> 0 "; }
                        }
                        else if (master_list_type == AbMasterListType.ItemWithDescriptionWithStock)
                        {
                            // The stock variant keeps items whose exclude_in_cvss, with null read
                            // as 0, is 0.
                            if (offlinemodeforservice)
                            { str_condition += " and val(i.exclude_in_cvss & '') = 0 "; }
                            else
                            { str_condition += " and ifnull(i.exclude_in_cvss, 0) = 0 "; }
                        }
                        // The condition is the last slot. Before it come the id clause, the
                        // caller's user_id and companyids, in that order.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemAll, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And i.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.ItemWithImage:
                        // ItemWithImage sends the inactive filter directly in the last slot
                        // instead of building a condition.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemAllWithImage, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And i.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "i"))
                        );
                        if (!AbValidateData.IsNotValidDataSet(dataSetData))
                        {
                            foreach (DataRow dr in dataSetData.Tables[0].Rows)
                            {
                                dr["url"] = GetAttachmentURL(apiData
                                  , AbMenuMaster.ItemWithImage
                                  , ABConvert.ToString(dr["id"])
                                    , URLType.MasterImageCase
                                    , "", ABConvert.ToString(dr["company_code"]));
                            }
                        }
                        break;
                    case AbMasterListType.ItemCommon:
                        // ItemCommon reuses the image query and appends a Trading-only type clause
                        // to the inactive filter in the same slot, so only trading items come
                        // back.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemAllWithImage, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And i.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "i") + " And i.type = " + AbItemType.Trading.GetHashCode())
                        );
                        if (!AbValidateData.IsNotValidDataSet(dataSetData))
                        {
                            foreach (DataRow dr in dataSetData.Tables[0].Rows)
                            {
                                // The URLs are built with the ItemWithImage master type, the same
                                // as in the image list above.
                                dr["url"] = GetAttachmentURL(apiData
                                  , AbMenuMaster.ItemWithImage
                                  , ABConvert.ToString(dr["id"])
                                    , URLType.MasterImageCase
                                    , "", ABConvert.ToString(dr["company_code"]));
                            }
                        }
                        break;

                    case AbMasterListType.AssetItem:
                        // Asset items pass only the id clause and the inactive filter on alias i,
                        // with no user or company list.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltAssetItem, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And i.id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "i"))
                       );
                        break;
                    case AbMasterListType.ProjectStage:
                    case AbMasterListType.ProjectStageCategory:
                        // Project stages and stage categories run the same query with the same
                        // parameters, so both return the same rows.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWorkProjectStage, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And s.id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "s"))
                       );                        
                        break;
                    case AbMasterListType.ItemWithStock:
                    case AbMasterListType.ItemWithPurchaseRate:
                    case AbMasterListType.ItemWithSellingRate:
                        str_condition = "";
                        // Example: ItemWithStock yields " and i.type in (" followed by the
                        // Trading, Service, Asset and Expense numbers, comma-separated.
                        if (master_list_type == AbMasterListType.ItemWithStock)
                        {
                            // ItemWithStock lists trading, service, asset and expense items.
                            // Purchase-rate lists material items only, and selling-rate lists
                            // everything except expense items.
                            str_condition = str_condition + " and i.type in (" + AbItemType.Trading.GetHashCode() + ", " +
                                AbItemType.Service.GetHashCode() + ", " + AbItemType.Asset.GetHashCode() + ", " + AbItemType.Expense.GetHashCode() + ")";
                        }
                        else if (master_list_type == AbMasterListType.ItemWithPurchaseRate)
                        {
                            // Purchase-rate lists keep Material items only.
                            str_condition = str_condition + " and i.type in (" + AbItemType.Material.GetHashCode() + ")";
                        }
                        else if (master_list_type == AbMasterListType.ItemWithSellingRate)
                        {
                            // Selling-rate lists drop Expense items and keep every other type.
                            str_condition = str_condition + " and i.type not in (" + AbItemType.Expense.GetHashCode() + ")";
                        }
                        // The id clause is added after the type clause. The inactive filter goes
                        // separately in the last slot.
                        if (AbValidateData.IsValidGUID(new_id))
                        {
                            str_condition = str_condition + " And i.id = '" + new_id + "'";
                        }
                        // Slot order: condition, user_id, companyids, then inactive filter. Each
                        // must line up with fltItem_ItemTypeBased's placeholders.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItem_ItemTypeBased, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "i"))
                        );
                        break;
                    case AbMasterListType.ItemWithSubItem:
                        // Parameter order here differs from the other item queries: companyids and
                        // the inactive filter come before user_id.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemWithSubItem, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And i.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "i"))
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        );
                        break;
                    case AbMasterListType.ItemWithBalance_Today:
                        // parent_id is read here as "branch|warehouse". For example, "b|w" gives
                        // branch b and warehouse w, and "b" alone gives only a branch. Missing
                        // parts stay empty.
                        string[] split_vals = parent_id.Split(new char[] { '|' });
                        string id_branch = "";
                        string id_wh = "";
                        // Split returns one element for an empty parent_id, so id_branch becomes
                        // empty and no branch filter is added.
                        if (split_vals.Length >= 1)
                        {
                            id_branch = split_vals[0];
                        }
                        // Parts after the second are ignored, so "b|w|x" still gives only branch b
                        // and warehouse w.
                        if (split_vals.Length >= 2)
                        {
                            id_wh = split_vals[1];
                        }
                        str_condition = "";
                        // The branch filter applies only to multi-location companies, and only
                        // when the part converts to a non-empty Guid.
                        if (company_general_setup.is_multi_location && ABConvert.ToGuid(id_branch) != Guid.Empty)
                        {
                            // ToGuid is applied again when writing the clause, so the text holds
                            // the converted Guid.
                            str_condition = str_condition + " and st.branch_id = '" + ABConvert.ToGuid(id_branch) + "'";
                        }
                        // The warehouse filter applies only when warehouse management is on and a
                        // warehouse Guid is given.
                        if (inventory_setup.manage_warehouse_option != ABWarehouseOption.None
                            && ABConvert.ToGuid(id_wh) != Guid.Empty)
                        {
                            // Both location filters refer to the alias st, which the balance query
                            // must define.
                            str_condition = str_condition + " and st.warehouse_id = '" + ABConvert.ToGuid(id_wh) + "'";
                        }
                        // The optional item id clause goes last in the condition.
                        str_condition += (AbValidateData.IsValidGUID(new_id) ? " And i.id = '" + new_id + "'" : "");

                        // vdate is passed as the balance date. The order of the parameters must
                        // match the placeholders in fltItemWithBalance.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemWithBalance, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.Date, vdate)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "i"))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        );
                        break;
                    case AbMasterListType.ServiceItemWithStock:
                        // ServiceItemWithStock uses fltNonFinishItem with the same order as
                        // fltItemAll, except that the inactive filter fills the last slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltNonFinishItem, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And i.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "i"))
                        );
                        break;
                    case AbMasterListType.TaxCode:
                        // Tax codes use alias T and include companyids before the inactive filter.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltTaxCode, out errorMsg
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And T.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "T"))
                        );
                        break;
                    case AbMasterListType.Territory:
                    case AbMasterListType.Territory_All:                                   
                            // Territory starts from the inactive filter with no alias.
                            str_condition = GetInactiveString(with_inactive, "");                    
                            // Territory hides the territories the user is told to skip, while
                            // Territory_All shows every one.
                            if (master_list_type != AbMasterListType.Territory_All)
                            {
                                // This skip subquery is keyed to the caller's company id as a
                                // literal. The brand skip, by contrast, matches the row's own
                                // company_id.
                                str_condition = str_condition + " and id NOT IN  (Select master_id  from con_user_permission_data_skip  where company_id = '" + apiData.company_id
                                     + "'  and user_id = '" + apiData.user_id + "' and type = " + AbDataAccessRight.Territory.GetHashCode() + " )";
                            }
                            // The id clause and the condition go into separate slots after the two
                            // ids.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltTerritory, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                            );                        
                        break;
                    case AbMasterListType.ItemUnit:
                        // Item units take companyids before the inactive filter, following the
                        // same slot order as price categories and GST classifications.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemUnit, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.ItemUnit_GSP:
                        // GSP unit codes serve as both id and name, and no database query is made.
                        var itemUnitsGSP = Integration.GSPIntegrationService.GetDefaultItemUnits(false);
                        dataSetData = new DataSet();
                        dataSetData.Tables.Add(new DataTable());
                        dataSetData.Tables[0].Columns.Add("id");
                        dataSetData.Tables[0].Columns.Add("name");
                        // Only the keys of the returned collection are read. Each key fills both
                        // columns, so a key X gives a row with id X and name X.
                        foreach (string aKeyUnit in itemUnitsGSP.Keys)
                        {
                            DataRow newRow = dataSetData.Tables[0].NewRow();
                            newRow["id"] = aKeyUnit;
                            newRow["name"] = aKeyUnit;
                            dataSetData.Tables[0].Rows.Add(newRow);
                        }                        
                        break;                    
                    case AbMasterListType.Currency:
                            // GetAllCurrency takes no request data. new_id and with_inactive do
                            // not filter it, and errorMsg stays empty.
                            dataSetData = FABUtilityService.GetAllCurrency();                            
                        break;
                    case AbMasterListType.PriceCategorySales:
                        // Sales and purchase price categories use separate queries with the same
                        // slot order.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPriceCategory_Sales, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.PriceCategoryPurchase:
                        // The purchase list mirrors the sales one, down to the companyids and
                        // inactive slots.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPriceCategory_Purchase, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.ItemMasterDocumentCategory:
                    case AbMasterListType.SubItemMasterDocumentCategory:                    
                    case AbMasterListType.SalesOrderCategory:
                    case AbMasterListType.DocumentCategory:
                    case AbMasterListType.SALES_DOCUMENT_CATEGORY:
                    case AbMasterListType.PURCHASE_DOCUMENT_CATEGORY:
                        // All six document-category lists share fltDocumentCategory and are told
                        // apart by mm.
                        if (AbValidateData.IsValidGUID(new_id))
                        {
                            str_condition = str_condition + " And id = '" + new_id + "'";
                        }

                        // With a document type given, this keeps categories marked 0 or marked for
                        // exactly that type.
                        if (master_type != AbMenuMaster.None)
                        {
                            // Offline (MDB) data uses val(x & '') where MySQL uses ifnull. Both
                            // branches must express the same test.
                            if (!offlineparameters.isMDBDataModeforService())
                            {
                                // Example: for a document type numbered n, the clause is " and
                                // ifnull(specific_to_document, 0) in (0, n) ". Rows with no value
                                // count as 0 and stay.
                                str_condition = str_condition + " and ifnull(specific_to_document, 0) in (0, " + master_type.GetHashCode() + ") ";
                            }
                            else
                            { str_condition = str_condition + " and val(specific_to_document & '') in (0, " + master_type.GetHashCode() + ") "; }
                        }
                        // The Int mm parameter comes before the condition here, so the id clause
                        // lives in str_condition rather than in its own slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltDocumentCategory, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.PhysicalStockTaking:
                        // Physical stock taking matches new_id against p.master_id and sends no
                        // inactive filter.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPhysicalStockTaking, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And p.master_id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.UPCAProductFamilyCode:
                    case AbMasterListType.LeadIndustry:
                    case AbMasterListType.LeadStatus:
                    case AbMasterListType.LeadSource:
                    case AbMasterListType.Initiative:
                    case AbMasterListType.LostReason:
                    case AbMasterListType.SpecificationGroup:
                    case AbMasterListType.ModeOfTransport:
                    case AbMasterListType.Timezone:
                        // Nine small master lists share fltCommonMaster, and mm picks which
                        // master's rows are read.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltCommonMaster, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                       );
                        break;
                    case AbMasterListType.TargetTemplateSales:
                    case AbMasterListType.TargetTemplatePurchase:
                        // Target templates send mm before the id clause, the reverse of most
                        // queries.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltTargetTemplate, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And t.id = '" + new_id + "'" : ""))
                        );
                        if (!AbValidateData.IsNotValidDataSet(dataSetData))
                        {
                            // The composite name built below is longer than a plain name, so the
                            // column limit is raised before the rows are rewritten.
                            dataSetData.Tables[0].Columns["name"].MaxLength = 200;
                            // A DataColumn rejects string values longer than its MaxLength with an
                            // exception, so a name over 200 characters would end the call in the
                            // catch below.
                            foreach (DataRow dr in dataSetData.Tables[0].Rows)
                            {
                                // The resulting name reads like "<name> - [Common for All ]<for> |
                                // <on> | <of> | <periodicity> | <slab text> | <calculation>".
                                string name = ABConvert.ToString(dr["name"]) + " - ";
                                // Example: a sales row named Q1 with common_target_for_all = 1 and
                                // fix_slab = 3 becomes "Q1 - Common for All ". The target-for,
                                // target-on, target-of and periodicity names follow, each with " |
                                // ", then " No of slab: 3 | " and the calculation name.
                                int targetFor = ABConvert.ToInt32(dr["target_for"]);
                                // Only the value 1 adds the common text. Any other value leaves
                                // the name to continue straight with the target-for part.
                                if (ABConvert.ToInt32(dr["common_target_for_all"]) == 1)
                                {
                                    name += "Common for All ";
                                }
                                // The value of target_for is read through the sales enum for sales
                                // targets and through the purchase enum for everything else.
                                if (ABConvert.ToInt32(dr["master_type"]) == AbMenuMaster.SalesTarget.GetHashCode())
                                {
                                    // The int is cast to the enum, and ToString gives the member
                                    // name. A number with no matching member prints as the number
                                    // itself.
                                    name += ((AbTargetForSales)targetFor).ToString() + " | ";
                                }
                                else { name += ((AbTargetForPurchase)targetFor).ToString() + " | "; }                                
                                // target_of is read first because it is also needed for the Per
                                // Qty test further down.
                                AbTargetOf targetOf = (AbTargetOf)ABConvert.ToInt32(dr["target_of"]);
                                // target_on is written before target_of, so the name reads on,
                                // then of.
                                name += ((AbTargetOn)ABConvert.ToInt32(dr["target_on"])).ToString() + " | ";
                                name += targetOf.ToString() + " | ";
                                // Periodicity is the last enum part before the slab text.
                                name += ((AbTargetPeriodicity)ABConvert.ToInt32(dr["periodicity"])).ToString() + " | ";
                                // A fix_slab of 0 or 1 shows " Fix Value | ". A value of 3 shows "
                                // No of slab: 3 | ".
                                if (ABConvert.ToInt32(dr["fix_slab"]) <= 1)
                                {
                                    // Zero, one and negative fix_slab values all print as a fixed
                                    // value.
                                    name += " Fix Value | ";
                                }
                                else
                                {
                                    // The slab count is printed as the integer read from fix_slab.
                                    name += " No of slab: " + ABConvert.ToInt32(dr["fix_slab"]) + " | ";
                                }
                                // Count-based incentives on quantity or amount targets read "Per
                                // Qty" instead of the enum name.
                                if (ABConvert.ToInt32(dr["incentive_calculation"]) == AbIncentiveCalculation.Count.GetHashCode()
                                    && (targetOf == AbTargetOf.Quantity || targetOf == AbTargetOf.AmountValue || targetOf == AbTargetOf.LineAmountValue))
                                {
                                    name += "Per Qty";
                                }
                                else
                                {
                                    // Any other calculation, or Count with another target_of,
                                    // prints the calculation enum's name.
                                    name += ((AbIncentiveCalculation)ABConvert.ToInt32(dr["incentive_calculation"])).ToString();
                                }
                                // The composite replaces the stored name only in the returned
                                // table.
                                dr["name"] = name;
                            }
                        }
                        break;
                    case AbMasterListType.LedgerAttribute1_Masteritem:
                    case AbMasterListType.LedgerAttribute2_Masteritem:
                    case AbMasterListType.LedgerAttribute3_Masteritem:
                    case AbMasterListType.LedgerAttribute4_Masteritem:
                    case AbMasterListType.LedgerAttribute5_Masteritem:
                        // The attribute slot is found by its distance from the first member. For
                        // example, LedgerAttribute3 minus LedgerAttribute1 gives 2, which is the
                        // third entry of the array. This only works while the five members stay
                        // consecutive in the enum.
                        int ledgerListNo5 = master_list_type.GetHashCode() - AbMasterListType.LedgerAttribute1_Masteritem.GetHashCode();
                        // The slot's settings decide both whether the list applies and where its
                        // values come from.
                        ABCustomFields l5 = finance_setup.ledger_document_attribute[ledgerListNo5];
                        // Not applicable returns at once, before any query runs.
                        if (!l5.is_applicable)
                        {
                            // When an attribute is not in use, the call reports Success with a
                            // message and no rows, not a failure.
                            return new ABServiceRetObject(APIReturnCode.Success, "Ledger Attribute " + (ledgerListNo5 + 1) + " not applicable");
                        }
                        else
                        {
                            // TextBox and None both read stored values from the ledger attribute
                            // table. Any other master type defers to another list.
                            if (l5.field_master_type == ABAttributeMasterType.TextBox || l5.field_master_type == ABAttributeMasterType.None)
                            {
                                // The query gets the one-based attribute number, index + 1, so
                                // LedgerAttribute1 sends 1 and LedgerAttribute5 sends 5. Ledger
                                // attributes send no companyids.
                                dataSetData = DataAccess.GetData(apiData, DatabaseType.Online,
                                    DataAccess.GetQuerySubType.fltLedgerAttributes, out errorMsg,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                , new QueryParamML(ParamTypeML.Int, master_list_type.GetHashCode() - AbMasterListType.LedgerAttribute1_Masteritem.GetHashCode() + 1)
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                                );
                            }
                            else
                            {
                                // An attribute tied to another master list is answered by
                                // GetMasterList for that master type, and its result is returned
                                // as is. The common return handling at the end of this method is
                                // skipped.
                                ABServiceRetObject retTemp = GetMasterList(apiData, l5.field_master_type, new_id);
                                // The result of GetMasterList is returned unchanged, so its own
                                // success or failure reaches the caller directly.
                                return retTemp;
                            }
                        }
                        // Only the text-box or None path reaches this point.
                        break;
                    case AbMasterListType.ItemAttribute1_MasterItem:
                    case AbMasterListType.ItemAttribute2_MasterItem:
                    case AbMasterListType.ItemAttribute3_MasterItem:
                    case AbMasterListType.ItemAttribute4_MasterItem:
                    case AbMasterListType.ItemAttribute5_MasterItem:
                        // Same slot arithmetic as the ledger attributes: ItemAttribute5 minus
                        // ItemAttribute1 gives index 4.
                        int itemListNo5 = master_list_type.GetHashCode() - AbMasterListType.ItemAttribute1_MasterItem.GetHashCode();
                        // When the attribute array is missing, the call answers "not applicable"
                        // with Success.
                        if (inventory_setup.item_document_attribute == null)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Item Attribute " + (itemListNo5 + 1) + " not applicable");
                        }
                        // The chosen slot decides what follows: not applicable returns early, text
                        // box or None queries stored values, and any other master type defers to
                        // GetMasterList.
                        ABCustomFields i5 = inventory_setup.item_document_attribute[itemListNo5];
                        if (!i5.is_applicable)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Item Attribute " + (itemListNo5 + 1) + " not applicable");
                        }
                        else
                        {
                            // Same split as for ledger attributes, tested on this slot's
                            // field_master_type.
                            if (i5.field_master_type == ABAttributeMasterType.TextBox || i5.field_master_type == ABAttributeMasterType.None)
                            {
                                // Item attribute values also receive companyids, which the ledger
                                // attribute query does not.
                                dataSetData = DataAccess.GetData(apiData, DatabaseType.Online,
                                    DataAccess.GetQuerySubType.fltItemAttributes, out errorMsg,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                , new QueryParamML(ParamTypeML.Int, master_list_type.GetHashCode() - AbMasterListType.ItemAttribute1_MasterItem.GetHashCode() + 1)
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                                );
                            }
                            else
                            {
                                // field_master_type names the master list to read. The new_id
                                // filter is forwarded, while with_inactive is not.
                                ABServiceRetObject retTemp = GetMasterList(apiData, i5.field_master_type, new_id);
                                return retTemp;
                            }
                        }

                        break;
                    case AbMasterListType.FixedAsset1_MasterItem:
                    case AbMasterListType.FixedAsset2_MasterItem:
                    case AbMasterListType.FixedAsset3_MasterItem:
                    case AbMasterListType.FixedAsset4_MasterItem:
                    case AbMasterListType.FixedAsset5_MasterItem:
                        // Index 0 to 4 comes from the distance to FixedAsset1_MasterItem, and the
                        // query gets that index + 1.
                        int faListNo5 = master_list_type.GetHashCode() - AbMasterListType.FixedAsset1_MasterItem.GetHashCode();
                        // A null fixed_asset_attribute array answers Success with the fixed-asset
                        // message, like a slot that is off.
                        if (inventory_setup.fixed_asset_attribute == null)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Fixed Asset Attribute " + (faListNo5 + 1) + " not applicable");
                        }
                        // Example: FixedAsset3_MasterItem reads fixed_asset_attribute[2].
                        ABCustomFields fa5 = inventory_setup.fixed_asset_attribute[faListNo5];
                        if (!fa5.is_applicable)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Fixed Asset Attribute " + (faListNo5 + 1) + " not applicable");
                        }
                        else
                        {
                            if (fa5.field_master_type == ABAttributeMasterType.TextBox || fa5.field_master_type == ABAttributeMasterType.None)
                            {
                                // Fixed asset attribute values use fltFixedAssetAttributes with
                                // the same six-slot layout as item attributes.
                                dataSetData = DataAccess.GetData(apiData, DatabaseType.Online,
                                    DataAccess.GetQuerySubType.fltFixedAssetAttributes, out errorMsg,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                , new QueryParamML(ParamTypeML.Int, master_list_type.GetHashCode() - AbMasterListType.FixedAsset1_MasterItem.GetHashCode() + 1)
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                                );
                            }
                            else
                            {
                                // As with the other attribute kinds, this hand-off returns before
                                // the shared exit, so its errors and empty results follow
                                // GetMasterList's own rules.
                                ABServiceRetObject retTemp = GetMasterList(apiData, fa5.field_master_type, new_id);
                                return retTemp;
                            }
                        }
                        break;
                    case AbMasterListType.ItemMasterAttribute1_MasterItem:
                    case AbMasterListType.ItemMasterAttribute2_MasterItem:
                    case AbMasterListType.ItemMasterAttribute3_MasterItem:
                    case AbMasterListType.ItemMasterAttribute4_MasterItem:
                    case AbMasterListType.ItemMasterAttribute5_MasterItem:
                        // Index 0 to 4 comes from the distance to ItemMasterAttribute1_MasterItem,
                        // and the query gets that index + 1.
                        int itemMasterListNo5 = master_list_type.GetHashCode() - AbMasterListType.ItemMasterAttribute1_MasterItem.GetHashCode();
                        // A null item_master_attribute array on the inventory setup answers
                        // Success with the item-master message.
                        if (inventory_setup.item_master_attribute == null)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Item Master Attribute " + (itemMasterListNo5 + 1) + " not applicable");
                        }
                        // Example: ItemMasterAttribute2_MasterItem gives index 1, reads
                        // item_master_attribute[1], and sends 2 to the query.
                        ABCustomFields im5 = inventory_setup.item_master_attribute[itemMasterListNo5];
                        if (!im5.is_applicable)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Item Master Attribute " + (itemMasterListNo5 + 1) + " not applicable");
                        }
                        else
                        {
                            if (im5.field_master_type == ABAttributeMasterType.TextBox || im5.field_master_type == ABAttributeMasterType.None)
                            {
                                // The item-master attribute query takes companyids last, like the
                                // item and fixed-asset attribute queries.
                                dataSetData = DataAccess.GetData(apiData, DatabaseType.Online,
                                    DataAccess.GetQuerySubType.fltItemMasterAttributes, out errorMsg,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                , new QueryParamML(ParamTypeML.Int, master_list_type.GetHashCode() - AbMasterListType.ItemMasterAttribute1_MasterItem.GetHashCode() + 1)
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                                );
                            }
                            else
                            {
                                // The hand-off passes new_id only, so this slot's list is filtered
                                // by id alone.
                                ABServiceRetObject retTemp = GetMasterList(apiData, im5.field_master_type, new_id);
                                return retTemp;
                            }
                        }

                        break;
                    case AbMasterListType.TimesheetAttribute1_MasterItem:
                    case AbMasterListType.TimesheetAttribute2_MasterItem:
                    case AbMasterListType.TimesheetAttribute3_MasterItem:
                    case AbMasterListType.TimesheetAttribute4_MasterItem:
                    case AbMasterListType.TimesheetAttribute5_MasterItem:
                        // Index 0 to 4 comes from the distance to TimesheetAttribute1_MasterItem,
                        // and the query gets that index + 1.
                        int timesheetListNo5 = master_list_type.GetHashCode() - AbMasterListType.TimesheetAttribute1_MasterItem.GetHashCode();
                        // Timesheet attributes are read from the HR setup, not from the inventory
                        // setup.
                        if (hrsetup.timesheet_attribute == null)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Timesheet Attribute " + (timesheetListNo5 + 1) + " not applicable");
                        }
                        // Example: TimesheetAttribute4 reads timesheet_attribute[3] and, for
                        // text-box values, sends 4.
                        ABCustomFields t5 = hrsetup.timesheet_attribute[timesheetListNo5];
                        if (!t5.is_applicable)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Timesheet Attribute " + (timesheetListNo5 + 1) + " not applicable");
                        }
                        else
                        {
                            if (t5.field_master_type == ABAttributeMasterType.TextBox || t5.field_master_type == ABAttributeMasterType.None)
                            {
                                // Timesheet attribute values also take companyids in the last
                                // slot.
                                dataSetData = DataAccess.GetData(apiData, DatabaseType.Online,
                                    DataAccess.GetQuerySubType.fltTimesheetAttributes, out errorMsg,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                , new QueryParamML(ParamTypeML.Int, master_list_type.GetHashCode() - AbMasterListType.TimesheetAttribute1_MasterItem.GetHashCode() + 1)
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                                );
                            }
                            else
                            {
                                // Hand-off for a timesheet attribute tied to another master list,
                                // returned as is.
                                ABServiceRetObject retTemp = GetMasterList(apiData, t5.field_master_type, new_id);
                                return retTemp;
                            }
                        }

                        break;
                    case AbMasterListType.SubItemMasterAttribute1_MasterItem:
                    case AbMasterListType.SubItemMasterAttribute2_MasterItem:
                    case AbMasterListType.SubItemMasterAttribute3_MasterItem:
                    case AbMasterListType.SubItemMasterAttribute4_MasterItem:
                    case AbMasterListType.SubItemMasterAttribute5_MasterItem:
                        // Index 0 to 4 comes from the distance to
                        // SubItemMasterAttribute1_MasterItem, and the query gets that index + 1.
                        int subItemMasterListNo5 = master_list_type.GetHashCode() - AbMasterListType.SubItemMasterAttribute1_MasterItem.GetHashCode();
                        // A null sub_item_master_attribute array answers Success with the sub-item
                        // message.
                        if (inventory_setup.sub_item_master_attribute == null)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Sub Item Master Attribute " + (subItemMasterListNo5 + 1) + " not applicable");
                        }
                        // Example: SubItemMasterAttribute5_MasterItem reads
                        // sub_item_master_attribute[4].
                        ABCustomFields sm5 = inventory_setup.sub_item_master_attribute[subItemMasterListNo5];
                        if (!sm5.is_applicable)
                        {
                            return new ABServiceRetObject(APIReturnCode.Success, "Sub Item Master Attribute " + (subItemMasterListNo5 + 1) + " not applicable");
                        }
                        else
                        {
                            if (sm5.field_master_type == ABAttributeMasterType.TextBox || sm5.field_master_type == ABAttributeMasterType.None)
                            {
                                // The sub-item query gets the slot number, the id clause, the
                                // inactive filter and companyids, in that order.
                                dataSetData = DataAccess.GetData(apiData, DatabaseType.Online,
                                    DataAccess.GetQuerySubType.fltSubItemMasterAttributes, out errorMsg,
                                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                                , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                                , new QueryParamML(ParamTypeML.Int, master_list_type.GetHashCode() - AbMasterListType.SubItemMasterAttribute1_MasterItem.GetHashCode() + 1)
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                                , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                                );
                            }
                            else
                            {
                                // Hand-off for a sub-item attribute tied to another master list,
                                // returned as is.
                                ABServiceRetObject retTemp = GetMasterList(apiData, sm5.field_master_type, new_id);
                                return retTemp;
                            }
                        }

                        break;
                    case AbMasterListType.SalesPartyCategory:
                            // Sales and purchase party categories use separate queries, each with
                            // the id clause and the inactive filter.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPartyCategory_Sales, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                            );                        
                        break;
                    case AbMasterListType.PurchasePartyCategory:
                            // The purchase list mirrors the sales one slot for slot.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltPartyCategory_Purchase, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                            );                        
                        break;
                    case AbMasterListType.SaleableWarehouse:
                        // SaleableWarehouse sends the caller's user_id in the fourth slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWarehouse, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.ControlWarehouse:
                        // ControlWarehouse runs the same query with Guid.Empty in the user slot
                        // instead of the caller's id.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWarehouse, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Guid, Guid.Empty)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;                    
                    case AbMasterListType.DispatchRunAs:
                    case AbMasterListType.DispatchRunAs_OI_Jobcard:                        
                    case AbMasterListType.DispatchRunAs_Party:
                    case AbMasterListType.ShippingAddressPOS:
                            // Plain DispatchRunAs never gets a party clause. The other three add
                            // one only when parent_id is a valid Guid.
                            if (master_list_type == AbMasterListType.DispatchRunAs_OI_Jobcard || master_list_type == AbMasterListType.DispatchRunAs_Party ||
                                master_list_type == AbMasterListType.ShippingAddressPOS)
                            {
                                // An invalid or empty parent_id adds no party clause, so all
                                // addresses in scope are listed.
                                if (AbValidateData.IsValidGUID(parent_id))
                                {
                                    // For non-customer documents, addresses with no owning party
                                    // are also shown. For customer documents, only the party's own
                                    // addresses are shown.
                                    if (!ABConvertBusiness.IsCustomerCase(master_type))
                                    {
                                        // Example: a non-customer document with party X gives "
                                        // and (d.under_party_id = " with X quoted, or a null
                                        // owner.
                                        str_condition = str_condition + " and (d.under_party_id = '" + parent_id + "' or d.under_party_id is null)";
                                    }
                                    else { str_condition = str_condition + " and d.under_party_id = '" + parent_id + "'"; }
                                }
                            }
                            if (AbValidateData.IsValidGUID(new_id))
                            {
                                // The id clause follows the party clause. mm tells the four
                                // address lists apart in the query.
                                str_condition = str_condition + " And d.id = '" + new_id + "'";
                            }
                            // Slot order is mm, the condition, then the inactive filter on alias
                            // d.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltDispatchFrom, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.Int, mm.GetHashCode())
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "d"))
                            );
                        break;
                    case AbMasterListType.WarehouseTypeFrom:
                            // The third slot is a comma-separated type list spliced into the SQL.
                            // It holds the ReceiveFromCustomer and NonSaleable numbers for the
                            // from list.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWarehouseTypeWise, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, ((int)ABWarehouseType.ReceiveFromCustomer) + "," + ((int)ABWarehouseType.NonSaleable).ToString())
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                            , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                            );
                        break;
                    case AbMasterListType.WarehouseTypeTo:
                        // The to list sends the SendToSupplier and NonSaleable numbers in the same
                        // slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWarehouseTypeWise, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, ((int)ABWarehouseType.SendToSupplier) + "," + ((int)ABWarehouseType.NonSaleable).ToString())
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                       , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                       );
                        break;
                    case AbMasterListType.ProductionFloor:
                        // Production floors follow the common id-plus-inactive pattern.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltProductionFloor, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                       );
                        break;
                    case AbMasterListType.ItemCategory:
                        // Item categories put companyids after the inactive filter.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemCategory, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        );                        
                        break;
                    case AbMasterListType.ItemCategoryWithImage:
                        // The image variant has the same five-slot order as fltItemCategory.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltItemCategoryWithImage, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        );
                        if (!AbValidateData.IsNotValidDataSet(dataSetData))
                        {
                            foreach (DataRow dr in dataSetData.Tables[0].Rows)
                            {
                                // Category image URLs pass an empty company code, as brand URLs
                                // do.
                                dr["url"] = GetAttachmentURL(apiData
                                  , AbMenuMaster.ItemCategoryWithImage
                                  , ABConvert.ToString(dr["id"])
                                    , URLType.MasterImageCase
                                    , "", "");
                            }
                        }
                        break;                    
                    case AbMasterListType.SkillSet:
                            // Skill sets and the employee designation, department and category
                            // lists that follow each pair the optional id clause with the
                            // unaliased inactive filter.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltSkillSet, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                            );                       
                        break;
                    case AbMasterListType.EmployeeDesignation:
                        // Designations send the id clause and inactive filter after the two ids.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltEmployeeDesignation, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.EmployeeDepartment:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltEmployeeDepartment, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.EmployeeCategory:
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltEmployeeCategory, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );                        
                        break;
                    case AbMasterListType.GSTClassification:
                        // GST classifications pass companyids before the inactive filter.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltGSTClassification, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, companyids)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );
                        break;
                    case AbMasterListType.Location:
                        // Location sends the caller's user_id in the fourth slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLocation, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                        );                        
                        break;
                    case AbMasterListType.ProductionLocation:
                        // ProductionLocation runs the same query with Guid.Empty in place of the
                        // user id.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLocation, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                       , new QueryParamML(ParamTypeML.Guid, Guid.Empty)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                       );
                        break;
                    case AbMasterListType.EnterpriseBranches:                        
                            // Enterprise branches are read across the enterprise for the caller's
                            // user, with no company id and no new_id filter.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltLocationForEnterprise, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.user_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, ""))
                            );                        
                        break;
                    case AbMasterListType.WhatsAppCampaigns:
                        // Campaigns build the id clause in str_condition, not inline.
                        if (AbValidateData.IsValidGUID(new_id))
                        { str_condition = str_condition + " And id = '" + new_id + "'"; }
                        // The campaign id clause and inactive filter are joined into one slot.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltWabaCampaign, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition+ GetInactiveString(with_inactive, ""))
                            );
                        break;
                    case AbMasterListType.AuthorizationWorkflowType:
                            // Workflow types and criteria match new_id against id, with no
                            // inactive filter.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltAuthorizationWorkflow, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                            );
                        break;
                    case AbMasterListType.AuthorizationLimits:
                        // Authorization limits match new_id against master_id, as user groups do
                        // below.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltAuthorizationLevelMatrix, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And master_id = '" + new_id + "'" : ""))
                        );
                        break;
                    case AbMasterListType.AuthorizationCriteria:
                        // Criteria take only the id clause after the two ids.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltAuthorizationCriteria, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.AuthorizationUserGroup:
                        // User groups match new_id against master_id.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltAuthorizationUserGroup, out errorMsg,
                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                       , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                       , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And master_id = '" + new_id + "'" : ""))
                       );
                        break;
                    case AbMasterListType.AuthorizationUser:                         
                        // sb collects the quoted user ids that form the IN list below.
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        // The user id and inactive clauses use alias U and are added before the
                        // mapping list.
                        str_condition += (AbValidateData.IsValidGUID(new_id) ? " And U.id = '" + new_id + "'" : "");
                        str_condition += GetInactiveString(with_inactive, "U");
                        // Collects the users mapped to this company so the user list can be
                        // limited to them.
                        DataSet dsUserList = GetMisc(null, "Select user_id from ent_user_company_mapping where company_id = '" + apiData.company_id + "'", DatabaseType.Static, out errorMsg, true);
                        // GetMisc runs against the Static database with no request data. It sets
                        // errorMsg, which the later fltUser call overwrites, so only the second
                        // call's error reaches the check after the switch. Each mapped user id is
                        // quoted and followed by a comma.
                        foreach (DataRow drUser in dsUserList.Tables[0].Rows)
                        {
                            // For two mapped users u1 and u2, sb holds 'u1','u2', at this point,
                            // before the closing entry.
                            sb.Append("'" + ABConvert.ToString(drUser["user_id"]) + "',");
                        }
                        // The zero Guid is appended last. It closes the comma left by the loop and
                        // keeps the IN list from being empty when no user is mapped.
                        sb.Append("'" + Guid.Empty + "'");
                        // Users outside the company mapping never appear, whatever new_id asks
                        // for.
                        str_condition = str_condition + " And U.id in (" + sb.ToString() + ") ";
                        // The user query gets the combined condition in one slot after the two
                        // ids.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltUser, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, str_condition)
                        );
                        break;
                    case AbMasterListType.ExcelFormatMapping:
                        // Excel format mappings are read by enterprise only. new_id and
                        // with_inactive are not used.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltExcelFormat, out errorMsg
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id));                        
                        break;
                    case AbMasterListType.UserRole:
                            // User roles are enterprise-wide and qualified by the full table name
                            // mst_user_role.
                            dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltUserRole, out errorMsg,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And mst_user_role.id = '" + new_id + "'" : ""))
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "mst_user_role"))
                            );
                        break;
                    case AbMasterListType.UserEnterprise:
                        // The enterprise-level user list filters new_id and inactive rows on alias
                        // U.
                        dataSetData = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.fltUserEnterpriseLevel, out errorMsg,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, apiData.company_id)
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, (AbValidateData.IsValidGUID(new_id) ? " And U.id = '" + new_id + "'" : ""))
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, GetInactiveString(with_inactive, "U"))
                        );
                        break;                    
                    case AbMasterListType.CRMUsers:
                        // The CRM user list is read with no company context from its own database,
                        // with an empty extra condition.
                        dataSetData = DataAccess.GetData(null, DatabaseType.Support, DataAccess.GetQuerySubType.fltCRMUser, out errorMsg,
                        new QueryParamML(ParamTypeML.ReplaceInQuery, ""));
                        // CRM users take no new_id or with_inactive filter.
                        break;
                    case AbMasterListType.GSTITCReversalReason:
                        {
                            // The reversal reasons are built in memory, and errorMsg stays empty.
                            dataSetData = new DataSet();
                            DataTable dryrea = new DataTable();
                            // The id column is typed int, unlike the untyped columns of the other
                            // built tables.
                            dryrea.Columns.Add("id", typeof(int));
                            dryrea.Columns.Add("code");
                            dryrea.Columns.Add("name");
                            DataRow drow = null;

                            // This is a fixed list: the id comes from the enum, and code and name
                            // are literal text.
                            drow = dryrea.NewRow();
                            // Each of the five rows repeats the same steps: create it, fill id,
                            // code and name, then add it.
                            drow["id"] = (int)ABGSTITCReversalReason.P7A;
                            drow["code"] = "7A";
                            drow["name"] = "As per Rule 37 - Non – Payment within 180 days (Invoice reference required)";
                            dryrea.Rows.Add(drow);

                            drow = dryrea.NewRow();
                            drow["id"] = (int)ABGSTITCReversalReason.P7B;
                            drow["code"] = "7B";
                            drow["name"] = "As per Rule 39 - Credit note issued to ISD";
                            dryrea.Rows.Add(drow);

                            drow = dryrea.NewRow();
                            drow["id"] = (int)ABGSTITCReversalReason.P7C;
                            drow["code"] = "7C";
                            drow["name"] = "As per Rule 42 - Inputs - used to Make Exempt Supply and Inputs - Used for Manufacturing Supplies used for Non Business Purpose";
                            dryrea.Rows.Add(drow);

                            drow = dryrea.NewRow();
                            drow["id"] = (int)ABGSTITCReversalReason.P7D;
                            drow["code"] = "7D";
                            drow["name"] = "As per Rule 43 - Captial goods Inputs - used to Make Exempt Supply and Inputs - Used for Manufacturing Supplies used for Non Business Purpose";
                            dryrea.Rows.Add(drow);

                            drow = dryrea.NewRow();
                            drow["id"] = (int)ABGSTITCReversalReason.P7H;
                            drow["code"] = "7H";
                            drow["name"] = "Other reversals (pl. specify) - All other reversals not under above.";
                            dryrea.Rows.Add(drow);
                            // The table is added after all five rows, so the shared exit returns
                            // them in the order they were added.
                            dataSetData.Tables.Add(dryrea);
                            break;
                        }
                    // List types not handled here leave dataSetData null and so answer "Data Not
                    // Exist".
                    default:
                        break;
                }
                //Returning Data
                if (!string.IsNullOrWhiteSpace(errorMsg))
                {
                    // The error check comes first, so a non-empty errorMsg fails the call even
                    // when dataSetData holds rows.
                    return new ABServiceRetObject(APIReturnCode.TransactionFailed, errorMsg);
                }
                else if (ABConvert.IsEmptyDataSet(dataSetData))
                {
                    // An empty result is reported as Success, not as a failure. The caller sees
                    // only the message, with no table.
                    aBServiceRetObject.ReturnCode = APIReturnCode.Success;
                    aBServiceRetObject.Message = "Data Not Exist";
                    return aBServiceRetObject;
                }
                else
                {
                    // Only the first table is returned: as a DataTable in offline mode, otherwise
                    // as JSON.
                    if (offlineparameters.offlinemode)
                    {
                        // offlineparameters.offlinemode chooses the response form, while
                        // isMDBDataModeforService, read at the start, chose the SQL dialect. The
                        // two flags are read separately.
                        aBServiceRetObject.objDataTable = dataSetData.Tables[0];
                    }
                    else
                    { aBServiceRetObject.JsonDataTable = ABConvert.DataTableToJSon(dataSetData.Tables[0]); }
                    // ReturnOK receives the object carrying the table or its JSON.
                    return AbGeneralFunction.ReturnOK(aBServiceRetObject);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the list type and returned as a failed result that
                // carries the message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message + " List Type: " + master_list_type.ToString(), "");
                // The returned message starts with "API: GetMasterList ", then the list type, a
                // newline and the exception message.
                return new ABServiceRetObject(APIReturnCode.TransactionFailed, "API: GetMasterList "+ master_list_type.ToString()+ Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
