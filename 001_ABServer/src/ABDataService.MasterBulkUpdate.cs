/*
 * Serves bulk editing of master records plus two lookups: a due date from a payment term, and a
 * GST adjustment balance. GetBulkUpdateData turns a comma-separated id list into a quoted SQL IN
 * list and picks one join query per master type. It gives GetMisc two texts for each query, the
 * second for the MDB side, and returns the first table as JSON. MasterBulkUpdate checks the edit
 * right and hands the row list to the FABDataService routine for that master type. GetDueDate and
 * GetGSTAdjustmentBalance validate their arguments and resolve APIExtendedData before delegating
 * or running a stored DataAccess query. Each method logs exceptions from its database work and
 * returns UnknowError with its own name in the message.
 */
namespace ABServer
{
    using ABGeneral;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;

    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Returns rows of one master type, each joined to the names of its linked records. It
        /// returns the rows for the given ids, or for the whole enterprise and company when ids is
        /// empty. The result is the JSON of the first table, placed in JsonDataTable. A missing or
        /// invalid data set still returns OK, only without a table.
        /// </summary>
        public ABServiceRetObject GetBulkUpdateData(AbMenuMaster master_type, string ids)
        {
            // Invalid is refused before the id list is parsed or the session is looked up, so it
            // never reaches the database.
            if (master_type == AbMenuMaster.Invalid)
            {
                // Returned directly, not through the catch below, so nothing is logged for this
                // case.
                return new ABServiceRetObject(APIReturnCode.UnknowError, "Invalid Input: VType");
            }
            // Preset to failure, so the early return after GetExtendedData hands back this object
            // as it stands at that point.
            ABServiceRetObject aRetObj = new ABServiceRetObject(APIReturnCode.UnknowError, "Error");

            // ids must not be null: this runs before the try block, so an exception here is not
            // caught or logged below. Quotes and backslashes are dropped outright, not escaped, so
            // "a'b,c" becomes "ab,c".
            ids = ids.Replace("'", "").Replace("\\", "");
            // Each comma-separated piece goes through MySqlHelper.EscapeString and is wrapped in
            // single quotes, which gives a SQL IN list. For example, "ab,c" becomes "'ab','c'".
            // Spaces are kept, so "a, b" gives "'a',' b'", and a trailing comma adds an empty
            // item: "a," gives "'a',''". Empty input splits into one empty piece and yields "''".
            // The cases below test for that value.
            ids = "'" + string.Join("','", Array.ConvertAll(ids.Split(','), MySql.Data.MySqlClient.MySqlHelper.EscapeString)) + "'";           
            try
            {
                // Resolves the enterprise and company for the current call. The queries below read
                // both values from extData, so the method stops here when the result is null.
                APIExtendedData extData = APIExtendedData.GetExtendedData(aRetObj, false);
                if (extData == null)
                {
                    // Nothing has changed aRetObj in this method yet, so the caller gets the
                    // object as GetExtendedData left it.
                    return aRetObj;
                }
                // Checked only after extData exists, because the check takes it as input.
                if (FABDataService.IsSubscriptionExpired(extData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // Extra WHERE text for the id filter. It stays empty when no ids were given, and
                // the query then covers every row of the enterprise and company.
                string query_add_on = "";
                string miscTable_1 = "";
                // Stays null when master_type matches none of the cases below. Execution then goes
                // straight to the validity check after the switch.
                DataSet dsData = null;
                // Each case gives a Query two texts: the first uses plain left joins, the second
                // wraps each join in its own parentheses, opened together after FROM. When adding
                // a join or a column to one text, the other has to be edited to match.
                switch (master_type)
                {
                    // Sub items with the parent item name and up to five attribute names. Each
                    // attribute id joins separately to mst_sub_item_master_attributes, hence the
                    // aliases a1 to a5.
                    case AbMenuMaster.SubItemMaster:
                        // Only empty input skips the filter. Input made only of quotes or
                        // backslashes, such as "'", is stripped to nothing, also ends up as "''"
                        // and returns every row.
                        if (ids != "''")
                        {
                            // The list is already quoted and escaped, so it is appended as it is.
                            // The column is qualified with the full table name, since this query
                            // has no alias for mst_sub_item.
                            query_add_on += " and mst_sub_item.id in (" + ids + ") ";
                        }
                        // Both texts restrict rows to extData's enterprise_id and company_id, in
                        // quotes, before the optional id filter is added at the end.
                        dsData = FABDataService.GetMisc(extData, new Query(" SELECT mst_sub_item.*, mst_item.name as item_name, a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name " +
                                                                                    " FROM mst_sub_item " +
                                                                                    " left outer join mst_item on mst_item.id = mst_sub_item.item_id " +
                                                                                    " left outer join mst_sub_item_master_attributes a1 on a1.id = mst_sub_item.attribute1_id " +
                                                                                    " left outer join mst_sub_item_master_attributes a2 on a2.id = mst_sub_item.attribute2_id " +
                                                                                    " left outer join mst_sub_item_master_attributes a3 on a3.id = mst_sub_item.attribute3_id " +
                                                                                    " left outer join mst_sub_item_master_attributes a4 on a4.id = mst_sub_item.attribute4_id " +
                                                                                    " left outer join mst_sub_item_master_attributes a5 on a5.id = mst_sub_item.attribute5_id " +
                                                                                    " Where mst_sub_item.enterprise_id = '" + extData.enterprise_id + "' and mst_sub_item.company_id = '" + extData.company_id + "' " + query_add_on,
                                                                                    " SELECT mst_sub_item.*, mst_item.name as item_name, a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name " +
                                                                                    " FROM ((((((mst_sub_item " +
                                                                                          " left outer join mst_item on mst_item.id = mst_sub_item.item_id) " +
                                                                                         " left outer join mst_sub_item_master_attributes a1 on a1.id = mst_sub_item.attribute1_id) " +
                                                                                          " left outer join mst_sub_item_master_attributes a2 on a2.id = mst_sub_item.attribute2_id) " +
                                                                                          " left outer join mst_sub_item_master_attributes a3 on a3.id = mst_sub_item.attribute3_id) " +
                                                                                          " left outer join mst_sub_item_master_attributes a4 on a4.id = mst_sub_item.attribute4_id) " +
                                                                                          " left outer join mst_sub_item_master_attributes a5 on a5.id = mst_sub_item.attribute5_id) " +
                                                                                    " Where mst_sub_item.enterprise_id = '" + extData.enterprise_id + "' and mst_sub_item.company_id = '" + extData.company_id + "' " + query_add_on), DatabaseType.Online, out miscTable_1, true);
                        break;

                    // Items with the names of their group, brand, category, units, GST class,
                    // ledgers, attributes, templates and raw material item. mst_item joins to
                    // itself as rm_item through rm_item_id, and mst_ledger is joined four times
                    // under different aliases.
                    case AbMenuMaster.ItemMaster:
                        if (ids != "''")
                        {
                            // The filter uses the alias i, which both FROM clauses give to
                            // mst_item.
                            query_add_on += " and i.id in (" + ids + ") ";
                        }
                        // Enum columns are turned into names in SQL. The first text wraps the
                        // column in IFNULL(..., 0), so a null column maps like value 0. The second
                        // text uses the MDB helper on the raw column, with the same enums.
                        dsData = FABDataService.GetMisc(extData, new Query(" SELECT i.*, item_group.name as group_name, category.name as category_name, " + DataAccess.GetEnumCaseQuery(typeof(AbItemType), "IFNULL(i.type, 0)") + " as type_name, " +
                                                                                " stock_unit.name as stock_unit_name, pack_unit.name as pack_unit_name, " + DataAccess.GetEnumCaseQuery(typeof(ABItemProcurementType), "IFNULL(i.procurement, 0)") + " as procurement_name, " +
                                                                                " gst.name as gst_classification_name, sales_gl.name as sales_gl_name, inventory_gl.name as inventory_gl_name, " +
                                                                                " a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name, " +
                                                                                " purchase_gl.name as purchase_gl_name, depreciation_gl.name as depreciation_gl_name, mst_tax_code.name as vat_tax_name, " +
                                                                                " mst_item_specification_template.name as specification_template_name, mst_free_item_template.name as free_template_name, " +
                                                                                " mst_suggested_item_template.name as suggested_template_name, rm_item.name as rm_item_name, " + DataAccess.GetEnumCaseQuery(typeof(ABBusinessItemType), "IFNULL(i.garment_item_type, 0)") + " as garment_item_type_name, mst_brand.name as brand_name " +
                                                                                " FROM mst_item i " +
                                                                                " left outer join mst_item_group item_group on item_group.id = i.group_id " +
                                                                                " left outer join mst_brand on mst_brand.id = i.brand_id " +
                                                                                " left outer join mst_item_category category on category.id = i.item_category_id " +
                                                                                " left outer join mst_item_unit stock_unit on stock_unit.id = i.stock_unit_id " +
                                                                                " left outer join mst_item_unit pack_unit on pack_unit.id = i.pack_unit_id " +
                                                                                " left outer join mst_gst_classification gst on gst.id = i.gst_classification_id " +
                                                                                " left outer join mst_ledger sales_gl on sales_gl.id = i.sales_gl_id " +
                                                                                " left outer join mst_ledger inventory_gl on inventory_gl.id = i.inventory_gl_id " +
                                                                                " left outer join mst_item_master_attributes a1 on a1.id = i.attribute1_id " +
                                                                                " left outer join mst_item_master_attributes a2 on a2.id = i.attribute2_id " +
                                                                                " left outer join mst_item_master_attributes a3 on a3.id = i.attribute3_id " +
                                                                                " left outer join mst_item_master_attributes a4 on a4.id = i.attribute4_id " +
                                                                                " left outer join mst_item_master_attributes a5 on a5.id = i.attribute5_id " +
                                                                                " left outer join mst_ledger purchase_gl on purchase_gl.id = i.purchase_gl_id " +
                                                                                " left outer join mst_ledger depreciation_gl on depreciation_gl.id = i.depreciation_gl_id " +
                                                                                " left outer join mst_tax_code on mst_tax_code.id = i.vat_tax_id " +
                                                                                " left outer join mst_item_specification_template on mst_item_specification_template.id = i.specification_template_id " +
                                                                                " left outer join mst_free_item_template on mst_free_item_template.id = i.free_template_id " +
                                                                                " left outer join mst_suggested_item_template on mst_suggested_item_template.id = i.suggested_template_id " +
                                                                                " left outer join mst_item rm_item on rm_item.id = i.rm_item_id " +
                                                                                " Where i.enterprise_id = '" + extData.enterprise_id + "' " +
                                                                                " and i.company_id = '" + extData.company_id + "' " + query_add_on,

                                                                                " SELECT i.*, item_group.name as group_name, category.name as category_name, " + DataAccess.GetEnumCaseQueryMDB(typeof(AbItemType), "i.type") + " as type_name, " +
                                                                                " stock_unit.name as stock_unit_name, pack_unit.name as pack_unit_name, " + DataAccess.GetEnumCaseQueryMDB(typeof(ABItemProcurementType), "i.procurement") + " as procurement_name, " +
                                                                                " gst.name as gst_classification_name, sales_gl.name as sales_gl_name, inventory_gl.name as inventory_gl_name, " +
                                                                                " a1.name as attribute1_name, a2.name as attribute2_name, a3.name as attribute3_name, a4.name as attribute4_name, a5.name as attribute5_name, mst_brand.name as brand_name " +
                                                                                " FROM ((((((((((((((((((((mst_item i " +
                                                                                       " left outer join mst_item_group item_group on item_group.id = i.group_id) " +
                                                                                       " left outer join mst_brand on mst_brand.id = i.brand_id) " +
                                                                                       " left outer join mst_item_category category on category.id = i.item_category_id) " +
                                                                                       " left outer join mst_item_unit stock_unit on stock_unit.id = i.stock_unit_id) " +
                                                                                       " left outer join mst_item_unit pack_unit on pack_unit.id = i.pack_unit_id) " +
                                                                                       " left outer join mst_gst_classification gst on gst.id = i.gst_classification_id) " +
                                                                                       " left outer join mst_ledger sales_gl on sales_gl.id = i.sales_gl_id) " +
                                                                                       " left outer join mst_ledger inventory_gl on inventory_gl.id = i.inventory_gl_id) " +
                                                                                       " left outer join mst_item_master_attributes a1 on a1.id = i.attribute1_id) " +
                                                                                       " left outer join mst_item_master_attributes a2 on a2.id = i.attribute2_id) " +
                                                                                       " left outer join mst_item_master_attributes a3 on a3.id = i.attribute3_id) " +
                                                                                       " left outer join mst_item_master_attributes a4 on a4.id = i.attribute4_id) " +
                                                                                       " left outer join mst_item_master_attributes a5 on a5.id = i.attribute5_id) " +
                                                                                       " left outer join mst_ledger purchase_gl on purchase_gl.id = i.purchase_gl_id) " +
                                                                                       " left outer join mst_ledger depreciation_gl on depreciation_gl.id = i.depreciation_gl_id) " +
                                                                                       " left outer join mst_tax_code on mst_tax_code.id = i.vat_tax_id) " +
                                                                                       " left outer join mst_item_specification_template on mst_item_specification_template.id = i.specification_template_id) " +
                                                                                       " left outer join mst_free_item_template on mst_free_item_template.id = i.free_template_id) " +
                                                                                       " left outer join mst_suggested_item_template on mst_suggested_item_template.id = i.suggested_template_id) " +
                                                                                       " left outer join mst_item rm_item on rm_item.id = i.rm_item_id) " +
                                                                                " Where i.enterprise_id = '" + extData.enterprise_id + "' " +
                                                                                " and i.company_id = '" + extData.company_id + "' " + query_add_on), DatabaseType.Online, out miscTable_1, true);
                        break;

                    // Both party menus share one query and one routine.
                    case AbMenuMaster.SundryDebtorsSundryCreditor:
                    case AbMenuMaster.AllLedgers:
                        // The alias p is mst_party here, the same as in the POS customer case,
                        // which uses it for a different table.
                        if (ids != "''")
                        {
                            query_add_on += " and p.id in (" + ids + ") ";
                        }
                        // Firm type, GST category and tax style are turned into names by the enum
                        // helpers. mst_party joins to itself as under_party, and the route name
                        // comes from mst_common through root_map_id. The WHERE clause also
                        // compares p.master_type with the enum's integer value, so each of the two
                        // menus only sees its own parties.
                        dsData = FABDataService.GetMisc(extData, new Query(" SELECT p.*, " + DataAccess.GetEnumCaseQuery(typeof(Integration.AbFirmType), "IFNULL(p.firm_type, 0)") + " as firm_type_name, " +
                                                                                            DataAccess.GetEnumCaseQuery(typeof(AbPartyGSTCategory), "IFNULL(p.gst_category, 0)") + " as gst_category_name, " +
                                                                                            DataAccess.GetEnumCaseQuery(typeof(ABTaxStyle), "IFNULL(p.tax_style, 0)") + " as tax_style_name, " +
                                                                                            " under_party.name as under_party_name, mst_territory.name as territory_name, billing_state.name as billing_state_name, billing_city.name as billing_city_name, shipping_state.name as shipping_state_name, shipping_city.name as shipping_city_name, mst_payment_terms.name as payment_term_name, mst_price_category.name as price_category_name, " +
                                                                                            " mst_sales_executive.name as sales_executive_name, mst_agent_broker.name as agent_name, mst_transporter.name as transporter_name, mst_party_category.name as party_category_name, under_ledger.name as under_ledger_name, mst_route.name as root_map_name " +
                                                                                            " FROM mst_party p " +
                                                                                            " LEFT OUTER JOIN mst_party under_party on under_party.id = p.under_party_id " +
                                                                                            " LEFT OUTER JOIN mst_territory on mst_territory.id = p.territory_id " +
                                                                                            " LEFT OUTER JOIN mst_state billing_state on billing_state.id = p.billing_state_id " +
                                                                                            " LEFT OUTER JOIN mst_city billing_city on billing_city.id = p.billing_city_id " +
                                                                                            " LEFT OUTER JOIN mst_state shipping_state on shipping_state.id = p.shipping_state_id " +
                                                                                            " LEFT OUTER JOIN mst_city shipping_city on shipping_city.id = p.shipping_city_id " +
                                                                                            " LEFT OUTER JOIN mst_common mst_route on mst_route.id = p.root_map_id " +
                                                                                            " LEFT OUTER JOIN mst_payment_terms on mst_payment_terms.id = p.payment_term_id " +
                                                                                            " LEFT OUTER JOIN mst_price_category on mst_price_category.id = p.price_category_id " +
                                                                                            " LEFT OUTER JOIN mst_sales_executive on mst_sales_executive.id = p.sales_executive_id " +
                                                                                            " LEFT OUTER JOIN mst_agent_broker on mst_agent_broker.id = p.agent_id " +
                                                                                            " LEFT OUTER JOIN mst_transporter on mst_transporter.id = p.transporter_id " +
                                                                                            " LEFT OUTER JOIN mst_party_category on mst_party_category.id = p.party_category_id " +
                                                                                            " LEFT OUTER JOIN mst_ledger under_ledger on under_ledger.id = p.under_ledger_id " +
                                                                                            " Where p.enterprise_id = '" + extData.enterprise_id + "' " +
                                                                                            " and p.company_id = '" + extData.company_id + "' " +
                                                                                            " and p.master_type = " + ((int)master_type) + query_add_on,

                                                                                            " SELECT p.*, " + DataAccess.GetEnumCaseQueryMDB(typeof(Integration.AbFirmType), "p.firm_type") + " as firm_type_name, " +
                                                                                            DataAccess.GetEnumCaseQueryMDB(typeof(AbPartyGSTCategory), "p.gst_category") + " as gst_category_name, " +
                                                                                            DataAccess.GetEnumCaseQueryMDB(typeof(ABTaxStyle), "p.tax_style") + " as tax_style_name, " +
                                                                                            " under_party.name as under_party_name, mst_territory.name as territory_name, billing_state.name as billing_state_name, billing_city.name as billing_city_name, shipping_state.name as shipping_state_name, shipping_city.name as shipping_city_name, mst_payment_terms.name as payment_term_name, mst_price_category.name as price_category_name, " +
                                                                                            " mst_sales_executive.name as sales_executive_name, mst_agent_broker.name as agent_name, mst_transporter.name as transporter_name, mst_party_category.name as party_category_name, under_ledger.name as under_ledger_name, mst_route.name as root_map_name " +
                                                                                            " FROM ((((((((((((((mst_party p " +
                                                                                            " LEFT OUTER JOIN mst_party under_party on under_party.id = p.under_party_id) " +
                                                                                            " LEFT OUTER JOIN mst_territory on mst_territory.id = p.territory_id) " +
                                                                                            " LEFT OUTER JOIN mst_state billing_state on billing_state.id = p.billing_state_id) " +
                                                                                            " LEFT OUTER JOIN mst_city billing_city on billing_city.id = p.billing_city_id) " +
                                                                                            " LEFT OUTER JOIN mst_state shipping_state on shipping_state.id = p.shipping_state_id) " +
                                                                                            " LEFT OUTER JOIN mst_city shipping_city on shipping_city.id = p.shipping_city_id) " +
                                                                                            " LEFT OUTER JOIN mst_payment_terms on mst_payment_terms.id = p.payment_term_id) " +
                                                                                            " LEFT OUTER JOIN mst_price_category on mst_price_category.id = p.price_category_id) " +
                                                                                            " LEFT OUTER JOIN mst_sales_executive on mst_sales_executive.id = p.sales_executive_id) " +
                                                                                            " LEFT OUTER JOIN mst_agent_broker on mst_agent_broker.id = p.agent_id) " +
                                                                                            " LEFT OUTER JOIN mst_transporter on mst_transporter.id = p.transporter_id) " +
                                                                                            " LEFT OUTER JOIN mst_party_category on mst_party_category.id = p.party_category_id) " +
                                                                                            " LEFT OUTER JOIN mst_ledger under_ledger on under_ledger.id = p.under_ledger_id) " +
                                                                                            " LEFT OUTER JOIN mst_common mst_route on mst_route.id = p.root_map_id) " +
                                                                                            " Where p.enterprise_id = '" + extData.enterprise_id + "' " +
                                                                                            " and p.company_id = '" + extData.company_id + "' " +
                                                                                            " and p.master_type = " + ((int)master_type) + query_add_on), DatabaseType.Online, out miscTable_1, true);
                        // Runs on the fetched set before the validity check below. It is given the
                        // tds_section_id column and tds_section_name as the column name, with
                        // empty strings for the other arguments.
                        FABDataService.UpdateTDSInfo(extData, dsData, "tds_section_id", "", "", "tds_section_name", "");
                        break;

                    // Employees with current and permanent state and city names, taken from two
                    // joins each to mst_state and mst_city. The query also adds skill set and bank
                    // names and five enum names, each wrapped in IFNULL the same way.
                    case AbMenuMaster.EmployeeMaster:
                        if (ids != "''")
                        {
                            // The filter uses emp.id, the alias that both From clauses give to
                            // mst_employee.
                            query_add_on += " and emp.id in (" + ids + ") ";
                        }
                        dsData = FABDataService.GetMisc(extData, new Query(" Select Emp.*, mst_cur_state.name as currect_state_name, mst_cur_city.name as currect_city_name, mst_per_state.name as permanent_state_name, mst_per_city.name as permanent_city_name, " +
                                                                                    " mst_skill_set.name as skill_set_name, mst_bank.name as bank_name, " + DataAccess.GetEnumCaseQuery(typeof(ABMaritalStatus), "IFNULL(emp.marital_status, 0)") + " as marital_status_name, " + DataAccess.GetEnumCaseQuery(typeof(AbGender), "IFNULL(emp.sex, 0)") + " as sex_name, " +
                                                                                    " " + DataAccess.GetEnumCaseQuery(typeof(ABBloodGroup), "IFNULL(emp.blood_group, 0)") + " as blood_group_name, " + DataAccess.GetEnumCaseQuery(typeof(AbCityType), "IFNULL(emp.city_type, 0)") + " as city_type_name, " + DataAccess.GetEnumCaseQuery(typeof(ABSalaryWages), "IFNULL(emp.salary_wages, 0)") + " as salary_wages_name " +
                                                                                    " From mst_employee emp " +
                                                                                    " left outer join mst_state mst_cur_state on mst_cur_state.id = emp.current_state_id " +
                                                                                    " left outer join mst_city mst_cur_city on mst_cur_city.id = emp.current_city_id " +
                                                                                    " left outer join mst_state mst_per_state on mst_per_state.id = emp.permanent_state_id " +
                                                                                    " left outer join mst_city mst_per_city on mst_per_city.id = emp.permanent_city_id " +
                                                                                    " left outer join mst_skill_set on mst_skill_set.id = emp.skill_set_id " +
                                                                                    " left outer join mst_bank on mst_bank.id = emp.bank_id " +
                                                                                    " Where emp.enterprise_id = '" + extData.enterprise_id + "' " +
                                                                                    " and emp.company_id = '" + extData.company_id + "' " + query_add_on,

                                                                                    " Select Emp.*, mst_cur_state.name as currect_state_name, mst_cur_city.name as currect_city_name, mst_per_state.name as permanent_state_name, mst_per_city.name as permanent_city_name, " +
                                                                                    " mst_skill_set.name as skill_set_name, mst_bank.name as bank_name, " + DataAccess.GetEnumCaseQueryMDB(typeof(ABMaritalStatus), "emp.marital_status") + " as marital_status_name, " + DataAccess.GetEnumCaseQueryMDB(typeof(AbGender), "emp.sex") + " as sex_name, " +
                                                                                    " " + DataAccess.GetEnumCaseQueryMDB(typeof(ABBloodGroup), "emp.blood_group") + " as blood_group_name, " + DataAccess.GetEnumCaseQueryMDB(typeof(AbCityType), "emp.city_type") + " as city_type_name, " + DataAccess.GetEnumCaseQueryMDB(typeof(ABSalaryWages), "emp.salary_wages") + " as salary_wages_name " +
                                                                                    " From ((((((mst_employee emp " +
                                                                                     " left outer join mst_state mst_cur_state on mst_cur_state.id = emp.current_state_id) " +
                                                                                     " left outer join mst_city mst_cur_city on mst_cur_city.id = emp.current_city_id) " +
                                                                                     " left outer join mst_state mst_per_state on mst_per_state.id = emp.permanent_state_id) " +
                                                                                     " left outer join mst_city mst_per_city on mst_per_city.id = emp.permanent_city_id) " +
                                                                                     " left outer join mst_skill_set on mst_skill_set.id = emp.skill_set_id) " +
                                                                                     " left outer join mst_bank on mst_bank.id = emp.bank_id) " +
                                                                                    " Where emp.enterprise_id = '" + extData.enterprise_id + "' " +
                                                                                    " and emp.company_id = '" + extData.company_id + "' " + query_add_on), DatabaseType.Online, out miscTable_1, true);
                        break;

                    // POS customers are stored with a master_type column too, and the query
                    // matches it against this menu's integer value, as for parties.
                    case AbMenuMaster.POSCustomer:
                        if (ids != "''")
                        {
                            // Same alias p as the party case, here for mst_pos_customer.
                            query_add_on += " and p.id in (" + ids + ") ";
                        }
                        // In the second text, val(p.gender & '') turns a null gender into 0.
                        // Concatenating Null with an empty string gives an empty string, and Val
                        // of that is 0, which matches the IFNULL(p.gender, 0) in the first text.
                        dsData = FABDataService.GetMisc(extData, new Query(" SELECT p.*, " + DataAccess.GetEnumCaseQuery(typeof(AbGender), "IFNULL(p.gender, 0)") + " as gender_name, mst_loyalty_card.name as loyalty_card_type_name, mst_state.name as state_name, mst_city.name as city_name " +
                                                                                    " FROM mst_pos_customer p " +
                                                                                    " LEFT OUTER JOIN mst_loyalty_card on mst_loyalty_card.id = p.loyalty_card_type_id " +
                                                                                    " LEFT OUTER JOIN mst_state on mst_state.id = p.state_id " +
                                                                                    " LEFT OUTER JOIN mst_city on mst_city.id = p.city_id " +
                                                                                    " Where p.enterprise_id = '" + extData.enterprise_id + "' " +
                                                                                    " and p.company_id = '" + extData.company_id + "' " +
                                                                                    " and p.master_type = " + ((int)master_type) + query_add_on,

                                                                                    " SELECT p.*, " + DataAccess.GetEnumCaseQueryMDB(typeof(AbGender), "val(p.gender & '')") + " as gender_name, mst_loyalty_card.name as loyalty_card_type_name, mst_state.name as state_name, mst_city.name as city_name " +
                                                                                    " FROM (((mst_pos_customer p " +
                                                                                    " LEFT OUTER JOIN mst_loyalty_card on mst_loyalty_card.id = p.loyalty_card_type_id) " +
                                                                                    " LEFT OUTER JOIN mst_state on mst_state.id = p.state_id) " +
                                                                                    " LEFT OUTER JOIN mst_city on mst_city.id = p.city_id) " +
                                                                                    " Where p.enterprise_id = '" + extData.enterprise_id + "' " +
                                                                                    " and p.company_id = '" + extData.company_id + "' " +
                                                                                    " and p.master_type = " + ((int)master_type) + query_add_on), DatabaseType.Online, out miscTable_1, true);
                        break;
                }
                // An empty or missing set is not treated as an error.
                if (AbValidateData.IsNotValidDataSet(dsData))
                {
                    // A fresh object is returned, so the caller gets OK with an empty message and
                    // no JsonDataTable.
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                // Only the first table of the set is converted and sent.
                aRetObj.JsonDataTable = ABConvert.DataTableToJSon(dsData.Tables[0]);

                // The success status is set by the shared helper on the object that now carries
                // the JSON.
                return AbGeneralFunction.ReturnOK(aRetObj);
            }
            catch (Exception e)
            {
                // Logged with no extended data. The exception message is also sent back to the
                // caller.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                // The message starts with the API name, followed by a newline and the exception
                // text.
                return new ABServiceRetObject(APIReturnCode.UnknowError, "API: GetBulkUpdateData" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Applies a list of bulk edits to one master type after three checks, in order: session,
        /// subscription and edit right. It then returns whatever the matching FABDataService
        /// routine returns, unchanged.
        /// </summary>
        public ABServiceRetObject MasterBulkUpdate(AbMenuMaster master_type, List<AbBulkUpdate> lstDetail)
        {
            // Only null is refused. An empty list still goes through the checks and is passed on.
            if (lstDetail == null)
            {
                // Concatenating null gives an empty string, so this message reads just "Invalid
                // Input: ".
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: " + lstDetail);
            }
            ABServiceRetObject aRetObj = new ABServiceRetObject(APIReturnCode.UnknowError, "Error");

            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(aRetObj, false);
                if (extData == null)
                {
                    return aRetObj;
                }
                if (FABDataService.IsSubscriptionExpired(extData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                // The permission result replaces the preset error object. Any code other than OK
                // goes back to the caller as it is, with no further work.
                aRetObj = FABConfigurationService.CheckForUserPermission(extData, master_type, AbDocumentRightBasedAction.Edit);
                if (aRetObj.ReturnCode != APIReturnCode.OK)
                {
                    return aRetObj;
                }
                // Each case returns at once, so nothing after the switch runs for a handled type.
                switch (master_type)
                {
                    case AbMenuMaster.ItemMaster:
                        return FABDataService.MasterBulkUpdate_Item(extData, master_type, lstDetail);

                    case AbMenuMaster.SubItemMaster:
                        return FABDataService.MasterBulkUpdate_SubItem(extData, master_type, lstDetail);

                    // Both party menus go to the same routine, which is also given master_type.
                    case AbMenuMaster.SundryDebtorsSundryCreditor:
                    case AbMenuMaster.AllLedgers:
                        return FABDataService.MasterBulkUpdate_Party(extData, master_type, lstDetail);

                    case AbMenuMaster.EmployeeMaster:
                        return FABDataService.MasterBulkUpdate_Employee(extData, master_type, lstDetail);

                    case AbMenuMaster.POSCustomer:
                        return FABDataService.MasterBulkUpdate_POSCustomer(extData, master_type, lstDetail);
                }
                // Reached by any master type without a bulk routine, Invalid included. The message
                // carries the enum name, so the caller can see which value was refused.
                return new ABServiceRetObject(APIReturnCode.UnknowError, "Invalid master_type: " + master_type.ToString());
            }
            catch (Exception e)
            {
                // Same logging and reply shape as GetBulkUpdateData, with this method's name as
                // the prefix.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknowError, "API: MasterBulkUpdate" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Gets a due date for payment_term_id and vdate. When no term is given, vdate itself comes
        /// back in IDValue; otherwise FABDataService.GetDueDate builds the reply.
        /// </summary>
        public ABServiceRetObject GetDueDate(string payment_term_id, string vdate)
        {
            // Only null is refused here. Both null checks run before any conversion or session
            // lookup.
            if (payment_term_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : payment_term_id");
            }
            if (vdate == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : vdate");
            }
            ABServiceRetObject aRetObj = new ABServiceRetObject(APIReturnCode.UnknowError, "Error");
            // A term id that converts to Guid.Empty counts as no term. vdate is echoed back
            // unchanged as OK, without looking up the session or subscription, and this happens
            // outside the try block.
            if (ABConvert.ToGuid(payment_term_id) == Guid.Empty)
            {
                aRetObj.IDValue = vdate;
                return AbGeneralFunction.ReturnOK(aRetObj);
            }
            try
            {
                // Only reached when a real term id was given, so a session is needed only for a
                // real lookup.
                APIExtendedData extData = APIExtendedData.GetExtendedData(aRetObj, false);
                if (extData == null)
                {
                    return aRetObj;
                }
                if (FABDataService.IsSubscriptionExpired(extData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }
                // The due date calculation and the reply object both come from
                // FABDataService.GetDueDate.
                return FABDataService.GetDueDate(extData, payment_term_id, vdate);
            }
            catch (Exception e)
            {
                // Logs and replies in the same shape as the other methods in this class.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknowError, "API: GetDueDate" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Reads GST adjustment balance rows through the stored GetGSTAdjustmentBalance query. The
        /// inputs are the month end for month and year, vid and vdate, and the default
        /// GstBalanceLedger. In multi-location companies the query also limits rows to the branches
        /// with the given GST number.
        /// </summary>
        public ABServiceRetObject GetGSTAdjustmentBalance(int month, int year, string vid, string vdate, string gstn_no)
        {
            // Both bounds are inclusive: months 1 to 12 pass, so 0 or 13 is refused.
            if (month < 1 || month > 12)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : month");
            }
            // Years 2000 to 3000 pass, so 1999 is refused and 3000 is accepted.
            if (year < 2000 || year > 3000)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : year");
            }
            // The null checks run in the order vid, gstn_no, vdate, so when several are null the
            // message names the first one. Empty strings pass all three.
            if (vid == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : vid");
            }
            if (gstn_no == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : gstn_no");
            }
            if (vdate == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : vdate");
            }
            ABServiceRetObject aRetObj = new ABServiceRetObject(APIReturnCode.UnknowError, "Error");
            // Filled by DataAccess.GetData through its out parameter. Any text other than
            // whitespace is treated as failure.
            string error = string.Empty;
            try
            {
                APIExtendedData extData = APIExtendedData.GetExtendedData(aRetObj, false);
                if (extData == null)
                {
                    return aRetObj;
                }

                // The month-end date of the requested period, passed below as the first Date
                // parameter.
                DateTime lastdateDate = ABConvert.ToMonthEndDate(year, month);
                // Stays empty unless the company setup marks it as multi-location, so
                // single-location companies get no branch filter.
                string locationQuery = "";
                if (ServerStatic.GetCompanyGeneralSetup(extData).is_multi_location)
                {
                    // gstn_no is escaped and quoted. The subquery keeps only rows whose branch_id
                    // is a location with that gst_no.
                    locationQuery = " And branch_id IN (Select id from mst_location where gst_no = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(gstn_no) + "')";
                }
                // The parameters go in this order: enterprise, company, month end, vid as a Guid
                // string, vdate, the id of the default GstBalanceLedger from the finance setup,
                // and the location text under ReplaceInQuery. vid goes through ToGuid and then
                // ToString, so it is always sent in Guid text form.
                DataSet dsData = DataAccess.GetData(extData, DatabaseType.Online, DataAccess.GetQuerySubType.GetGSTAdjustmentBalance, out error, new QueryParamML(ParamTypeML.Guid, extData.enterprise_id),
                                                                                                                                                    new QueryParamML(ParamTypeML.Guid, extData.company_id),
                                                                                                                                                    new QueryParamML(ParamTypeML.Date, lastdateDate),
                                                                                                                                                    new QueryParamML(ParamTypeML.String, ABConvert.ToGuid(vid).ToString()),
                                                                                                                                                    new QueryParamML(ParamTypeML.Date, vdate),
                                                                                                                                                    new QueryParamML(ParamTypeML.Guid, ServerStatic.GetCompanyFinanceSetup(extData).GetDefaultLedger(ABDefaultLedger.GstBalanceLedger).id),
                                                                                                                                                    new QueryParamML(ParamTypeML.ReplaceInQuery, locationQuery));
                // A failure reported through error is returned with that text before the data set
                // is examined.
                if (!string.IsNullOrWhiteSpace(error))
                {//Failure
                    return new ABServiceRetObject(APIReturnCode.UnknowError, error);
                }
                // No rows still counts as success.
                if (ABConvert.IsEmptyDataSet(dsData))
                {
                    // The message is set on aRetObj, and no JsonDataTable is set.
                    aRetObj.ReturnCode = APIReturnCode.OK;
                    aRetObj.Message = "Balance does not exist";
                    // Returned directly instead of through ReturnOK, so the OK code and message
                    // set just above reach the caller as they are.
                    return aRetObj;
                }

                // Only the first table is converted to JSON.
                aRetObj.JsonDataTable = ABConvert.DataTableToJSon(dsData.Tables[0]);

                return AbGeneralFunction.ReturnOK(aRetObj);
            }
            catch (Exception e)
            {
                // Same logging and reply shape as the other methods, with this method's name in
                // the message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknowError, "API: GetGSTAdjustmentBalance" + Environment.NewLine + e.Message.ToString());
            }
        }
    }
}
