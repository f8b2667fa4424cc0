namespace ABServer
{
    /// <summary>
    /// Integrations: payment links made for bills (PayTM, PhonePe, Razorpay) and their payment,
    /// payouts through Razorpay, and the orders, invoices and reports pulled from shops and
    /// marketplaces (Shopify, WooCommerce, Vinculum, Amazon) before they become documents.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateGetIntegration()
        {
        }

        static void PopulateSetIntegration()
        {
            #region Payment links and payouts
            m_ListSetSubQuery.Add(SetQuerySubType.SaveLogPaymentLink, new Query(InsertText("log_payment_link",
                "id, updated_at, enterprise_id, company_id, vtype, payment_link_type, vid, vno, amount, customer_id, resp_ref_no, req_ref_no, payment_link")));
            // A bill's link of a gateway (@3) paid (@4: the payment's id).
            m_ListSetSubQuery.Add(SetQuerySubType.UpdatePaymentLinkStatus, new Query(
                "update log_payment_link set payment_received = 1, payment_received_id = @4, payment_received_at = now(), sync_state = 0 " +
                " where enterprise_id = @0 and company_id = @1 and vid = @2 and payment_link_type = @3"));
            m_ListSetSubQuery.Add(SetQuerySubType.SaveRazorpayContact, new Query(InsertText("log_razorpay_contact",
                "id, updated_at, enterprise_id, company_id, party_id, bill_id, amount, payout_id")));
            #endregion
        }
    }
}
