/*
 * Service operations on the partial ABDataService for agent, party, category, rate and charge
 * masters, invoices, orders, requisitions, payments and sales executives. Every save, and each
 * display that queries the database itself, first resolves the caller's APIExtendedData context;
 * the other displays pass their arguments straight to FABDataService. Direct queries go through
 * DataAccess.GetData with enterprise_id and company_id as the leading parameters, so reads stay
 * within the caller's tenant. Rate and charge saves run in two phases: a FABDataService builder
 * fills a SetDataInfo list, and DataAccess.SetData applies it only on RetOK. The purchase bill
 * import rewrites the incoming invoice from company setup and item lookups before the shared
 * invoice save.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.Data;
using System.Reflection;
using System.Net.Http;
using System.Net.Http.Headers;
using RestSharp;
using SendGrid;
using SendGrid.Helpers.Mail;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Returns one agent master as JSON in JsonDataTable. The steps run in this order: the null
        /// id check, the context lookup, the Display permission check on AgentMaster, the query,
        /// then mapping the row. Only a null id is rejected here. An empty or malformed id still
        /// reaches the query.
        /// </summary>
        public ABServiceRetObject Display_Agent(string id)
        {
            // The result starts as a generic error, so any early return that sets nothing more
            // specific reports failure. The same object is also handed to GetExtendedData.
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.RetBusinessLogicError, "Invalid Input : id");
            }
            AbIAgent_Broker master = new AbIAgent_Broker();
            try
            {
                // When no context comes back, result is returned in whatever state GetExtendedData
                // left it.
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                // The permission outcome replaces result. On RetOK this same object later carries
                // the JSON payload, so the check must stay ahead of the query and the mapping.
                result = FABConfigurationService.CheckForUserPermission(data, AbMenuMaster.AgentMaster, AbDocumentRightBasedAction.Display);
                if (result.ReturnCode != APIReturnCode.RetOK)
                {
                    return result;
                }
                String strErrMsg = string.Empty;
                // The query parameters are positional: enterprise, company, then the record id. A
                // non-blank error string takes precedence over whatever dataset came back.
                DataSet ds = DataAccess.GetData(data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstAgent_Broker, out strErrMsg
                    , new QueryParamML(ParamTypeML.Guid, data.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, data.company_id)
                    , new QueryParamML(ParamTypeML.Guid, id));
                if (!String.IsNullOrWhiteSpace(strErrMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.RetError, strErrMsg);
                }
                // An empty dataset yields RetNoRecord, a code distinct from RetError, so a client
                // can tell a missing record apart from a failure.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.RetNoRecord, "No Record Found");
                }
                // Only the first row is read. Any further rows are ignored.
                DataRow dr = ds.Tables[0].Rows[0];
                master.id = ABConvert.ToString(dr["id"]);
                master.name = ABConvert.ToString(dr["name"]);
                // DisplayCode fills code_config by ref from the same row.
                FABDataService.DisplayCode(ref master.code_config, dr);
                master.predefined = ABConvert.ToBoolean(dr["predefined"]);
                master.inactive = ABConvert.ToBoolean(dr["inactive"]);
                master.commission_rate = ABConvert.ToDouble(dr["commission_rate"]);
                // The integer columns are cast straight to the enums. A number with no matching
                // member still casts and travels on as a bare value.
                master.rate_on = (ABSalesmanCommissionRateOn)ABConvert.ToInt(dr["rate_on"]);
                master.amount_type = (ABSalesmanCommissionAmountType)ABConvert.ToInt(dr["amount_type"]);
                // Foreign-language names come from a separate lookup keyed by enterprise, company
                // and the requested id, not from ds.
                master.fl_names = FABDataService.GetFLNames(data, result, data.enterprise_id, data.company_id, id);
                result.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(result);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc, exc.Message, "");
                // Error messages put the operation name, then a newline, then the exception text.
                // The other catch blocks in this class use the same form.
                return new ABServiceRetObject(APIReturnCode.RetError, "API: Display_Agent" + Environment.NewLine + exc.Message.ToString());
            }
        }

        /// <summary>
        /// Resolves the caller context and forwards to FABDataService.SaveUpdate_Agent, which does
        /// everything else. Unlike SaveUpdate_SalesExecutive, a null agent_broker is not rejected
        /// here; it is passed along unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Agent(bool is_new_mode, AbIAgent_Broker agent_broker)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                return FABDataService.SaveUpdate_Agent(data, is_new_mode, agent_broker);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_Agent" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #region Party Master
        /// <summary>
        /// Resolves the caller context and delegates, passing master_type and id through unchanged.
        /// This method has no try block of its own.
        /// </summary>
        public ABServiceRetObject Display_Party(AbMenuMaster master_type, String id)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
            if (data == null)
            {
                return result;
            }
            return FABDataService.Display_Party(data, master_type, id);
        }
        /// <summary>
        /// Forwards master_type, is_new_mode and the party info to FABDataService.SaveUpdate_Party.
        /// Any exception is logged and returned as RetError.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Party(AbMenuMaster master_type, Boolean is_new_mode, AbIPartyMaster info)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                return FABDataService.SaveUpdate_Party(data, master_type, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_party" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region DocumentCategory
        /// <summary>
        /// Same resolve-and-forward pattern as the party save, with the category passed as master.
        /// </summary>
        public ABServiceRetObject SaveUpdate_DocumentCategory(AbMenuMaster master_type, bool is_new_mode, ABDocumentCategory master)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                return FABDataService.SaveUpdate_DocumentCategory(data, master_type, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_DocumentCategory" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// No context is resolved here. The delegate receives only master_type and id.
        /// </summary>
        public ABServiceRetObject Display_DocumentCategory(AbMenuMaster master_type, string id)
        {
            return FABDataService.Display_DocumentCategory(master_type, id);
        }
        #endregion

        #region PriceCategory
        /// <summary>
        /// Resolve-and-forward save for price categories, using the same single-line master type
        /// that party categories use.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PriceCategory(AbMenuMaster master_type, bool is_new_mode, AbISingleLineMaster info)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                return FABDataService.SaveUpdate_PriceCategory(data, master_type, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_PriceCategory" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Passes straight through without resolving any context.
        /// </summary>
        public ABServiceRetObject Display_PriceCategory(AbMenuMaster master_type, string id)
        {
            return FABDataService.Display_PriceCategory(master_type, id);
        }
        #endregion

        #region PartyCategory
        /// <summary>
        /// Resolve-and-forward save for party categories, using the single-line master type.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PartyCategory(AbMenuMaster master_type, bool is_new_mode, AbISingleLineMaster info)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                return FABDataService.SaveUpdate_PartyCategory(data, master_type, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_PartyCategory" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Passes straight through without resolving any context.
        /// </summary>
        public ABServiceRetObject Display_PartyCategory(AbMenuMaster master_type, string id)
        {
            return FABDataService.Display_PartyCategory(master_type, id);
        }
        #endregion

        #region Change Rate
        /// <summary>
        /// Passes master_type, master_id and brand_id straight through.
        /// </summary>
        public ABServiceRetObject Display_Price(AbMenuMaster master_type, String master_id, String brand_id)
        {
            return FABDataService.Display_Price(master_type, master_id, brand_id);
        }
        /// <summary>
        /// The arguments are reordered on the way through: effective_from comes first and
        /// master_type moves to the last position of the FABDataService call.
        /// </summary>
        public ABServiceRetObject GetLatestRate(AbMenuMaster master_type, String effective_from, String price_category_id, String brand_id, String location_id)
        {
            return FABDataService.GetLatestRate(effective_from, price_category_id, brand_id, location_id, master_type);
        }
        /// <summary>
        /// Two-phase save. FABDataService.SaveUpdate_RateMaster only fills set_data_info, and the
        /// write happens in the single DataAccess.SetData call afterwards.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Price(AbMenuMaster master_type, bool is_new_mode, AbRateMaster rate_master_list)
        {
            // The list is created fresh for each call and starts empty. The builder appends the
            // write operations to it.
            List<SetDataInfo> set_data_info = new List<SetDataInfo>();
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                result = FABDataService.SaveUpdate_RateMaster(data, is_new_mode, master_type, rate_master_list, set_data_info);
                // A builder failure returns before SetData, so nothing from this call is written.
                if (result.ReturnCode != APIReturnCode.RetOK)
                {
                    return result;
                }
                // The outcome of SetData is returned as it is.
                return DataAccess.SetData(data, set_data_info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_Price" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Passes straight through without resolving any context.
        /// </summary>
        public ABServiceRetObject Display_PartywiseCharges(AbMenuMaster master_type, String master_id)
        {
            return FABDataService.Display_PartywiseCharges(master_type, master_id);
        }
        /// <summary>
        /// Same two-phase shape as SaveUpdate_Price. The builder is SaveUpdate_PartywiseCharges,
        /// and its list is applied only on RetOK.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PartywiseCharges(AbMenuMaster master_type, bool is_new_mode, AbPartywiseChargesMaster info)
        {
            List<SetDataInfo> set_data_info = new List<SetDataInfo>();
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                result = FABDataService.SaveUpdate_PartywiseCharges(data, is_new_mode, master_type, info, set_data_info);
                if (result.ReturnCode != APIReturnCode.RetOK)
                {
                    return result;
                }
                return DataAccess.SetData(data, set_data_info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_PartywiseCharges" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Passes straight through without resolving any context.
        /// </summary>
        public ABServiceRetObject Display_BrandwiseCharges(AbMenuMaster master_type, String master_id)
        {
            return FABDataService.Display_BrandwiseCharges(master_type, master_id);
        }
        /// <summary>
        /// Same two-phase shape, using the brand-wise charges builder.
        /// </summary>
        public ABServiceRetObject SaveUpdate_BrandwiseCharges(AbMenuMaster master_type, bool is_new_mode, AbBrandwiseChargesMaster info)
        {
            List<SetDataInfo> set_data_info = new List<SetDataInfo>();
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                result = FABDataService.SaveUpdate_BrandwiseCharges(data, is_new_mode, master_type, info, set_data_info);
                if (result.ReturnCode != APIReturnCode.RetOK)
                {
                    return result;
                }
                return DataAccess.SetData(data, set_data_info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_BrandwiseCharges" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Passes straight through without resolving any context.
        /// </summary>
        public ABServiceRetObject Display_PartyBrandwiseCharges(AbMenuMaster master_type, String master_id)
        {
            return FABDataService.Display_PartyBrandwiseCharges(master_type, master_id);
        }
        /// <summary>
        /// Same two-phase shape, using the party-and-brand-wise charges builder.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PartyBrandwiseCharges(AbMenuMaster master_type, bool is_new_mode, AbPartyBrandwiseChargesMaster info)
        {
            List<SetDataInfo> set_data_info = new List<SetDataInfo>();
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                result = FABDataService.SaveUpdate_PartyBrandwiseCharges(data, is_new_mode, master_type, info, set_data_info);
                if (result.ReturnCode != APIReturnCode.RetOK)
                {
                    return result;
                }
                return DataAccess.SetData(data, set_data_info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_PartyBrandwiseCharges" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Every master_type goes to GetLatestPartywiseCharges, with the argument order reversed.
        /// </summary>
        public ABServiceRetObject GetLatestCharges(AbMenuMaster master_type, String effective_from)
        {
            return FABDataService.GetLatestPartywiseCharges(effective_from, master_type);
        }

        #endregion

        #region Stock Taking Routine
        /// <summary>
        /// Rejects a null location_id, and a barcode_list that is null or has no entries. Otherwise
        /// it writes one info log entry and returns RetOK with an empty message. No data is read or
        /// written here.
        /// </summary>
        public ABServiceRetObject UpdateStockTakingFromScanner(string location_id, List<string> barcode_list)
        {
            if (location_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.RetBusinessLogicError, "Invalid Input : location_id");
            }
            if (barcode_list == null || barcode_list.Count == 0)
            {
                return new ABServiceRetObject(APIReturnCode.RetBusinessLogicError, "Invalid Input : barcode_list");
            }
            // The barcode list is serialised to JSON, so the whole list lands in a single log
            // line.
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "UpdateStockTakingFromScanner: location_id = " + location_id + ", barcode_list = " + ABConvert.ClassToJson(barcode_list), "StockTaking_");
            return new ABServiceRetObject(APIReturnCode.RetOK, "");
        }
        #endregion

        #region GetLastBill
        /// <summary>
        /// Returns the last-bill rows for a party as of a date and document type. Null party_id and
        /// null vdate are rejected before any context lookup. An empty string for either one passes
        /// these checks.
        /// </summary>
        public ABServiceRetObject GetLastBillInfo(String party_id, string vdate, AbMenuMaster vtype)
        {
            if (party_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.RetBusinessLogicError, "Invalid Input : party_id");
            }
            if (vdate == null)
            {
                return new ABServiceRetObject(APIReturnCode.RetBusinessLogicError, "Invalid Input : vdate");
            }
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                String strErrMsg = string.Empty;
                // The parameters are enterprise, company, party, vdate typed as Date, and the
                // type's hash code as Int. For an int-backed enum that hash code equals its
                // numeric value.
                DataSet ds = DataAccess.GetData(data, DatabaseType.Online, DataAccess.GetQuerySubType.GetLastBillInfo, out strErrMsg
                    , new QueryParamML(ParamTypeML.Guid, data.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, data.company_id)
                    , new QueryParamML(ParamTypeML.Guid, party_id)
                    , new QueryParamML(ParamTypeML.Date, vdate)
                    , new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()));
                if (!String.IsNullOrWhiteSpace(strErrMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.RetError, strErrMsg);
                }
                // Unlike Display_Agent, an empty result here counts as success: it returns RetOK
                // with a "No Record Found" message. Callers must not treat RetOK alone as proof
                // that rows came back.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.RetOK, "No Record Found");
                }
                // The whole first table is serialised, so every row it holds goes to the client.
                result.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(result);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc, exc.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: GetLastBillInfo" + Environment.NewLine + exc.Message.ToString());
            }
        }

        #endregion
        #region Invoice
        /// <summary>
        /// The arguments are swapped on the way through: id first, then vtype.
        /// </summary>
        public ABServiceRetObject Display_Invoice(AbMenuMaster vtype, String id)
        {
            return FABDataService.Display_Invoice(id, vtype);
        }

        /// <summary>
        /// Takes an incoming purchase invoice and rewrites it in place before the shared invoice
        /// save. It sets the document kind, forces the type to Multiple, applies the location rule,
        /// and fills each line's units, tax, ledger and cess from company setup and item data.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PurchaseBillFromLANRERIA(Boolean is_new_mode, AbIInvoice invoice)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            // The document kind comes from the numeric value of invoice.type, reinterpreted as an
            // AbMenuMaster member.
            AbMenuMaster vtype = (AbMenuMaster)invoice.type.GetHashCode();
			// If that number matches IRNTaggedPurchaseBill or IRNTaggedSalesBill, vtype becomes
			// PurchaseBill. Both tagged kinds are therefore saved as a purchase bill.
			if (invoice.type.GetHashCode() == (int)AbMenuMaster.IRNTaggedPurchaseBill || invoice.type.GetHashCode() == (int)AbMenuMaster.IRNTaggedSalesBill)
			{
				vtype = AbMenuMaster.PurchaseBill;
			}

			// This must come after vtype is derived, because it overwrites the field read above.
			// The save then always sees Multiple.
			invoice.type = AbInvoiceType.Multiple;
			try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    // The appended text marks that the failure came from the context lookup on
                    // this path.
                    result.Message += " Returned from API Data";
                    return result;
                }

                // The general setup supplies the multi-location flag and the default location. A
                // null setup stops the call before any line is touched.
                AbICompanyGeneralSetup generalinfo = ServerStatic.GetCompanyGeneralSetup(data);
                if (generalinfo == null)
                {
                    return new ABServiceRetObject(APIReturnCode.RetError, "Error in Getting General Setup");
                }
                	
				// In a single-location company the incoming location is always replaced by the
				// company default location. In a multi-location company the location the caller
				// sent is kept as is.
				if (!generalinfo.is_multi_location)
				{
					// A missing location object is created first, so that the id assignment has a
					// target.
					if (invoice.location == null) invoice.location = new AbIIDValue();
					invoice.location.id = generalinfo.company_default_location_id;
				}
				
				// Each line is changed in place, and the first bad line returns an error before
				// anything is saved. Lines already processed by then stay modified in the caller's
				// object.
				foreach (AbItemDetail item_line in invoice.item_detail)
				{
					string strErrMsg = string.Empty;
					// The item row is looked up by item id and the invoice date. Any query error
					// aborts the whole import.
					DataSet ds = DataAccess.GetData(data, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemInfoInPurchase, out strErrMsg
						, new QueryParamML(ParamTypeML.Guid, item_line.item.id)
						, new QueryParamML(ParamTypeML.Date, invoice.vdate));
					if (!String.IsNullOrWhiteSpace(strErrMsg))
					{
						return new ABServiceRetObject(APIReturnCode.RetError, strErrMsg);
					}
					if (!ABConvert.IsEmptyDataSet(ds))
					{
						DataRow dr = ds.Tables[0].Rows[0];
						// The unit ids from the item master replace whatever the caller sent.
						item_line.unit.id = ABConvert.ToString(dr["stock_unit_id"]);
						item_line.pack_unit.id = ABConvert.ToString(dr["pack_unit_id"]);
                        item_line.grand_pack_unit.id = ABConvert.ToString(dr["gpack_unit_id"]);
						// The posting ledger is always the company's default purchase ledger, not
						// a value from the item row. It is fetched again for every line.
						item_line.posting_gl.id = ServerStatic.GetCompanyFinanceSetup(data).GetDefaultLedger(ABDefaultLedger.PurchaseCode).id;
						item_line.tax.id = ABConvert.ToString(dr["tax_id"]);
						// The lines are checked in this order: tax, then unit, then the pack-unit
						// fallback, then ledger. Only the first failing check is reported. Each
						// message carries the item name, quantity and amount.
						if (ABConvert.ToGuid(item_line.tax.id) == Guid.Empty)
						{
							return new ABServiceRetObject(APIReturnCode.RetError, "Invalid Tax ID " + item_line.item.name + " Qty: " + item_line.qty + " Amount: " + item_line.amount);
						}
						if (ABConvert.ToGuid(item_line.unit.id) == Guid.Empty)
						{
							return new ABServiceRetObject(APIReturnCode.RetError, "Invalid Unit ID " + item_line.item.name + " Qty: " + item_line.qty + " Amount: " + item_line.amount);
						}
						// A missing pack unit falls back to the stock unit instead of failing. The
						// grand pack unit is not checked.
						if (ABConvert.ToGuid(item_line.pack_unit.id) == Guid.Empty)
						{
							item_line.pack_unit.id = ABConvert.ToString(dr["stock_unit_id"]);
						}
						if (ABConvert.ToGuid(item_line.posting_gl.id) == Guid.Empty)
						{
							return new ABServiceRetObject(APIReturnCode.RetError, "Invalid posting_gl ID " + item_line.item.name + " Qty: " + item_line.qty + " Amount: " + item_line.amount);
						}
						// Any incoming item_info is discarded. The new object carries only
						// garment_item_type.
						item_line.item_info = new AbIItemInfoInDisplay();
						item_line.item_info.garment_item_type = (ABBusinessItemType) ABConvert.ToInt32(dr["garment_item_type"]);
						item_line.cess_rate = ABConvert.ToDouble(dr["cess_rate"]);
						// Cess is a percentage of the line's taxable value as sent. For example,
						// taxable 1000 at cess_rate 12 gives 1000 × 12 / 100 = 120.
						item_line.cess_amount = item_line.taxable * item_line.cess_rate / 100;
						item_line.state_cess_rate = ABConvert.ToDouble(dr["state_cess_rate"]);
						// State cess follows the same formula. For example, taxable 1000 at rate 2
						// gives 20.
						item_line.state_cess_amount = item_line.taxable * item_line.state_cess_rate / 100;
					}
					else
					{
						// An item with no lookup row fails the whole import.
						return new ABServiceRetObject(APIReturnCode.RetError, "Invalid Item ID " + item_line.item.name + " Qty: " + item_line.qty + " Amount: " + item_line.amount);
					}
				}
				
				// The shared save receives the derived vtype, the rewritten invoice, a label
				// naming this operation, and 0.
				result = FABDataService.SaveUpdate_Invoice(data, vtype, is_new_mode, invoice, "SaveUpdate_PurchaseBillFromLANRERIA", 0);
                // A null result from the shared save is turned into an explicit error, so the
                // caller always receives an object.
                if (result == null)
                {
                    return new ABServiceRetObject(APIReturnCode.RetError, "Error in SaveUpdate_Invoice");
                }
                return result;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_PurchaseBill" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion
        #region Order

        #region Order Delivery
        /// <summary>
        /// Resolves context and forwards vtype, is_new_mode and the order to
        /// FABDataService.SaveUpdate_Order.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Order(AbMenuMaster vtype, bool is_new_mode, AbOrder info)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                return FABDataService.SaveUpdate_Order(data, vtype, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_Order" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region Purchase Requisition
        /// <summary>
        /// The type is fixed to PurchaseRequisition. The caller only supplies the id.
        /// </summary>
        public ABServiceRetObject Display_PurchaseRequisition(String id)
        {
            return FABDataService.Display_Requisition(id, AbMenuMaster.PurchaseRequisition);
        }


        /// <summary>
        /// The save is pinned to PurchaseRequisition whatever the content of info.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PurchaseRequisition(Boolean is_new_mode, AbIRequisition info)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                return FABDataService.SaveUpdate_Requisition(data, AbMenuMaster.PurchaseRequisition, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_PurchaseRequisition" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion
        #region Payment and Receipt
        /// <summary>
        /// The arguments are swapped on the way through: id first, then vtype.
        /// </summary>
        public ABServiceRetObject Display_PartyBillPaymentReceipt(AbMenuMaster vtype, string id)
        {
            return FABDataService.Display_PartyPayment(id, vtype);
        }
        /// <summary>
        /// Resolves context and forwards vtype, is_new_mode and the payment to
        /// FABDataService.SaveUpdate_PartyPayment.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PartyBillPaymentReceipt(AbMenuMaster vtype, bool is_new_mode, AbIPartyPayment info)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                return FABDataService.SaveUpdate_PartyPayment(data, vtype, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_PartyBillPaymentReceipt" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #endregion
        #region Entry Points

        #region Sales Executive
        /// <summary>
        /// Follows the same order as Display_Agent: null id check, context, permission, query, then
        /// mapping the first row. Here the permission is SalesExecutiveMaster and the query is
        /// DisplayMstSalesExecutive. No foreign-language names are loaded.
        /// </summary>
        public ABServiceRetObject Display_SalesExecutive(string id)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.RetBusinessLogicError, "Invalid Input : id");
            }
            AbISalesExecutive master = new AbISalesExecutive();
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                // The permission outcome replaces result and, on success, carries the JSON. It
                // must therefore run before the query.
                result = FABConfigurationService.CheckForUserPermission(data, AbMenuMaster.SalesExecutiveMaster, AbDocumentRightBasedAction.Display);
                if (result.ReturnCode != APIReturnCode.RetOK)
                {
                    return result;
                }
                String strErrMsg = string.Empty;
                DataSet ds = DataAccess.GetData(data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstSalesExecutive, out strErrMsg
                    , new QueryParamML(ParamTypeML.Guid, data.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, data.company_id)
                    , new QueryParamML(ParamTypeML.Guid, id));
                if (!String.IsNullOrWhiteSpace(strErrMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.RetError, strErrMsg);
                }
                // An empty dataset returns RetNoRecord, matching Display_Agent.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.RetNoRecord, "No Record Found");
                }
                DataRow dr = ds.Tables[0].Rows[0];
                master.id = ABConvert.ToString(dr["id"]);
                master.name = ABConvert.ToString(dr["name"]);
                master.phone = ABConvert.ToString(dr["phone"]);
                master.email = ABConvert.ToString(dr["email"]);
                // Only the id of reporting_to is set, taken from the reporting_to_id column.
                master.reporting_to.id = ABConvert.ToString(dr["reporting_to_id"]);
                FABDataService.DisplayCode(ref master.code_config, dr);
                master.inactive = ABConvert.ToBoolean(dr["inactive"]);
                master.commission_rate = ABConvert.ToDouble(dr["commission_rate"]);
                // The integer columns are cast straight to the commission enums, as in
                // Display_Agent.
                master.rate_on = (ABSalesmanCommissionRateOn)ABConvert.ToInt(dr["rate_on"]);
                master.amount_type = (ABSalesmanCommissionAmountType)ABConvert.ToInt(dr["amount_type"]);
                result.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(result);
            }
            catch (Exception exc)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exc, exc.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: Display_SalesExecutive" + Environment.NewLine + exc.Message.ToString());
            }
        }

        /// <summary>
        /// A null executive is rejected before any context lookup, with a business-logic error
        /// naming the parameter. Otherwise the call forwards to
        /// FABDataService.SaveUpdate_SalesExecutive.
        /// </summary>
        public ABServiceRetObject SaveUpdate_SalesExecutive(bool is_new_mode, AbISalesExecutive executive)
        {
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.RetError, "Error");
            if (executive == null)
            {
                return new ABServiceRetObject(APIReturnCode.RetBusinessLogicError, "Invalid Input : executive");
            }
            try
            {
                APIExtendedData data = APIExtendedData.GetExtendedData(result, false, "");
                if (data == null)
                {
                    return result;
                }
                return FABDataService.SaveUpdate_SalesExecutive(data, is_new_mode, executive);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.RetError, "API: SaveUpdate_SalesExecutive" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #endregion
    }
}
