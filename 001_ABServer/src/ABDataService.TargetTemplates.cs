/*
 * Serves the target template, scheme template and party GST number endpoints. Each call first gets
 * the caller's context from APIExtendedData.GetExtendedData and returns its default error result
 * if none is found. Template calls pick a menu for the view-rights check and then pass the work to
 * FABDataService, which loads or saves the template; GetTargetTemplateFilter reads the loader's
 * JSON back to build screen filter options. The two GST calls stop on an expired subscription,
 * then query mst_party within the caller's enterprise and company, and either flip a flag through
 * DataAccess.SetData or report a duplicate number. Exceptions are logged and returned as a
 * retrieval error that names the endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Data;
using ABGeneral;
using RestSharp;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Builds the filter options for a target or scheme template. Which screen vtype names
        /// decides both the permission checked and the captions shown.
        /// </summary>
        public ABServiceRetObject GetTargetTemplateFilter(string id, AbMenuMaster vtype)
        {
            // retObj is the fallback result: it is given to GetExtendedData and returned when no
            // caller context comes back, before any later call replaces it.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "Error");
            // Only null is rejected here; an empty or malformed id goes on to the permission check
            // and the loader, which decide its fate.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.ABInvalidData, "Invalid Input : id");
            }

            // Any field that no branch below sets keeps the value a new
            // AbITargetTemplateFilterInfo starts with, for example when target_for or target_on
            // matches no listed value.
            AbITargetTemplateFilterInfo info_Filter = new AbITargetTemplateFilterInfo();
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);
                if (extended_data == null) { return retObj; }                

                // Both branches overwrite Undefined, so the permission check never receives it.
                AbMenuMaster menu_id = AbMenuMaster.Undefined;
                // Only the two sales screens check sales target rights. Every other vtype,
                // including Undefined, checks scheme template rights.
                if (vtype == AbMenuMaster.UTargetSchemeTemplateList_Sales || vtype == AbMenuMaster.UTargetSchemeTemplateEntry_Sales)
                {
                    menu_id = AbMenuMaster.USalesTargetTemplateEntry;
                }
                else
                {
                    menu_id = AbMenuMaster.USchemeTemplateEntry;
                }

                // From here on retObj holds the permission result, so a denied check returns that
                // result and not the default error.
                retObj = FABConfigurationService.CheckForUserPermission(extended_data, menu_id, AbDocumentRightBasedAction.View);
                if (retObj.ReturnCode != APIReturnCode.ABOK)
                {
                    return retObj;
                }

                //Giving Target Read Permission
                retObj = FABDataService.Display_TargetTemplate(extended_data, id);
                // The loader's result, with its JSON, replaces retObj; any non-OK code, such as
                // for an unknown id, is handed straight back to the caller.
                if (retObj.ReturnCode != APIReturnCode.ABOK)
                {
                    return retObj;
                }

                // The template is read back from the JSON that the display call returned, so the
                // filter reflects stored data.
                AbITargetTemplateInfo temp_info = ABConvert.JsonToClass(typeof(AbITargetTemplateInfo), retObj.JsonDataTable) as AbITargetTemplateInfo;

                // Only entry screens follow the template's periodicity. List screens always filter
                // by year.
                if (vtype == AbMenuMaster.UTargetSchemeTemplateEntry_Sales || vtype == AbMenuMaster.UTargetSchemeTemplateEntry_Purchase)
                {

                    // Example: an entry screen for a PeriodWise template gives show_year false and
                    // show_period true; any other periodicity gives true and false, so exactly one
                    // is set. If the JSON conversion yields null, reading periodicity throws and
                    // the catch block reports it.
                    info_Filter.show_year = temp_info.periodicity == AbTargetPeriodicity.PeriodWise ? false : true;
                    info_Filter.show_period = temp_info.periodicity == AbTargetPeriodicity.PeriodWise ? true : false;
                }
                else
                {
                    // List screens and every vtype not named above, including Undefined, end up
                    // here.
                    info_Filter.show_year = true;
                    info_Filter.show_period = false;
                }

                // A common target applies to everyone, so there is no party list to filter by.
                if (!temp_info.common_target_for_all)
                {

                    // The side uses the same sales test as the permission check: the two sales
                    // screens compare against AbTargetForSales, and every other vtype compares
                    // against AbTargetForPurchase.
                    if (vtype == AbMenuMaster.UTargetSchemeTemplateList_Sales || vtype == AbMenuMaster.UTargetSchemeTemplateEntry_Sales)
                    {

                        // target_for is stored as an int, so it is compared against the enum value
                        // for whichever side, sales or purchase, the screen belongs to. An
                        // unmatched value leaves the defaults.
                        if (temp_info.target_for == ((int)AbTargetForSales.Salesman))
                        {
                            // Salesman targets are filtered through the salesman entries of the
                            // salesman structure list, though the caption just reads Salesman.
                            info_Filter.target_for = AbMasterListType.SalesmanStructure_Salesman;
                            info_Filter.target_for_caption = "Salesman";
                        }
                        else if (temp_info.target_for == ((int)AbTargetForSales.Agent))
                        {
                            info_Filter.target_for = AbMasterListType.Agent;
                            info_Filter.target_for_caption = "Agent";
                        }
                        else if (temp_info.target_for == ((int)AbTargetForSales.Customer))
                        {
                            info_Filter.target_for = AbMasterListType.Customer;
                            info_Filter.target_for_caption = "Customer";
                        }
                    }
                    else
                    {
                        // The purchase side offers only Agent and Vendor; a value equal to neither
                        // leaves target_for and its caption at their defaults.
                        if (temp_info.target_for == ((int)AbTargetForPurchase.Agent))
                        {
                            info_Filter.target_for = AbMasterListType.Agent;
                            info_Filter.target_for_caption = "Agent";
                        }
                        else if (temp_info.target_for == ((int)AbTargetForPurchase.Vendor))
                        {
                            info_Filter.target_for = AbMasterListType.Vendor;
                            info_Filter.target_for_caption = "Vendor";
                        }
                    }
                }
                else
                {
                    // Undefined with an empty caption matches how an Overall target_on is reported
                    // below, so both mean no list to pick from.
                    info_Filter.target_for = AbMasterListType.Undefined;
                    info_Filter.target_for_caption = "";
                }

                //Target On
                if (temp_info.target_on == AbTargetOn.Overall)
                {
                    // Each target_on case sets a list type and its caption together; a target_on
                    // value outside these four leaves both at their defaults.
                    info_Filter.target_on = AbMasterListType.Undefined;
                    info_Filter.target_on_caption = "";
                }
                else if (temp_info.target_on == AbTargetOn.Item)
                {
                    info_Filter.target_on = AbMasterListType.Item;
                    info_Filter.target_on_caption = "Item";
                }
                else if (temp_info.target_on == AbTargetOn.ItemLabel)
                {
                    info_Filter.target_on = AbMasterListType.Itemlabel;
                    // The ItemLabel list is shown to users under the caption Item Group.
                    info_Filter.target_on_caption = "Item Group";
                }
                else if (temp_info.target_on == AbTargetOn.ItemBrand)
                {
                    info_Filter.target_on = AbMasterListType.ItemBrand;
                    info_Filter.target_on_caption = "Brand";
                }

                // The filter JSON overwrites the template JSON the loader left in retObj, so the
                // caller receives only the filter, carried in the same result object.
                retObj.JsonDataTable = ABConvert.ClassToJson(info_Filter);
                return AbGeneralFunction.ReturnOK(retObj);

            }
            catch (Exception ex)
            {
                // Every endpoint in this class logs with a null first argument and builds its
                // message from the endpoint name, a newline and the exception text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "API: GetTargetTemplateFilter" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Needs sales target view rights, then loads the template by id.
        /// </summary>
        public ABServiceRetObject Display_TargetTemplate(string id)
        {
            // Same steps as GetTargetTemplateFilter up to the permission check, then the loader's
            // result is returned without any filter building.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.ABInvalidData, "Invalid Input : id");
            }

            AbITargetTemplateInfo info = new AbITargetTemplateInfo();
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);
                if (extended_data == null) { return retObj; }                

                // The sales target menu is checked for every template loaded here;
                // Display_SchemeTemplate loads through the same data call but checks the scheme
                // menu.
                retObj = FABConfigurationService.CheckForUserPermission(extended_data, AbMenuMaster.USalesTargetTemplateEntry, AbDocumentRightBasedAction.View);
                if (retObj.ReturnCode != APIReturnCode.ABOK)
                {
                    return retObj;
                }

                // Whatever the loader returns, success or error code, goes back to the caller
                // unchanged.
                return FABDataService.Display_TargetTemplate(extended_data, id);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "API: Display_TargetTemplate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves a template under the sales target menu. Permission is not checked here, so any
        /// check is left to the data layer call.
        /// </summary>
        public ABServiceRetObject SaveUpdate_TargetTemplate(bool is_new_mode, AbITargetTemplateInfo info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);
                if (extended_data == null) { return retObj; }

                // The sales target menu is passed as the screen for the save;
                // SaveUpdate_SchemeTemplate makes the same data call with USchemeTemplateEntry.
                // is_new_mode and info go through as received.
                return FABDataService.SaveUpdate_TargetTemplate(extended_data, is_new_mode, AbMenuMaster.USalesTargetTemplateEntry, info);                

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "API: SaveUpdate_TargetTemplate" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Differs from Display_TargetTemplate only in the menu checked for view rights.
        /// </summary>
        public ABServiceRetObject Display_SchemeTemplate(string id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.ABInvalidData, "Invalid Input : id");
            }

            AbITargetTemplateInfo info = new AbITargetTemplateInfo();
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);
                if (extended_data == null) { return retObj; }

                retObj = FABConfigurationService.CheckForUserPermission(extended_data, AbMenuMaster.USchemeTemplateEntry, AbDocumentRightBasedAction.View);
                if (retObj.ReturnCode != APIReturnCode.ABOK)
                {
                    return retObj;
                }

                // Scheme templates are loaded through the target template loader, using the scheme
                // permission.
                return FABDataService.Display_TargetTemplate(extended_data, id);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "API: Display_SchemeTemplate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Same data-layer save as SaveUpdate_TargetTemplate, with the scheme template menu and no
        /// rights check in this method.
        /// </summary>
        public ABServiceRetObject SaveUpdate_SchemeTemplate(bool is_new_mode, AbITargetTemplateInfo info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);
                if (extended_data == null) { return retObj; }

                return FABDataService.SaveUpdate_TargetTemplate(extended_data, is_new_mode, AbMenuMaster.USchemeTemplateEntry , info);


            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "API: SaveUpdate_TargetTemplate" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Flips the inactive flag on a party's GST number. It reads the current value and writes
        /// the opposite.
        /// </summary>
        public ABServiceRetObject ActiveInactiveGSTN( string party_id )
        {
            
            // The party id is checked as a Guid before it is placed inside the query text below.
            if (string.IsNullOrWhiteSpace(party_id) || !AbValidateData.IsValidGUID(party_id))
            {
                // A blank or non-Guid id is rejected before any caller context or database access
                // is needed.
                return new ABServiceRetObject(APIReturnCode.ABInvalidData, "Invalid Input: party_id");
            }

            string error = "";

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "Error");

            try
            {
                // Check Inputs
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);
                if (extended_data == null) { return retObj; }

                // An expired subscription ends the call before the party is read, so nothing is
                // changed.
                if (FABDataService.IsSubscriptionExpired(extended_data) == true)
                {
                    return new ABServiceRetObject(APIReturnCode.ABSubscriptionExpired, "SubscriptionExpired");
                }

                // The lookup is limited to the caller's enterprise and company, so a party in
                // another company reads as invalid input.
                DataSet ds = FABDataService.GetMisc(extended_data, "select inactive_gstn  from mst_party  where enterprise_id = '" + extended_data.enterprise_id
                        + "' and company_id = '" + extended_data.company_id + "' and id = '" + party_id + "'", DatabaseType.Online, out error, true);

                List<SetDataInfo> infoList = new List<SetDataInfo>();

                // No matching row in this enterprise and company gets the same message as a
                // malformed id.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.ABInvalidData, "Invalid Input: party_id");
                }

                // Only the first row is read; with the id filter above, any further rows are
                // ignored.
                DataRow dr = ds.Tables[0].Rows[0];

                // Example: a stored inactive_gstn of 0 writes 1, and any other value, such as 1,
                // writes 0. The new value and the party id are the two parameters of the
                // MakeGSTNActiveInActive sub-query.
                infoList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.MakeGSTNActiveInActive,
                   new QueryParamML(ParamTypeML.Guid, party_id),
                    new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(dr["inactive_gstn"]) == 0 ? 1 : 0)
                    ));

                // The result of SetData is returned as it is, so its code tells the caller whether
                // the write took place.
                return DataAccess.SetData(extended_data, infoList);
            }

            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "API: ActiveInactiveGSTN" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Reports an error when another party in this company already holds the GST number.
        /// </summary>
        public ABServiceRetObject IsGSTNumberExist(string gst_no)
        {
            // A blank number is never checked and always succeeds.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(gst_no)))
            {
                // A blank number returns OK before any context lookup or subscription check, so it
                // passes even for a caller with no context.
                return new ABServiceRetObject(APIReturnCode.ABOK, "");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "Error");

            string error = "";

            try
            {
                // Check Inputs
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);
                if (extended_data == null) { return retObj; }

                if (FABDataService.IsSubscriptionExpired(extended_data) == true)
                {
                    // An expired subscription returns its own code before the lookup, so the
                    // duplicate check does not run.
                    return new ABServiceRetObject(APIReturnCode.ABSubscriptionExpired, "SubscriptionExpired");
                }
                

                // The number is escaped because it is free text placed directly into the query.
                DataSet ds = FABDataService.GetMisc(extended_data, "select id, name from mst_party  where enterprise_id = '" + extended_data.enterprise_id
                        + "' and company_id = '" + extended_data.company_id + "' and gst = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(gst_no) + "'", DatabaseType.Online, out error, true);

                // Any match fails the check, and the name of the first matching party is named in
                // the message.
                if (!AbValidateData.IsNotValidDataSet(ds))
                {                    
                    // A duplicate is reported with ABErrorWhileRetrievingData, the same code the
                    // catch block uses, so only the message text tells the two apart; the number
                    // is echoed as the caller sent it.
                    return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "GSTN No. " + gst_no +" already exist for Party: " + ABConvert.ToString(ds.Tables[0].Rows[0]["name"]) ) ;
                }

                // OK is returned whenever IsNotValidDataSet rejects the dataset, which covers a
                // query with no matching party.
                return new ABServiceRetObject(APIReturnCode.ABOK, "");
            }

            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                // A failure here uses the same retrieval error code as a found duplicate, with the
                // endpoint name and exception text in the message.
                return new ABServiceRetObject(APIReturnCode.ABErrorWhileRetrievingData, "API: IsGSTNumberExist" + Environment.NewLine + ex.Message.ToString());
            }

        }
    }
}
