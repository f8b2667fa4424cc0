namespace Integration
{
    /// <summary>
    /// The base address (scheme and host) of each outside service whose address the clients held
    /// as a literal; each field starts as that literal. Paths, queries and bodies are built by the
    /// clients as before, so pointing a field at another server (a test's stand-in) changes only
    /// where a request goes, not what it says.
    /// </summary>
    public static class IntegrationBaseURL
    {
        public static string AmazonAuth = "https://api.amazon.com";
        public static string AmazonSellingPartner = "https://sellingpartnerapi-na.amazon.com";
        public static string AxisProduction = "https://saksham.axisbank.co.in";
        public static string AxisUAT = "https://sakshamuat.axisbank.co.in";
        public static string BajajAuth = "https://login.microsoftonline.com";
        public static string BajajProduction = "https://prodapitm.bajajfinserv.in";
        public static string BajajUAT = "https://bfl-api-dev.azure-api.net";
        public static string CashfreeProduction = "https://payout-api.cashfree.com";
        public static string CashfreeTest = "https://payout-gamma.cashfree.com";
        public static string CurrencyConverter = "https://free.currconv.com";
        public static string DMIFinanceTest = "https://apim.quickwork.co";
        public static string DMIFinanceProduction = "https://services.dmifinance.in";
        public static string ExpressGST = "https://ab-app.expressgst.com";
        public static string HDBFinanceUAT = "https://ssguat.serviceurl.in";
        public static string HDBFinanceProduction = "https://1196089api.serviceurl.in";
        public static string ICICI = "https://apibankingone.icicibank.com";
        public static string MobikwikProduction = "https://walletapi.mobikwik.com";
        public static string MobikwikTest = "https://beta2.mobikwik.com";
        public static string OneAssistUAT = "https://uat1.1atesting.in";
        public static string OneAssistProduction = "https://api.oneassist.in";
        public static string PayTMStaging = "https://securegw-stage.paytm.in";
        public static string PayTMProduction = "https://securegw.paytm.in";
        public static string PayTMEDCProduction = "https://securegw-edc.paytm.in";
        public static string PhonePe = "https://mercury-uat.phonepe.com";
        public static string PineLabProduction = "https://www.plutuscloudservice.in:8201";
        public static string PineLabUAT = "https://www.plutuscloudserviceuat.in:8201";
        public static string ShopseProduction = "https://mapi.getshopse.com";
        public static string ShopseStaging = "https://staging.getshopse.com";
        /// <summary>Shops are reached by their own host name, over this scheme.</summary>
        public static string ShopifyScheme = "https://";
        public static string TradeIndia = "https://www.tradeindia.com";
    }
}
