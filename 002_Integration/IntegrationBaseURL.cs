using System.Configuration;

namespace Integration
{
    /// <summary>
    /// The base address (scheme and host) of each outside service whose address the clients held
    /// as a literal. Each is read from the host's appSettings key named beside it, falling back to
    /// that literal, and can be set again at run time (a test's stand-in). Paths, queries and
    /// bodies are built by the clients as before, so the address changes only where a request
    /// goes, not what it says.
    /// </summary>
    public static class IntegrationBaseURL
    {
        internal static string Setting(string key, string literal)
        {
            string value = null;
            try
            {
                value = ConfigurationManager.AppSettings[key];
            }
            catch (ConfigurationErrorsException)
            {
                // An unreadable config file counts as no setting.
            }
            return string.IsNullOrWhiteSpace(value) ? literal : value.Trim();
        }

        public static string AmazonAuth = Setting("amazon_auth_url", "https://api.amazon.com");
        public static string AmazonSellingPartner = Setting("amazon_selling_partner_url", "https://sellingpartnerapi-na.amazon.com");
        public static string AxisProduction = Setting("axis_production_url", "https://saksham.axisbank.co.in");
        public static string AxisUAT = Setting("axis_uat_url", "https://sakshamuat.axisbank.co.in");
        public static string BajajAuth = Setting("bajaj_auth_url", "https://login.microsoftonline.com");
        public static string BajajProduction = Setting("bajaj_production_url", "https://prodapitm.bajajfinserv.in");
        public static string BajajUAT = Setting("bajaj_uat_url", "https://bfl-api-dev.azure-api.net");
        public static string CashfreeProduction = Setting("cashfree_production_url", "https://payout-api.cashfree.com");
        public static string CashfreeTest = Setting("cashfree_test_url", "https://payout-gamma.cashfree.com");
        public static string CCAvenue = Setting("ccavenue_url", "https://login.ccavenue.com");
        public static string CurrencyConverter = Setting("currency_converter_url", "https://free.currconv.com");
        public static string DMIFinanceTest = Setting("dmifinance_test_url", "https://apim.quickwork.co");
        public static string DMIFinanceProduction = Setting("dmifinance_production_url", "https://services.dmifinance.in");
        public static string ExpressGST = Setting("expressgst_url", "https://ab-app.expressgst.com");
        /// <summary>The receipts service HSBC payment advices of two customers are passed on to.</summary>
        public static string HSBCReceipts = Setting("hsbc_receipts_url", "http://receipts.example:9703");
        public static string HDBFinanceUAT = Setting("hdbfinance_uat_url", "https://ssguat.serviceurl.in");
        public static string HDBFinanceProduction = Setting("hdbfinance_production_url", "https://1196089api.serviceurl.in");
        public static string ICICI = Setting("icici_url", "https://apibankingone.icicibank.com");
        public static string MobikwikProduction = Setting("mobikwik_production_url", "https://walletapi.mobikwik.com");
        public static string MobikwikTest = Setting("mobikwik_test_url", "https://beta2.mobikwik.com");
        public static string OneAssistUAT = Setting("oneassist_uat_url", "https://uat1.1atesting.in");
        public static string OneAssistProduction = Setting("oneassist_production_url", "https://api.oneassist.in");
        public static string PayTMStaging = Setting("paytm_staging_url", "https://securegw-stage.paytm.in");
        public static string PayTMProduction = Setting("paytm_production_url", "https://securegw.paytm.in");
        public static string PayTMEDCProduction = Setting("paytm_edc_production_url", "https://securegw-edc.paytm.in");
        public static string PhonePe = Setting("phonepe_url", "https://mercury-uat.phonepe.com");
        public static string PineLabProduction = Setting("pinelab_production_url", "https://www.plutuscloudservice.in:8201");
        public static string PineLabUAT = Setting("pinelab_uat_url", "https://www.plutuscloudserviceuat.in:8201");
        public static string ShopseProduction = Setting("shopse_production_url", "https://mapi.getshopse.com");
        public static string ShopseStaging = Setting("shopse_staging_url", "https://staging.getshopse.com");
        /// <summary>Shops are reached by their own host name, over this scheme.</summary>
        public static string ShopifyScheme = Setting("shopify_scheme", "https://");
        public static string TradeIndia = Setting("tradeindia_url", "https://www.tradeindia.com");
    }
}
