namespace ABGeneral
{
    /// <summary>Names the code compares with as enum members (Table: tables whose name is compared with ToString()).</summary>
    public class ABEnum
    {
        public enum Table
        {
            ab_print_format,
            con_report_view,
            con_report_view_column,
            con_shortcut_keys,
            ent_company,
            ent_enterprise,
            ent_user,
            ent_user_password,
            et_batch,
            et_bill_outstanding,
            et_stock,
            et_stock_multi_detail,
            et_transaction_master,
            mst_user_role,
            ntr_notification,
            ntr_notification_read,
            tr_batch,
            tr_invoice,
            tr_opening_bills_outstanding,
        }
    }
}
