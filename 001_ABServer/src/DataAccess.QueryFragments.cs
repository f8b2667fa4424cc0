/*
 * Builds reusable SQL text pieces that other DataAccess query code splices into full statements:
 * column lists, joins, CASE expressions, a chart-of-accounts union and comma-separated enum value
 * lists. Each piece comes in two dialects, MySQL and the Access database used in offline mode.
 * Most pieces are static strings fixed once when the class initializes. The helper methods take a
 * table alias and a column prefix so one column list can be reused under different aliases, and
 * those that check offlineparameters.isMDBDataModeforService() pick the Access or MySQL syntax on
 * every call. The static constructor fills the get and set sub-query dictionaries before other
 * code uses the class.
 */
using System;
using System.Collections.Generic;
using ABGeneral;
using MySql.Data.MySqlClient;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Data.SqlTypes;
using System.Diagnostics;

namespace ABServer
{
    partial class DataAccess
    {
        /// <summary>
        /// Bracketed Access database fragment pointing at enterprise.accdb under
        /// offlineparameters.MDBPath. It is built once during static initialization, so a later
        /// change to MDBPath is not reflected in this string.
        /// </summary>
        static string Ent_mdb_path = "[;database=" + offlineparameters.MDBPath + "\\enterprise.accdb;PWD=<password>]";

        /// <summary>
        /// SqlDateTime.MinValue is 1 January 1753, the earliest value a SQL Server datetime
        /// accepts. DateTime.MinValue (year 1) would fall outside that range, so this serves as the
        /// lowest date to use.
        /// </summary>
        public static DateTime DBMinimumDate = SqlDateTime.MinValue.Value;

        /// <summary>
        /// Static field initializers run before the static constructor body, so this dictionary and
        /// the set dictionary below already exist, empty, when PopulateAllGetSubQueries and
        /// PopulateAllSetSubQueries fill them.
        /// </summary>
        static Dictionary<GetQuerySubType, Query> m_ListGetSubQuery = new Dictionary<GetQuerySubType, Query>();
        internal static Dictionary<SetQuerySubType, Query> m_ListSetSubQuery = new Dictionary<SetQuerySubType, Query>();

        /// <summary>
        /// Joins the integer values of five ledger enum members with ", " into text shaped like "a,
        /// b, c, d, e", meant to sit inside an SQL IN (...) list. It has no leading or trailing
        /// comma, so the caller supplies the parentheses.
        /// </summary>
        internal static string extra_party_payable_gl_types =
                (int)ABDefaultLedger.SupplierPayableAmount + ", " +
                (int)ABDefaultLedger.MaterialPayableAmount + ", " +
                (int)ABDefaultLedger.AdvanceAmount + ", " +
                (int)ABDefaultLedger.ExciseDutyPayableAmount + ", " +
                (int)ABDefaultLedger.ExportAdvanceAmount;

        /// <summary>
        /// Same shape as the payable list: five receivable-side ledger enum values as
        /// comma-separated integers for an IN clause.
        /// </summary>
        internal static string extra_party_receivable_gl_types =
            (int)ABDefaultLedger.CustomerReceivableAmount + ", " +
            (int)ABDefaultLedger.DepositAmount + ", " +
            (int)ABDefaultLedger.StockAmount + ", " +
            (int)ABDefaultLedger.ExportReceivableAmount + ", " +
            (int)ABDefaultLedger.OperatorReceivableAmount;

        /// <summary>
        /// Neither part ends in a comma, so the ", " joiner yields one valid list of all ten
        /// values.
        /// </summary>
        internal static string extra_party_gl_types = extra_party_payable_gl_types + ", " + extra_party_receivable_gl_types;

        //Additional details Misc Charges, Other Adjustments
        internal static string detail_misc = " det.misc1_rate as det_misc1_rate, det.misc1_value as det_misc1_value, det.misc2_rate as det_misc2_rate, det.misc2_value as det_misc2_value, det.misc3_rate as det_misc3_rate, det.misc3_value as det_misc3_value, det.doc_misc1_value, det.doc_misc2_value, det.doc_misc3_value ";

        /// <summary>
        /// MySQL employee column list. It reads the aliases Emp, posting, designation, department,
        /// category, mst_branch, mst_state, mst_employee_shift and mst_bank, which are exactly the
        /// tables EmpJoining joins. EmpJoining picks the single most recent posting per employee by
        /// ordering on effective_from descending with limit 1, so all posting-based columns
        /// describe the current posting. Because every join is a left outer join, an employee with
        /// no posting still appears, with those columns NULL.
        /// </summary>
        static string EmpColumns = " Emp.code as employee_code, Emp.Name as employee_name, Emp.ID as employee_id, Emp.esi_no, emp.pf_no, emp.bank_ac_no, emp.swift_code, emp.bank_banrch, mst_bank.name as bank_name, Emp.joining_date, Emp.left_date, Emp.confirmation_date, Emp.salary_wages, mst_branch.name as branch_name, posting.branch_id, department.Name as department_name, posting.department_id,  designation.Name as designation_name, posting.designation_id, category.Name as category_name, posting.category_id, mst_employee_shift.in_time as shift_in_time, mst_employee_shift.out_time as shift_out_time, mst_state.code as state_code, mst_state.code_no as state_code_no, mst_state.id as state_id,  Emp.dob, Emp.prof_tax_applicable, Emp.lwf_applicable, Emp.overtime_applicable, Emp.pf_applicable, Emp.esi_applicable, Emp.card_no, Emp.sex, Emp.udf1 as emp_udf1, Emp.udf2 as emp_udf2, Emp.udf3 as emp_udf3, Emp.udf4 as emp_udf4, Emp.udf5 as emp_udf5 ";
        /// <summary>
        /// Access version of the employee columns. It takes all columns from the posting view via
        /// posting.* and fetches bank name and state code number through correlated subqueries
        /// instead of joins. It only pairs with EmpJoiningMDB, which supplies the posting alias.
        /// </summary>
        static string EmpColumnsMDB = " posting.*, emp.left_date, emp.card_no, Emp.dob, Emp.sex, emp.swift_code, emp.bank_banrch, (select name from mst_bank where id = emp.bank_id) as bank_name, (select code_no from mst_state where id = posting.state_id) as state_code_no, emp.udf1 as emp_udf1, emp.udf2 as emp_udf2, emp.udf3 as emp_udf3, emp.udf4 as emp_udf4, emp.udf5 as emp_udf5, Emp.overtime_applicable ";

        //Inner joins are slower than left joins in Ms Access
        static string EmpJoining = " left outer join mst_employee_posting posting ON posting.ID = (Select id From mst_employee_posting Where emp_id = emp.ID Order By effective_from Desc limit 1)  left outer join mst_employee_designation designation on designation.id = posting.designation_id  left outer join mst_employee_department department on department.id = posting.department_id  left outer join mst_employee_category category on category.id = posting.category_id  left outer join mst_location mst_branch on mst_branch.id = posting.branch_id  left outer join mst_state on mst_state.id = mst_branch.state_id  left outer join mst_employee_shift on mst_employee_shift.id = posting.shift_id  left outer join mst_bank on mst_bank.id = emp.bank_id ";

        static string COAView = " (SELECT g.id AS id, g.parent_id AS parent_id,  CAST(CONCAT(REPEAT('" + "    " + "', LENGTH(g.code_prefix)), g.name) AS CHAR(255) CHARSET UTF8) AS name,  g.code AS code, g.master_type AS master_type, g.enterprise_id AS enterprise_id, g.company_id AS company_id, g.main_parent_code AS main_parent_code,  0 AS is_subledger, 0 AS is_ar_ap, 0 AS ZoomType  FROM mst_ledger_group g  WHERE g.company_id in (@company_ids))     UNION ALL    (SELECT l.id AS id, l.under_ledger_group_id AS parent_id,  CAST(CONCAT(REPEAT('" + "  " + "', LENGTH(l.code_prefix)), l.name) AS CHAR(255) CHARSET UTF8) AS name,  l.code AS code, l.master_type AS master_type, l.enterprise_id AS enterprise_id, l.company_id AS company_id, l.main_parent_code AS main_parent_code,  l.is_subledger AS is_subledger,   (CASE WHEN p1.nature_type IN (" + (int)ABNatureType.Liability + " , " + (int)ABNatureType.Asset + ") THEN 1 ELSE 0 END) AS is_ar_ap,  (CASE WHEN p1.nature_type = " + (int)ABNatureType.Liability + " THEN " + (int)ABTransactionType.SupplierOpeningBalance + " WHEN p1.nature_type = " + (int)ABNatureType.Asset + " THEN " + (int)ABTransactionType.CustomerOpeningBalance + " WHEN l.cash_bank_type <> " + (int)ABCashBankType.None + " THEN " + (int)ABTransactionType.CashBankOpeningBalance + " " +
                                 " WHEN EXISTS(SELECT mst_ledger.id FROM mst_ledger WHERE mst_ledger.under_ledger_id IS NOT NULL AND mst_ledger.under_ledger_id = l.id) THEN " + (int)ABTransactionType.MjvOpeningBalance + "  ELSE " + (int)ABTransactionType.SjvOpeningBalance + " END) AS ZoomType  FROM mst_ledger l  LEFT JOIN mst_ledger_group p1 ON p1.id = l.under_ledger_group_id  WHERE l.company_id in (@company_ids))   ORDER BY code ";

        /// <summary>
        /// Same union as COAView, plus p2_parent_id through p6_parent_id. In both halves these
        /// resolve to the ancestor two through six levels up. A group's p2 is its parent, so
        /// p2.parent_id is the grandparent. A ledger's p1 is its parent group, so p2.id is the
        /// grandparent. Missing levels are NULL because every ancestor join is a left join. For
        /// ledgers, ZoomType's CASE takes the first match: a Liability parent gives
        /// SupplierOpeningBalance and an Asset parent gives CustomerOpeningBalance, ahead of the
        /// cash/bank and sub-ledger checks.
        /// </summary>
        static string COAViewForOpeningBS = " (SELECT g.id AS id, g.parent_id AS parent_id, p2.parent_id AS p2_parent_id, p3.parent_id AS p3_parent_id, p4.parent_id AS p4_parent_id, p5.parent_id AS p5_parent_id, p6.parent_id AS p6_parent_id,  CAST(CONCAT(REPEAT('" + "    " + "', LENGTH(g.code_prefix)), g.name) AS CHAR(255) CHARSET UTF8) AS name,  g.code AS code, g.master_type AS master_type, g.enterprise_id AS enterprise_id, g.company_id AS company_id, g.main_parent_code AS main_parent_code,  0 AS is_subledger, 0 AS is_ar_ap, 0 AS ZoomType  FROM mst_ledger_group g  LEFT JOIN mst_ledger_group p2 ON p2.id = g.parent_id  LEFT JOIN mst_ledger_group p3 ON p3.id = p2.parent_id  LEFT JOIN mst_ledger_group p4 ON p4.id = p3.parent_id  LEFT JOIN mst_ledger_group p5 ON p5.id = p4.parent_id  LEFT JOIN mst_ledger_group p6 ON p6.id = p5.parent_id  WHERE g.company_id in (@company_ids))     UNION ALL    (SELECT l.id AS id, l.under_ledger_group_id AS parent_id, p2.id AS p2_parent_id, p3.id AS p3_parent_id, p4.id AS p4_parent_id, p5.id AS p5_parent_id, p6.id AS p6_parent_id,  CAST(CONCAT(REPEAT('" + "  " + "', LENGTH(l.code_prefix)), l.name) AS CHAR(255) CHARSET UTF8) AS name,  l.code AS code, l.master_type AS master_type, l.enterprise_id AS enterprise_id, l.company_id AS company_id, l.main_parent_code AS main_parent_code,  l.is_subledger AS is_subledger,   (CASE WHEN p1.nature_type IN (" + (int)ABNatureType.Liability + " , " + (int)ABNatureType.Asset + ") THEN 1 ELSE 0 END) AS is_ar_ap,  (CASE WHEN p1.nature_type = " + (int)ABNatureType.Liability + " THEN " + (int)ABTransactionType.SupplierOpeningBalance + " WHEN p1.nature_type = " + (int)ABNatureType.Asset + " THEN " + (int)ABTransactionType.CustomerOpeningBalance + " WHEN l.cash_bank_type <> " + (int)ABCashBankType.None + " THEN " + (int)ABTransactionType.CashBankOpeningBalance + " " +
                                 " WHEN EXISTS(SELECT mst_ledger.id FROM mst_ledger WHERE mst_ledger.under_ledger_id IS NOT NULL AND mst_ledger.under_ledger_id = l.id) THEN " + (int)ABTransactionType.MjvOpeningBalance + "  ELSE " + (int)ABTransactionType.SjvOpeningBalance + " END) AS ZoomType  FROM mst_ledger l  LEFT JOIN mst_ledger_group p1 ON p1.id = l.under_ledger_group_id  LEFT JOIN mst_ledger_group p2 ON p2.id = p1.parent_id  LEFT JOIN mst_ledger_group p3 ON p3.id = p2.parent_id  LEFT JOIN mst_ledger_group p4 ON p4.id = p3.parent_id  LEFT JOIN mst_ledger_group p5 ON p5.id = p4.parent_id  LEFT JOIN mst_ledger_group p6 ON p6.id = p5.parent_id  WHERE l.company_id in (@company_ids))   ORDER BY code ";
        /// <summary>
        /// Set to 60000 at class load. It is static but not readonly, so any DataAccess code can
        /// reassign it at runtime.
        /// </summary>
        static int max_records = 60000;

        /// <summary>
        /// Access counterpart of EmpJoining. It joins a posting view by emp_id instead of selecting
        /// the latest posting with a subquery. It ends with a closing parenthesis, so the query it
        /// is spliced into must supply the matching opening one.
        /// </summary>
        static string EmpJoiningMDB = " left outer join mst_employee_posting_view posting on posting.emp_id = Emp.id) ";

        /// <summary>
        /// Six ABSupportStatus values joined with "," and no spaces, with no trailing comma, ready
        /// to drop into an IN (...) clause.
        /// </summary>
        static string open_support_ticket = ((int)ABSupportStatus.Request).ToString() + ","
                + ((int)ABSupportStatus.ResponseSent).ToString() + "," + ((int)ABSupportStatus.UnderObservation).ToString() + ","
                + ((int)ABSupportStatus.ReOpen).ToString() + "," + ((int)ABSupportStatus.ClosedwithBD).ToString() + ","
                + ((int)ABSupportStatus.ClosedwithoutBD).ToString();

        /// <summary>
        /// Runs once, after every static field initializer above and before the class is first
        /// used. If either populate call throws, the runtime raises TypeInitializationException and
        /// every later use of DataAccess in that process fails the same way.
        /// </summary>
        static DataAccess()
        {
            PopulateAllGetSubQueries();
            PopulateAllSetSubQueries();
        }

        /// <summary>
        /// Returns an " And (...)" clause, so it must follow an existing WHERE condition. Rows
        /// whose sub_type is OpeningClosingRegular or ClosingPL are kept only when their vdate is
        /// on or before from_date_param. ifnull maps a NULL sub_type to 0 because NOT IN against
        /// NULL yields NULL, which would silently drop ordinary vouchers. from_date_param is
        /// inserted verbatim, so pass a parameter name or an already quoted literal. With alias "t"
        /// the clause reads t.sub_type and t.vdate.
        /// </summary>
        private static string GetClosingVoucherCase(string from_date_param, string TransactionMasterTableAlias = "tm")
        {
            return " And (ifnull(" + TransactionMasterTableAlias + ".sub_type, 0) Not In (" + (int)TransactionSubType.OpeningClosingRegular + ", " + (int)TransactionSubType.ClosingPL + ") OR " + TransactionMasterTableAlias + ".vdate <= " + from_date_param + ")";
        }

        /// <summary>
        /// Access form of GetClosingVoucherCase. Concatenating sub_type with '' turns NULL into an
        /// empty string, and val('') returns 0, which plays the role ifnull plays in MySQL.
        /// </summary>
        private static string GetClosingVoucherCaseMDB(string from_date_param, string TransactionMasterTableAlias = "tm")
        {
            return " And (val(" + TransactionMasterTableAlias + ".sub_type & '') Not In (" + (int)TransactionSubType.OpeningClosingRegular + ", " + (int)TransactionSubType.ClosingPL + ") OR " + TransactionMasterTableAlias + ".vdate <= " + from_date_param + ")";
        }

        /// <summary>
        /// Appends "_" to the prefix, so the defaults produce location_name, location_id and so on.
        /// For example, alias "b" with prefix "branch" gives "b.name as branch_name, b.id as
        /// branch_id, ...". The url column is always an empty literal.
        /// </summary>
        private static string GetLocationFields(string TableAlias = "mst_location_view", string prefix = "location")
        {
            prefix = prefix + "_";

            //mst_location_view.party is party_name
            string str = TableAlias + ".name as " + prefix + "name, " + TableAlias + ".id as " + prefix + "id, " + TableAlias + ".code as " + prefix + "code, " + TableAlias + ".address as " + prefix + "address, " + TableAlias + ".country_name as " + prefix + "country, " + TableAlias + ".state_name as " + prefix + "state, " + TableAlias + ".city_name as " + prefix + "city, " + TableAlias + ".pin as " + prefix + "pin, " + TableAlias + ".phone as " + prefix + "phone, " + TableAlias + ".email as " + prefix + "email, " + TableAlias + ".gst_no as " + prefix + "gst_no,  '' as " + prefix + "url, " + TableAlias + ".state_code as " + prefix + "state_code, ";

            // Checked on each call, so the output follows the data mode current at the moment the
            // query is built.
            if (ABGeneral.offlineparameters.isMDBDataModeforService())
            {
                // In Access mode the two license columns become empty literals, so callers see the
                // same column names in both modes.
                str = str + " '' as " + prefix + "other_license_1, ";
                str = str + " '' as " + prefix + "other_license_2, ";
            }
            else
            {
                str = str + TableAlias + ".other_license_1 as " + prefix + "other_license_1, ";
                str = str + TableAlias + ".other_license_2 as " + prefix + "other_license_2, ";
            }

            // The last column has no trailing comma, so a caller that adds more columns after this
            // fragment must insert its own comma.
            str = str + TableAlias + ".party_name as " + prefix + "party ";

            // Padding with newlines and spaces keeps the fragment from fusing with neighbouring
            // SQL tokens when concatenated.
            return Environment.NewLine + " " + str + " " + Environment.NewLine;
        }

        /// <summary>
        /// Same alias and prefix pattern as GetLocationFields, over an item view. The salt value is
        /// read from mst_item by the view row's id through a correlated subquery. It is always
        /// named plain "salt" whatever prefix is passed, unlike every other column here.
        /// </summary>
        private static string GetItemFields(string TableAlias = "mst_item_view", string prefix = "item")
        {
            prefix = prefix + "_";
            string str = TableAlias + ".name as " + prefix + "name, " + TableAlias + ".code as " + prefix + "code, "
                        + TableAlias + ".group_name as " + prefix + "group_name, "
                        + TableAlias + ".category_name as " + prefix + "category, "
                        + " (select salt from mst_item where id = " + TableAlias + ".id) as salt, "
                        + TableAlias + ".udf1 as " + prefix + "udf1, "
                        + TableAlias + ".udf2 as " + prefix + "udf2, "
                        + TableAlias + ".udf3 as " + prefix + "udf3, "
                        + TableAlias + ".udf4 as " + prefix + "udf4, "
                        + TableAlias + ".udf5 as " + prefix + "udf5, "
                        + TableAlias + ".type as " + prefix + "type ";

            return Environment.NewLine + " " + str + " " + Environment.NewLine;
        }

        /// <summary>
        /// Ten warehouse columns, all prefixed (default warehouse_), ending with party and no
        /// trailing comma.
        /// </summary>
        private static string GetWarehouseFields(string TableAlias = "mst_warehouse_view", string prefix = "warehouse")
        {
            prefix = prefix + "_";
            string str = TableAlias + ".name as " + prefix + "name, " + TableAlias + ".code as " + prefix + "code, "
                        + TableAlias + ".address as " + prefix + "address, " + TableAlias + ".country_name as " + prefix + "country, "
                        + TableAlias + ".state_name as " + prefix + "state, " + TableAlias + ".city_name as " + prefix + "city, "
                        + TableAlias + ".pin as " + prefix + "pin, " + TableAlias + ".phone as " + prefix + "phone, "
                        + TableAlias + ".email as " + prefix + "email, " + TableAlias + ".party_name as " + prefix + "party ";

            return Environment.NewLine + " " + str + " " + Environment.NewLine;
        }

        /// <summary>
        /// Seven user columns prefixed with prefix + "_", ending with name and no trailing comma.
        /// </summary>
        private static string GetUserFields(string TableAlias = "mst_user_view", string prefix = "user")
        {
            prefix = prefix + "_";
            string str = TableAlias + ".phone_no as " + prefix + "phone_no, "
                        + TableAlias + ".city as " + prefix + "city, "
                        + TableAlias + ".state as " + prefix + "state, "
                        + TableAlias + ".country as " + prefix + "country, "
                        + TableAlias + ".address as " + prefix + "address, "
                        + TableAlias + ".email as " + prefix + "email, "
                        + TableAlias + ".name as " + prefix + "name ";

            return Environment.NewLine + " " + str + " " + Environment.NewLine;
        }

        /// <summary>
        /// Unlike the other field helpers, this one does not append "_": the default prefix already
        /// includes it. A caller passing "buyer" would therefore get buyername, not buyer_name. The
        /// four state columns use fixed names and the aliases mst_shipping_state and
        /// mst_billing_state, which the calling query must join.
        /// </summary>
        private static string GetPartyFields(string TableAlias = "mst_party", string prefix = "party_")
        {
            string str = TableAlias + ".name as " + prefix + "name, " + TableAlias + ".code as " + prefix + "code, "
                                + TableAlias + ".print_name as " + prefix + "print_name, " + TableAlias + ".contact_person as " + prefix + "contact_person, "
                                + TableAlias + ".billing_phone as " + prefix + "billing_phone, " + TableAlias + ".billing_email as " + prefix + "billing_email, "
                                + TableAlias + ".gst as " + prefix + "gst, " + TableAlias + ".cin as " + prefix + "cin, " + TableAlias + ".pan as " + prefix + "pan, "
                                + TableAlias + ".shipping_email as " + prefix + "shipping_email, "
                                + TableAlias + ".shipping_phone as " + prefix + "shipping_phone, " + TableAlias + ".credit_limit as " + prefix + "credit_limit, "
                                + TableAlias + ".bank_name as " + prefix + "bank_name, " + TableAlias + ".bank_branch as " + prefix + "bank_branch, "
                                + TableAlias + ".bank_account_no as " + prefix + "bank_account_no, " + TableAlias + ".bank_rtgs_no as " + prefix + "bank_rtgs_no, "
                                + TableAlias + ".website as " + prefix + "website, " + TableAlias + ".facebook as " + prefix + "facebook, "
                                + TableAlias + ".skype as " + prefix + "skype, " + TableAlias + ".twitter as " + prefix + "twitter, "
                                + TableAlias + ".linkedin as " + prefix + "linkedin, " + TableAlias + ".udf1 as " + prefix + "udf1, "
                                + TableAlias + ".udf2 as " + prefix + "udf2, " + TableAlias + ".udf3 as " + prefix + "udf3, "
                                + TableAlias + ".udf4 as " + prefix + "udf4, " + TableAlias + ".udf5 as " + prefix + "udf5, "
                                + TableAlias + ".billing_address as " + prefix + "billing_address, "
                                + TableAlias + ".billing_pin as " + prefix + "billing_pin, "

                                + " mst_shipping_state.code AS shipping_state_code, "
                                + " mst_billing_state.code AS billing_state_code, "
                                + " mst_shipping_state.name AS shipping_state_name, "
                                + " mst_billing_state.name AS billing_state_name ";

            return Environment.NewLine + " " + str + " " + Environment.NewLine;
        }

        /// <summary>
        /// No newline padding and no trailing comma. batch_no and manufacturer_name keep their own
        /// names, while the other seven columns are renamed with a batch_ prefix so they cannot
        /// clash with same-named item or detail columns.
        /// </summary>
        internal static string GetBatchColumns(string batch_table_alias)
        {
            return " " + batch_table_alias + ".batch_no, "
                        + " " + batch_table_alias + ".manufacturer_name, "
                        + " " + batch_table_alias + ".manufacturing_date as batch_mfg_date, "
                        + " " + batch_table_alias + ".expiry_date as batch_exp_date, "
                        + " " + batch_table_alias + ".qty as batch_qty, "
                        + " " + batch_table_alias + ".pack_qty as batch_pack_qty, "
                        + " " + batch_table_alias + ".sales_rate as batch_sales_rate, "
                        + " " + batch_table_alias + ".barcode as batch_barcode, "
                        + " " + batch_table_alias + ".mrp as batch_mrp ";
        }

        /// <summary>
        /// Item display columns. Most are read straight from the item alias. group_name and
        /// stock_unit_decimal_digit need the caller to join mst_item_group and mst_item_unit under
        /// exactly those aliases. HSN code and five master attribute names come from correlated
        /// subqueries by id. The fragment ends with item_balance and no trailing comma.
        /// </summary>
        internal static string GetItemInfoForDisplay(string HeaderTableAlias, string ItemTableAlias = "mst_item")
        {
            string column_listing = " " + ItemTableAlias + ".name as item_name, "
                                    + " " + ItemTableAlias + ".code as item_code, "
                                    + " " + ItemTableAlias + ".serial_tracking, "
                                    + " " + ItemTableAlias + ".print_barcode, "
                                    + " " + ItemTableAlias + ".input_dimension, "
                                    + " " + ItemTableAlias + ".batch_wise_inventory, "
                                    + " " + ItemTableAlias + ".batch_wise_rate, "
                                    + " " + ItemTableAlias + ".Separate_pack_unit as pack_unit_applicable, "
                                    + " " + ItemTableAlias + ".sub_item_applicable, "
                                    + " " + ItemTableAlias + ".garment_item_type, "
                                    + " " + ItemTableAlias + ".ask_udf_in_document, "
                                    + " " + ItemTableAlias + ".stock_vs_pack, "
                                    + " " + ItemTableAlias + ".pack_vs_gpack, "
                                    + " " + ItemTableAlias + ".rate_per, "
                                    + " " + ItemTableAlias + ".rate_per_purchase, "
                                    + " " + ItemTableAlias + ".group_id, "
                                    + " " + ItemTableAlias + ".minimum_level, "
                                    + " " + ItemTableAlias + ".item_mode, "
                                    + " " + ItemTableAlias + ".barcode as item_barcode, "
                                    + " mst_item_group.name as group_name, "
                                    + " mst_item_unit.decimal_digit as stock_unit_decimal_digit, "
                                    + " (select name from mst_gst_classification where id = " + ItemTableAlias + ".gst_classification_id) as hsn_code, "
                                    + " (select name from mst_item_master_attributes where id = " + ItemTableAlias + ".attribute1_id) as item_master_attribute1, "
                                    + " (select name from mst_item_master_attributes where id = " + ItemTableAlias + ".attribute2_id) as item_master_attribute2, "
                                    + " (select name from mst_item_master_attributes where id = " + ItemTableAlias + ".attribute3_id) as item_master_attribute3, "
                                    + " (select name from mst_item_master_attributes where id = " + ItemTableAlias + ".attribute4_id) as item_master_attribute4, "
                                    + " (select name from mst_item_master_attributes where id = " + ItemTableAlias + ".attribute5_id) as item_master_attribute5, ";

            // Each cess column takes the mst_gst_tax row with the latest effective_from for the
            // item's GST classification. Access has no LIMIT, so TOP 1 is used. Access TOP returns
            // every tied row, so mst_gst_tax.id is added to the ordering to keep the subquery to
            // one value.
            if (ABGeneral.offlineparameters.isMDBDataModeforService())
            {
                column_listing = column_listing + " (select top 1 mst_gst_tax.cess_calculation from mst_gst_tax left outer join mst_gst_classification on mst_gst_classification.id = mst_gst_tax.master_id where mst_gst_classification.id = " + ItemTableAlias + ".gst_classification_id order by mst_gst_tax.effective_from desc, mst_gst_tax.id) as cess_calculation, ";
                column_listing = column_listing + " (select top 1 mst_gst_tax.state_cess_calculation from mst_gst_tax left outer join mst_gst_classification on mst_gst_classification.id = mst_gst_tax.master_id where mst_gst_classification.id = " + ItemTableAlias + ".gst_classification_id order by mst_gst_tax.effective_from desc, mst_gst_tax.id) as state_cess_calculation, ";
                column_listing = column_listing + " (select top 1 mst_gst_tax.state_cess_rate from mst_gst_tax left outer join mst_gst_classification on mst_gst_classification.id = mst_gst_tax.master_id where mst_gst_classification.id = " + ItemTableAlias + ".gst_classification_id order by mst_gst_tax.effective_from desc, mst_gst_tax.id) as state_cess_rate, ";
                column_listing = column_listing + " (select top 1 mst_gst_tax.state_cess_on from mst_gst_tax left outer join mst_gst_classification on mst_gst_classification.id = mst_gst_tax.master_id where mst_gst_classification.id = " + ItemTableAlias + ".gst_classification_id order by mst_gst_tax.effective_from desc, mst_gst_tax.id) as state_cess_on, ";
            }
            else
            {
                column_listing = column_listing + " (select mst_gst_tax.cess_calculation from mst_gst_tax left outer join mst_gst_classification on mst_gst_classification.id = mst_gst_tax.master_id where mst_gst_classification.id = " + ItemTableAlias + ".gst_classification_id order by mst_gst_tax.effective_from desc limit 1) as cess_calculation, ";
                column_listing = column_listing + " (select mst_gst_tax.state_cess_calculation from mst_gst_tax left outer join mst_gst_classification on mst_gst_classification.id = mst_gst_tax.master_id where mst_gst_classification.id = " + ItemTableAlias + ".gst_classification_id order by mst_gst_tax.effective_from desc limit 1) as state_cess_calculation, ";
                column_listing = column_listing + " (select mst_gst_tax.state_cess_rate from mst_gst_tax left outer join mst_gst_classification on mst_gst_classification.id = mst_gst_tax.master_id where mst_gst_classification.id = " + ItemTableAlias + ".gst_classification_id order by mst_gst_tax.effective_from desc limit 1) as state_cess_rate, ";
                column_listing = column_listing + " (select mst_gst_tax.state_cess_on from mst_gst_tax left outer join mst_gst_classification on mst_gst_classification.id = mst_gst_tax.master_id where mst_gst_classification.id = " + ItemTableAlias + ".gst_classification_id order by mst_gst_tax.effective_from desc limit 1) as state_cess_on, ";
            }

            // Picks the GetItemBalance arguments by exact, case-sensitive alias match. "bom"
            // passes empty branch and warehouse and now() as the date. tr_order, tr_estimate and
            // tr_requisition pass branch_id and an empty warehouse. tr_bom_production uses
            // rm_warehouse_id as the warehouse. Any other non-empty alias such as "h" gives
            // GetItemBalance(h.enterprise_id, h.company_id, mst_item.id, h.branch_id,
            // h.warehouse_id, h.id, h.vdate). An empty alias gives a constant 0.
            if (HeaderTableAlias == "bom")
                column_listing = column_listing + " GetItemBalance(" + HeaderTableAlias + ".enterprise_id, " + HeaderTableAlias + ".company_id, " + ItemTableAlias + ".id, '', '', " + HeaderTableAlias + ".id, now()) as item_balance ";
            else if (HeaderTableAlias == "tr_order" || HeaderTableAlias == "tr_estimate" || HeaderTableAlias == "tr_requisition")
                column_listing = column_listing + " GetItemBalance(" + HeaderTableAlias + ".enterprise_id, " + HeaderTableAlias + ".company_id, " + ItemTableAlias + ".id, " + HeaderTableAlias + ".branch_id, '', " + HeaderTableAlias + ".id, " + HeaderTableAlias + ".vdate) as item_balance ";
            else if (HeaderTableAlias == "tr_bom_production")
                column_listing = column_listing + " GetItemBalance(" + HeaderTableAlias + ".enterprise_id, " + HeaderTableAlias + ".company_id, " + ItemTableAlias + ".id, " + HeaderTableAlias + ".branch_id, " + HeaderTableAlias + ".rm_warehouse_id, " + HeaderTableAlias + ".id, " + HeaderTableAlias + ".vdate) as item_balance ";
            else if (HeaderTableAlias != "")
                column_listing = column_listing + " GetItemBalance(" + HeaderTableAlias + ".enterprise_id, " + HeaderTableAlias + ".company_id, " + ItemTableAlias + ".id, " + HeaderTableAlias + ".branch_id, " + HeaderTableAlias + ".warehouse_id, " + HeaderTableAlias + ".id, " + HeaderTableAlias + ".vdate) as item_balance ";
            else
                column_listing += " 0 as item_balance ";

            return column_listing;
        }

        /// <summary>
        /// Reduced form of GetItemInfoForDisplay: item name, unit decimal digits and a balance.
        /// Only "bom" gets a real GetItemBalance call; every other alias, including those that get
        /// a balance in GetItemInfoForDisplay, gets 0.
        /// </summary>
        internal static string GetItemInfoForDisplayNew(string HeaderTableAlias, string ItemTableAlias = "mst_item")
        {
            string column_listing = " " + ItemTableAlias + ".name as item_name, "
                                    + " mst_item_unit.decimal_digit as stock_unit_decimal_digit, ";

            if (HeaderTableAlias == "bom")
                column_listing = column_listing + " GetItemBalance(" + HeaderTableAlias + ".enterprise_id, " + HeaderTableAlias + ".company_id, " + ItemTableAlias + ".id, '', '', " + HeaderTableAlias + ".id, now()) as item_balance ";
            else
                column_listing += " 0 as item_balance ";

            return column_listing;
        }

        /// <summary>
        /// Builds a CASE that maps each enum value to its name as text. For an enum {Draft = 0,
        /// Final = 1} and field "t.status", the result is " (Case t.status when 0 then 'Draft'
        /// when 1 then 'Final'  else '' end) ". The foreach casts each value to int, so an enum
        /// with a different underlying type throws InvalidCastException. Enum names cannot contain
        /// quotes, so the literals need no escaping. Unknown values fall to the else branch and
        /// become ''.
        /// </summary>
        internal static string GetEnumCaseQuery(Type enum_type, string field_name)
        {
            string retstr = " (Case " + field_name;

            foreach (int enum_int in Enum.GetValues(enum_type))
            {
                // For AbDocumentStatusPrint only, value 0 maps to an empty string instead of its
                // name.
                if (enum_type == typeof(AbDocumentStatusPrint) && enum_int == 0)
                    retstr = retstr + " when " + enum_int + " then '' ";
                else
                    retstr = retstr + " when " + enum_int + " then '" + Enum.GetName(enum_type, enum_int) + "' ";
            }

            retstr += " else '' end) ";

            return retstr;
        }

        /// <summary>
        /// Access form using Switch(condition, value, ...) pairs. For the example enum this gives "
        /// Switch(t.status = 0, 'Draft',t.status = 1, 'Final')". Switch returns Null, not '', when
        /// no condition matches, and the AbDocumentStatusPrint zero rule is not applied here.
        /// </summary>
        internal static string GetEnumCaseQueryMDB(Type enum_type, string field_name)
        {
            string retstr = " Switch(";

            foreach (int enum_int in Enum.GetValues(enum_type))
            {
                retstr = retstr + field_name + " = " + enum_int + ", '" + Enum.GetName(enum_type, enum_int) + "',";
            }

            // Drops the trailing comma left by the last pair before closing the call.
            retstr = retstr.Remove(retstr.Length - 1) + ")";

            return retstr;
        }
    }
}
