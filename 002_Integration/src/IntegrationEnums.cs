/*
 * Declares the shared enums for project mode, payment mode, firm type, constitution, integration
 * kind, file locations and call results, several with alias names that share a value with an
 * earlier member.
 */
using System.Runtime.Serialization;
using SmartAssembly.Attributes.Integration;

namespace Integration
{
    /// <summary>
    /// Cloud and Prod both equal Calveria (1), so a switch cannot list them as separate cases, and
    /// ToString on 1 may print any of the three names.
    /// </summary>
    public enum ProjectMode
    {
        LANRERIA,
        Calveria,
        // This server's own calls, as the ABServer files name them.
        Cloud = Calveria, Prod = Calveria
    }
    [DoNotObfuscate]
    [DoNotObfuscateType]
    public enum AbPaymentMode
    {
        /// <summary>
        /// Explicit numbers keep each mode's stored value fixed even if members are reordered.
        /// </summary>
        RTGS = 0,
        NEFT = 1,
        IMPS = 2,
        A2A = 3
    }
    [DoNotObfuscate]
    [DoNotObfuscateType]
    public enum AbFirmType
    {
        None,
        Individual,
        Proprietor,
        Partner,
        LLP,
        Company,
        Overseas,
        CooperativeSociety,
        Others,
        Small_Business,
        /// <summary>
        /// INDIVIDUAL equals Individual (1), and because Enum.Parse is case-sensitive by default,
        /// this alias lets the upper-case text parse to the same value.
        /// </summary>
        INDIVIDUAL = Individual,
    }
    [DoNotObfuscate]
    [DoNotObfuscateType]
    public enum ABConstitution
    {
        Individual,
        Partnership,
        PrivateLtd,
        PublicLtd,
        Proprietorship
    }
    [DoNotObfuscate]
    [DoNotObfuscateType]
    public enum AbIntegrationType
    {
        /// <summary>
        /// Each kind has a fixed number from 0 to 38, and the aliases below reuse existing values,
        /// for example HDFC and HDFC_Payout both equal 13; a new kind needs the next unused number,
        /// 39.
        /// </summary>
        NotRequired = 0,
        ICICI_Payment = 1,
        ICICI_EasyPay = 2,
        RazorPay = 3,
        PayTM = 4,
        Amazon = 5,
        Shopify = 6,
        ExpressTDS = 7,
        CashFree = 8,
        Indiamart = 9,
        PineLab = 10,
        OneAssist = 11,
        ExpressGST = 12,
        HDFC_Payment = 13,
        Nepal_CBMS = 14,
        BajajFinance = 15,
        Mobikwik = 16,
        HDBFinance = 17,
        Shopse = 18,
        WooCommerce = 19,
        HSBC_Payment = 20,
        IDFC_Finance = 21,
        Vinculum = 22,
        DMIFinance = 23,
        Axis_Payment = 24,
        TradeIndia = 25,
        PhonePe = 26,
        Flipkart=27,
        ICICI_BLACKBOX = 28,
        AXIS_BLACKBOX = 29,
        ICICI_InstaOD = 30,
        Tally = 31,
        Encryption = 32,
        AttendanceDevice = 33,
        BankPayout = 34,
        PaymentGateway = 35,
        GeminiAgent = 36,
        IVR = 37,
        EasyEcom = 38,
        // Other names of the same kinds, as the ABServer files spell them.
        None = NotRequired, ICICI = ICICI_Payment, HDFC = HDFC_Payment, HDFC_Payout = HDFC_Payment, AXIS = Axis_Payment,
        NepalCBMS = Nepal_CBMS, Integration_Vinculum = Vinculum, PayTMPaymentLink = PayTM, SHOPIFY = Shopify,
        RazorPayIntegration = RazorPay, express_gst = ExpressGST,
    }
    /// <summary>
    /// Values run from 0 to 23 in declaration order, so inserting a member shifts every later one.
    /// </summary>
    internal enum AbFilePath
    {
        Application,
        Reports,
        Resource,
        Configuration,
        Users,
        Temp,
        Synchronization,
        Backup,
        Help,
        XMLSchema,
        ImportLog,
        ImportExcelFormat,
        WindowsTemp,
        MDBData,
        UpdateStructure,
        GridConfig,
        ServiceLog,
        HtmlMails,
        docLink,
        docBlankFormat,
        GSTRFiling,
        Whatsapp,
        AmazonReport,
        DocumentAttachment,
    }
    [DataContract(Name = "APIReturnCode")]
    public enum IntegrationReturnCode
    {
        /// <summary>
        /// Ok is 0, the default, so an IntegrationReturnCode field that is never assigned reads as
        /// Ok.
        /// </summary>
        [EnumMember]
        Ok,
        [EnumMember]
        Error,
        /// <summary>Not finished yet (a report still being processed): neither Ok nor Error.</summary>
        [EnumMember]
        Pending,
        // Other names of the same codes, as the files spell them.
        OK = Ok, Success = Ok, SUCCESS = Ok, Sucesss = Ok, Pass = Ok, NoError = Ok, Done = Ok,
        APIError = Error, KO = Error
    }
}
