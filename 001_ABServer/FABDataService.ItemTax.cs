using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    using GetQuerySubType = DataAccess.GetQuerySubType;

    /// <summary>
    /// What a line of a document takes from its item (rates, charges, tax code, posting ledger),
    /// the tax of an item or tax code for a party, the taxable value of a line, the billing setups
    /// of a document, documents read back for pulling, the pending lines of parent documents,
    /// party details for imports and party rates, project costs and stock valuation.
    /// Tables: mst_item, mst_rate, mst_gst_tax, mst_tax_code, mst_party, mst_price_category,
    /// mst_partywise_charges, mst_location, mst_ledger, mst_ledger_group, mst_state, mst_city,
    /// et_stock, tr_invoice, et_transaction_master, tr_linkage, tr_document_extin_detail.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Helpers

        private static string GuidOrEmpty(object value)
        {
            return AbValidateData.IsValidGUID(value) ? ABConvert.ToGuid(value).ToString() : "";
        }

        private static string DateOrToday(string date)
        {
            return string.IsNullOrWhiteSpace(date) ? ABConvert.ToDateTimeString(DateTime.Today) : date;
        }

        private static DataRow FirstRow(DataSet ds)
        {
            return ABConvert.IsEmptyDataSet(ds) ? null : ds.Tables[0].Rows[0];
        }

        private const string ItemInfoColumns = "id, name, stock_unit_id, stock_vs_pack, rate_per, mrp, sales_rate, purchase_rate, wholesale_rate, dealer_rate, markup_percentage, "
            + "sales_misc_1, sales_misc_2, sales_misc_3, purchase_misc_1, purchase_misc_2, purchase_misc_3, sales_description, purchase_description, "
            + "sales_gl_id, purchase_gl_id, inventory_gl_id, salesman_id, gst_classification_id, vat_tax_id";

        /// <summary>
        /// The columns of an item master that documents take (no picture).
        /// </summary>
        private static DataRow ItemMasterRow(APIExtendedData apiData, string item_id, out string error)
        {
            return FirstRow(GetMiscParam(apiData, "select " + ItemInfoColumns + " from mst_item where id = @1", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, item_id)));
        }

        private static string LedgerName(APIExtendedData apiData, string ledger_id)
        {
            if (!AbValidateData.IsValidGUID(ledger_id)) return "";
            string error;
            DataRow dr = FirstRow(GetMiscParam(apiData, "select name from mst_ledger where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, ledger_id)));
            return dr == null ? "" : ABConvert.ToString(dr["name"]);
        }

        /// <summary>
        /// The ledger a line of the item posts to: the item's sales ledger on the sales side, its
        /// purchase ledger on the purchase side, its inventory ledger otherwise; the default
        /// ledger when the item names none.
        /// </summary>
        private static AbIIDValue ItemPostingLedger(APIExtendedData apiData, DataRow item, AbSalesPurchase side, AbIIDValue default_ledger)
        {
            string column = side == AbSalesPurchase.Sales ? "sales_gl_id" : side == AbSalesPurchase.Purchase ? "purchase_gl_id" : "inventory_gl_id";
            string id = item == null ? "" : GuidOrEmpty(item[column]);
            if (id == "")
            {
                return default_ledger != null && AbValidateData.IsValidGUID(default_ledger.id) ? new AbIIDValue(default_ledger.id, string.IsNullOrWhiteSpace(default_ledger.name) ? LedgerName(apiData, default_ledger.id) : default_ledger.name) : new AbIIDValue();
            }
            return new AbIIDValue(id, LedgerName(apiData, id));
        }

        private static AbIIDValue DefaultSalesPurchaseLedger(APIExtendedData apiData, AbSalesPurchase side)
        {
            return ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(side == AbSalesPurchase.Sales ? ABDefaultLedger.SalesOrRevenue : ABDefaultLedger.PurchaseExpense);
        }

        /// <summary>
        /// Sets the tax code of an item on a date into info and gives the tax code's row. Under
        /// GST the item's classification (mst_gst_tax) in force on the date gives the code: the
        /// purchase code on the purchase side where one is set, the code of the price slab
        /// (rate_above / tax_code_above_id, threshold_price / tax_code_below_threshold_id) for the
        /// rate, and the cess; without a classification the item's VAT code. The rate is the tax
        /// code's (the classification's igst_rate when the code has none).
        /// </summary>
        private static DataRow SetItemTax(APIExtendedData apiData, DataRow item, string vdate, AbSalesPurchase side, double rate, AbIItemInfo info)
        {
            string error;
            string tax_code_id = "";
            DataRow gst = null;
            if (AbValidateData.IsValidGUID(item["gst_classification_id"]))
            {
                gst = FirstRow(GetMiscParam(apiData, "select * from mst_gst_tax where master_id = @1 and effective_from <= @2 order by effective_from desc limit 1", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, item["gst_classification_id"]), new QueryParamML(ParamTypeML.Date, DateOrToday(vdate))));
            }
            if (gst != null)
            {
                tax_code_id = GuidOrEmpty(gst["tax_code_id"]);
                string purchase_code = GuidOrEmpty(ColumnValue(gst, "tax_code_purchase_id"));
                if (side == AbSalesPurchase.Purchase && purchase_code != "") tax_code_id = purchase_code;
                double above = ABConvert.ToDouble(ColumnValue(gst, "rate_above"));
                string above_code = GuidOrEmpty(ColumnValue(gst, "tax_code_above_id"));
                if (above > 0 && rate > above && above_code != "") tax_code_id = above_code;
                double threshold = ABConvert.ToDouble(ColumnValue(gst, "threshold_price"));
                string below_code = GuidOrEmpty(ColumnValue(gst, "tax_code_below_threshold_id"));
                if (threshold > 0 && rate < threshold && below_code != "") tax_code_id = below_code;
                info.cess_rate = ABConvert.ToDouble(ColumnValue(gst, "cess_rate"));
                info.cess_calculation = (AbCessCalculation)ABConvert.ToInt32(ColumnValue(gst, "cess_calculation"));
                info.state_cess_rate = ABConvert.ToDouble(ColumnValue(gst, "state_cess_rate"));
                info.state_cess_calculation = (AbCessCalculation)ABConvert.ToInt32(ColumnValue(gst, "state_cess_calculation"));
                info.state_cess_on = (AbStateCessOn)ABConvert.ToInt32(ColumnValue(gst, "state_cess_on"));
            }
            else
            {
                tax_code_id = GuidOrEmpty(item["vat_tax_id"]);
            }
            DataRow tax = tax_code_id == "" ? null : TaxCodeRow(apiData, tax_code_id);
            if (tax != null)
            {
                info.tax_code_id = tax_code_id;
                info.tax_code_name = ABConvert.ToString(tax["name"]);
                info.tax_rate = ABConvert.ToDouble(tax["rate"]);
                if (info.cess_rate == 0) info.cess_rate = ABConvert.ToDouble(tax["cess_rate"]);
            }
            if (info.tax_rate == 0 && gst != null) info.tax_rate = ABConvert.ToDouble(ColumnValue(gst, "igst_rate"));
            return tax;
        }

        private static DataRow TaxCodeRow(APIExtendedData apiData, string tax_code_id)
        {
            string error;
            return FirstRow(GetMiscParam(apiData, "select id, name, rate, cess_rate, central_gst_rate, state_gst_rate from mst_tax_code where id = @1", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, tax_code_id)));
        }

        /// <summary>
        /// The tax of a supply split by where it goes: between states (the party's shipping state,
        /// else its billing state, against the location's state, else the company's) all of it is
        /// IGST; within a state it is CGST and SGST (the tax code's central and state rates, half
        /// each when the code gives none).
        /// </summary>
        private static void SetTaxSplit(APIExtendedData apiData, AbIItemInfo info, DataRow tax, string location_id, string party_id, bool interstate = false)
        {
            string error;
            string party_state = "";
            if (AbValidateData.IsValidGUID(party_id))
            {
                DataRow party = FirstRow(GetMiscParam(apiData, "select billing_state_id, shipping_state_id from mst_party where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, party_id)));
                if (party != null) party_state = GuidOrEmpty(party["shipping_state_id"]) != "" ? GuidOrEmpty(party["shipping_state_id"]) : GuidOrEmpty(party["billing_state_id"]);
            }
            string own_state = "";
            if (AbValidateData.IsValidGUID(location_id) && ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location)
            {
                DataRow location = FirstRow(GetMiscParam(apiData, "select state_id from mst_location where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, location_id)));
                if (location != null) own_state = GuidOrEmpty(location["state_id"]);
            }
            if (own_state == "") own_state = GuidOrEmpty(GetDefaultMasterID(apiData, AbMenuMaster.OrganizationState));
            if (interstate || (party_state != "" && own_state != "" && party_state != own_state))
            {
                info.igst_tax_rate = info.tax_rate;
                return;
            }
            double central = tax == null ? 0 : ABConvert.ToDouble(tax["central_gst_rate"]);
            double state = tax == null ? 0 : ABConvert.ToDouble(tax["state_gst_rate"]);
            if (central == 0 && state == 0)
            {
                central = info.tax_rate / 2;
                state = info.tax_rate - central;
            }
            info.cgst_tax_rate = central;
            info.sgst_tax_rate = state;
        }

        /// <summary>
        /// A document's GST type that makes its supply inter-state whatever the states are, as
        /// IsIGSTCase takes it: a sale (a customer's note among them) exported with tax, to a SEZ or of the Url type, an import.
        /// </summary>
        private static bool InterStateGSTType(AbMenuMaster vtype, int gst_type)
        {
            AbModules module_type = ABConvertBusiness.ToModuleType(vtype);
            bool sales = module_type == AbModules.Sales || (module_type == AbModules.Finance && vtype.IsCustomerCase());
            return sales ? gst_type == AbSalesGSTType.ExportWithTax.GetHashCode() || gst_type == AbSalesGSTType.Url.GetHashCode() || gst_type == AbSalesGSTType.SEZ.GetHashCode()
                : gst_type == AbPurchaseGSTType.Import.GetHashCode();
        }

        private static bool TaxApplicable(APIExtendedData apiData)
        {
            return ServerStatic.GetCompanyGeneralSetup(apiData).tax_applicable_in_sales_purchase != ABTaxInSalesPurchase.NotApplicable;
        }

        /// <summary>
        /// The rate list row in force for an item (or a sub item of it) on a date (mst_rate of the sales or purchase
        /// price lists): the price category's list before the general one, the location's before
        /// the general one, the latest effective_from. With sales rates from the parent company
        /// the parent's lists are read.
        /// </summary>
        private static DataRow ItemRateInForce(APIExtendedData apiData, string item_id, AbSalesPurchase side, string vdate, string price_category_id, string location_id, string subitem_id = "")
        {
            string company_id = apiData.company_id;
            string parent_company = ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id;
            if (side != AbSalesPurchase.Purchase && ServerStatic.GetCompanySalesSetup(apiData).sales_rate_based_on_parent_company && AbValidateData.IsValidGUID(parent_company))
            {
                company_id = parent_company;
            }
            AbMenuMaster list_type = side == AbSalesPurchase.Purchase ? AbMenuMaster.ITEM_PRICE_PURCHASE : AbMenuMaster.ITEM_PRICE_SALES;
            string error;
            return FirstRow(GetMiscParam(apiData, "select rate, mrp, misc1, misc2, misc3, wholesale_rate, dealer_rate from mst_rate where company_id = @1 and item_id = @2 and master_type = @3 "
                + " and effective_from <= @4 and ifnull(subitem_id, '') = @7 and (ifnull(price_category_id, '') = '' or price_category_id = @5) and (ifnull(location_id, '') = '' or location_id = @6) "
                + " order by (case when price_category_id = @5 then 0 else 1 end), (case when location_id = @6 then 0 else 1 end), effective_from desc limit 1",
                DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, company_id), new QueryParamML(ParamTypeML.Guid, item_id), new QueryParamML(ParamTypeML.Int, list_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Date, DateOrToday(vdate)), new QueryParamML(ParamTypeML.Guid, GuidOrEmpty(price_category_id)), new QueryParamML(ParamTypeML.Guid, GuidOrEmpty(location_id)),
                new QueryParamML(ParamTypeML.String, GuidOrEmpty(subitem_id))));
        }

        #endregion

        #region Item information

        /// <summary>
        /// What a line of an item takes on a document: units (stock unit, stock vs pack, rate per),
        /// the rate and the item-wise charge rates of its side (sales: sales rate, or the purchase
        /// rate with the markup when sales rates are markup based; purchase: purchase rate), then
        /// those of the price list in force for the price category (the one chosen on the
        /// document, else the party's) and location, then the party's charges in force; MRP,
        /// wholesale and dealer rates, salesman, print description, the tax code in force with its
        /// rate, cess and the split by place of supply, and the posting ledger.
        /// </summary>
        internal static ABServiceRetObject GetItemInfo(APIExtendedData apiData, string item_id, int gst_type, string location_id, string party_id, string warehouse_id, string voucher_id,
            string voucher_date, AbMenuMaster vtype, string process_id, string pos_party_id, int is_return = 0, string to_location_id = "", string rate_category_id = "",
            AbGetItemInfoCallingFrom calling_from = AbGetItemInfoCallingFrom.StandardMethod)
        {
            if (!AbValidateData.IsValidGUID(item_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                string error;
                voucher_date = DateOrToday(voucher_date);
                DataRow item = ItemMasterRow(apiData, item_id, out error);
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (item == null) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "Item not found");

                AbSalesPurchase side = vtype.GetSalesOrPurchase();
                string prefix = side == AbSalesPurchase.Purchase ? "purchase_" : "sales_";
                AbIItemInfo info = new AbIItemInfo();
                info.stock_unit_id = GuidOrEmpty(item["stock_unit_id"]);
                info.stock_vs_pack = ABConvert.ToDouble(item["stock_vs_pack"]) > 0 ? ABConvert.ToDouble(item["stock_vs_pack"]) : 1;
                info.rate_per = ABConvert.ToDouble(item["rate_per"]) > 0 ? ABConvert.ToDouble(item["rate_per"]) : 1;
                info.mrp = ABConvert.ToDouble(item["mrp"]);
                info.wholesale_rate = ABConvert.ToDouble(item["wholesale_rate"]);
                info.dealer_rate = ABConvert.ToDouble(item["dealer_rate"]);
                info.salesman_id = GuidOrEmpty(item["salesman_id"]);
                info.print_description = ABConvert.ToString(item[prefix + "description"]);
                info.rate = ABConvert.ToDouble(item[prefix + "rate"]);
                info.misc1 = ABConvert.ToDouble(item[prefix + "misc_1"]);
                info.misc2 = ABConvert.ToDouble(item[prefix + "misc_2"]);
                info.misc3 = ABConvert.ToDouble(item[prefix + "misc_3"]);
                double markup = ABConvert.ToDouble(item["markup_percentage"]);
                if (side != AbSalesPurchase.Purchase && ServerStatic.GetCompanySalesSetup(apiData).markup_based_sales_rate && markup > 0 && ABConvert.ToDouble(item["purchase_rate"]) > 0)
                {
                    info.rate = Math.Round(ABConvert.ToDouble(item["purchase_rate"]) * (1 + markup / 100), 2);
                }

                string price_category_id = GuidOrEmpty(rate_category_id);
                if (price_category_id == "" && AbValidateData.IsValidGUID(party_id))
                {
                    DataRow party = FirstRow(GetMiscParam(apiData, "select price_category_id from mst_party where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, party_id)));
                    if (party != null) price_category_id = GuidOrEmpty(party["price_category_id"]);
                }
                DataRow rateRow = ItemRateInForce(apiData, item_id, side, voucher_date, price_category_id, location_id);
                if (rateRow != null)
                {
                    if (ABConvert.ToDouble(rateRow["rate"]) != 0) info.rate = ABConvert.ToDouble(rateRow["rate"]);
                    if (ABConvert.ToDouble(rateRow["mrp"]) != 0) info.mrp = ABConvert.ToDouble(rateRow["mrp"]);
                    if (ABConvert.ToDouble(rateRow["wholesale_rate"]) != 0) info.wholesale_rate = ABConvert.ToDouble(rateRow["wholesale_rate"]);
                    if (ABConvert.ToDouble(rateRow["dealer_rate"]) != 0) info.dealer_rate = ABConvert.ToDouble(rateRow["dealer_rate"]);
                    info.misc1 = ABConvert.ToDouble(rateRow["misc1"]);
                    info.misc2 = ABConvert.ToDouble(rateRow["misc2"]);
                    info.misc3 = ABConvert.ToDouble(rateRow["misc3"]);
                }
                if (AbValidateData.IsValidGUID(party_id))
                {
                    AbIPartyRateInfo party_rate = GetPartyRateInfo(apiData, vtype, voucher_date, party_id);
                    if (!string.IsNullOrWhiteSpace(party_rate.charges_master_id))
                    {
                        info.misc1 = party_rate.misc1_item;
                        info.misc2 = party_rate.misc2_item;
                        info.misc3 = party_rate.misc3_item;
                    }
                }

                if (TaxApplicable(apiData))
                {
                    DataRow tax = SetItemTax(apiData, item, voucher_date, side, info.rate, info);
                    SetTaxSplit(apiData, info, tax, location_id, party_id, InterStateGSTType(vtype, gst_type));
                }
                AbIIDValue gl = ItemPostingLedger(apiData, item, side, DefaultSalesPurchaseLedger(apiData, side));
                info.posting_gl_id = gl.id;
                info.posting_gl_name = gl.name;

                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetItemInfo" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The tax of an item on a date (as a sale at its sales rate) for a party at a location:
        /// the tax code, its rate and cess, and the IGST or CGST/SGST split.
        /// </summary>
        internal static ABServiceRetObject GetItemTaxInfo(string item_id, string location_id, string party_id, string voucher_date)
        {
            if (!AbValidateData.IsValidGUID(item_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false, "");
                if (apiData == null) return ret;
                string error;
                DataRow item = ItemMasterRow(apiData, item_id, out error);
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (item == null) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "Item not found");
                AbIItemInfo info = new AbIItemInfo();
                if (TaxApplicable(apiData))
                {
                    DataRow tax = SetItemTax(apiData, item, voucher_date, AbSalesPurchase.Sales, ABConvert.ToDouble(item["sales_rate"]), info);
                    SetTaxSplit(apiData, info, tax, location_id, party_id);
                }
                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetItemTaxInfo" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// A tax code for a party: its rate and cess and the IGST or CGST/SGST split by the party's
        /// state against the company's. A purchase from an unregistered or composition party bears
        /// no tax.
        /// </summary>
        internal static ABServiceRetObject GetTaxInfo(string tax_id, string party_id, AbMenuMaster vtype)
        {
            if (!AbValidateData.IsValidGUID(tax_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : tax_id");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false, "");
                if (apiData == null) return ret;
                DataRow tax = TaxCodeRow(apiData, tax_id);
                if (tax == null) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "Tax code not found");
                AbIItemInfo info = new AbIItemInfo();
                info.tax_code_id = ABConvert.ToGuid(tax_id).ToString();
                info.tax_code_name = ABConvert.ToString(tax["name"]);
                if (!(vtype.GetSalesOrPurchase() == AbSalesPurchase.Purchase && PartyBearsNoTax(apiData, party_id)))
                {
                    info.tax_rate = ABConvert.ToDouble(tax["rate"]);
                    info.cess_rate = ABConvert.ToDouble(tax["cess_rate"]);
                    SetTaxSplit(apiData, info, tax, "", party_id);
                }
                ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetTaxInfo" + Environment.NewLine + ex.Message);
            }
        }

        private static bool PartyBearsNoTax(APIExtendedData apiData, string party_id)
        {
            if (!AbValidateData.IsValidGUID(party_id)) return false;
            string error;
            DataRow party = FirstRow(GetMiscParam(apiData, "select gst_category from mst_party where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, party_id)));
            return party != null && NoTaxCategory((AbPartyGSTCategory)ABConvert.ToInt32(party["gst_category"]));
        }

        private static bool NoTaxCategory(AbPartyGSTCategory category)
        {
            return category == AbPartyGSTCategory.Unregistered || category == AbPartyGSTCategory.Composition;
        }

        /// <summary>
        /// The tax code and posting ledger of an item on a date, for lines that come without them
        /// (imports). A purchase from an unregistered or composition party takes no tax code. The
        /// ledger is the voucher's (acc, else the default ledger of its kind) when the setup posts
        /// by voucher, else the item's own ledger of the side, falling back to the voucher's.
        /// </summary>
        internal static AbIItemInfo GetTaxCodeAndPostingLedger(APIExtendedData apiData, AbMenuMaster vtype, string item_id, string voucher_date, ABDefaultLedger default_ledger,
            AbSalePurchasePostingGLBasedOn posting_gl_based_on, AbPartyGSTCategory party_gst_category, AbIIDValue acc, int gst_type)
        {
            AbIItemInfo info = new AbIItemInfo();
            string error;
            DataRow item = ItemMasterRow(apiData, item_id, out error);
            if (item == null) return info;
            AbSalesPurchase side = vtype.GetSalesOrPurchase();
            if (TaxApplicable(apiData) && !(side == AbSalesPurchase.Purchase && NoTaxCategory(party_gst_category)))
            {
                SetItemTax(apiData, item, voucher_date, side, ABConvert.ToDouble(item[side == AbSalesPurchase.Purchase ? "purchase_rate" : "sales_rate"]), info);
            }
            AbIIDValue voucher_ledger = acc != null && AbValidateData.IsValidGUID(acc.id) ? acc : ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(default_ledger);
            AbIIDValue gl = posting_gl_based_on == AbSalePurchasePostingGLBasedOn.Voucher && voucher_ledger != null && AbValidateData.IsValidGUID(voucher_ledger.id)
                ? new AbIIDValue(voucher_ledger.id, LedgerName(apiData, voucher_ledger.id))
                : ItemPostingLedger(apiData, item, side, voucher_ledger);
            info.posting_gl_id = gl.id;
            info.posting_gl_name = gl.name;
            return info;
        }

        #endregion

        #region Line values and billing setups

        /// <summary>
        /// A charge enters the taxable value unless it is charged after tax (other charges of the
        /// e-invoice, or a charge on the value plus tax).
        /// </summary>
        private static bool ChargeInTaxable(ABBillingSetup setup)
        {
            return setup != null && setup.is_applicable && setup.tax_behaviour != ABTaxBehaviourType.INCLUDED_OTHER_CHARGES && setup.tax_behaviour != ABTaxBehaviourType.plus;
        }

        /// <summary>
        /// The taxable value of a line in base currency: its amount less the promotion discount,
        /// with the item-wise charges and its share of the document charges that enter the
        /// taxable value (deductions taken off); for prices inclusive of tax, the tax and cess are
        /// taken out of it.
        /// </summary>
        internal static double GetTaxable(APIExtendedData apiData, AbMenuMaster vtype, List<ABBillingSetup> billing_setup_item_wise, List<ABBillingSetup> billing_setup_document_wise,
            ABTaxStyle tax_style, int gst_type, AbItemDetail line, double conversion_rate)
        {
            if (line == null) return 0;
            double value = line.amount - Math.Abs(line.promo_discount_value);
            double[] item_charges = { line.misc1_value, line.misc2_value, line.misc3_value };
            double[] document_charges = { line.document_misc1_value, line.document_misc2_value, line.document_misc3_value };
            for (int i = 0; i < 3; i++)
            {
                ABBillingSetup item_setup = billing_setup_item_wise != null && billing_setup_item_wise.Count > i ? billing_setup_item_wise[i] : null;
                if (ChargeInTaxable(item_setup)) value += GetAmountAsPerSetup(item_setup, item_charges[i]);
                ABBillingSetup document_setup = billing_setup_document_wise != null && billing_setup_document_wise.Count > i ? billing_setup_document_wise[i] : null;
                if (ChargeInTaxable(document_setup)) value += document_setup.add_deduct == ABBillSetupAddDeduct.Deduct ? -Math.Abs(document_charges[i]) : Math.Abs(document_charges[i]);
            }
            if (tax_style == ABTaxStyle.Inclusive)
            {
                double rates = line.tax_rate + line.cess_rate + line.state_cess_rate + line.other_cess_rate;
                value = value / (1 + rates / 100);
            }
            return Math.Round(ABConvert.ToBaseCurrency(value, conversion_rate == 0 ? 1 : conversion_rate), 2);
        }

        /// <summary>
        /// The item-wise or document-wise charges set up for the side of a document (purchase
        /// setup for purchase documents, sales setup for the others).
        /// </summary>
        internal static List<ABBillingSetup> GetBillingSetup(APIExtendedData apiData, AbMenuMaster vtype, bool item_wise)
        {
            if (vtype.GetSalesOrPurchase() == AbSalesPurchase.Purchase)
            {
                AbIPurchaseSetup purchase = ServerStatic.GetCompanyPurchaseSetup(apiData);
                return (item_wise ? purchase.billing_setup_item_wise : purchase.billing_setup_document_wise) ?? new List<ABBillingSetup>();
            }
            AbISalesSetup sales = ServerStatic.GetCompanySalesSetup(apiData);
            return (item_wise ? sales.billing_setup_item_wise : sales.billing_setup_document_wise) ?? new List<ABBillingSetup>();
        }

        /// <summary>
        /// The billing figures of a document from its header row. The values a document keeps in
        /// base currency (bill value, charges, round off, bill amount) are shown in the document's
        /// currency (conv_rate of the row); taxable, tax and cess stay in base currency.
        /// </summary>
        internal static void DisplayDocumentBillingCharges(AbIDocumentBillingCharges charges, DataRow dr)
        {
            if (charges == null || dr == null) return;
            ColumnsToRecord(dr, "", charges);
            if (charges.cess_amount_total == 0) charges.cess_amount_total = ABConvert.ToDouble(ColumnValue(dr, "cess_amount"));
            if (charges.state_cess_amount_total == 0) charges.state_cess_amount_total = ABConvert.ToDouble(ColumnValue(dr, "state_cess_amount"));
            if (charges.item_PromoDiscount_total == 0) charges.item_PromoDiscount_total = ABConvert.ToDouble(ColumnValue(dr, "promo_discount_total"));
            double conv = ABConvert.ToDouble(ColumnValue(dr, "conv_rate"));
            if (conv == 0 || conv == 1) return;
            charges.bill_value = ABConvert.ToDocumentCurrency(charges.bill_value, conv);
            charges.item_misc1_total = ABConvert.ToDocumentCurrency(charges.item_misc1_total, conv);
            charges.item_misc2_total = ABConvert.ToDocumentCurrency(charges.item_misc2_total, conv);
            charges.item_misc3_total = ABConvert.ToDocumentCurrency(charges.item_misc3_total, conv);
            charges.misc1_value = ABConvert.ToDocumentCurrency(charges.misc1_value, conv);
            charges.misc2_value = ABConvert.ToDocumentCurrency(charges.misc2_value, conv);
            charges.misc3_value = ABConvert.ToDocumentCurrency(charges.misc3_value, conv);
            charges.round_off = ABConvert.ToDocumentCurrency(charges.round_off, conv);
            charges.bill_amount = dr.Table.Columns.Contains("cur_bill_amount") && ABConvert.ToDouble(dr["cur_bill_amount"]) != 0
                ? ABConvert.ToDouble(dr["cur_bill_amount"]) : ABConvert.ToDocumentCurrency(charges.bill_amount, conv);
        }

        #endregion

        #region Documents, parents and linkage

        /// <summary>
        /// An invoice read whole (header, lines and what goes with them) for copying; on failure
        /// null, with the reason in error and in ret.
        /// </summary>
        internal static AbIInvoice GetInvoice(APIExtendedData apiData, string id, AbMenuMaster vtype, ABServiceRetObject ret, out string error)
        {
            return ReadDocument<AbIInvoice>(apiData, id, vtype, GetQuerySubType.Display_Invoice, ret, out error);
        }

        /// <summary>
        /// An order read whole for copying, as GetInvoice.
        /// </summary>
        internal static AbOrder GetOrder(APIExtendedData apiData, string id, AbMenuMaster vtype, ABServiceRetObject ret, out string error)
        {
            return ReadDocument<AbOrder>(apiData, id, vtype, GetQuerySubType.Display_Order, ret, out error);
        }

        private static T ReadDocument<T>(APIExtendedData apiData, string id, AbMenuMaster vtype, GetQuerySubType query, ABServiceRetObject ret, out string error) where T : class, new()
        {
            error = string.Empty;
            T doc = null;
            ABServiceRetObject result;
            if (!AbValidateData.IsValidGUID(id))
            {
                result = new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }
            else
            {
                try
                {
                    result = LoadDocument(apiData, vtype, id, query, out doc);
                }
                catch (Exception ex)
                {
                    ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, ex.Message);
                    result = new ABServiceRetObject(APIReturnCode.Error, ex.Message);
                }
            }
            if (result.ReturnCode != APIReturnCode.Success)
            {
                error = string.IsNullOrWhiteSpace(result.Message) ? "Document not found" : result.Message;
                doc = null;
            }
            if (ret != null)
            {
                ret.ReturnCode = result.ReturnCode;
                ret.Message = result.Message;
            }
            return doc;
        }

        /// <summary>
        /// The kind of document a document is made from: an advance bill is made against the order
        /// (sales or purchase), any other from the parent document of its document setup.
        /// </summary>
        internal static AbMenuMaster GetParentDocument(APIExtendedData apiData, AbMenuMaster vtype, ABPaymentStageOption payment_stage)
        {
            if (payment_stage == ABPaymentStageOption.ADVANCE)
            {
                return vtype.GetSalesOrPurchase() == AbSalesPurchase.Purchase ? AbMenuMaster.PurchaseOrder : AbMenuMaster.SalesOrder;
            }
            AbIDocumentGeneralConfiguration setup = ServerStatic.GetDocumentSetup(apiData, vtype);
            return setup == null ? AbMenuMaster.None : (AbMenuMaster)setup.parent_document;
        }

        /// <summary>
        /// The line query of the pending lines of a kind of parent document (as the full-document
        /// pull reads them): orders for a production document with their bill of materials, a
        /// material issue for a site document as site material, job work for an invoice as job
        /// work billed.
        /// </summary>
        private static GetQuerySubType LinkageQuery(AbMenuMaster parent, AbMenuMaster current)
        {
            switch (parent)
            {
                case AbMenuMaster.Lead: return GetQuerySubType.GetLinkageLead;
                case AbMenuMaster.Estimate: return GetQuerySubType.GetLinkageEstimate;
                case AbMenuMaster.Requisition: return GetQuerySubType.GetLinkageRequisition;
                case AbMenuMaster.InternalRequisition:
                case AbMenuMaster.Order:
                    return ABConvertBusiness.GetMenuGroup(current) == AbMenuGroup.Produce ? GetQuerySubType.GetLinkageOrderBOM : GetQuerySubType.GetLinkageOrder;
                case AbMenuMaster.Dispatch:
                case AbMenuMaster.Challan:
                case AbMenuMaster.ReceivedMaterial:
                case AbMenuMaster.GRN:
                    return GetQuerySubType.GetLinkageDispatch;
                case AbMenuMaster.Invoice:
                case AbMenuMaster.Cash_Invoice:
                case AbMenuMaster.Cash_Purchase_Invoice:
                case AbMenuMaster.Purchase:
                case AbMenuMaster.ServiceBill:
                    return GetQuerySubType.GetLinkageInvoice;
                case AbMenuMaster.DeliveryOrder:
                case AbMenuMaster.DebitCredit:
                    return GetQuerySubType.GetLinkageInterBranchIssue;
                case AbMenuMaster.POSOrder: return GetQuerySubType.GetLinkagePOSOrder;
                case AbMenuMaster.ProductionIssueMaterial:
                case AbMenuMaster.ProductionReceivedMaterial:
                    return GetQuerySubType.GetLinkageProductionFloorMaterial;
                case AbMenuMaster.Material:
                    return current == AbMenuMaster.Project_Material_Site ? GetQuerySubType.GetLinkageMaterialSite : GetQuerySubType.GetLinkageMaterial;
                case AbMenuMaster.AssemblyNote:
                case AbMenuMaster.LooseIssueNote:
                case AbMenuMaster.AssemblySheet:
                case AbMenuMaster.LooseSheet:
                    return ABConvertBusiness.GetMenuGroup(current) == AbMenuGroup.Invoice ? GetQuerySubType.GetLinkageJobwork_In_Invoice : GetQuerySubType.GetLinkageJobwork;
            }
            // A parent named by the type it is saved under (SalesOrder, DeliveryChallan, ...) reads the lines of its kind.
            switch (ABConvertBusiness.GetMenuGroup(parent))
            {
                case AbMenuGroup.Estimate: return GetQuerySubType.GetLinkageEstimate;
                case AbMenuGroup.Order: return LinkageQuery(AbMenuMaster.Order, current);
                case AbMenuGroup.Delivery: return GetQuerySubType.GetLinkageDispatch;
                case AbMenuGroup.Invoice: return GetQuerySubType.GetLinkageInvoice;
            }
            return GetQuerySubType.None;
        }

        /// <summary>
        /// The type the parents are saved under: a kind of document (Order, Challan) stands for the
        /// one of the current document's side (sales or purchase order, delivery or purchase challan);
        /// a requisition is the purchase requisition SaveUpdate_PurchaseRequisition saves.
        /// </summary>
        private static AbMenuMaster LinkageParentVType(AbMenuMaster parent, AbMenuMaster current)
        {
            bool purchase = current.GetSalesOrPurchase() == AbSalesPurchase.Purchase;
            switch (parent)
            {
                case AbMenuMaster.Order: return purchase ? AbMenuMaster.PurchaseOrder : AbMenuMaster.SalesOrder;
                case AbMenuMaster.Challan:
                case AbMenuMaster.Dispatch: return purchase ? AbMenuMaster.PurchaseChallan : AbMenuMaster.DeliveryChallan;
                case AbMenuMaster.Invoice: return purchase ? AbMenuMaster.Purchase : AbMenuMaster.Sales;
                case AbMenuMaster.Requisition: return AbMenuMaster.PurchaseRequisition;
            }
            return parent;
        }

        /// <summary>
        /// The lines of parent documents still open for a document being entered, as a table.
        /// The GetLinkage* queries take @0 enterprise_id, @1 company_id, @2 the parent vtype,
        /// @3 the filter (on parent, the header, and parent_detail, the line), @4 the current
        /// vtype, @5 the document being entered, and give the parent's header and line columns
        /// with the quantity still open (the line's qty less what other documents of @4, or of its twin Sales/SalesInvoice, Purchase/PurchaseInvoice, took,
        /// tr_linkage). The filter keeps parents up to the voucher date and within the setup's
        /// expiry days, of the location (POS: the counter; inter-branch challan and receipt: the receiving
        /// location and warehouse), of the party, of the project, work order, site and activity
        /// given, lines with quantity left (a partial-single pull: parents no other document of
        /// this type has taken from).
        /// </summary>
        internal static ABServiceRetObject GetLinkage(ABLinkageInput input)
        {
            if (input == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : input");
            if (input.current_vtype == AbMenuMaster.None) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : current_vtype");
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.GenericError, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false, "");
                if (apiData == null) return ret;
                AbMenuMaster current = input.current_vtype;
                AbMenuMaster parent = input.parent_document != AbMenuMaster.None ? input.parent_document : GetParentDocument(apiData, current, ABPaymentStageOption.None);
                GetQuerySubType query = LinkageQuery(parent, current);
                if (query == GetQuerySubType.None) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : parent_document");

                AbIDocumentGeneralConfiguration setup = ServerStatic.GetDocumentSetup(apiData, current);
                AbICompanyGeneralSetup general = ServerStatic.GetCompanyGeneralSetup(apiData);
                bool receiving = current == AbMenuMaster.InterbranchChallan || current == AbMenuMaster.InterBranchReceipt;
                string company = "'" + ABConvert.ToGuid(apiData.company_id) + "'";
                string vid = ABConvert.ToGuid(input.voucher_id).ToString();
                DateTime vdate = ABConvert.ToDateTime(DateOrToday(input.voucher_date));
                string filter = " and parent.vdate <= '" + vdate.ToString("yyyy-MM-dd 23:59:59") + "'";
                if (setup != null && setup.parent_document_auto_expiring_days > 0)
                {
                    filter += " and parent.vdate >= '" + vdate.AddDays(-setup.parent_document_auto_expiring_days).ToString("yyyy-MM-dd") + "'";
                }
                if (current == AbMenuMaster.POSInvoice)
                {
                    if (AbValidateData.IsValidGUID(input.location_id)) filter += " and parent.counter_id = '" + ABConvert.ToGuid(input.location_id) + "'";
                }
                else if (general.is_multi_location && (setup == null || !setup.skip_location_filter))
                {
                    if (!AbValidateData.IsValidGUID(input.location_id)) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : location_id");
                    filter += (receiving ? " and parent.to_location_id = '" : " and parent.branch_id = '") + ABConvert.ToGuid(input.location_id) + "'";
                }
                if (receiving && AbValidateData.IsValidGUID(input.warehouse_id)
                    && ServerStatic.GetCompanyInventorySetup(apiData).manage_warehouse_option != ABWarehouseOption.SingleWarehouse)
                {
                    filter += " and parent.to_warehouse_id = '" + ABConvert.ToGuid(input.warehouse_id) + "'";
                }
                if (AbValidateData.IsValidGUID(input.party_id) && !receiving)
                {
                    filter += " and parent.party_id = '" + ABConvert.ToGuid(input.party_id) + "'";
                }
                foreach (KeyValuePair<string, string> p in new Dictionary<string, string> { { "project_id", input.project_id }, { "work_order_id", input.work_order_id }, { "site_id", input.site_id }, { "project_activity_id", input.project_activity_id } })
                {
                    if (AbValidateData.IsValidGUID(p.Value))
                    {
                        filter += " and parent_detail.id in (select e.id from tr_document_extin_detail e where e.company_id = " + company + " and e." + p.Key + " = '" + ABConvert.ToGuid(p.Value) + "')";
                    }
                }
                if (setup != null && setup.pull_document_option == AbPullDocumentOption.PartialSingle)
                {
                    filter += " and parent.id not in (select l.parent_vid from tr_linkage l where l.company_id = " + company + " and " + DataAccess.LinkVtype(current.GetHashCode().ToString()) + " and l.vid <> '" + vid + "')";
                }
                else if (parent != AbMenuMaster.Lead)
                {
                    filter += " and parent_detail.qty - ifnull((select sum(l.qty) from tr_linkage l where l.company_id = " + company + " and " + DataAccess.LinkVtype(current.GetHashCode().ToString())
                        + " and l.parent_detail_id = parent_detail.id and l.vid <> '" + vid + "'), 0) > 0";
                }
                // A challan's line made from a bill's is left out, as the full-document pull leaves it.
                if (query == GetQuerySubType.GetLinkageDispatch) filter += DataAccess.OfBill("parent_detail");

                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, query, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Int, LinkageParentVType(parent, current).GetHashCode()), new QueryParamML(ParamTypeML.ReplaceInQuery, filter),
                    new QueryParamML(ParamTypeML.Int, current.GetHashCode()), new QueryParamML(ParamTypeML.Guid, vid));
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.GenericError, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.OK, "LinkageDataNotExist");
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: GetLinkage" + Environment.NewLine + ex.Message);
            }
        }

        #endregion

        #region Parties

        /// <summary>
        /// The details of a party a document takes when it is made without the user (imports,
        /// pulls from another company): addresses, e-mail, GST number and category, contact, the
        /// state of supply (shipping state, else billing state), terms, salesman, agent, price
        /// category and transporter. An unknown party gives empty details.
        /// </summary>
        internal static AbIPartyInfo GetPartyInfoInImport(APIExtendedData apiData, string party_id)
        {
            AbIPartyInfo info = new AbIPartyInfo();
            if (!AbValidateData.IsValidGUID(party_id)) return info;
            string error;
            DataRow dr = FirstRow(GetMiscParam(apiData, "select p.*, bs.name as billing_state_name, bc.name as billing_city_name, ss.name as shipping_state_name, sc.name as shipping_city_name "
                + " from mst_party p left outer join mst_state bs on bs.id = p.billing_state_id left outer join mst_city bc on bc.id = p.billing_city_id "
                + " left outer join mst_state ss on ss.id = p.shipping_state_id left outer join mst_city sc on sc.id = p.shipping_city_id where p.id = @1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, party_id)));
            if (dr == null) return info;
            info.billing_address = GetCombinedAddress(ABConvert.ToString(dr["billing_address"]), FABUtilityService.GetCountryInfo(ABConvert.ToString(dr["billing_country"])).name,
                ABConvert.ToString(dr["billing_state_name"]), ABConvert.ToString(dr["billing_city_name"]), ABConvert.ToString(dr["billing_pin"]));
            bool shipping_given = !string.IsNullOrWhiteSpace(ABConvert.ToString(dr["shipping_address"])) || AbValidateData.IsValidGUID(dr["shipping_state_id"]);
            info.shipping_address = shipping_given
                ? GetCombinedAddress(ABConvert.ToString(dr["shipping_address"]), FABUtilityService.GetCountryInfo(ABConvert.ToString(dr["shipping_country"])).name,
                    ABConvert.ToString(dr["shipping_state_name"]), ABConvert.ToString(dr["shipping_city_name"]), ABConvert.ToString(dr["shipping_pin"]))
                : info.billing_address;
            info.billing_email = ABConvert.ToString(dr["billing_email"]);
            info.phone_no = ABConvert.ToString(dr["billing_phone"]);
            info.print_name = ABConvert.ToString(dr["print_name"]);
            info.contact_person = ABConvert.ToString(dr["contact_person"]);
            info.gst = ABConvert.ToString(dr["party_gst_no"]);
            info.gst_category = (AbPartyGSTCategory)ABConvert.ToInt32(dr["gst_category"]);
            info.tax_style = (ABTaxStyle)ABConvert.ToInt32(dr["tax_style"]);
            info.tax_from_party = ABConvert.ToInt32(dr["tax_from_party"]) == 1;
            info.tds_applicable = ABConvert.ToInt32(dr["tds_applicable"]) == 1;
            info.gst_based_tds = ABConvert.ToInt32(dr["gst_based_tds"]) == 1;
            if (AbValidateData.IsValidGUID(dr["shipping_state_id"])) info.state.SetValue(dr["shipping_state_id"], dr["shipping_state_name"]);
            else info.state.SetValue(dr["billing_state_id"], dr["billing_state_name"]);
            info.payment_term.SetValue(dr["payment_term_id"], "");
            info.salesman.SetValue(dr["sales_executive_id"], "");
            info.agent.SetValue(dr["agent_id"], "");
            info.price_category.SetValue(dr["price_category_id"], "");
            info.transporter.SetValue(dr["transporter_id"], "");
            return info;
        }

        /// <summary>
        /// A party's rates for a document on a date: its price category and the party-wise charges
        /// in force (mst_partywise_charges of the side's charge lists, the latest effective_from;
        /// not the party-and-brand rows, which are for the items of their brand):
        /// item-wise and document-wise charge rates.
        /// </summary>
        internal static AbIPartyRateInfo GetPartyRateInfo(APIExtendedData apiData, AbMenuMaster vtype, string voucher_date, string party_id)
        {
            AbIPartyRateInfo info = new AbIPartyRateInfo();
            if (!AbValidateData.IsValidGUID(party_id)) return info;
            string error;
            DataRow party = FirstRow(GetMiscParam(apiData, "select p.price_category_id, c.name as price_category_name from mst_party p left outer join mst_price_category c on c.id = p.price_category_id where p.id = @1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, party_id)));
            if (party != null) info.price_category.SetValue(party["price_category_id"], party["price_category_name"]);
            AbMenuMaster[] lists = vtype.GetSalesOrPurchase() == AbSalesPurchase.Purchase
                ? new[] { AbMenuMaster.FormPartywiseChargesPurchaseFlat, AbMenuMaster.FormPartywiseChargesPurchaseForward }
                : new[] { AbMenuMaster.FormPartywiseChargesFlat, AbMenuMaster.FormPartywiseChargesForward, AbMenuMaster.FormPartywiseChargesChargesFlat, AbMenuMaster.FormPartywiseChargesChargesForward };
            DataRow charges = FirstRow(GetMiscParam(apiData, "select master_id, misc1_item, misc2_item, misc3_item, misc1_doc, misc2_doc, misc3_doc from mst_partywise_charges "
                + " where company_id = @1 and party_id = @2 and ifnull(brand_id, '') = '' and effective_from <= @3 and master_type in (" + string.Join(", ", lists.Select(l => l.GetHashCode())) + ") order by effective_from desc limit 1",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, party_id), new QueryParamML(ParamTypeML.Date, DateOrToday(voucher_date))));
            if (charges != null)
            {
                info.charges_master_id = ABConvert.ToString(charges["master_id"]);
                info.misc1_item = ABConvert.ToDouble(charges["misc1_item"]);
                info.misc2_item = ABConvert.ToDouble(charges["misc2_item"]);
                info.misc3_item = ABConvert.ToDouble(charges["misc3_item"]);
                info.misc1_doc = ABConvert.ToDouble(charges["misc1_doc"]);
                info.misc2_doc = ABConvert.ToDouble(charges["misc2_doc"]);
                info.misc3_doc = ABConvert.ToDouble(charges["misc3_doc"]);
            }
            return info;
        }

        #endregion

        #region Project cost and stock valuation

        /// <summary>
        /// What a project has cost under a ledger group (and the groups below it): the postings to
        /// its ledgers tagged with the project, debits less credits.
        /// </summary>
        internal static double GetProjectCost(APIExtendedData apiData, string project_id, string ledger_group_id)
        {
            if (!AbValidateData.IsValidGUID(project_id) || !AbValidateData.IsValidGUID(ledger_group_id)) return 0;
            string error;
            DataRow dr = FirstRow(GetMiscParam(apiData, "select ifnull(sum(case when tm.debit_credit = " + AbDebitCredit.Debit.GetHashCode() + " then tm.amount else -tm.amount end), 0) as cost "
                + " from et_transaction_master tm inner join mst_ledger l on l.id = tm.gl_id where tm.company_id = @1 and tm.project_id = @2" + DataAccess.NotCancelled("tm")
                + " and l.under_ledger_group_id in (" + GetRecursiveLedgerGroupIDs(apiData, ledger_group_id) + ")",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, project_id)));
            return dr == null ? 0 : ABConvert.ToDouble(dr["cost"]);
        }

        /// <summary>
        /// The cost of a unit of an item from the stock ledger (et_stock) between two dates, at the
        /// valuation level of the inventory setup (item, location, warehouse; a window from the book start
        /// takes in the opening stock, which stands on the day before), leaving out the
        /// document being valued; the stock at a job worker (party) apart from own stock. balance
        /// is the stock before the issue (0: worked out from the ledger), qty the issue (0: the
        /// whole balance is valued). FIFO: the balance is the latest receipts and an issue takes
        /// the oldest of them; LIFO: the balance is the receipts the earlier issues left, each having
        /// taken the latest, and an issue takes the latest of them; moving average: the value of what is left over its quantity; the other
        /// averages: receipts' value over their quantity. Receipts are at their cost (the effective rate;
        /// a sales return's cost, FABStockPosting) (with_extra_cost adds the landed cost of the bill shared by value). Without receipts the
        /// item's purchase rate. A day's receipts come before its issues, as in the stock valuation (GetStockValuationFinal); stock_id,
        /// the et_stock row of an issue recosted, leaves out its day's issues recorded after it.
        /// </summary>
        internal static double GetStockValuation(APIExtendedData apiData, string enterprise_id, string company_id, string item_id, string location_id, string warehouse_id, string party_id,
            string vid, DateTime from_date, DateTime to_date, ABStockValuationMethod valuation_method, double balance, bool with_extra_cost, double qty = 0, string stock_id = null)
        {
            if (!AbValidateData.IsValidGUID(item_id)) return 0;
            if (to_date <= ABConvert.DBMinimumDate) to_date = DateTime.Today;
            // Openings stand on the day before the books start (SaveStockPosting): a window from the book start takes them in.
            DateTime book_start = ABConvert.ToDateTimeFromString(ServerStatic.GetCompanyGeneralSetup(apiData).book_start_date);
            if (from_date <= book_start) from_date = book_start.AddDays(-1);
            AbIInventorySetup inventory = ServerStatic.GetCompanyInventorySetup(apiData);
            List<QueryParamML> values = new List<QueryParamML> { new QueryParamML(ParamTypeML.Guid, company_id), new QueryParamML(ParamTypeML.Guid, item_id),
                new QueryParamML(ParamTypeML.Date, from_date), new QueryParamML(ParamTypeML.Date, to_date.Date.AddDays(1)) };
            string sql = "select s.ri_tag, abs(s.qty) as qty, (case when s.cost_price <> 0 then s.cost_price when s.effective_rate <> 0 then s.effective_rate else s.doc_rate end) as rate, s.cost_price"
                + (with_extra_cost ? ", s.amount as item_value, ifnull(i.bill_value, 0) as bill_value, ifnull(i.custom_duty, 0) + ifnull(i.cha, 0) + ifnull(i.freight, 0) + ifnull(i.other_expense, 0) as extra_cost" : "")
                + " from et_stock s" + (with_extra_cost ? " left outer join tr_invoice i on i.id = s.vid" : "")
                + " where s.company_id = @1 and s.item_id = @2 and s.vdate >= @3 and s.vdate < @4" + DataAccess.NotCancelled("s", "et_stock");
            if (AbValidateData.IsValidGUID(enterprise_id))
            {
                values.Add(new QueryParamML(ParamTypeML.Guid, enterprise_id));
                sql += " and s.enterprise_id = @" + values.Count;
            }
            if (AbValidateData.IsValidGUID(vid))
            {
                values.Add(new QueryParamML(ParamTypeML.Guid, vid));
                sql += " and s.vid <> @" + values.Count;
            }
            if (AbValidateData.IsValidGUID(stock_id))
            {
                values.Add(new QueryParamML(ParamTypeML.Guid, stock_id));
                sql += " and (s.ri_tag = 0 or (s.vdate, s.updated_at, s.id) < (select b.vdate, b.updated_at, b.id from et_stock b where b.id = @" + values.Count + "))";
            }
            if (inventory.stock_valuation_level == ABStockValuationLevel.ItemLocation || inventory.stock_valuation_level == ABStockValuationLevel.LocationWarehouse)
            {
                values.Add(new QueryParamML(ParamTypeML.Guid, GuidOrEmpty(location_id)));
                sql += " and ifnull(s.branch_id, '') = ifnull(@" + values.Count + ", '')";
            }
            if (inventory.stock_valuation_level == ABStockValuationLevel.ItemWarehouse || inventory.stock_valuation_level == ABStockValuationLevel.LocationWarehouse)
            {
                values.Add(new QueryParamML(ParamTypeML.Guid, GuidOrEmpty(warehouse_id)));
                sql += " and ifnull(s.warehouse_id, '') = ifnull(@" + values.Count + ", '')";
            }
            if (AbValidateData.IsValidGUID(party_id))
            {
                values.Add(new QueryParamML(ParamTypeML.Guid, party_id));
                sql += " and s.party_id = @" + values.Count + " and ifnull(s.with_jobber, 0) = 1";
            }
            else
            {
                sql += " and ifnull(s.with_jobber, 0) = 0";
            }
            string error;
            DataSet ds = GetMiscParam(apiData, sql + " order by s.vdate, s.ri_tag, s.updated_at, s.id", DatabaseType.Online, out error, values.ToArray());

            List<KeyValuePair<double, double>> receipts = new List<KeyValuePair<double, double>>();
            // LIFO: the receipts still held, each issue having taken the latest of them.
            List<KeyValuePair<double, double>> held = new List<KeyValuePair<double, double>>();
            double issued_qty = 0, issued_value = 0;
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    double q = ABConvert.ToDouble(dr["qty"]);
                    if (ABConvert.ToInt32(dr["ri_tag"]) == AbReceiptIssue.Issue.GetHashCode())
                    {
                        // At the average of what is left before it, not at its stored cost (another method's, or not yet recosted).
                        double left = receipts.Sum(r => r.Key) - issued_qty;
                        issued_value += q * (left > 0 ? (receipts.Sum(r => r.Key * r.Value) - issued_value) / left : ABConvert.ToDouble(dr["cost_price"]));
                        issued_qty += q;
                        for (double need = q; need > 0 && held.Count > 0; )
                        {
                            KeyValuePair<double, double> last = held[held.Count - 1];
                            held.RemoveAt(held.Count - 1);
                            if (last.Key > need) held.Add(new KeyValuePair<double, double>(last.Key - need, last.Value));
                            need -= last.Key;
                        }
                        continue;
                    }
                    if (q == 0) continue;
                    double rate = ABConvert.ToDouble(dr["rate"]);
                    if (with_extra_cost && ABConvert.ToDouble(dr["bill_value"]) != 0)
                    {
                        rate += ABConvert.ToDouble(dr["extra_cost"]) * ABConvert.ToDouble(dr["item_value"]) / ABConvert.ToDouble(dr["bill_value"]) / q;
                    }
                    receipts.Add(new KeyValuePair<double, double>(q, rate));
                    held.Add(new KeyValuePair<double, double>(q, rate));
                }
            }
            if (receipts.Count == 0)
            {
                DataRow item = FirstRow(GetMiscParam(apiData, "select purchase_rate from mst_item where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, item_id)));
                return item == null ? 0 : ABConvert.ToDouble(item["purchase_rate"]);
            }
            double received_qty = receipts.Sum(r => r.Key);
            double received_value = receipts.Sum(r => r.Key * r.Value);
            if (balance <= 0) balance = received_qty - issued_qty;
            double average = received_value / received_qty;
            if (balance <= 0) return Math.Round(average, 6);
            double take = qty > 0 ? Math.Min(Math.Abs(qty), balance) : balance;
            switch (valuation_method)
            {
                case ABStockValuationMethod.FIFO:
                    return Math.Round(ReceiptsSliceRate(receipts, Math.Max(0, qty > 0 ? issued_qty : received_qty - balance), take), 6);
                case ABStockValuationMethod.LIFO:
                    if (held.Count == 0) held = receipts;
                    return Math.Round(ReceiptsSliceRate(held, Math.Max(0, held.Sum(r => r.Key) - take), take), 6);
                case ABStockValuationMethod.MovingAverage:
                    double left_qty = received_qty - issued_qty;
                    double left_value = received_value - issued_value;
                    return Math.Round(left_qty > 0 && left_value > 0 ? left_value / left_qty : average, 6);
                default:
                    return Math.Round(average, 6);
            }
        }

        /// <summary>
        /// The average rate of the units from position start (in the order received) for count
        /// units; units past the last receipt are at the last receipt's rate.
        /// </summary>
        private static double ReceiptsSliceRate(List<KeyValuePair<double, double>> receipts, double start, double count)
        {
            if (count <= 0) return 0;
            double position = 0, value = 0, taken = 0;
            foreach (KeyValuePair<double, double> r in receipts)
            {
                double from = Math.Max(start, position);
                double to = Math.Min(start + count, position + r.Key);
                if (to > from)
                {
                    value += (to - from) * r.Value;
                    taken += to - from;
                }
                position += r.Key;
                if (position >= start + count) break;
            }
            if (taken < count) value += (count - taken) * receipts[receipts.Count - 1].Value;
            return value / count;
        }

        #endregion
    }
}
