/*
 * Lists table names as enum members, so calling ToString() on a member yields the exact identifier
 * spelled here. Renaming a member, or changing its case, changes the name the code compares
 * against.
 */
namespace ABGeneral
{
    /// <summary>Names the code compares with as enum members (Table: tables whose name is compared with ToString()).</summary>
    public class ABEnum
    {
        /// <summary>
        /// Members number from 0 in declaration order, but ToString() comparisons use only the
        /// names, not the numbers.
        /// </summary>
        public enum Table
        {
            ab_print_format,
            ab_report_filter,
            con_grid,
            con_report_calculative_column,
            con_report_view,
            con_report_view_column,
            con_report_view_default,
            con_shortcut_keys,
            con_uisetup_misc,
            con_user_dashboard_keyfigure,
            con_user_dashboard_widget,
            ent_company,
            ent_enterprise,
            ent_user,
            ent_user_password,
            et_batch,
            et_bill_outstanding,
            et_stock,
            et_stock_multi_detail,
            et_transaction_master,
            mst_excel_format,
            mst_user_role,
            ntr_notification,
            ntr_notification_read,
            tr_batch,
            tr_invoice,
            tr_opening_bills_outstanding,
        }
    }
}
