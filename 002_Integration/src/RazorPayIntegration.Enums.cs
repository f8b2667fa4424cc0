/*
 * Defines the fixed value sets that the RazorPayIntegration class works with: payout purposes and
 * transfer modes, TDS/TCS options, fund-account and contact kinds, account and stakeholder
 * document kinds, request kinds and saving steps. Each enum is nested in the partial static class,
 * so outside code refers to it as RazorPayIntegration.Name. Values are numbered from zero in
 * declaration order.
 */
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using System.Net.Http;

namespace Integration
{
    public static partial class RazorPayIntegration
    {

        public enum PayoutPurpose
        {
            refund,
            cashback,
            payout,
            salary,
            utility_bill,
            vendor_bill
        }
        public enum PayoutMode
        {
            NEFT,
            RTGS,
            IMPS
        }

        public enum PayoutTDSPenaltyCode
        {
            /// <summary>
            /// C# identifiers cannot begin with a digit, so these codes carry a leading underscore,
            /// and ToString returns the name with it.
            /// </summary>
            _11C,
            _N11C
        }
        public enum PayoutTDSTaxFor
        {
            CompanyDeductee,
            NonCompanyDeductee,
            Both
        }
        public enum PayoutTDSTaxType
        {
            TDS,
            TCS
        }
        public enum FundAccountType
        {
            bank_account,
            card
        }
        public enum ContactType
        {
            vendor,
            customer,
            employee,
            self
        }
        public enum DocumentType
        {
            Account,
            Stakeholder1,
            Stakeholder2
        }

        public enum AccountDocumentType
        {
            shop_establishment_certificate,
            gst_certificate,
            msme_certificate,
            business_proof_url,
            business_pan_url,
            form_12_a_url,
            form_80g_url,
            cancelled_cheque
        }

        public enum StakeholderDocumentType
        {
            personal_pan,
            voter_id_back,
            voter_id_front,
            aadhar_front,
            aadhar_back,
            passport_front,
            passport_back
        }
        /// <summary>
        /// This enum has no access modifier, so as a nested type it is private to
        /// RazorPayIntegration and its other partial parts; the trailing comma after the last
        /// member is legal.
        /// </summary>
        enum url_type
        {
            GetIFSCDetail,
            CreateAccount,
            CreateStakeholder,
            AddProduct,
            UploadDocumentAccount,
            UploadDocumentStakeholder,
            FetchTermCondition,
            AcceptTermCondition,
            CreateContact,
            CreateFundAccount,
            PayoutAPI,
            PayoutCompositeAPI,
            PayoutLink,
            GetAccountStatement,
            GeneratePaymentLink,
        }

        public enum SavingType
        {
            CreateAccount,
            Stakeholder1,
            Stakeholder2,
            AddProduct,
            UploadDocument
        }
    }
}
