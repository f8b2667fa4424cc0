/*
 * Merges one master record into another of the same kind. Merge_Master checks the two ids, runs a
 * type-specific check against the online database, and then builds a list of write statements that
 * point references to the source record at the target; for several types the list also deletes the
 * source. For most master types the whole merge is one predefined statement chosen by a switch.
 * For warehouses, items, parties and ledgers the method writes the UPDATE and DELETE text itself,
 * and the ledger columns come from FABDataService.GetMergeTable. Every path past the empty-list
 * check adds a merge-log entry last and sends the whole list to DataAccess.SetData in one call,
 * whose result is returned.
 */
using MySql.Data.MySqlClient;
using System;
using ABGeneral;
using System.Data;
using System.ServiceModel.Activation;
using System.Collections.Generic;
namespace ABServer
{
	public partial class ABDataService : IABDataService
	{
        /// <summary>
        /// Returns an ABServiceRetObject for each outcome. INVALID_INPUT means bad arguments.
        /// EXCEPTION covers a failed check, a query error or a caught exception. SUCCESS with an
        /// empty message means the type has nothing to merge. Otherwise the result is whatever
        /// DataAccess.SetData returns. from_master_id is the record that goes away and to_master_id
        /// is the one that survives. Both strings are also placed into SQL text and compared as
        /// strings further down, so they should arrive in the same text form the database stores.
        /// </summary>
        public ABGeneral.ABServiceRetObject Merge_Master(ABGeneral.AbMenuMaster master_type, string from_master_id, string to_master_id)
        {
            // For an enum backed by int, GetHashCode returns the member's numeric value, so this
            // refuses the member whose value is 0. The same hash code is later written into the
            // merge-log entry as the master type number.
            if (master_type.GetHashCode() == 0)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : master_type");
            }

            // Each id is checked after conversion to Guid. An id that converts to Guid.Empty is
            // refused before any database work, so none of the SQL built below ever carries it.
            if (ABGeneral.ABConvert.ToGuid(from_master_id) == System.Guid.Empty)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : from_master_id");
            }
            // The same rule applies to the surviving record.
            if (ABGeneral.ABConvert.ToGuid(to_master_id) == System.Guid.Empty)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : to_master_id");
            }
            // The comparison uses the converted Guids, not the raw strings, so two spellings that
            // convert to the same Guid count as one record. Merging a record into itself would
            // repoint its references to itself and then, for types that delete the source, remove
            // the only copy.
            if (ABGeneral.ABConvert.ToGuid(from_master_id) == ABGeneral.ABConvert.ToGuid(to_master_id))
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : From Master and To Master cannot be same");
            }

            // From here on, any exception is caught at the end of the method, logged and returned
            // as an EXCEPTION result. The argument checks above run outside this guard.
            try
            {
                // retobj starts as a failure result and is passed to GetExtendedData. If no
                // extended data comes back, this object goes back to the caller, so a failed
                // lookup cannot be reported as success.
                ABGeneral.ABServiceRetObject retobj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "Error");
                // extended_data supplies enterprise_id, company_id and user_id. These scope every
                // query and statement built below and fill the merge-log entry.
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retobj, false);
                if (extended_data == null)
                {
                    return retobj;
                }
                // Only the STATE_MASTER check fills extra_dr, with the source state's row.
                DataRow extra_dr = null;

                // error_string is the out slot shared by every GetData and GetMisc call. The
                // validation queries read it right after each call.
                string error_string = string.Empty;

                // The inventory setup is read for every merge, but only the SUB_ITEM branch
                // consults it.
                ABGeneral.AbIInventorySetup inventory_setup = ServerStatic.GetCompanyInventorySetup(extended_data);

                // The table/field list is fetched for every type, but only the LEDGER_MASTER and
                // LEDGER cases of the switch read it.
                List<ABGeneral.MergeTableInfo> merge_table_list = FABDataService.GetMergeTable(master_type);

                // The if/else chain runs at most one type-specific check. Types not named in it go
                // straight to the switch with no extra checks.
                if (master_type == ABGeneral.AbMenuMaster.ITEM)
                {
                    // The item check passes enterprise, source id and target id as Guid
                    // parameters.
                    DataSet ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online,
                        DataAccess.GetQuerySubType.ItemMaster_MergeValidation, out error_string,
                        new QueryParamML(ParamTypeML.Guid,extended_data.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid,from_master_id), new QueryParamML(ParamTypeML.Guid,to_master_id));
                    // A non-empty error text from the query ends the merge, and that text becomes
                    // the result message; the same rule follows each later check query.
                    if (!string.IsNullOrWhiteSpace(error_string))
                    {
                        return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, error_string);
                    }

                    // An empty result skips the item checks entirely and the merge goes ahead. A
                    // non-empty result must hold at least two rows.
                    if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                    {
                        // A single row is treated as one of the two ids being wrong. The message
                        // names both ids because the code cannot tell which one failed.
                        if (ds.Tables[0].Rows.Count < 2)
                        {
                            return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "from_master_id or to_master_id is wrong");
                        }
                        // Row 0 is taken as the source and row 1 as the target. Both tests below
                        // compare for inequality, so the outcome is the same if the query returns
                        // the rows in the other order.
                        DataRow from_item = ds.Tables[0].Rows[0];
                        DataRow to_item = ds.Tables[0].Rows[1];

                        // item_mode must be equal on both rows. For example, values 1 and 0 stop
                        // the merge, while 1 and 1 let it continue.
                        if (ABGeneral.ABConvert.ToInt32(from_item["item_mode"]) != ABGeneral.ABConvert.ToInt32(to_item["item_mode"]))
                        {
                            return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "Item mode(Inventory/Non-Inventory) mismatch, cannot merge");
                        }

                        // sub_item_applicable must also be equal on both rows. Any difference
                        // stops the merge before a single statement is built.
                        if (ABGeneral.ABConvert.ToInt32(from_item["sub_item_applicable"]) != ABGeneral.ABConvert.ToInt32(to_item["sub_item_applicable"]))
                        {
                            return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "Subitem Applicable mismatch, cannot merge");
                        }
                    }
                }

                else if (master_type == ABGeneral.AbMenuMaster.SUB_ITEM)
                {
                    // The same-item check runs only when the company's sub-item setup is
                    // USE_BARCODE_RACK_BOX. Under any other setup, sub-items reach the switch with
                    // no check here.
                    if (inventory_setup.sub_item == ABGeneral.AbSubItemSetup.USE_BARCODE_RACK_BOX)
                    {
                        DataSet ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, 
                            DataAccess.GetQuerySubType.IsSubItemOfSameItem, out error_string,
                            new QueryParamML(ParamTypeML.Guid,extended_data.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid,from_master_id),new QueryParamML(ParamTypeML.Guid,to_master_id));
                        if (!string.IsNullOrWhiteSpace(error_string))
                        {
                            return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, error_string);
                        }
                        // An empty result passes this check.
                        if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                        {
                            // Zero or one row passes. Two or more rows refuse the merge with the
                            // same-item message.
                            if (ds.Tables[0].Rows.Count > 1)
                            {
                                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "Sub Item Should be of same item only");
                            }
                        }
                    }
                }
                else if (master_type == ABGeneral.AbMenuMaster.PARTY_MASTER || master_type == ABGeneral.AbMenuMaster.POSCUSTOMER_MASTER)
                {
                    // POSCUSTOMER_MASTER shares this check with PARTY_MASTER. FOB_MASTER and
                    // FOB_CUSTOMER_MASTER reach the party merge below without it.
                    DataSet ds = DataAccess.GetData(extended_data,ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsSubPartyOfSameParty, out error_string,new QueryParamML(ParamTypeML.Guid,extended_data.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid,from_master_id),new QueryParamML(ParamTypeML.Guid,to_master_id));
                    if (!string.IsNullOrWhiteSpace(error_string))
                    {
                        return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, error_string);
                    }
                    if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                    {
                        // As with sub-items, at most one row passes, and more than one refuses the
                        // merge.
                        if (ds.Tables[0].Rows.Count > 1)
                        {
                            return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "Sub Party Should be of same Party only");
                        }
                    }
                }
                else if (master_type == ABGeneral.AbMenuMaster.LEDGER_MASTER)
                {
                    // This applies to LEDGER_MASTER only. LEDGER skips the check but shares the
                    // ledger merge statements in the switch.
                    DataSet ds = DataAccess.GetData(extended_data,ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsSubLedgerOfSameLedger, out error_string,new QueryParamML(ParamTypeML.Guid,extended_data.enterprise_id),
                            new QueryParamML(ParamTypeML.Guid,from_master_id),new QueryParamML(ParamTypeML.Guid,to_master_id));
                    if (!string.IsNullOrWhiteSpace(error_string))
                    {
                        return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, error_string);
                    }
                    if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                    {
                        if (ds.Tables[0].Rows.Count > 1)
                        {
                            return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "Sub Ledger Should be of same Ledger only");
                        }
                    }
                }
                else if (master_type == ABGeneral.AbMenuMaster.STATE_MASTER)
                {
                    // Only the source state is looked up. The target's code and country are not
                    // checked here.
                    DataSet ds = DataAccess.GetData(extended_data,ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsStateDefault, out error_string, new QueryParamML(ParamTypeML.Guid,from_master_id));
                    if (!string.IsNullOrWhiteSpace(error_string))
                    {
                        return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, error_string);
                    }

                    // Rows[0] is read without an emptiness test. With no row the indexer throws,
                    // and the catch block at the end returns that as an EXCEPTION result.
                    extra_dr = ds.Tables[0].Rows[0];
                    // code_no 99 is refused for any country, before the country-specific ranges
                    // are tested.
                    if (ABGeneral.ABConvert.ToInt32(extra_dr["code_no"]) == 99)
                    {

                        return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "Default state cannot be merge");
                    }

                    // The country match is exact string equality. For "IN", a code_no from 1 to 36
                    // inclusive is refused: 1 and 36 stop the merge, while 0 and 37 pass.
                    if (ABGeneral.ABConvert.ToString(extra_dr["country_code"]) == "IN")
                    {
                        if (ABGeneral.ABConvert.ToInt32(extra_dr["code_no"]) >= 1 && ABGeneral.ABConvert.ToInt32(extra_dr["code_no"]) <= 36)
                        {
                            return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "Default state under country India cannot be merge");
                        }
                    }
                    else if (ABGeneral.ABConvert.ToString(extra_dr["country_code"]) == "AE")
                    {
                        // For "AE" the refused range is 1 to 7 inclusive, so 7 stops the merge and
                        // 8 passes. Any other country has only the 99 rule, so code 5 there
                        // passes.
                        if (ABGeneral.ABConvert.ToInt32(extra_dr["code_no"]) >= 1 && ABGeneral.ABConvert.ToInt32(extra_dr["code_no"]) <= 7)
                        {
                            return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "Default state under Middle east cannot be merge");
                        }
                    }
                }

                // sub_type stays None unless the switch picks a predefined merge statement. dilist
                // collects hand-built statements instead. Each case below fills one or the other,
                // never both, and the empty-list check after the switch relies on that.
                DataAccess.SetQuerySubType sub_type = DataAccess.SetQuerySubType.None;
                List<SetDataInfo> dilist = new List<SetDataInfo>();

                // Several menu types share one statement. PARTY_CATEGORY_MASTER and
                // POSCUSTOMER_CATEGORY_MASTER both map to MergeMaster_PartyCategory.
                // DOCUMENT_CATEGORY, EXPENSE_CATEGORY_MASTER, WARRANTY_MASTER and AMC_MASTER all
                // use MergeMaster_DocumentCategory.
                switch (master_type)
                {
                    case ABGeneral.AbMenuMaster.TAX_CLASS_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_GSTClassification;
                        break;
                    case ABGeneral.AbMenuMaster.ITEM_CATEGORY_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_ItemCategory;
                        break;
                    case ABGeneral.AbMenuMaster.PARTY_CATEGORY_MASTER:
                    case ABGeneral.AbMenuMaster.POSCUSTOMER_CATEGORY_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_PartyCategory;
                        break;
                    // PRICE_CATEGORY_MASTER and PRICE_LEVEL_MASTER share one price-category
                    // statement.
                    case ABGeneral.AbMenuMaster.PRICE_CATEGORY_MASTER:
                    case ABGeneral.AbMenuMaster.PRICE_LEVEL_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_PriceCategory;
                        break;
                    case ABGeneral.AbMenuMaster.PAYMENT_TERM_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_PaymentTerms;
                        break;
                    case ABGeneral.AbMenuMaster.COA_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_COAGroups;
                        break;
                    case ABGeneral.AbMenuMaster.COUNTRY_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_Country;
                        break;
                    case ABGeneral.AbMenuMaster.CURRENCY_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_Currency;
                        break;
                    // STATE_MASTER gets here only after passing the state checks above.
                    case ABGeneral.AbMenuMaster.STATE_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_State;
                        break;
                    case ABGeneral.AbMenuMaster.SKILLSET_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_SkillSet;
                        break;
                    case ABGeneral.AbMenuMaster.EMPLOYEE_DESIGNATION_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_EmployeeDesignation;
                        break;
                    case ABGeneral.AbMenuMaster.EMPLOYEE_DEPARTMENT_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_EmployeeDepartment;
                        break;
                    case ABGeneral.AbMenuMaster.EMPLOYEE_CATEGORY_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_EmployeeCategory;
                        break;
                    case ABGeneral.AbMenuMaster.LEDGER_MASTER_ATTRIBUTE:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_LedgerAttributes;
                        break;
                    case ABGeneral.AbMenuMaster.DOCUMENT_CATEGORY:
                    case ABGeneral.AbMenuMaster.EXPENSE_CATEGORY_MASTER:
                    case ABGeneral.AbMenuMaster.WARRANTY_MASTER:
                    case ABGeneral.AbMenuMaster.AMC_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_DocumentCategory;
                        break;
                    case ABGeneral.AbMenuMaster.UOM_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_UnitOfMeasurement;
                        break;
                    case ABGeneral.AbMenuMaster.BRAND_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_Brand;
                        break;
                    case ABGeneral.AbMenuMaster.TERRITORY_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_Territory;
                        break;
                    case ABGeneral.AbMenuMaster.TRANSPORTER_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_Transporter;
                        break;
                    case ABGeneral.AbMenuMaster.CITY_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_City;
                        break;
                    case ABGeneral.AbMenuMaster.SALES_EXECUTIVE_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_SalesExecutive;
                        break;
                    case ABGeneral.AbMenuMaster.BROKER_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_Agent_Broker;
                        break;
                    case ABGeneral.AbMenuMaster.JOBCARD_SERVICE_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_JobcardServiceItem;
                        break;
                    case ABGeneral.AbMenuMaster.LOCATION_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_Locations;
                        break;
                    case ABGeneral.AbMenuMaster.BANK_REF_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_BankRef;
                        break;
                    case ABGeneral.AbMenuMaster.LEAVE_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_LeaveMaster;
                        break;
                    case ABGeneral.AbMenuMaster.TAXCODE_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_TaxCodeMaster;
                        break;
                    case ABGeneral.AbMenuMaster.POSCOUNTER_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_POSCounterMaster;
                        break;
                    case ABGeneral.AbMenuMaster.PRODUCTION_FLOOR_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_ProductionFloor;
                        break;
                    // GROUP_MASTER and ITEM_GROUP_MASTER share the item-group statement.
                    case ABGeneral.AbMenuMaster.GROUP_MASTER:
                    case ABGeneral.AbMenuMaster.ITEM_GROUP_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_ItemGroup;
                        break;

                    // The warehouse merge repoints each listed warehouse column to the target and
                    // then deletes the source. Every UPDATE also sets sync_state to 0 on the rows
                    // it changes. The updates filter by enterprise_id only, while the DELETE also
                    // requires company_id. A source warehouse in another company of the same
                    // enterprise therefore has its references moved but keeps its row.
                    case ABGeneral.AbMenuMaster.WAREHOUSE_MASTER:
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_batch Set warehouse_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_stock Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "mst_pos_counter Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        // tr_bom_production holds two warehouse columns, so it gets one UPDATE for
                        // finish_warehouse_id and a second for rm_warehouse_id.
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_bom_production Set finish_warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and finish_warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_bom_production Set rm_warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and rm_warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_delivery Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_inventory_to_asset Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_invoice Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        // tr_invoice likewise gets a separate UPDATE for to_warehouse_id after the
                        // one for warehouse_id.
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_invoice Set to_warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and to_warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_material_adjustment Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_production_floor_material Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "amazon_report_data Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_barcode Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_asset_to_inventory Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_delivery_detail Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_invoice_detail Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_jobcard_material Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_jobwork Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_multi_detail_range Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_multi_detail_wastage Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_physical_stock Set warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and warehouse_id = '" + from_master_id + "'; ")));
                        // This is the second warehouse column on tr_production_floor_material,
                        // after its warehouse_id update above.
                        dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_production_floor_material Set wip_warehouse_id = '" + to_master_id + "' ,sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and wip_warehouse_id = '" + from_master_id + "'; ")));
                        
    					// The DELETE is added after all updates, so in list order the references
    					// are moved before the source row is removed.
    					dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Delete From " + "mst_warehouse where enterprise_id = '" + extended_data.enterprise_id + "' and company_id = '" + extended_data.company_id + "' and id = '" + from_master_id + "'; ")));
                        break;
                    // In the item merge, the loop updates the item_id column in each named table.
                    // The statements after the loop cover item references held under other column
                    // names, and tr_bom and tr_inventory_to_asset each need two of them.
                    case ABGeneral.AbMenuMaster.ITEM:
                        {
                            // Each table in this list must have enterprise_id, item_id and
                            // sync_state columns, because every one gets the same UPDATE shape.
                            foreach (string tablename in new List<string>{ "abcrm_tr_lead_detail","et_advance_payment","et_asset_depreciation","et_asset_detail",
                            "et_asset_hand_position","et_barcode","et_batch","et_investment","et_stock","et_stock_balance","et_stock_multi_detail","log_barcode_rate",
                            "log_wanting","map_item_across_company","mst_free_item_template","mst_item_attributes","mst_item_bundle","mst_item_mapping_code","mst_item_specification_mapping",
                            "mst_itemset_template","mst_pick_pack","mst_pos_promotion_item","mst_rate","mst_rate_option","mst_rate_slab",
                            "mst_similar_item_template","mst_sub_item","mst_suggested_item_template","mst_work_activity",
                            "tr_batch","tr_bom_production_detail","tr_delivery_detail","tr_dimension_detail","tr_estimate_detail","tr_expense_journal","tr_inventory_to_asset_detail",
                            "tr_invoice_detail","tr_invoice_dispatch","tr_invoice_main_item","tr_item_weighment","tr_jobber_consumption_detail",
                            "tr_jobcard_detail","tr_jobcard_material_detail","tr_jobwork_detail","tr_jwellery_detail","tr_jwellery_diamond_detail","tr_material_adjustment_detail","tr_multi_detail",
                            "tr_multi_detail_range","tr_multi_detail_wastage","tr_optical_detail","tr_order_detail","tr_physical_stock","tr_production_floor_material_detail",
                            "tr_requisition_detail"}
                            )
                            {
                                // For a table T the text reads: Update T Set item_id = target,
                                // sync_state=0 where enterprise_id = enterprise and item_id =
                                // source.
                                dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + tablename + " Set item_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and item_id = '" + from_master_id + "'; ")));

                            }


                            // mst_item_bundle appears in the loop for item_id and again here for
                            // master_item_id.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "mst_item_bundle Set master_item_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and master_item_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_asset_transfer Set asset_item_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and asset_item_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_bom Set finish_item_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and finish_item_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_bom Set rm_item_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and rm_item_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_bom_production Set finish_item_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and finish_item_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_inventory_to_asset Set inventory_item_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and inventory_item_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_inventory_to_asset Set asset_item_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and asset_item_id = '" + from_master_id + "'; ")));
                            // The source item is deleted only when predefined is 0. A predefined
                            // source keeps its row, although all its references have already been
                            // moved to the target.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Delete From " + "mst_item where enterprise_id = '" + extended_data.enterprise_id + "' and company_id = '" + extended_data.company_id + "' and id = '" + from_master_id + "' and predefined = 0; ")));
                            break;
                        }
                    // This is the party-type merge. FOB_MASTER and FOB_CUSTOMER_MASTER share it
                    // but never went through the sub-party check above.
                    case ABGeneral.AbMenuMaster.PARTY_MASTER:
                    case ABGeneral.AbMenuMaster.POSCUSTOMER_MASTER:
                    case ABGeneral.AbMenuMaster.FOB_MASTER:
                    case ABGeneral.AbMenuMaster.FOB_CUSTOMER_MASTER:
                        {
                            // This reads the ledger that each of the two parties sits under,
                            // limited to this enterprise and company. The two values drive the
                            // gl_id and contra_glid updates further down. error_string is not read
                            // after this call.
                            DataSet all_data = FABDataService.GetMisc(extended_data, "select id, under_ledger_id from mst_party " +
                                " where enterprise_id = '" + extended_data.enterprise_id + "' and company_id = '" + extended_data.company_id + "' and id in ('" + from_master_id + "', '" + to_master_id + "') ", ABGeneral.DatabaseType.Online, out error_string, true);
                            // Both values stay empty when the matching row is missing from the
                            // result.
                            string from_under_ledger_id = "";
                            string to_under_ledger_id = "";
                            // A row counts as the source only when its id text equals
                            // from_master_id exactly; every other row counts as the target. For
                            // example, rows (source, L1) and (target, L2) give L1 and L2. If the
                            // stored id text differs from the argument, both rows take the else
                            // branch and the later one wins.
                            foreach (DataRow dr in all_data.Tables[0].Rows)
                            {
                                if (ABGeneral.ABConvert.ToString(dr["id"]) == from_master_id)
                                {
                                    from_under_ledger_id = ABGeneral.ABConvert.ToString(dr["under_ledger_id"]);
                                }
                                else
                                {
                                    to_under_ledger_id = ABGeneral.ABConvert.ToString(dr["under_ledger_id"]);
                                }
                            }

                            // Each party UPDATE below moves one party reference column from the
                            // source to the target and resets sync_state to 0. The DELETE of the
                            // source comes last.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                    new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "con_schedule_document Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_bill_outstanding Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_stock Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_tds Set deductee_party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and deductee_party_id = '" + from_master_id + "'; ")));
                            // Only rows that used the old party's own ledger have their gl_id
                            // changed. Rows posted to another ledger keep their account. This
                            // relies on party_id still holding from_master_id, and statements run
                            // in list order, so it comes before the party_id update below; after
                            // it, it would match nothing.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_transaction_master Set gl_id = '" + to_under_ledger_id + "', sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "' and gl_id = '" + from_under_ledger_id + "'; ")));
                            // Same rule for the contra side. It must run before contra_party_id
                            // is changed below.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_transaction_master Set contra_glid = '" + to_under_ledger_id + "', sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and contra_party_id = '" + from_master_id + "' and contra_glid = '" + from_under_ledger_id + "'; ")));
                            // Unlike the gl_id update above, this moves every transaction row of
                            // the source party, whatever ledger it was posted to.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_transaction_master Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_transaction_master Set contra_party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and contra_party_id = '" + from_master_id + "'; ")));
                            // Sub-party columns take the same target id, so references to the
                            // source as a sub-party follow it as well.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_transaction_master Set contra_sub_party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and contra_sub_party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_transaction_master Set sub_party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and sub_party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "log_transaction Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "mst_location Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            // Parties filed under the source party are reattached under the
                            // target.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "mst_party Set under_party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and under_party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "mst_pos_counter Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "mst_warehouse Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_cash_bank_detail Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_delivery Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_estimate Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_expense_journal Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_expense_journal_detail Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_invoice Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            // tr_invoice gets a separate UPDATE for to_party_id after the one for
                            // party_id.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_invoice Set to_party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and to_party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_journal_detail Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_opening_bills_outstanding Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_order Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_payment Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_pos_alteration_delivery Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_pos_alteration_order Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_advance_payment Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "et_loyalty_point Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_inventory_to_asset_detail Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_jobwork Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_market_place_payment Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_material_adjustment Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_order_payment Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_pdc_detail Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + "tr_pos_payment Set party_id = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and party_id = '" + from_master_id + "'; ")));

                            // The source party is deleted with no predefined filter, unlike items
                            // and ledgers, and only within the current company.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Delete From " + "mst_party where enterprise_id = '" + extended_data.enterprise_id + "' and company_id = '" + extended_data.company_id + "' and id = '" + from_master_id + "'; ")));
                            break;
                        }
                    // The ledger merge writes one UPDATE for each entry from GetMergeTable, using
                    // that entry's table_name and field_name. That list alone decides which
                    // columns are repointed. An empty list leaves only the DELETE and the log
                    // entry.
                    case ABGeneral.AbMenuMaster.LEDGER_MASTER:
                    case ABGeneral.AbMenuMaster.LEDGER:
                        {
                            foreach (ABGeneral.MergeTableInfo tableinfo in merge_table_list)
                            {
                                // Example: an entry with table T and field F gives Update T Set F
                                // = target, sync_state=0 where enterprise_id = enterprise and F =
                                // source.
                                dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                            new QueryParamML(ParamTypeML.ReplaceInQuery, "Update " + tableinfo.table_name + " Set " + tableinfo.field_name + " = '" + to_master_id + "',sync_state=0 where enterprise_id = '" + extended_data.enterprise_id + "' and " + tableinfo.field_name + " = '" + from_master_id + "'; ")));
                            }

                            // As with items, a predefined ledger is not deleted, although its
                            // references still move.
                            dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc,
                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "Delete From " + "mst_ledger where enterprise_id = '" + extended_data.enterprise_id + "' and company_id = '" + extended_data.company_id + "' and id = '" + from_master_id + "' and predefined = 0; ")));
                            break;
                        }
                    // The employee, POS customer, tender and sub-item types use predefined
                    // statements. SUB_ITEM may have passed the same-item check above, if that
                    // setup is on.
                    case ABGeneral.AbMenuMaster.EMPLOYEE_MASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_EmployeeMaster;
                        break;
                    case ABGeneral.AbMenuMaster.POSCUSTOMER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_POSCustomerMaster;
                        break;
                    case ABGeneral.AbMenuMaster.TENDERMASTER:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_TenderTypeMaster;
                        break;
                    case ABGeneral.AbMenuMaster.SUB_ITEM:
                        sub_type = DataAccess.SetQuerySubType.MergeMaster_SubItem;
                        break;

                    // Unlisted types leave both sub_type and dilist empty.
                    default:
                        break;
                }

                // An empty list here means the switch chose a predefined statement or nothing at
                // all. With nothing chosen, the method reports SUCCESS with an empty message,
                // changes no data and writes no log entry.
                if (dilist.Count == 0)
                {
                    if (sub_type == DataAccess.SetQuerySubType.None)
                    {
                        return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.SUCCESS, "");
                    }                  
                    // The predefined statement gets four Guid parameters in this order:
                    // enterprise, company, source, target.
                    dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, sub_type,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid,extended_data.company_id),
                        new QueryParamML(ParamTypeML.Guid,from_master_id), new QueryParamML(ParamTypeML.Guid,to_master_id)));
                }

                // from_id_no and to_id_no end up holding the vno of each record's newest log_edit
                // row, or staying empty when none is found.
                string from_id_no = "";
                string to_id_no = "";
                // Sorting by vid and then by action_date descending puts each record's newest row
                // first within its group. error_string is not read after this call.
                DataSet data = FABDataService.GetMisc(extended_data, "select vid, vno " +
                                " from log_edit where enterprise_id = '" + extended_data.enterprise_id + "' and company_id = '" + extended_data.company_id + "' " +
                                " and vid in ('" + from_master_id + "', '" + to_master_id + "') "+ 
                                " order by vid, action_date desc ", ABGeneral.DatabaseType.Online, out error_string, true);
                // When IsNotValidDataSet reports the result as not valid, the loop is skipped.
                // Both numbers then stay empty, and the log entry is still written with them.
                if (!ABGeneral.AbValidateData.IsNotValidDataSet(data))
                {
                    foreach (DataRow dr in data.Tables[0].Rows)
                    {
                        // The empty-string guard keeps the first match, which is the newest. For
                        // example, source rows with vno "12" (newer) then "9" give "12". If the
                        // newest vno is itself empty, the guard stays open and an older non-empty
                        // vno fills it. The id match is exact text equality.
                        if (ABGeneral.ABConvert.ToString(dr["vid"]) == from_master_id && from_id_no == "")
                        {
                            from_id_no = ABGeneral.ABConvert.ToString(dr["vno"]);
                        }

                        if (ABGeneral.ABConvert.ToString(dr["vid"]) == to_master_id && to_id_no == "")
                        {
                            to_id_no = ABGeneral.ABConvert.ToString(dr["vno"]);
                        }
                    }
                }

                // The log entry is always added last. Its parameters, in order: a new row Guid,
                // local time from DateTime.Now, enterprise, company, the master type's hash code,
                // user, source id and number, then target id and number. The two number strings
                // are passed with 100 as their size.
                dilist.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.MergeMasterLog,
                    new QueryParamML(ParamTypeML.Guid, System.Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                    new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, extended_data.user_id),new QueryParamML(ParamTypeML.Guid,from_master_id), new QueryParamML(ParamTypeML.String, from_id_no, 100),
                    new QueryParamML(ParamTypeML.Guid,to_master_id), new QueryParamML(ParamTypeML.String, to_id_no, 100)));

                
                // Every collected statement, the log entry included, goes to SetData in one call,
                // and its result object is returned unchanged.
                return DataAccess.SetData(extended_data, dilist);
            }
            catch (Exception ex)
            {
                // Logs with a null first argument, the current method and the exception.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message);
                // The returned message is "API: ", then the method's signature text from
                // MethodBase, a newline, and the exception message.
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.EXCEPTION, "API: " + System.Reflection.MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
