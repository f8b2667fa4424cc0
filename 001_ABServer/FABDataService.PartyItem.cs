/*
 * Saves parties and items, and reads an item back for its form. Each save first tidies its input,
 * then runs the common master checks and its own rules, returning the first failure as an error.
 * It then queues every write in one list: the main row, then a delete followed by fresh inserts
 * for each child set, then the names in other languages. That list goes to DataAccess.SetData in a
 * single call. The picture file is stored, and the id returned, only after that call succeeds.
 * Display_Item rebuilds an item from its row, its bundle lines and its mapping codes, and returns
 * it as JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    using SetQuerySubType = DataAccess.SetQuerySubType;

    /// <summary>
    /// Parties (customers, vendors) and items: their saves and the item display.
    /// </summary>
    internal static partial class FABDataService
    {
        #region Party

        /// <summary>
        /// Saves a party after the common master checks. A party stands under a ledger of
        /// debtors or creditors (the finance setup's default one of its side when none is given);
        /// a sub party needs its party; a GST number must be a valid one (its PAN is taken from it
        /// when none is given) and makes the party a registered one. The row is the SaveParty
        /// row the company setup writes its cash party with; the columns beyond it (interest,
        /// distance, social links, GST date, watch flag, TDS section, id name, and the old program's
        /// id where the body has one: Display_Party doesn't read it back) are written where the
        /// table has them. Contact persons and names in other languages are replaced.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Party(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, AbIPartyMaster info)
        {
            // A null party is turned away before anything is touched. Past this point every nested
            // object is filled in, so later steps can read addresses and code fields without null
            // checks.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : party");
            }
            if (info.code_config == null) info.code_config = new ABMasterCodeConfig();
            if (info.billing_address == null) info.billing_address = new ABAddressInfo();
            if (info.shipping_address == null) info.shipping_address = new ABAddressInfo();
            // The party row below reads udf_list[0] to udf_list[4], so the list must hold at least
            // five entries by the time it is built; blanks take the missing places.
            if (info.udf_list == null) info.udf_list = new List<string>();
            PadToFive(info.udf_list, () => "");
            // A party sent without its own master type takes the one the caller passes in.
            if (info.master_type == AbMenuMaster.None) info.master_type = master_type;
            // This runs before either address is written, so when the flag is set the shipping
            // columns are filled from the billing address.
            if (info.shipping_address_same) info.shipping_address.Copy(info.billing_address);
            // A blank print name falls back to the party's name, so the printed name is never
            // empty while a name exists.
            if (string.IsNullOrWhiteSpace(info.print_name)) info.print_name = info.name;

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.Approved;
            // The common checks get code_config and approval_status by reference, so the code and
            // the status written below are the ones they leave. lstSetData is passed in, so
            // anything they queue is written ahead of the party row in the same SetData call.
            ABServiceRetObject ret = DataValidationMaster(apiData, master_type, is_new_mode, info, ref info.code_config, ref approval_status, info.id, info.name, info.attachments, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }

            // With no valid ledger given, the side decides the default ledger. A purchase-side
            // master type or a Vendor takes the purchase creditors ledger; anything else takes the
            // sales debtors ledger.
            AbIFinanceSetup finance = ServerStatic.GetCompanyFinanceSetup(apiData);
            if (!AbValidateData.IsValidGUID(info.under_ledger_id) && finance != null)
            {
                bool vendor = master_type.GetSalesOrPurchase() == AbSalesPurchase.Purchase || master_type == AbMenuMaster.Vendor;
                info.under_ledger_id = finance.GetDefaultLedger(vendor ? ABDefaultLedger.DEFAULT_PURCHASE_CREDITORS : ABDefaultLedger.DEFAULT_SALES_DEBTORS).id;
            }
            // This check runs again after the default lookup. The lookup is skipped when there is
            // no finance setup, and the default it returns may not be a valid id either.
            if (!AbValidateData.IsValidGUID(info.under_ledger_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Ledger cannot be left blank");
            }
            // A sub party must name a parent, and that parent cannot be the party itself. A sub
            // party whose under_party_id equals its own id is rejected here.
            if (info.is_subparty && (!AbValidateData.IsValidGUID(info.under_party_id) || ABConvert.ToGuid(info.under_party_id) == ABConvert.ToGuid(info.id)))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Party cannot be left blank for a sub party");
            }
            // A party that is not a sub party keeps no parent, so a stale value from the form is
            // not stored.
            if (!info.is_subparty) info.under_party_id = "";

            // The GST number is trimmed and upper-cased before checking. Only its length is
            // tested: anything other than 15 characters is refused.
            info.gst = (info.gst ?? "").Trim().ToUpperInvariant();
            if (info.gst.Length > 0)
            {
                if (info.gst.Length != 15)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Invalid GST No. " + info.gst);
                }
                // With no PAN entered, the PAN is taken from characters 3 to 12 of the GST number,
                // ten characters starting at index 2.
                if (string.IsNullOrWhiteSpace(info.pan)) info.pan = info.gst.Substring(2, 10);
                // Only the UNREGISTERED category is changed by having a GST number. Any other
                // category the user picked is kept.
                if (info.gst_category == AbPartyGSTCategory.UNREGISTERED) info.gst_category = AbPartyGSTCategory.Registered;
            }
            // Normalised after the GST step, so an entered PAN and a derived PAN are stored the
            // same way.
            info.pan = (info.pan ?? "").Trim().ToUpperInvariant();

            // The name clash check comes after every field rule, so a form with several problems
            // reports a field error first.
            ret = FABGenericService.IsDuplicateMasterName(apiData, master_type, info.id, info.name);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }

            // The opening balance belongs to the opening entry, not to this form: it is kept.
            string error;
            // A new party has no stored row, so its opening balance stays 0. When the table lacks
            // the column, no lookup is made and 0 is written.
            double opening_balance = 0;
            if (HasColumn(apiData, "mst_party", "opening_balance"))
            {
                DataSet dsOld = GetMiscParam(apiData, "select opening_balance from mst_party where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, info.id));
                if (!ABConvert.IsEmptyDataSet(dsOld)) opening_balance = ABConvert.ToDouble(dsOld.Tables[0].Rows[0]["opening_balance"]);
            }

            // b and s shorten the long parameter list. The values are positional and must follow
            // the SaveParty query's order. The fixed "", null and 0 entries hold places the query
            // expects.
            ABAddressInfo b = info.billing_address;
            ABAddressInfo s = info.shipping_address;
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveParty, new QueryParamML[] {
                new QueryParamML(ParamTypeML.Guid, info.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, info.name, 200),
                new QueryParamML(ParamTypeML.String, info.code_config.code, 50),
                new QueryParamML(ParamTypeML.String, info.code_config.code_prefix, 10),
                new QueryParamML(ParamTypeML.Int, info.code_config.code_no),
                new QueryParamML(ParamTypeML.String, info.print_name, 200),
                new QueryParamML(ParamTypeML.Bool, info.inactive),
                new QueryParamML(ParamTypeML.Guid, info.party_category_id),
                new QueryParamML(ParamTypeML.Int, info.firm_type),
                new QueryParamML(ParamTypeML.Guid, info.under_party_id),
                new QueryParamML(ParamTypeML.String, info.contact_person, 100),
                new QueryParamML(ParamTypeML.String, ABConvert.LeftString(b.address, 200)),
                new QueryParamML(ParamTypeML.String, b.country, 10),
                new QueryParamML(ParamTypeML.Guid, b.state),
                new QueryParamML(ParamTypeML.Guid, b.city),
                new QueryParamML(ParamTypeML.String, b.pin, 10),
                new QueryParamML(ParamTypeML.String, b.phone, 50),
                new QueryParamML(ParamTypeML.String, b.email, 100),
                new QueryParamML(ParamTypeML.String, b.longitude, 20),
                new QueryParamML(ParamTypeML.String, b.latitude, 20),
                new QueryParamML(ParamTypeML.Bool, info.shipping_address_same),
                new QueryParamML(ParamTypeML.String, ABConvert.LeftString(s.address, 200)),
                new QueryParamML(ParamTypeML.String, s.country, 10),
                new QueryParamML(ParamTypeML.Guid, s.state),
                new QueryParamML(ParamTypeML.Guid, s.city),
                new QueryParamML(ParamTypeML.String, s.pin, 10),
                new QueryParamML(ParamTypeML.String, s.phone, 50),
                new QueryParamML(ParamTypeML.String, s.email, 100),
                new QueryParamML(ParamTypeML.String, s.longitude, 20),
                new QueryParamML(ParamTypeML.String, s.latitude, 20),
                new QueryParamML(ParamTypeML.String, info.pan, 20),
                new QueryParamML(ParamTypeML.String, info.gst, 20),
                new QueryParamML(ParamTypeML.String, ""),
                new QueryParamML(ParamTypeML.Bool, info.is_subparty),
                new QueryParamML(ParamTypeML.Guid, info.under_ledger_id),
                new QueryParamML(ParamTypeML.Guid, info.sales_executive_id),
                new QueryParamML(ParamTypeML.Guid, info.agent_id),
                new QueryParamML(ParamTypeML.Guid, info.price_category_id),
                new QueryParamML(ParamTypeML.Guid, info.payment_term_id),
                new QueryParamML(ParamTypeML.Guid, info.transporter_id),
                new QueryParamML(ParamTypeML.Decimal, info.credit_limit),
                new QueryParamML(ParamTypeML.String, info.bank_account_no, 50),
                new QueryParamML(ParamTypeML.String, info.bank_rtgs_no, 50),
                new QueryParamML(ParamTypeML.String, info.bank_name, 100),
                new QueryParamML(ParamTypeML.String, info.bank_branch, 100),
                ImageParam(info.image),
                new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, info.territory_id),
                new QueryParamML(ParamTypeML.String, info.udf_list[0], 50),
                new QueryParamML(ParamTypeML.String, info.udf_list[1], 50),
                new QueryParamML(ParamTypeML.String, info.udf_list[2], 50),
                new QueryParamML(ParamTypeML.String, info.udf_list[3], 50),
                new QueryParamML(ParamTypeML.String, info.udf_list[4], 50),
                new QueryParamML(ParamTypeML.Guid, info.root_map_id),
                new QueryParamML(ParamTypeML.String, info.cin, 50),
                new QueryParamML(ParamTypeML.String, ""),
                new QueryParamML(ParamTypeML.String, ""),
                new QueryParamML(ParamTypeML.String, info.website, 200),
                new QueryParamML(ParamTypeML.String, ""),
                new QueryParamML(ParamTypeML.Bool, info.allow_mobile_access),
                new QueryParamML(ParamTypeML.String, info.mobile_access_password, 50),
                new QueryParamML(ParamTypeML.Bool, info.tds_applicable),
                new QueryParamML(ParamTypeML.Bool, info.gst_based_tds),
                new QueryParamML(ParamTypeML.Date, null),
                new QueryParamML(ParamTypeML.String, info.dl_no, 50),
                new QueryParamML(ParamTypeML.String, ""),
                new QueryParamML(ParamTypeML.String, ""),
                new QueryParamML(ParamTypeML.Bool, info.inactive_gstn),
                new QueryParamML(ParamTypeML.Int, info.gst_category.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, info.max_credit_days),
                new QueryParamML(ParamTypeML.Decimal, opening_balance),
                new QueryParamML(ParamTypeML.Bool, info.tax_from_party),
                new QueryParamML(ParamTypeML.Int, info.tax_style.GetHashCode()),
                new QueryParamML(ParamTypeML.Bool, info.is_common),
                new QueryParamML(ParamTypeML.Guid, null),
                new QueryParamML(ParamTypeML.Int, info.customer_on_watch ? 1 : 0),
                new QueryParamML(ParamTypeML.Int, info.barcode_rate.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, info.goods_service.GetHashCode()),
                new QueryParamML(ParamTypeML.String, b.phone, 50),
                new QueryParamML(ParamTypeML.String, info.id_name, 100),
                new QueryParamML(ParamTypeML.Int, 0),
                new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()) }));

            // What the party row above has no place for, where the table keeps it.
            var extra = new[] {
                Tuple.Create("interest_rate", new QueryParamML(ParamTypeML.Decimal, info.interest_rate)),
                Tuple.Create("distance", new QueryParamML(ParamTypeML.Decimal, info.distance)),
                Tuple.Create("facebook", new QueryParamML(ParamTypeML.String, info.facebook, 200)),
                Tuple.Create("twitter", new QueryParamML(ParamTypeML.String, info.twitter, 200)),
                Tuple.Create("skype", new QueryParamML(ParamTypeML.String, info.skype, 200)),
                Tuple.Create("linkedin", new QueryParamML(ParamTypeML.String, info.linkedin, 200)),
                Tuple.Create("gst_effective_from", new QueryParamML(ParamTypeML.Date, info.gst_effective_from)),
                Tuple.Create("customer_on_watch", new QueryParamML(ParamTypeML.Bool, info.customer_on_watch)),
                Tuple.Create("tds_section_id", new QueryParamML(ParamTypeML.Guid, info.tds_section_id)),
                Tuple.Create("id_name", new QueryParamML(ParamTypeML.String, info.id_name, 100)),
                Tuple.Create("lanreria_mdb_id", new QueryParamML(ParamTypeML.String, info.lanreria_mdb_id, 50)) }
                .Where(t => HasColumn(apiData, "mst_party", t.Item1) && (t.Item1 != "lanreria_mdb_id" || !string.IsNullOrEmpty(info.lanreria_mdb_id))).ToList();
            // Only columns the table actually has are updated. Parameter @1 is the id and the rest
            // are numbered from @2 in list order. If only interest_rate and distance exist, the
            // statement reads "update mst_party set interest_rate = @2, distance = @3 where id =
            // @1". lanreria_mdb_id is left out when empty, so a stored value is not blanked.
            if (extra.Count > 0)
            {
                List<QueryParamML> values = new List<QueryParamML> { new QueryParamML(ParamTypeML.Guid, info.id) };
                values.AddRange(extra.Select(t => t.Item2));
                lstSetData.Add(MiscSet(DatabaseType.Online, "update mst_party set " + string.Join(", ", extra.Select((t, i) => t.Item1 + " = @" + (i + 2))) + " where id = @1", values.ToArray()));
            }

            // The party's contact persons are all deleted and then re-inserted from the form. The
            // delete is queued first so the inserts that follow are not removed by it.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.DeletePartyContactPerson,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, info.id)));
            // Rows with no name are skipped and do not use up a sequence number. For the contacts
            // [A, blank, B], A gets 1 and B gets 2. A contact with a valid id keeps it; any other
            // contact gets a new GUID.
            int sequence = 0;
            foreach (AbIPartyContactPersonInfo contact in info.contact_detail ?? new List<AbIPartyContactPersonInfo>())
            {
                if (contact == null || string.IsNullOrWhiteSpace(contact.name)) continue;
                sequence++;
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SavePartyContactDetail,
                    new QueryParamML(ParamTypeML.Guid, AbValidateData.IsValidGUID(contact.id) ? contact.id : Guid.NewGuid().ToString()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, info.id),
                    new QueryParamML(ParamTypeML.String, contact.name, 100),
                    new QueryParamML(ParamTypeML.String, contact.phone, 50),
                    new QueryParamML(ParamTypeML.String, contact.email, 100),
                    new QueryParamML(ParamTypeML.String, contact.designation, 100),
                    new QueryParamML(ParamTypeML.Int, sequence)));
            }
            // The names in other languages are queued into the same list, so they go to SetData
            // with the party row.
            SaveFLNames(info.fl_names, apiData.enterprise_id, apiData.company_id, info.id, master_type, lstSetData);

            // All queued statements go to SetData in one call. Nothing is written before this
            // point, so every early return above leaves the database untouched.
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success)
            {
                // The picture file is stored only after the rows are saved, so a failed save
                // leaves no file behind. The caller gets the party's id back in IDValue.
                SaveBinaryToPath(apiData, master_type, info.id, info.image, info.image_url, true, is_new_mode);
                ret.IDValue = info.id;
            }
            return ret;
        }

        #endregion

        #region Item

        /// <summary>
        /// Saves an item after the common master checks. An item stands in a group, whose units,
        /// tax, ledgers and tracking it takes where the item leaves them empty; goods need a stock
        /// unit; a barcode belongs to one item only; a bundle lists its items with cost shares
        /// that make 100%; an item made from a raw material names it. The item's bundle lines and
        /// its codes with other parties are replaced.
        /// SaveMstItem: id, updated_at, enterprise_id, company_id, name, code, code_prefix,
        /// code_no, master_type, group_id, type, item_mode, stock_unit_id, pack_unit_id,
        /// stock_vs_pack, gpack_unit_id, pack_vs_gpack, unit_option, gst_classification_id,
        /// vat_tax_id, sales_gl_id, purchase_gl_id, inventory_gl_id, depreciation_gl_id,
        /// sales_rate, purchase_rate, mrp, min_rate, markup_percentage, rate_per, minimum_level,
        /// maximum_level, barcode, packet_barcode, weigh_scale_barcode, brand_id, item_category_id, salesman_id,
        /// sales_description, purchase_description, einvoice_description, rack_box, salt,
        /// serial_tracking, batch_wise_inventory, batch_wise_rate, sub_item_applicable,
        /// input_dimension, ask_udf_in_document, skip_multi_mrp, print_barcode,
        /// gst_input_not_applicable, exclude_in_cvss, garment_item_type, procurement,
        /// rm_item_id, metal_purity, free_template_id, suggested_template_id,
        /// specification_template_id, sales_misc_1..3, purchase_misc_1..3, udf1..udf5,
        /// item_image, inactive, predefined, approval_status.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Item(APIExtendedData apiData, AbMenuMaster master_type, bool is_new_mode, AbIItemMaster item)
        {
            // Items get the same null handling as parties. udf_list is padded because the item row
            // reads entries 0 to 4.
            if (item == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item");
            }
            if (item.code_config == null) item.code_config = new ABMasterCodeConfig();
            if (item.udf_list == null) item.udf_list = new List<string>();
            PadToFive(item.udf_list, () => "");

            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.Approved;
            // Items pass no attachments to the common checks, unlike parties. The code and
            // approval status written later are the ones those checks leave.
            ABServiceRetObject ret = DataValidationMaster(apiData, master_type, is_new_mode, item, ref item.code_config, ref approval_status, item.id, item.name, null, lstSetData);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }
            if (!AbValidateData.IsValidGUID(item.item_group_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Item group cannot be left blank");
            }
            string error;
            // The whole group row is read. Each use below checks that the column exists, so a
            // table without some group column still works.
            DataSet dsGroup = GetMiscParam(apiData, "select * from mst_item_group where id = @1", DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, item.item_group_id));
            if (ABConvert.IsEmptyDataSet(dsGroup))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Item group not found");
            }
            DataRow group = dsGroup.Tables[0].Rows[0];
            // fromGroup keeps the item's value when it is a valid GUID, or when the group row has
            // no such column. Otherwise it takes the group's value as a string, which may itself
            // be empty. The group's column for the grand pack unit is gpack_unit_id.
            Func<string, string, string> fromGroup = (value, column) => AbValidateData.IsValidGUID(value) || !group.Table.Columns.Contains(column) ? value : ABConvert.ToString(group[column]);
            item.stock_unit_id = fromGroup(item.stock_unit_id, "stock_unit_id");
            item.pack_unit_id = fromGroup(item.pack_unit_id, "pack_unit_id");
            item.grand_pack_unit_id = fromGroup(item.grand_pack_unit_id, "gpack_unit_id");
            item.gst_classification_id = fromGroup(item.gst_classification_id, "gst_classification_id");
            item.vat_tax_id = fromGroup(item.vat_tax_id, "vat_tax_id");
            item.sales_gl_id = fromGroup(item.sales_gl_id, "sales_gl_id");
            item.purchase_gl_id = fromGroup(item.purchase_gl_id, "purchase_gl_id");
            item.inventory_gl_id = fromGroup(item.inventory_gl_id, "inventory_gl_id");
            // A missing or non-positive factor comes from the group when the group's factor is
            // positive, and is 1 otherwise. An item with 0 in a group with 12 gets 12; if the
            // group also has 0, it gets 1.
            if (item.stock_vs_pack <= 0) item.stock_vs_pack = group.Table.Columns.Contains("stock_vs_pack") && ABConvert.ToDouble(group["stock_vs_pack"]) > 0 ? ABConvert.ToDouble(group["stock_vs_pack"]) : 1;
            if (item.pack_vs_gpack <= 0) item.pack_vs_gpack = group.Table.Columns.Contains("pack_vs_gpack") && ABConvert.ToDouble(group["pack_vs_gpack"]) > 0 ? ABConvert.ToDouble(group["pack_vs_gpack"]) : 1;
            // rate_per cannot be zero or negative; any such value becomes 1.
            if (item.rate_per <= 0) item.rate_per = 1;

            // Services, by type or by mode, need no stock unit. Every other item needs one, and
            // the group defaults above have already had the chance to supply it.
            bool service = item.type == AbItemType.Service.GetHashCode() || item.item_mode == AbItemMode.Serviceable.GetHashCode();
            if (!service && !AbValidateData.IsValidGUID(item.stock_unit_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Stock unit cannot be left blank");
            }
            // A blank barcode is stored as "" and is not checked. A non-blank one must not be on
            // another item of the same company. Excluding this item's own id lets an item be
            // re-saved with its own barcode.
            item.barcode = (item.barcode ?? "").Trim();
            if (item.barcode.Length > 0)
            {
                DataSet dsBarcode = GetMiscParam(apiData, "select name from mst_item where company_id = @1 and barcode = @2 and id <> @3", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.String, item.barcode), new QueryParamML(ParamTypeML.Guid, item.id));
                if (!ABConvert.IsEmptyDataSet(dsBarcode))
                {
                    return new ABServiceRetObject(APIReturnCode.FieldValueReapeting, "Barcode " + item.barcode + " already used for item " + ABConvert.ToString(dsBarcode.Tables[0].Rows[0]["name"]));
                }
            }
            // Null lines and lines without a valid item id are dropped before the bundle rules
            // run. A list made only of such lines therefore counts as empty.
            List<ABBundle> bundles = (item.bundles ?? new List<ABBundle>()).Where(x => x != null && AbValidateData.IsValidGUID(x.item_id)).ToList();
            // The bundle rules apply when either the item mode or the master type marks a bundle.
            if (item.item_mode == AbItemMode.BundleItem.GetHashCode() || master_type == AbMenuMaster.Item_Bundle)
            {
                if (bundles.Count == 0)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Items of the bundle cannot be left blank");
                }
                // A bundle may not contain itself, and every line needs a quantity above zero.
                if (bundles.Any(x => ABConvert.ToGuid(x.item_id) == ABConvert.ToGuid(item.id) || x.qty <= 0))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "A bundle holds other items, each with a quantity");
                }
                // Shares that total zero mean none were entered. Any other total must round to 100
                // at two decimals. For example, 60 + 39.999 rounds to 100.00 and passes, while 60
                // + 39 fails.
                if (bundles.Sum(x => x.cost_percentage) != 0 && Math.Round(bundles.Sum(x => x.cost_percentage), 2) != 100)
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Cost percentages of the bundle items must total 100");
                }
                // With no shares entered, each line gets an equal share rounded to four places.
                // Three lines get 33.3333 each.
                if (bundles.Sum(x => x.cost_percentage) == 0)
                {
                    foreach (ABBundle x in bundles) x.cost_percentage = Math.Round(100.0 / bundles.Count, 4);
                }
            }
            // When the procurement kind calls for a raw material, the raw material item must be
            // named.
            if (ABConvertBusiness.ProcurementForRM(item.procurement) && !AbValidateData.IsValidGUID(item.rm_item_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInputParameter, "Raw material item cannot be left blank");
            }
            ret = FABGenericService.IsDuplicateMasterName(apiData, master_type, item.id, item.name);
            if (ret.ReturnCode != APIReturnCode.Success)
            {
                return ret;
            }

            // The values are positional and must follow the SaveMstItem query's order. The values
            // after approval_status continue in that same order to the end of the list.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveMstItem, new QueryParamML[] {
                new QueryParamML(ParamTypeML.Guid, item.id),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, item.name, 200),
                new QueryParamML(ParamTypeML.String, item.code_config.code, 50),
                new QueryParamML(ParamTypeML.String, item.code_config.code_prefix, 10),
                new QueryParamML(ParamTypeML.Int, item.code_config.code_no),
                new QueryParamML(ParamTypeML.Int, master_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, item.item_group_id),
                new QueryParamML(ParamTypeML.Int, item.type),
                new QueryParamML(ParamTypeML.Int, item.item_mode),
                new QueryParamML(ParamTypeML.Guid, item.stock_unit_id),
                new QueryParamML(ParamTypeML.Guid, item.pack_unit_id),
                new QueryParamML(ParamTypeML.Decimal, item.stock_vs_pack),
                new QueryParamML(ParamTypeML.Guid, item.grand_pack_unit_id),
                new QueryParamML(ParamTypeML.Decimal, item.pack_vs_gpack),
                new QueryParamML(ParamTypeML.Int, item.unit_option.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, item.gst_classification_id),
                new QueryParamML(ParamTypeML.Guid, item.vat_tax_id),
                new QueryParamML(ParamTypeML.Guid, item.sales_gl_id),
                new QueryParamML(ParamTypeML.Guid, item.purchase_gl_id),
                new QueryParamML(ParamTypeML.Guid, item.inventory_gl_id),
                new QueryParamML(ParamTypeML.Guid, item.depreciation_gl_id),
                new QueryParamML(ParamTypeML.Decimal, item.sales_rate),
                new QueryParamML(ParamTypeML.Decimal, item.purchase_rate),
                new QueryParamML(ParamTypeML.Decimal, item.mrp),
                new QueryParamML(ParamTypeML.Decimal, item.min_rate),
                new QueryParamML(ParamTypeML.Decimal, item.markup_percentage),
                new QueryParamML(ParamTypeML.Decimal, item.rate_per),
                new QueryParamML(ParamTypeML.Decimal, item.minimum_level),
                new QueryParamML(ParamTypeML.Int, item.maximum_level),
                new QueryParamML(ParamTypeML.String, item.barcode, 50),
                new QueryParamML(ParamTypeML.String, item.packet_barcode, 50),
                new QueryParamML(ParamTypeML.String, item.weigh_scale_barcode, 50),
                new QueryParamML(ParamTypeML.Guid, item.brand_id),
                new QueryParamML(ParamTypeML.Guid, item.item_category_id),
                new QueryParamML(ParamTypeML.Guid, item.salesman_id),
                new QueryParamML(ParamTypeML.String, item.sales_description, 500),
                new QueryParamML(ParamTypeML.String, item.purchase_description, 500),
                new QueryParamML(ParamTypeML.String, item.einvoice_description, 100),
                new QueryParamML(ParamTypeML.String, item.rack_box, 50),
                new QueryParamML(ParamTypeML.String, item.salt, 200),
                new QueryParamML(ParamTypeML.Bool, item.serial_tracking),
                new QueryParamML(ParamTypeML.Bool, item.batch_wise_inventory),
                new QueryParamML(ParamTypeML.Bool, item.batch_wise_rate),
                new QueryParamML(ParamTypeML.Bool, item.sub_item_applicable),
                new QueryParamML(ParamTypeML.Bool, item.input_dimension),
                new QueryParamML(ParamTypeML.Bool, item.ask_udf_in_document),
                new QueryParamML(ParamTypeML.Bool, item.skip_multi_mrp),
                new QueryParamML(ParamTypeML.Bool, item.print_barcode),
                new QueryParamML(ParamTypeML.Bool, item.gst_input_not_applicable),
                new QueryParamML(ParamTypeML.Bool, item.exclude_in_cvss),
                new QueryParamML(ParamTypeML.Int, item.garment_item_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, item.procurement.GetHashCode()),
                new QueryParamML(ParamTypeML.Guid, item.rm_item_id),
                new QueryParamML(ParamTypeML.Decimal, item.metal_purity),
                new QueryParamML(ParamTypeML.Guid, item.free_template_id),
                new QueryParamML(ParamTypeML.Guid, item.suggested_template_id),
                new QueryParamML(ParamTypeML.Guid, item.specification_template_id),
                new QueryParamML(ParamTypeML.Decimal, item.sales_misc_1),
                new QueryParamML(ParamTypeML.Decimal, item.sales_misc_2),
                new QueryParamML(ParamTypeML.Decimal, item.sales_misc_3),
                new QueryParamML(ParamTypeML.Decimal, item.purchase_misc_1),
                new QueryParamML(ParamTypeML.Decimal, item.purchase_misc_2),
                new QueryParamML(ParamTypeML.Decimal, item.purchase_misc_3),
                new QueryParamML(ParamTypeML.String, item.udf_list[0], 50),
                new QueryParamML(ParamTypeML.String, item.udf_list[1], 50),
                new QueryParamML(ParamTypeML.String, item.udf_list[2], 50),
                new QueryParamML(ParamTypeML.String, item.udf_list[3], 50),
                new QueryParamML(ParamTypeML.String, item.udf_list[4], 50),
                ImageParam(item.item_image),
                new QueryParamML(ParamTypeML.Bool, item.inactive),
                new QueryParamML(ParamTypeML.Bool, item.predefined),
                new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                new QueryParamML(ParamTypeML.Decimal, item.wholesale_rate),
                new QueryParamML(ParamTypeML.Decimal, item.dealer_rate),
                new QueryParamML(ParamTypeML.Guid, item.attribute1_id),
                new QueryParamML(ParamTypeML.Guid, item.attribute2_id),
                new QueryParamML(ParamTypeML.Guid, item.attribute3_id),
                new QueryParamML(ParamTypeML.Guid, item.attribute4_id),
                new QueryParamML(ParamTypeML.Guid, item.attribute5_id),
                new QueryParamML(ParamTypeML.Decimal, item.rate_per_purchase),
                new QueryParamML(ParamTypeML.String, item.barcode_prefix, 20),
                new QueryParamML(ParamTypeML.String, item.lanreria_mdb_id, 50) }));

            // Bundle lines are replaced on every save: a delete is queued, then one insert per
            // filtered line with a new id and sequence from 1. This runs for any item, so an item
            // with no lines ends up with none stored.
            QueueItemChildDelete(apiData, SetQuerySubType.DeleteMstItemBundle, item.id, lstSetData);
            int sequence = 0;
            foreach (ABBundle x in bundles)
            {
                sequence++;
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveMstItemBundle,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, item.id),
                    new QueryParamML(ParamTypeML.Guid, x.item_id),
                    new QueryParamML(ParamTypeML.Decimal, x.qty),
                    new QueryParamML(ParamTypeML.Decimal, x.cost_percentage),
                    new QueryParamML(ParamTypeML.Int, sequence)));
            }
            // Mapping codes are replaced the same way. Only codes that are not blank are inserted,
            // trimmed, each under a new id.
            QueueItemChildDelete(apiData, SetQuerySubType.DeleteItemMappingCode, item.id, lstSetData);
            foreach (ABMappingCode m in (item.mapping_codes ?? new List<ABMappingCode>()).Where(x => x != null && !string.IsNullOrWhiteSpace(x.code)))
            {
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveMstItemMappingCode,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, item.id),
                    new QueryParamML(ParamTypeML.Guid, m.master_id),
                    new QueryParamML(ParamTypeML.String, m.code.Trim(), 100)));
            }
            // The names in other languages join the same list, so they are written with the item.
            SaveFLNames(item.fl_names, apiData.enterprise_id, apiData.company_id, item.id, master_type, lstSetData);

            // Nothing reaches the database before this single SetData call. The picture file and
            // the returned IDValue follow only when it succeeds.
            ret = DataAccess.SetData(apiData, lstSetData);
            if (ret.ReturnCode == APIReturnCode.Success)
            {
                SaveBinaryToPath(apiData, master_type, item.id, item.item_image, item.image_url, true, is_new_mode);
                ret.IDValue = item.id;
            }
            return ret;
        }

        /// <summary>
        /// Queues a delete of one item's child rows by enterprise, company and item id. The caller
        /// queues its inserts after it, so the new set replaces the old one. apiData is used only
        /// for its two ids.
        /// </summary>
        private static void QueueItemChildDelete(APIExtendedData apiData, SetQuerySubType query, string item_id, List<SetDataInfo> lstSetData)
        {
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, query,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, item_id)));
        }

        /// <summary>
        /// An item as its form shows it (Display_Item: enterprise_id, item id; the row has the
        /// SaveMstItem columns, group_id for the group), with its bundle, its codes with other
        /// parties and its names in other languages; with_image also its picture.
        /// </summary>
        internal static ABServiceRetObject Display_Item(APIExtendedData apiData, string item_id, bool with_image = false)
        {
            // Only null is refused here. An item_id that is not a valid id reaches the query.
            if (item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            }
            try
            {
                string error;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Item, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, item_id));
                // A query error is reported as Error and an empty result as NoRecordFound, so the
                // caller can tell them apart.
                if (!string.IsNullOrWhiteSpace(error)) return new ABServiceRetObject(APIReturnCode.Error, error);
                if (ABConvert.IsEmptyDataSet(ds)) return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
                DataRow dr = ds.Tables[0].Rows[0];
                AbIItemMaster item = new AbIItemMaster();
                item.code_config = new ABMasterCodeConfig();
                // Every field whose column the row has, under its own name.
                foreach (FieldInfo f in typeof(AbIItemMaster).GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Fields are filled by matching column names. Null columns and columns the row
                    // lacks leave the field at its default. Guid values become strings; bool, int
                    // and double fields are converted; enum fields are set from the column's
                    // integer. Fields of any other type, such as lists or byte arrays, are left
                    // for the steps below.
                    if (!dr.Table.Columns.Contains(f.Name) || dr[f.Name] == DBNull.Value) continue;
                    object raw = dr[f.Name];
                    if (f.FieldType == typeof(string)) f.SetValue(item, raw is Guid ? raw.ToString() : ABConvert.ToString(raw));
                    else if (f.FieldType == typeof(bool)) f.SetValue(item, ABConvert.ToBoolean(raw));
                    else if (f.FieldType == typeof(int)) f.SetValue(item, ABConvert.ToInt32(raw));
                    else if (f.FieldType == typeof(double)) f.SetValue(item, ABConvert.ToDouble(raw));
                    else if (f.FieldType.IsEnum) f.SetValue(item, Enum.ToObject(f.FieldType, ABConvert.ToInt32(raw)));
                }
                // These are set after the loop because their columns differ from the field names,
                // or, for id, so that it comes out as a Guid string.
                item.id = ABConvert.ToGuid(dr["id"]).ToString();
                item.item_group_id = ABConvert.ToString(ColumnValue(dr, "group_id"));
                if (dr.Table.Columns.Contains("gpack_unit_id")) item.grand_pack_unit_id = ABConvert.ToString(dr["gpack_unit_id"]);
                DisplayCode(ref item.code_config, dr);
                item.udf_list = new List<string>();
                // The form always gets exactly five UDF entries, read from the columns udf1 to
                // udf5.
                for (int i = 1; i <= 5; i++) item.udf_list.Add(ABConvert.ToString(ColumnValue(dr, "udf" + i)));
                item.fl_names = GetFLNames(apiData, null, apiData.enterprise_id, apiData.company_id, item_id);
                // The stored master type is what locates the item's attachments, both for the
                // picture and for its URL.
                AbMenuMaster master_type = (AbMenuMaster)ABConvert.ToInt32(ColumnValue(dr, "master_type"));
                // The picture is loaded only when asked for and when attachments are not switched
                // off. The URL is filled in either way.
                if (with_image && FABUtilityService.GetAttachmentMode(apiData) != AbAttachmentMode.NONE)
                {
                    item.item_image = GetAttachmentBinary(apiData, master_type, item_id, ColumnValue(dr, "item_image") as byte[]);
                }
                item.image_url = GetAttachmentURL(apiData, master_type, item_id, URLType.MasterImageCase);

                // Bundle lines come back in their saved sequence. The error from this query is not
                // checked, so a failed read gives an empty bundle.
                DataSet dsBundle = GetMiscParam(apiData, "select item_id, qty, cost_percentage from mst_item_bundle where company_id = @1 and master_item_id = @2 order by sequence", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, item_id));
                item.bundles = new List<ABBundle>();
                if (!ABConvert.IsEmptyDataSet(dsBundle))
                {
                    foreach (DataRow b in dsBundle.Tables[0].Rows)
                    {
                        ABBundle x = new ABBundle();
                        x.item_id = ABConvert.ToString(b["item_id"]);
                        x.qty = ABConvert.ToDouble(b["qty"]);
                        x.cost_percentage = ABConvert.ToDouble(b["cost_percentage"]);
                        item.bundles.Add(x);
                    }
                }
                // The mapping codes are rebuilt from map_master_id and mapping_code. The
                // constructor's middle argument is passed as an empty string.
                DataSet dsMap = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_ItemMappingCode, out error,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, item_id));
                item.mapping_codes = new List<ABMappingCode>();
                if (!AbValidateData.IsNotValidDataSet(dsMap))
                {
                    foreach (DataRow m in dsMap.Tables[0].Rows) item.mapping_codes.Add(new ABMappingCode(ABConvert.ToString(m["map_master_id"]), "", ABConvert.ToString(m["mapping_code"])));
                }
                ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Success, "");
                // The rebuilt item is returned as JSON in JsonDataTable rather than as raw rows.
                ret.JsonDataTable = ABConvert.ClassToJson(item);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                // Any exception is logged and comes back as an Error whose message starts with the
                // method name.
                ABLogger.LogException(apiData, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "Display_Item" + Environment.NewLine + ex.Message);
            }
        }

        #endregion
    }
}
