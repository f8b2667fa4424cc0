/*
 * Answers a service request for the fields a client may offer for bulk editing on one kind of
 * master record: items, sub-items, customers and suppliers, employees or POS customers. A chain of
 * equality tests on the AbMenuMaster argument picks at most one branch, and that branch appends ID
 * and label pairs to a new list in a fixed order. Customers and suppliers share one branch and so
 * get the same list. The list is then serialized by ABConvert.ClassToJson into the JsonDataTable
 * of a SUCCESS result. The method touches no database and keeps nothing between calls, so no
 * earlier call or setup is needed before it.
 */
using System;
using System.Collections.Generic;
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Other
        /// <summary>
        /// Builds the list of fields a client may offer for bulk update of one kind of master
        /// record. Each entry pairs an ID with a display label, and the list is returned serialized
        /// to JSON inside a success result. The result is SUCCESS for every value of master_type. A
        /// value not matched by any branch below gives an empty list, not an error, so callers
        /// cannot tell "unsupported" from "nothing editable".
        /// </summary>
        public ABServiceRetObject GetBulkUpdateFieldList(AbMenuMaster master_type)
        {
            // A new list on every call, so concurrent service calls share no state. The order of
            // the Add calls below is the order of the serialized JSON array, so moving a line
            // changes the order the client receives.
            List<AbIIDValue> obj_list = new List<AbIIDValue>();

            // The branches are tested in sequence with ==, so at most one runs per call. ITEM and
            // ITEM_REPEAT draw IDs from different enums even where the names match, so an ID such
            // as sales_rate can mean an item field or a sub-item field, and only master_type tells
            // them apart.
            if (master_type == AbMenuMaster.ITEM)
            {
                // Each ID is the enum member's name as produced by Enum.ToString(), not its
                // numeric value. Renaming a member changes the ID sent to the client and whatever
                // code maps that ID back to a column. If two members of one enum share a numeric
                // value, ToString may return either name, so every member used here needs a
                // distinct value. The second argument is only the label shown to the user and can
                // be reworded without affecting matching.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.group.ToString(), "Group"));
                // Each entry is a new AbIIDValue, so no entry object is shared between list
                // positions or between calls.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.item_category.ToString(), "Item Category"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.type.ToString(), "Type"));
                // type and drug_type are separate IDs. The ID "type" is the bare member name, so
                // whatever maps IDs back to fields must match that exact short text.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.drug_type.ToString(), "Drug Type"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.project_attribute.ToString(), "Project Attribute"));
                // inactive is offered for items, sub-items, customers and suppliers, each time
                // from its own enum, so the same ID text "inactive" reaches the client for each of
                // those master types.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.inactive.ToString(), "Inactive"));
                // separate_pack_unit comes just before stock_unit and pack_unit, but the list
                // records no link between the flag and the two unit fields, so a client can choose
                // each one alone.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.separate_pack_unit.ToString(), "Separate Pack Unit"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.stock_unit.ToString(), "Stock Unit"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.pack_unit.ToString(), "Pack Unit"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.procurement.ToString(), "Procurement"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.gst_classification.ToString(), "GST Classification"));
                // sales_rate and the three misc charges after it are four independent entries. The
                // trailing digit is part of the member name, so the ID is the full
                // sales_misc_charges_per_unit_1 while the label shortens it to Sales Misc 1.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.sales_rate.ToString(), "Sales Rate"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.sales_misc_charges_per_unit_1.ToString(), "Sales Misc 1"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.sales_misc_charges_per_unit_2.ToString(), "Sales Misc 2"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.sales_misc_charges_per_unit_3.ToString(), "Sales Misc 3"));

                // This entry and the other GL entries carry the account-name member of the enum,
                // not an account ID member. Whatever applies the update has to resolve a name.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.sales_account_name.ToString(), "Sales GL"));
                // The rate entries wholesale_rate, dealer_rate and purchase_rate follow Sales GL,
                // so in the array the sales group of rate, three misc charges and GL comes
                // directly before these rates.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.wholesale_rate.ToString(), "Wholesale Rate"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.dealer_rate.ToString(), "Dealer Rate"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.purchase_rate.ToString(), "Purchase Rate"));
                // The purchase misc charges repeat the sales pattern, one ID per numbered charge,
                // with labels Purchase Misc 1 to 3.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.purchase_misc_charges_per_unit_1.ToString(), "Purchase Misc 1"));
                
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.purchase_misc_charges_per_unit_2.ToString(), "Purchase Misc 2"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.purchase_misc_charges_per_unit_3.ToString(), "Purchase Misc 3"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.purchase_account_name.ToString(), "Purchase GL"));
                // minimum_level and maximum_level are two separate entries. Nothing here ties one
                // to the other, so any ordering rule between them has to be enforced where the
                // update is applied.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.minimum_level.ToString(), "Minimum Level"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.maximum_level.ToString(), "Maximum Level"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.inventory_account_name.ToString(), "Inventory GL"));
                // The ID is is_batchwise while the label reads Batchwise Inventory, and
                // batchwise_rate further down is a separate ID. Searching the code by label text
                // will not find the ID.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.is_batchwise.ToString(), "Batchwise Inventory"));
                // Member names in this enum mix casing styles, and the ID is the exact name, so
                // IDs are case-sensitive as spelled here. For example, this entry is sent as
                // "Skip_Multi_MRP_ConcurrentStock", not "skip_multi_mrp_concurrentstock".
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.Skip_Multi_MRP_ConcurrentStock.ToString(), "Skip Multi MRP"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.Serial_Tracking.ToString(), "Serial Tracking"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.PrintBarcode.ToString(), "Print Barcode"));
                // The five UDF entries are udf_1 to udf_5. The customer and supplier list and the
                // employee list send the same five ID texts from their own enums.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.udf_1.ToString(), "UDF 1"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.udf_2.ToString(), "UDF 2"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.udf_3.ToString(), "UDF 3"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.udf_4.ToString(), "UDF 4"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.udf_5.ToString(), "UDF 5"));
                // The ID is stock_2_pack and the label is Stock Vs Pack. The digit in the name is
                // part of the ID text.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.stock_2_pack.ToString(), "Stock Vs Pack"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.batchwise_rate.ToString(), "Batchwise Rate"));
                // subitem_applicable is offered on the item record. The sub-item fields themselves
                // are listed only when master_type is ITEM_REPEAT, in the next branch.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.subitem_applicable.ToString(), "SubItem Applicable"));
                // Sales and purchase each have their own rate-per field. The sub-item list below
                // repeats both pairs under the same IDs from its own enum.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.ratePer.ToString(), "Rate Per"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.ratePerPur.ToString(), "Rate Per Purchase"));
                // The member name begins with IGST while the label says GST Input Not Applicable,
                // so a search for the label text does not lead to this ID.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.IGSTInputNotApplicable.ToString(), "GST Input Not Applicable"));
                // AskUDF is sent as written, with a capital A and no underscore. Its label adds
                // the words in Document.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.AskUDF.ToString(), "Ask UDF in Document"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.GarItem_Type.ToString(), "Garment Item Type"));
                // VAT_TaxCode is listed alongside gst_classification above. Both are offered for
                // every item, and this method does not choose between them.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.VAT_TaxCode.ToString(), "VAT Taxcode"));
                // MRP and Markup_Percentage also appear in the sub-item list under the same ID
                // texts, taken from the sub-item enum.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.MRP.ToString(), "MRP"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.Markup_Percentage.ToString(), "Markup Percentage"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.is_rm_item.ToString(), "RM Item"));
                // attribute_1 to attribute_5 are repeated in the sub-item list with identical IDs
                // and labels.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.attribute_1.ToString(), "Attribute 1"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.attribute_2.ToString(), "Attribute 2"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.attribute_3.ToString(), "Attribute 3"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.attribute_4.ToString(), "Attribute 4"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.attribute_5.ToString(), "Attribute 5"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.input_dimension.ToString(), "Input Dimension"));
                // Sales and purchase descriptions are separate IDs, like the sales and purchase
                // rates, so one can be bulk-updated without the other.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.sales_description.ToString(), "Sales Description"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.purchase_description.ToString(), "Purchase Description"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.barcode_prefix.ToString(), "Barcode Prefix"));                
                // barcode, pack_barcode and Weigh_Scale_barcode are three separate IDs, and
                // barcode_prefix above is a fourth. The sub-item list offers only barcode.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.barcode.ToString(), "Barcode"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.pack_barcode.ToString(), "Pack Barcode"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.Weigh_Scale_barcode.ToString(), "Weigh Scale Barcode"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.rack_box.ToString(), "Rack/Box"));
                // min_rate is in both the item and the sub-item lists. In the sub-item list it is
                // the final entry.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.min_rate.ToString(), "Min. Rate"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.brand.ToString(), "Brand"));
                // Unlike the entries above, the label here is the same text as the ID,
                // einvoice_description, so the client shows the member name itself.
                obj_list.Add(new AbIIDValue(ABBulkUpdateItemMaster.einvoice_description.ToString(), "einvoice_description"));                
            }
            else if (master_type == AbMenuMaster.ITEM_REPEAT)
            {
                // Listing item_id makes the parent item of a sub-item a bulk-editable field in
                // this list.
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.item_id.ToString(), "Item"));
                // Apart from item_id, every sub-item ID reuses a name also found in the item list.
                // The sub-item list has no GL, unit, tax, barcode-variant or UDF entries.
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.inactive.ToString(), "Inactive"));
                // The sub-item list has 21 entries in all: item_id, inactive, two rates with three
                // misc charges each, two rate-per fields, MRP, markup, five attributes, barcode
                // and min_rate.
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.sales_rate.ToString(), "Sales Rate"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.sales_misc_charges_per_unit_1.ToString(), "Sales Misc 1"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.sales_misc_charges_per_unit_2.ToString(), "Sales Misc 2"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.sales_misc_charges_per_unit_3.ToString(), "Sales Misc 3"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.purchase_rate.ToString(), "Purchase Rate"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.purchase_misc_charges_per_unit_1.ToString(), "Purchase Misc 1"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.purchase_misc_charges_per_unit_2.ToString(), "Purchase Misc 2"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.purchase_misc_charges_per_unit_3.ToString(), "Purchase Misc 3"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.ratePer.ToString(), "Rate Per"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.ratePerPur.ToString(), "Rate Per Purchase"));

                // MRP and Markup_Percentage are placed next to each other here and in the item
                // list. Neither entry is derived from the other in this method.
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.MRP.ToString(), "MRP"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.Markup_Percentage.ToString(), "Markup Percentage"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.attribute_1.ToString(), "Attribute 1"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.attribute_2.ToString(), "Attribute 2"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.attribute_3.ToString(), "Attribute 3"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.attribute_4.ToString(), "Attribute 4"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.attribute_5.ToString(), "Attribute 5"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.barcode.ToString(), "Barcode"));

                // min_rate closes the sub-item branch. An entry added after it appears last in the
                // sub-item array.
                obj_list.Add(new AbIIDValue(ABBulkUpdateSubItemMaster.min_rate.ToString(), "Min. Rate"));
            }

            else if (master_type == AbMenuMaster.SUPPLIER || master_type == AbMenuMaster.CUSTOMER)
            {
                // issub_party and under_party are listed next to each other and are presumably
                // related. The list itself enforces no dependency between them, and the same holds
                // for shipping_same and the shipping fields, so any such rule must be checked
                // where the update is applied.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.issub_party.ToString(), "Is SubParty"));
                // under_party follows issub_party in both the code and the serialized array. No
                // other entry depends on their position.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.under_party.ToString(), "Under Party"));
                // firm_type, territory and contact_person are plain single entries, and each can
                // be chosen on its own.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.firm_type.ToString(), "Firm Type"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.territory.ToString(), "Territory"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.contact_person.ToString(), "Contact Person"));

                // The billing group runs address, country, state, city, PIN, phone, email, then
                // longitude before latitude. The shipping group below keeps exactly the same
                // order.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.billing_address.ToString(), "Billing Address"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.billing_country.ToString(), "Billing Country"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.billing_state.ToString(), "Billing State"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.billing_city.ToString(), "Billing City"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.billing_pin.ToString(), "Billing PIN"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.billing_phone.ToString(), "Billing Phone"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.billing_email.ToString(), "Billing Email"));
                // Longitude is listed before latitude in the billing group, and the shipping,
                // employee and POS customer groups also put longitude first.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.billing_longitude.ToString(), "Billing Longitude"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.billing_latitude.ToString(), "Billing Latitude"));

                // The shipping fields stay listed even when shipping_same is offered. The client
                // receives all of them no matter which value the record holds.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_same.ToString(), "Shipping Address Same"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_address.ToString(), "Shipping Address"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_country.ToString(), "Shipping Country"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_state.ToString(), "Shipping State"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_city.ToString(), "Shipping City"));
                // Only the label casing differs from Billing PIN. The ID is shipping_pin, all
                // lower case, as the enum spells it.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_pin.ToString(), "Shipping Pin"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_phone.ToString(), "Shipping Phone"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_email.ToString(), "Shipping Email"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_longitude.ToString(), "Shipping Longitude"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.shipping_latitude.ToString(), "Shipping Latitude"));

                // The ID is gstin while the label shows only GST. cin and pan below keep their
                // short lower-case IDs with upper-case labels.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.gstin.ToString(), "GST"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.cin.ToString(), "CIN"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.pan.ToString(), "PAN"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.tds_applicable.ToString(), "TDS Applicable"));
                // tds_section_id is the only customer and supplier entry whose member name ends in
                // _id. Its label, TDS Section, drops that suffix.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.tds_section_id.ToString(), "TDS Section"));

                // The ID is rout_map as the member is spelled, and the label reads Route Map.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.rout_map.ToString(), "Route Map"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.payment_term.ToString(), "Payment Term"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.price_category.ToString(), "Price Category"));
                // The ID is sales_employee while the label reads Sales Executive, so the two texts
                // share only the first word.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.sales_employee.ToString(), "Sales Executive"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.agent.ToString(), "Agent"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.transporter.ToString(), "Transporter"));
                // credit_limit and max_credit_days are separate entries, so a client can bulk
                // update either one alone.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.credit_limit.ToString(), "Credit Limit"));
                // The ID is bank_bank and the label is Bank Name. The ID text repeats the word, as
                // the member is named.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.bank_bank.ToString(), "Bank Name"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.bank_branch.ToString(), "Bank Branch"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.account_no.ToString(), "Bank Account No"));
                // rtgs_no appears only in this list. The employee list has swift_code and
                // account_name instead, and POS customers have IFSC_CODE.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.rtgs_no.ToString(), "Bank RTGS No"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.party_category.ToString(), "Party Category"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.website.ToString(), "Website"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.facebook.ToString(), "Facebook"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.skype.ToString(), "Skype"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.twitter.ToString(), "Twitter"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.linkedin.ToString(), "Linkedin"));
                // under_ledger is offered on its own, apart from the item GL entries. It comes
                // from the customer and supplier enum, not from the item enum.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.under_ledger.ToString(), "Under Ledger"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.udf_1.ToString(), "UDF 1"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.udf_2.ToString(), "UDF 2"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.udf_3.ToString(), "UDF 3"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.udf_4.ToString(), "UDF 4"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.udf_5.ToString(), "UDF 5"));
                // allow_mobile and mobile_password are separate entries, as in the employee list,
                // so either can be set without the other.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.allow_mobile.ToString(), "Allow Mobile Access"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.mobile_password.ToString(), "Mobile Access Password"));
                // The label says Customer On Watch, but this branch also serves suppliers, so
                // supplier clients receive the same label.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.on_watch.ToString(), "Customer On Watch"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.inactive.ToString(), "Inactive"));
                // gst_effect_from is a date field placed among flags. Its position in the list
                // implies nothing about its type, which the client has to know from the ID.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.gst_effect_from.ToString(), "GST Effective From"));
                // is_common comes after gst_effect_from and before gst_category. Position carries
                // no meaning beyond the order of the array.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.is_common.ToString(), "Is Common"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.gst_category.ToString(), "GST Category"));
                // interest_rate and distance are single numeric-sounding fields. As with every
                // entry, the list carries only ID and label.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.interest_rate.ToString(), "Interest Rate"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.distance.ToString(), "Distance"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.gst_based_tds.ToString(), "GST Based TDS"));
                // The ID is tds_style while the label reads Tax Style.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.tds_style.ToString(), "Tax Style"));

                // max_credit_days sits near the end, far from credit_limit, so a client cannot
                // rely on adjacency in the array to group the two credit fields.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.max_credit_days.ToString(), "Max Credit Days"));
                // batch_rate_category is a separate ID from price_category above. Both can be
                // offered together for the same record type.
                obj_list.Add(new AbIIDValue(ABBulkUpdateCVMaster.batch_rate_category.ToString(), "Batch Rate Category"));

            }
            else if (master_type == AbMenuMaster.EMPLOYEE)
            {
                // Neither this branch nor the POS customer branch lists inactive, which the item,
                // sub-item and customer and supplier branches all offer.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.father_name.ToString(), "Father Name"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.mother_name.ToString(), "Mother Name"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.marital_status.ToString(), "Marital Status"));
                // Several employee entries are dates (dob, anniversary, joining_date, the
                // valid-upto and start dates, left_date). This list carries no type information,
                // so parsing and validation belong to the update path.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.dob.ToString(), "DOB"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.spouse_name.ToString(), "Spouse Name"));
                // The ID is sex here, while the POS customer list sends gender for a similarly
                // labelled field.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.sex.ToString(), "Sex"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.anniversary.ToString(), "Anniversary"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.blood_group.ToString(), "Blood Group"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.religion.ToString(), "Religion"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.nationality.ToString(), "Nationality"));

                // The current and permanent address groups follow the same nine-field order as the
                // billing and shipping groups in the customer and supplier list.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.current_address.ToString(), "Current Address"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.current_country.ToString(), "Current Country"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.current_state.ToString(), "Current State"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.current_city.ToString(), "Current City"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.current_pin.ToString(), "Current PIN"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.current_phone.ToString(), "Current Phone"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.current_email.ToString(), "Current Email"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.current_longitude.ToString(), "Current Logitude"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.current_latitude.ToString(), "Current Latitude"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.permanent_address.ToString(), "Permanent Address"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.permanent_country.ToString(), "Permanent Country"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.permanent_state.ToString(), "Permanent State"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.permanent_city.ToString(), "Permanent City"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.permanent_pin.ToString(), "Permanent PIN"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.permanent_phone.ToString(), "Permanent Phone"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.permanent_email.ToString(), "Permanent Email"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.permanent_longitude.ToString(), "Permanent Longitude"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.permanent_latitude.ToString(), "Permanent Latitude"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.emergency_contact_name.ToString(), "Emergency Contact Name"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.emergency_contact_relation.ToString(), "Emergency Contact Relation"));
                // The ID is emergency_contact_mobile while the label reads Emergency Contact Cell
                // No.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.emergency_contact_mobile.ToString(), "Emergency Contact Cell No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.emergency_contact_phone.ToString(), "Emergency Contact Phone"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.emergency_contact_email.ToString(), "Emergency Contact Email"));

                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.city_type.ToString(), "City Type"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.joining_date.ToString(), "Joining Date"));
                // The member is spelled conformation_date, and that spelling is what goes over the
                // wire as the ID. The label spells it "Confirmation Date".
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.conformation_date.ToString(), "Confirmation Date"));
                // probation_months and notice_days are separate entries from the dates around
                // them. Nothing in this method computes one value from another.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.probation_months.ToString(), "Probation Months"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.notice_days.ToString(), "Notice Days"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.salary_wages.ToString(), "Salary Wages"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.sourcing.ToString(), "Sourcing"));
                // The ID is skills and the label is Skill Set.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.skills.ToString(), "Skill Set"));
                // pan is also in the customer and supplier list. As with the bank fields, only
                // master_type says which record the ID refers to.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.pan.ToString(), "PAN"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.uan.ToString(), "UAN"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.voter_no.ToString(), "Voter Card No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.civil_id.ToString(), "Civil ID No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.aadhar_no.ToString(), "Aadhar Card No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.passport_no.ToString(), "Passport No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.dl_no.ToString(), "DL No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.visa_valid_upto.ToString(), "Visa Valid Upto"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.passport_valid_upto.ToString(), "Passport Valid Upto"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.dl_valid_upto.ToString(), "DL Valid Upto"));
                // Each applicability flag is followed by its number and start date, for ESI here
                // and for PF below, and all six are separate entries.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.esi_applicable.ToString(), "ESI Applicable"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.esi_no.ToString(), "ESI No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.esi_start_date.ToString(), "ESI Start Date"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.pf_applicable.ToString(), "PF Applicable"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.pf_no.ToString(), "PF No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.pf_start_date.ToString(), "PF Start Date"));
                // The bank field IDs bank_bank, bank_branch and account_no are also used in the
                // customer and supplier list. They come from a different enum, so matching must
                // again be by master_type plus ID.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.bank_bank.ToString(), "Bank Name"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.bank_branch.ToString(), "Bank Branch"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.account_no.ToString(), "Bank Account No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.swift_code.ToString(), "Bank Swift Code"));
                // account_name here is the bank account holder, unlike the GL members ending in
                // _account_name in the item list.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.account_name.ToString(), "Bank Account Holder Name"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.allow_mobile.ToString(), "Allow Mobile Access"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.mobile_password.ToString(), "Mobile Access Password"));
                // The ID is pt_applicable while the label spells out Professional Tax Applicable.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.pt_applicable.ToString(), "Professional Tax Applicable"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.lwf_applicable.ToString(), "LWF Applicable"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.overtime_applicable.ToString(), "Overtime Applicable"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.left_date.ToString(), "Left Date"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.udf_1.ToString(), "UDF 1"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.udf_2.ToString(), "UDF 2"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.udf_3.ToString(), "UDF 3"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.udf_4.ToString(), "UDF 4"));
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.udf_5.ToString(), "UDF 5"));
                // The ID for employees is card_no. The POS customer list sends cardno, without the
                // underscore, for its own Card No label.
                obj_list.Add(new AbIIDValue(ABBulkUpdateEmpMaster.card_no.ToString(), "Card No"));
            }
            else if (master_type == AbMenuMaster.POSCUSTOMER)
            {
                // This enum mixes lower-case, upper-case and camel-case names, and each ID is sent
                // exactly as spelled, so gender, DOB and LOYALTY_CARD_TYPE differ in case.
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.gender.ToString(), "Gender"));
                // DOB is upper case here, while the employee list sends dob. The two IDs differ
                // only in case.
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.DOB.ToString(), "DOB"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.LOYALTY_CARD_TYPE.ToString(), "Loyalty Card Type"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.cardno.ToString(), "Card No"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.anniversary.ToString(), "Anniversary"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.SPOUSE_NAME.ToString(), "Spouse Name"));
                // POS customers have one address group plus SHIPPING_ADDRESS further down, not the
                // full billing and shipping pair of the customer and supplier list.
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.ADDRESS.ToString(), "Address"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.COUNTRY.ToString(), "Country"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.STATE.ToString(), "State"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.CITY.ToString(), "City"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.PIN.ToString(), "PIN"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.PHONE.ToString(), "Phone"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.EMAIL.ToString(), "Email"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.LONGITUDE.ToString(), "Longitude"));
                // The ID is taken from the member LATTITUDE exactly as spelled, while the label
                // reads "Latitude".
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.LATTITUDE.ToString(), "Latitude"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.PASSWORD.ToString(), "Password"));
                // The ID is REFERAL_CODE as the member is spelled, and the label keeps the same
                // spelling.
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.REFERAL_CODE.ToString(), "Referal Code"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.SHIPPING_ADDRESS.ToString(), "Shipping Address"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.OTHER_AREA.ToString(), "Other Area"));
                // POS customers use BANK_NAME, IFSC_CODE and ACCOUNTNO, not the bank_bank and
                // account_no IDs of the other lists.
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.BANK_NAME.ToString(), "Bank Name"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.IFSC_CODE.ToString(), "IFSC Code"));
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.ACCOUNTNO.ToString(), "Account No"));
                // OPENING_LOYALITY_POINTS is listed like any other field, so a bulk update can set
                // it across many POS customers at once.
                obj_list.Add(new AbIIDValue(ABBulkUpdatePOSCustmerMaster.OPENING_LOYALITY_POINTS.ToString(), "Opening Loyality Points"));
            }

            // The status is always SUCCESS at this point, and the data travels in JsonDataTable
            // rather than as a typed list.
            ABServiceRetObject obj_serv_ret = new ABServiceRetObject(APIReturnCode.SUCCESS, "");
            // Serialization covers the whole list even when it is empty. For a master type with no
            // branch, the client therefore receives an empty JSON array rather than no data.
            obj_serv_ret.JsonDataTable = ABConvert.ClassToJson(obj_list);
            // Status and data are returned in one object, and nothing built during the call is
            // kept once it returns.
            return obj_serv_ret;
        }
        #endregion
    }
}
