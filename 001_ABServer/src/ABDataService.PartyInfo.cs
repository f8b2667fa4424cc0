/*
 * Service endpoints for invoices, orders, linkage and party lookups. The save methods resolve the
 * caller's context and delegate to FABDataService, and the sales-invoice paths also write an API
 * log entry with a composite document string, in both the success and the exception paths.
 * GetPartyInfo combines the party's row with the company's basic, general, finance, inventory,
 * sales and purchase setups and further queries into one serialized AbIPartyInfo.
 * GetDocumentPending maps a pending-document type to a query subtype and a pair of document types,
 * then filters by comma-separated location and party lists.
 */
using System;
using System.ServiceModel.Web;
using ABGeneral;
using Newtonsoft.Json.Linq;
using System.Data;
using SendGrid;
using System.Collections.Generic;
using System.Reflection;
using RestSharp;
using System.Security.Cryptography;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {

        #region Save

        /// <summary>
        /// Saves or updates an invoice of any vtype through FABDataService and returns its result
        /// unchanged. Sales invoices also get an API log entry.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Invoice(AbMenuMaster vtype, bool is_new_mode, AbIInvoice invoice)
        {
            ABServiceRetObject ret_ob = new ABServiceRetObject(APIReturnCode.UnHandled, "Error");
            // Declared before the try so the catch block can still pass the context and the
            // document string to LogAPI.
            APIExtendedData EXTData = null;
            string VouDocNo = "";
            try
            {
                EXTData = APIExtendedData.GetExtendedData(ret_ob);
                if (EXTData == null)
                {
                    return ret_ob;
                }

                ret_ob = FABDataService.SaveUpdate_Invoice(EXTData, vtype, is_new_mode, invoice);
                // Only Sales writes a log entry; every other vtype just returns the save result.
                if (vtype == AbMenuMaster.Sales)
                {
                    if (invoice.voucher_number != null)
                    {
                        VouDocNo = invoice.voucher_number.vno;
                    }
                    // Joins voucher number, ref_no and ref_vno with three spaces. For example, vno
                    // "S-12", ref_no "R1" and an empty ref_vno give "S-12   R1   ". A null
                    // voucher_number leaves the first part empty.
                    VouDocNo = VouDocNo + "   " + invoice.ref_no + "   " + invoice.ref_vno;
                    // Logs the message and return code of the save result, whether it succeeded or
                    // failed.
                    FABDataService.LogAPI(EXTData, "SaveUpdate_SalesInvoice", VouDocNo, invoice.vdate, ret_ob.Message, ret_ob.ReturnCode, vtype);
                }
                return ret_ob;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex);
                if (vtype == AbMenuMaster.Sales)
                {
                    // In this path ret_ob holds either its initial UnHandled "Error" value or the
                    // save result, depending on where the exception was thrown.
                    FABDataService.LogAPI(EXTData, "SaveUpdate_SalesInvoice", VouDocNo, invoice.vdate, ret_ob.Message, ret_ob.ReturnCode, vtype);
                }
                return new ABServiceRetObject(APIReturnCode.UnHandled, "API: SaveUpdate_SalesInvoice" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Queues one UpdateCommonTagForParty write with the vtype's integer value and a
        /// counterpart master type.
        /// </summary>
        public ABServiceRetObject UpdateCommonTagForParty(AbMenuMaster vtype)
        {
            ABServiceRetObject ret_ob = new ABServiceRetObject(APIReturnCode.UnHandled, "Error");
            try
            {
                APIExtendedData EXTData = APIExtendedData.GetExtendedData(ret_ob);
                if (EXTData == null)
                {
                    return ret_ob;
                }

                List<SetDataInfo> SetDataInfoList = new List<SetDataInfo>();
                // Sales pairs with the Supplier code; every other vtype pairs with the Customer
                // code.
                SetDataInfoList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateCommonTagForParty, new QueryParamML[]{ new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()) ,
                    new QueryParamML(ParamTypeML.Int, vtype == AbMenuMaster.Sales ? AbMenuMaster.Supplier.GetHashCode() : AbMenuMaster.Customer.GetHashCode())}));

                DataAccess.SetData(EXTData, SetDataInfoList);

                // The reply is OK once SetData returns; its result is not carried into the reply.
                return AbGeneralFunction.ReturnOK(ret_ob);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.UnHandled, "API: UpdateCommonTagForParty" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Same flow as SaveUpdate_Invoice with vtype fixed to Sales, so every call writes an API
        /// log entry under the SaveUpdate_SalesInvoice name.
        /// </summary>
        public ABServiceRetObject SaveUpdate_SalesInvoice(bool is_new_mode, AbIInvoice invoice)
        {
            ABServiceRetObject ret_ob = new ABServiceRetObject(APIReturnCode.UnHandled, "Error");
            APIExtendedData EXTData = null;
            string VouDocNo = "";
            try
            {
                EXTData = APIExtendedData.GetExtendedData(ret_ob);
                if (EXTData == null)
                {
                    return ret_ob;
                }

                ret_ob = FABDataService.SaveUpdate_Invoice(EXTData, AbMenuMaster.Sales, is_new_mode, invoice);
                if (invoice.voucher_number != null)
                {
                    VouDocNo = invoice.voucher_number.vno;
                }
                VouDocNo = VouDocNo + "   " + invoice.ref_no + "   " + invoice.ref_vno;
                FABDataService.LogAPI(EXTData, "SaveUpdate_SalesInvoice", VouDocNo, invoice.vdate, ret_ob.Message, ret_ob.ReturnCode, AbMenuMaster.Sales);
                 
                return ret_ob;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex);
                FABDataService.LogAPI(EXTData, "SaveUpdate_SalesInvoice", VouDocNo, invoice.vdate, ret_ob.Message, ret_ob.ReturnCode, AbMenuMaster.Sales);

                return new ABServiceRetObject(APIReturnCode.UnHandled, "API: SaveUpdate_SalesInvoice" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resolves context and delegates to SaveUpdate_Order with SalesOrder as the menu type.
        /// </summary>
        public ABServiceRetObject SaveUpdate_SalesOrder(bool is_new_mode, AbOrder order)
        {
            ABServiceRetObject ret_ob = new ABServiceRetObject(APIReturnCode.UnHandled, "Error");
            try
            {
                APIExtendedData EXTData = APIExtendedData.GetExtendedData(ret_ob);
                if (EXTData == null)
                {
                    return ret_ob;
                }

                return FABDataService.SaveUpdate_Order(EXTData, AbMenuMaster.SalesOrder, is_new_mode, order);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.UnHandled, "API: SaveUpdate_SalesOrder" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region Query Get

        /// <summary>
        /// Lists the distinct from/to date ranges of the target allocations for one template in the
        /// caller's enterprise and company.
        /// </summary>
        public ABServiceRetObject GetTargetAllocationFixPeriod(string target_template_id)
        {
            if (target_template_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : target_template_id");
            }

            ABServiceRetObject ret_ob = new ABServiceRetObject(APIReturnCode.UnHandled, "Error");
            try
            {
                APIExtendedData EXTData = APIExtendedData.GetExtendedData(ret_ob);
                if (EXTData == null)
                {
                    return ret_ob;
                }
                
                DataSet DS = null;
                string outErr = string.Empty;
                // Backslashes and single quotes in the template id are each doubled before the id
                // is embedded in the query text.
                DS = FABDataService.GetMisc(EXTData, "select distinct from_date, to_date " +
                    " from tr_target_allocation " +
                    " where enterprise_id = '" + EXTData.enterprise_id + "' and company_id = '" + EXTData.company_id + "' and template_id = '" + target_template_id.Replace("\\", "\\\\").Replace("'", "''") + "' order by from_date ", DatabaseType.Online, out outErr);
                if (!string.IsNullOrWhiteSpace(outErr))
                {
                    return new ABServiceRetObject(APIReturnCode.UnHandled, outErr);
                }
                if (ABConvert.IsEmptyDataSet(DS))
                {
                    // An empty result returns OK with a message instead of NoResultFound.
                    return new ABServiceRetObject(APIReturnCode.OK, "Data Not Exist");
                }

                // Builds a two-column table where id and name both hold the range as "dd/MM/yyyy -
                // dd/MM/yyyy", in from_date order.
                DataTable DT = new DataTable();
                DT.Columns.Add("id");
                DT.Columns.Add("name");
                foreach (DataRow dr in DS.Tables[0].Rows)
                {
                    string id = ABConvert.ToDateTime(dr["from_date"]).ToString("dd/MM/yyyy") + " - " + ABConvert.ToDateTime(dr["to_date"]).ToString("dd/MM/yyyy");
                    DataRow newdr = DT.NewRow();
                    newdr["id"] = id;
                    newdr["name"] = id;
                    DT.Rows.Add(newdr);
                }

                ret_ob.JsonDataTable = ABConvert.DataTableToJSon(DT);
                return AbGeneralFunction.ReturnOK(ret_ob);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.UnHandled, "API: GetTargetAllocationFixPeriod" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the party details used when entering a voucher: addresses, contact and tax data,
        /// balance and credit room, linked masters, TCS need, rates, state and destination.
        /// </summary>
        public ABServiceRetObject GetPartyInfo(string party_id , string location_id, string voucher_id,
            string voucher_date, AbMenuMaster vtype)
        {
            ABServiceRetObject ret_ob = new ABServiceRetObject(APIReturnCode.UnHandled, "Error");

            // All four string inputs must be non-null. A non-null but non-GUID party_id is handled
            // separately below.
            if (location_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : location_id");
            }
            if (party_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : party_id");
            }
            if (voucher_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : voucher_id");
            }
            if (voucher_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : voucher_date");
            }

            // A non-GUID party_id returns OK with only a message, before any context or database
            // work.
            if (!AbValidateData.IsValidGUID(party_id))
            {
                return new ABServiceRetObject(APIReturnCode.OK,"party_id is blank");
            }
            
            try
            {
                APIExtendedData EXTData = APIExtendedData.GetExtendedData(ret_ob);
                if (EXTData == null)
                {
                    return ret_ob;
                }

                // The basic, general and finance setups are all needed later, so a missing one
                // ends the call with UnHandled.
                AbICompanyBasicInformation Setup_Basic = ServerStatic.GetCompanyBasicSetup(EXTData);
                if (Setup_Basic == null)
                {
                    return new ABServiceRetObject(APIReturnCode.UnHandled, "BasicSetup is null");
                }

                AbICompanyGeneralSetup Setup_General = ServerStatic.GetCompanyGeneralSetup(EXTData);
                if (Setup_General == null)
                {
                    return new ABServiceRetObject(APIReturnCode.UnHandled, "GeneralSetup is null");
                }

                AbIFinanceSetup Setup_Finance = ServerStatic.GetCompanyFinanceSetup(EXTData);
                if (Setup_Finance == null)
                {
                    return new ABServiceRetObject(APIReturnCode.UnHandled, "FinanceSetup is null");
                }
                

                string outErr = string.Empty;
                // Positional parameters for the GetPartyInfo query. voucher_id and voucher_date
                // are passed along with the party and location.
                DataSet DS = DataAccess.GetData(EXTData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPartyInfo, out outErr, new QueryParamML(ParamTypeML.Guid, EXTData.enterprise_id), new QueryParamML(ParamTypeML.Guid, EXTData.company_id), new QueryParamML(ParamTypeML.Guid, party_id)
                    , new QueryParamML(ParamTypeML.Guid, location_id), new QueryParamML(ParamTypeML.Guid, voucher_id), new QueryParamML(ParamTypeML.Date, voucher_date));
                if (!string.IsNullOrWhiteSpace(outErr))
                {
                    return new ABServiceRetObject(APIReturnCode.UnHandled, outErr);
                }
                if (ABConvert.IsEmptyDataSet(DS))
                {
                    return new ABServiceRetObject(APIReturnCode.PartyInfoNotFound, "Party info not found");
                }

                // Runs before DR is taken from DS, so the TDS columns read further down see
                // whatever UpdateTDSInfo leaves in the data set.
                FABDataService.UpdateTDSInfo(EXTData, DS, "tds_section_id", "", "", "tds_section_name", "tds_rate");

                DataRow DR = DS.Tables[0].Rows[0];
                AbIPartyInfo PartyInfo = new AbIPartyInfo();
                
                string FilterCondition = "";

                // This builds the balance filter. With party-level outstanding, a sub-party is
                // matched through its under_party_id, meaning its parent's balance. Otherwise a
                // sub-party is matched on tm.sub_party_id, so only its own entries count.
                if (Setup_Finance.IsOutStanding_PartyLevel())
                {
                    if (ABConvert.ToInt32(DR["is_subparty"]) == 1)
                    {
                        FilterCondition = " and tm.party_id = '" + ABConvert.ToGuid(DR["under_party_id"]) + "'";
                    }
                    else
                    {
                        FilterCondition = " and tm.party_id = '" + party_id + "'";
                    }
                }
                else
                {
                    if (ABConvert.ToInt32(DR["is_subparty"]) == 1)
                    {
                        FilterCondition = " and ifnull(tm.sub_party_id, '') = '" + party_id + "'";
                    }
                    else
                    {
                        FilterCondition = " and tm.party_id = '" + party_id + "'";
                    }
                }

                // Chooses the integer flag passed last to GetPartyBalance: 0 for customer-side
                // cases and 1 for supplier-side cases.
                int Is_Customer = 0;
                // For a common party, the voucher type decides the flag: FinanceReceipt gives 0,
                // FinanceExpense gives 1, and any other type gives 0 for sales and 1 for purchase.
                // For other parties, the master type decides the flag.
                if (ABConvert.ToInt32(DR["is_common"]) == 1)//common party
                {
                    if (vtype == AbMenuMaster.FinanceReceipt)
                    {
                        Is_Customer = 0;
                    }
                    else if (vtype == AbMenuMaster.FinanceExpense)
                    {
                        Is_Customer = 1;
                    }
                    else
                    {
                        Is_Customer = ABConvertBusiness.GetSalesOrPurchase(vtype) == AbSalesPurchase.Sales ? 0 : 1;
                    }

                }
                else
                {
                    if (ABConvert.ToInt32(DR["master_type"]) == AbMenuMaster.Customer.GetHashCode())
                    {
                        Is_Customer = 0;
                    }
                    else
                    {
                        Is_Customer = 1;
                    }
                }
                
                DataSet DS_PartyBal = DataAccess.GetData(EXTData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPartyBalance, out outErr, new QueryParamML(ParamTypeML.Guid, EXTData.enterprise_id), new QueryParamML(ParamTypeML.Guid, EXTData.company_id), new QueryParamML(ParamTypeML.ReplaceInQuery, FilterCondition)
                    , new QueryParamML(ParamTypeML.Date, voucher_date), new QueryParamML(ParamTypeML.Guid, voucher_id), new QueryParamML(ParamTypeML.Int, Is_Customer));
                // When the balance query returns nothing valid, balance keeps its default. The
                // credit-limit figure below then equals the full credit limit.
                if (!AbValidateData.IsNotValidDataSet(DS_PartyBal))
                {
                    PartyInfo.balance = ABConvert.ToDouble(DS_PartyBal.Tables[0].Rows[0]["balance"]);
                }

                

                // For purchase orders, both addresses come from the company side instead of the
                // party row.
                if (vtype == AbMenuMaster.PurchaseOrder)
                {
                    if (Setup_General.is_multi_location)
                    {
                        // With multiple locations, the shipping address comes from the voucher's
                        // location and falls back to the company's basic address when the location
                        // is not found.
                        AbILocationInformation Location = FABDataService.Display_Location(EXTData, location_id, out outErr);
                        if (Location != null)
                        {
                            PartyInfo.shipping_address = Location.address.GetCombinedAddress();
                        }
                        else
                        {
                            PartyInfo.shipping_address = Setup_Basic.address.GetCombinedAddress();
                        }

                        // Billing uses the location's address only when that location has a GST
                        // number; otherwise it uses the company's basic address.
                        if (Location != null && !string.IsNullOrWhiteSpace(Location.gst_no))
                        {
                            PartyInfo.billing_address = Location.address.GetCombinedAddress();
                        }
                        else
                        {
                            PartyInfo.billing_address = Setup_Basic.address.GetCombinedAddress();
                        }
                    }
                    else
                    {
                        PartyInfo.shipping_address = Setup_Basic.address.GetCombinedAddress();
                        PartyInfo.billing_address = Setup_Basic.address.GetCombinedAddress();
                    }
                }
                else
                {
                    // For other vouchers, the party's own billing and shipping parts are combined,
                    // with the country code resolved to its name through GetCountryInfo.
                    PartyInfo.billing_address = FABDataService.GetCombinedAddress(ABConvert.ToString(DR["billing_address"])
                        , FABUtilityService.GetCountryInfo(ABConvert.ToString(DR["billing_country"])).name
                        , ABConvert.ToString(DR["billing_state_name"])
                        , ABConvert.ToString(DR["billing_city_name"])
                        , ABConvert.ToString(DR["billing_pin"]));

                    PartyInfo.shipping_address = FABDataService.GetCombinedAddress(ABConvert.ToString(DR["shipping_address"])
                        , FABUtilityService.GetCountryInfo(ABConvert.ToString(DR["shipping_country"])).name
                        , ABConvert.ToString(DR["shipping_state_name"])
                        , ABConvert.ToString(DR["shipping_city_name"])
                        , ABConvert.ToString(DR["shipping_pin"]));
                }
                PartyInfo.billing_email = ABConvert.ToString(DR["billing_email"]);
                PartyInfo.print_name = ABConvert.ToString(DR["print_name"]);
                PartyInfo.phone_no = ABConvert.ToString(DR["billing_phone"]);
                PartyInfo.contact_person = ABConvert.ToString(DR["contact_person"]);
                PartyInfo.gst = ABConvert.ToString(DR["gst"]);
                PartyInfo.tax_style = (ABTaxStyle)ABConvert.ToInt32(DR["tax_style"]);
                PartyInfo.gst_category = (AbPartyGSTCategory)ABConvert.ToInt32(DR["gst_category"]);
                PartyInfo.payment_term.SetValue(DR["payment_term_id"], DR["payment_term_name"]);
                PartyInfo.salesman.SetValue(DR["sales_executive_id"], DR["sales_executive_name"]);
                PartyInfo.agent.SetValue(DR["agent_id"], DR["agent_name"]);
                PartyInfo.price_category.SetValue(DR["price_category_id"], DR["price_category_name"]);
                PartyInfo.transporter.SetValue(DR["transporter_id"], DR["transporter_name"]);
               
                // Fills pick_pack_list only when the company's pick-and-pack option is Master. It
                // lists masters that have no party or belong to this party.
                if (ServerStatic.GetCompanyInventorySetup(EXTData).pick_and_pack_option == ABPickAndPackOption.Master)
                {
                    DataSet DSPick = FABDataService.GetMisc(EXTData, "Select distinct master_id as id, name " +
                        " from mst_pick_pack " +
                        " where enterprise_id = '" + EXTData.enterprise_id + "' and company_id = '" + EXTData.company_id + "' " +
                        " and (party_id is null or party_id = '" + party_id + "') " +
                        " order by name", DatabaseType.Online, out outErr);
                    if (!AbValidateData.IsNotValidDataSet(DSPick))
                    {
                        PartyInfo.pick_pack_list = ABConvert.DataTableToJSon(DSPick.Tables[0]);
                    }
                }

                if (ABConvertBusiness.IsCustomerCase(vtype))
                {
                    List<ABBillingSetup> Purpose = ServerStatic.GetCompanySalesSetup(EXTData).billing_setup_document_wise;
                    if (Purpose != null)
                    {
                        // TCS is checked only if one of the first three billing setup captions,
                        // trimmed and upper-cased, equals "TCS". For example, captions "Freight"
                        // and " tcs " match at the second entry.
                        if ((Purpose.Count >= 1 && ABConvert.ToString(Purpose[0].caption).Trim().ToUpper() == "TCS") ||
                            (Purpose.Count >= 2 && ABConvert.ToString(Purpose[1].caption).Trim().ToUpper() == "TCS") ||
                            (Purpose.Count >= 3 && ABConvert.ToString(Purpose[2].caption).Trim().ToUpper() == "TCS"))
                        {
                            // Sets the flag when the party's turnover from GetTurnover reaches
                            // 5000000 or more. The boolean is true here and false on the purchase
                            // path.
                            if (FABDataService.GetTurnover(EXTData, party_id, voucher_date, true) >= 5000000)
                            {
                                PartyInfo.tcs_required = true;
                            }
                        }
                    }
                }
                else if (vtype == AbMenuMaster.Purchase)
                {
                    List<ABBillingSetup> Purpose = ServerStatic.GetCompanyPurchaseSetup(EXTData).billing_setup_document_wise;
                    if (Purpose != null)
                    {
                        if ((Purpose.Count >= 1 && ABConvert.ToString(Purpose[0].caption).Trim().ToUpper() == "TCS") ||
                            (Purpose.Count >= 2 && ABConvert.ToString(Purpose[1].caption).Trim().ToUpper() == "TCS") ||
                            (Purpose.Count >= 3 && ABConvert.ToString(Purpose[2].caption).Trim().ToUpper() == "TCS"))
                        {
                            if (FABDataService.GetTurnover(EXTData, party_id, voucher_date, false) >= 5000000)
                            {
                                PartyInfo.tcs_required = true;
                            }
                        }
                    }
                }

                // Rate info is fetched for every vtype, after the TCS check.
                PartyInfo.rate_info = FABDataService.GetPartyRateInfo(EXTData, vtype, voucher_date, party_id);

                AbServiceGoodsType ServiceGoods = Setup_Basic.service_goods_type;
                // The value is true when the company deals in goods only, or in goods and services
                // and this party's goods_service column holds the Goods code.
                bool GoodsService = ServiceGoods == AbServiceGoodsType.Goods || (ServiceGoods == AbServiceGoodsType.Goods_And_Service && ABConvert.ToInt32(DR["goods_service"]) == AbServiceGoodsType.Goods.GetHashCode());

                // The shipping state is used only when it is a valid GUID, differs from the
                // default OrganizationState master, and the goods condition holds. Otherwise the
                // billing state is used.
                if (AbValidateData.IsValidGUID(DR["shipping_state_id"]) && ABConvert.ToString(DR["shipping_state_id"]) != FABDataService.GetDefaultMasterID(EXTData, AbMenuMaster.OrganizationState) && GoodsService)
                {
                    PartyInfo.state.SetValue(DR["shipping_state_id"], DR["shipping_state_name"]);
                }
                else
                {
                    PartyInfo.state.SetValue(DR["billing_state_id"], DR["billing_state_name"]);
                }

                // Quotations always take the party-based destination and SalesInvoice never does.
                // Other types take it when ABConvertBusiness.IsCustomerCase(vtype) is true.
                bool is_blank_warehouse = false;
                if (vtype == AbMenuMaster.SalesQuotation)
                {
                    is_blank_warehouse = true;
                }
                else if (vtype == AbMenuMaster.SalesInvoice)
                {
                    is_blank_warehouse = false;
                }
                else
                {
                    is_blank_warehouse = ABConvertBusiness.IsCustomerCase(vtype);
                }

                // Party-based destination uses the shipping city when it is present and goods
                // apply, and the billing city otherwise.
                if (is_blank_warehouse)
                {
                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(DR["shipping_city_name"])) && GoodsService)
                    {
                        PartyInfo.destination = ABConvert.ToString(DR["shipping_city_name"]);
                    }
                    else
                    {
                        PartyInfo.destination = ABConvert.ToString(DR["billing_city_name"]);
                    }
                }
                else if (!Setup_General.is_multi_location && Setup_Basic.address != null)
                {
                    PartyInfo.destination = Setup_Basic.address.city_name;
                }
                else 
                {
                    PartyInfo.destination = ABConvert.ToString(DR["location_city_name"]);
                }

                PartyInfo.tds_applicable = ABConvert.ToInt32(DR["tds_applicable"]) == 1;
                PartyInfo.tax_from_party = ABConvert.ToInt32(DR["tax_from_party"]) == 1;
                PartyInfo.gst_based_tds = ABConvert.ToInt32(DR["gst_based_tds"]) == 1;
                PartyInfo.tds_section.SetValue(DR["tds_section_id"], DR["tds_section_name"]);
                PartyInfo.tds_rate = ABConvert.ToDouble(DR["tds_rate"]);
                PartyInfo.distance = ABConvert.ToDouble(DR["distance"]);
                // The result is the credit limit minus the balance. For example, a limit of 100000
                // and a balance of 30000 give 70000.
                PartyInfo.balance_credit_limit = ABConvert.ToDouble(DR["credit_limit"]) - PartyInfo.balance;

                ret_ob.JsonDataTable = ABConvert.ClassToJson(PartyInfo);
                return AbGeneralFunction.ReturnOK(ret_ob);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.UnHandled, "API: GetPartyInfo" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Passes the input straight to FABDataService.GetLinkage without any context lookup or
        /// validation of its own here.
        /// </summary>
        public ABServiceRetObject GetLinkageNew(ABLinkageInput input)
        { 
            return FABDataService.GetLinkage(input);
        }

        /// <summary>
        /// Wraps the individual arguments into an ABLinkageInput. The project, work order, site and
        /// project activity ids are set to empty strings.
        /// </summary>
        public ABServiceRetObject GetLinkage(AbMenuMaster current_vtype, AbMenuMaster parent_document, string location_id, string party_id, string voucher_date, string voucher_id, string warehouse_id, string to_location_id, string to_warehouse_id, string process_id)
        {
            return FABDataService.GetLinkage(new ABLinkageInput() { current_vtype = current_vtype, parent_document = parent_document, location_id = location_id, party_id = party_id, voucher_date = voucher_date
                , voucher_id = voucher_id, warehouse_id = warehouse_id, to_location_id = to_location_id, to_warehouse_id = to_warehouse_id, process_id = process_id, project_id = "", work_order_id = "", site_id = "", project_activity_id = "" });
        }

        /// <summary>
        /// Returns pending source documents of one kind within a date range, optionally limited to
        /// lists of locations and parties.
        /// </summary>
        public ABServiceRetObject GetDocumentPending(AbMenuMaster PendingType, string location_ids, string party_ids, string from_date, string to_date)
        {
            if(PendingType == AbMenuMaster.None)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : PendingType");
            }
            if (location_ids == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : location_ids");
            }
            if (party_ids == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : party_ids");
            }
            if (from_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : from_date");
            }
            if (to_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParametersIncorrect, "Invalid Input : to_date");
            }

            ABServiceRetObject ret_ob = new ABServiceRetObject(APIReturnCode.UnHandled, "Error");
            // The context lookup runs before the try, so an exception from it is not caught by
            // this method.
            APIExtendedData EXTData = APIExtendedData.GetExtendedData(ret_ob);
            if (EXTData == null)
            {
                return ret_ob;
            }
            string outErr = "";
            AbMenuMaster From_Current_vtype = AbMenuMaster.None;
            AbMenuMaster To_Current_vtype = AbMenuMaster.None;
            string FilterWhere = "";
            // Quotes and backslashes are removed, then each comma-separated id is quoted. For
            // example, "a,b" becomes " and parent.branch_id in ('a','b')".
            if (!string.IsNullOrWhiteSpace(location_ids))
            {
                location_ids = location_ids.Replace("'", "").Replace("\\", "");
                location_ids = "'" + location_ids.Replace(",", "','") + "'";
                FilterWhere = FilterWhere + " and parent.branch_id in (" + location_ids + ")";
            }
            // Party ids get the same treatment against parent.party_id. An empty or blank list
            // adds no filter.
            if (!string.IsNullOrWhiteSpace(party_ids))
            {
                party_ids = party_ids.Replace("'", "").Replace("\\", "");
                party_ids = "'" + party_ids.Replace(",", "','") + "'";
                FilterWhere = FilterWhere + " and parent.party_id in (" + party_ids + ")";
            }
            try
            {
                
                DataAccess.GetQuerySubType QuerySubType = DataAccess.GetQuerySubType.None;
                // Each pending type picks a query subtype and two document types. Order-based
                // cases use the pending-order query and challan or dispatch cases use the
                // pending-dispatch query. Any other PendingType leaves the subtype and both
                // document types as None.
                switch (PendingType)
                {
                    case AbMenuMaster.SalesOrderPending:
                        QuerySubType = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingOrder;
                        From_Current_vtype = AbMenuMaster.Sales;
                        To_Current_vtype = AbMenuMaster.SalesOrder;
                        break;
                    case AbMenuMaster.SalesDispatchPending:
                        QuerySubType = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingDispatch;
                        From_Current_vtype = AbMenuMaster.Sales;
                        To_Current_vtype = AbMenuMaster.DeliveryChallan;
                        break;
                    case AbMenuMaster.ChallanSalesOrderPending:
                        QuerySubType = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingOrder;
                        From_Current_vtype = AbMenuMaster.DeliveryChallan;
                        To_Current_vtype = AbMenuMaster.SalesOrder;
                        break;
                    case AbMenuMaster.PurchasePendingOrder:
                        QuerySubType = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingOrder;
                        From_Current_vtype = AbMenuMaster.Purchase;
                        To_Current_vtype = AbMenuMaster.PurchaseOrder;
                        break;
                    case AbMenuMaster.PurchasePendingChallan:
                        QuerySubType = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingDispatch;
                        From_Current_vtype = AbMenuMaster.Purchase;
                        To_Current_vtype = AbMenuMaster.PurchaseChallan;
                        break;
                    case AbMenuMaster.ChallanPendingOrder:
                        QuerySubType = DataAccess.GetQuerySubType.GenerateBulkVoucherFromPendingOrder;
                        From_Current_vtype = AbMenuMaster.PurchaseChallan;
                        To_Current_vtype = AbMenuMaster.PurchaseOrder;
                        break;
                }

                // from_date and to_date go in as DateTime parameters, and FilterWhere is spliced
                // into the query text.
                DataSet DS = DataAccess.GetData(EXTData, DatabaseType.Online, QuerySubType, out outErr, new QueryParamML(ParamTypeML.Guid, EXTData.enterprise_id), 
                    new QueryParamML(ParamTypeML.Guid, EXTData.company_id), new QueryParamML(ParamTypeML.Int, From_Current_vtype.GetHashCode()), new QueryParamML(ParamTypeML.Int, To_Current_vtype.GetHashCode()) 
                    , new QueryParamML(ParamTypeML.DateTime, from_date),new QueryParamML(ParamTypeML.DateTime, to_date),new QueryParamML(ParamTypeML.ReplaceInQuery, FilterWhere));
                if (!string.IsNullOrWhiteSpace(outErr))
                {
                    return new ABServiceRetObject(APIReturnCode.UnHandled, outErr);
                }
                // No pending documents still returns OK, with an empty message and no table.
                if (ABConvert.IsEmptyDataSet(DS))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                ret_ob.JsonDataTable = ABConvert.DataTableToJSon(DS.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret_ob);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex);
                return new ABServiceRetObject(APIReturnCode.UnHandled, "API: GetDocumentPending" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion
        
    }
}
