namespace Integration
{
    public static partial class RazorPayIntegration
    {
        /// <summary>
        /// Base of the account (Route/KYB) APIs, which live under v2 beside the v1 gateway.
        /// </summary>
        public static string m_RazorPayGatewayV2 = IntegrationBaseURL.Setting("razorpay_v2_url", "https://api.razorpay.com/v2");

        /// <summary>
        /// Base of the branch lookup service; the IFSC code is the last part of the path.
        /// </summary>
        public static string m_RazorPayIFSC = IntegrationBaseURL.Setting("razorpay_ifsc_url", "https://ifsc.razorpay.com");

        /// <summary>
        /// Base of our own service that a paid link or invoice sends the payer back to.
        /// </summary>
        public static string m_RazorPayCallback = IntegrationBaseURL.Setting("razorpay_callback_url", "https://service.example/");

        /// <summary>
        /// The address each request of postData goes to. For the branch lookup dataString is the
        /// IFSC code; for the statement account_id carries the account number.
        /// </summary>
        private static string GetURL(url_type urltype, string dataString, string account_id, string stakeholder_id)
        {
            switch (urltype)
            {
                case url_type.GetIFSCDetail:
                    return m_RazorPayIFSC + "/" + System.Uri.EscapeDataString(dataString ?? "");
                case url_type.CreateAccount:
                    return m_RazorPayGatewayV2 + "/accounts";
                case url_type.CreateStakeholder:
                    return m_RazorPayGatewayV2 + "/accounts/" + account_id + "/stakeholders";
                case url_type.AddProduct:
                    return m_RazorPayGatewayV2 + "/accounts/" + account_id + "/products";
                case url_type.UploadDocumentAccount:
                    return m_RazorPayGatewayV2 + "/accounts/" + account_id + "/documents";
                case url_type.UploadDocumentStakeholder:
                    return m_RazorPayGatewayV2 + "/accounts/" + account_id + "/stakeholders/" + stakeholder_id + "/documents";
                case url_type.FetchTermCondition:
                case url_type.AcceptTermCondition:
                    return m_RazorPayGatewayV2 + "/accounts/" + account_id + "/tnc";
                case url_type.CreateContact:
                    return m_RazorPayGateway + "/contacts";
                case url_type.CreateFundAccount:
                    return m_RazorPayGateway + "/fund_accounts";
                case url_type.PayoutAPI:
                case url_type.PayoutCompositeAPI:
                    return m_RazorPayGateway + "/payouts";
                case url_type.PayoutLink:
                    return m_RazorPayGateway + "/payout-links";
                case url_type.GetAccountStatement:
                    return m_RazorPayGateway + "/transactions?account_number=" + System.Uri.EscapeDataString(account_id ?? "");
                case url_type.GeneratePaymentLink:
                    return m_RazorPayGateway + "/payment_links";
                default:
                    throw new System.ArgumentOutOfRangeException("urltype", urltype.ToString());
            }
        }
    }
}
