/*
 * Data shapes and settings for a Razorpay integration, nested inside the static partial
 * RazorPayIntegration class so callers reach them as RazorPayIntegration.TypeName. The static
 * fields hold the gateway base address and two key/secret pairs, one marked test and one marked
 * live, while the nested classes carry payment-link requests and responses, product catalog data,
 * bank branch lookups, merchant setup, link statistics, linked-account onboarding and payouts. The
 * types hold data only: none of them calls another or checks its own values, so any rule on
 * amounts, ids or totals has to be kept by the code that fills them.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using Microsoft.CSharp.RuntimeBinder;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;


namespace Integration
{
    public static partial class RazorPayIntegration
    {
        /// <summary>
        /// Not readonly, unlike the key fields below, so it can be reassigned at runtime. Its first
        /// value comes from IntegrationBaseURL.Setting, called once during type initialisation with
        /// the key razorpay_url and the v1 API address as the second argument.
        /// </summary>
        public static string m_RazorPayGateway = IntegrationBaseURL.Setting("razorpay_url", "https://api.razorpay.com/v1");
        /// <summary>
        /// The test and live values come in key/secret pairs, and a caller has to take both halves
        /// from the same pair. Being static readonly, they are fixed once the type is initialised.
        /// </summary>
        public readonly static string mTestAPIKey = "YOUR_TEST_API_KEY";
        public readonly static string mTestSecretKey = "YOUR_TEST_SECRET_KEY";
        public readonly static string mProdAPIKey = "YOUR_LIVE_API_KEY";
        public readonly static string mProdSecretKey = "YOUR_LIVE_SECRET_KEY";
        #region RZ Structures
        /// <summary>
        /// Like the other DataContract classes here, only members marked DataMember take part in
        /// data-contract serialisation, and none sets a Name, so each field name is also its key on
        /// the wire.
        /// </summary>
        [DataContract()]
        public class PaymentLinkInfo_customer
        {
            //customer
            [DataMember()]
            public string customer_name;
            [DataMember()]
            public string customer_mobile;
            [DataMember()]
            public string customer_email;
        }
        [DataContract()]
        public class PaymentLinkInfo_notification
        {
            //notification
            [DataMember()]
            public bool sms;
            [DataMember()]
            public bool email;
        }
        /// <summary>
        /// A payment-link request. customer and notify are nested objects, so they serialise as
        /// nested JSON objects rather than as flat fields.
        /// </summary>
        [DataContract()]
        public class PaymentLinkInfo : object
        {
            [DataMember()]
            public int amount;
            [DataMember()]
            public string description;
            [DataMember()]
            public string callback_url;
            [DataMember()]
            public string callback_method;
            [DataMember()]
            public string reference_id;
            [DataMember()]
            public PaymentLinkInfo_customer customer;
            [DataMember()]
            public PaymentLinkInfo_notification notify;
            /// <summary>
            /// The two nested objects start non-null, so callers can set customer.customer_email or
            /// notify.sms directly without a null check. Everything else keeps its default: amount
            /// 0, both notify flags false, and the remaining strings null until set.
            /// </summary>
            public PaymentLinkInfo()
            {
                customer = new PaymentLinkInfo_customer();
                notify = new PaymentLinkInfo_notification();
                callback_method = "POST";
            }
        }
        /// <summary>
        /// No DataContract here, so every public field is an ordinary serialisable member. Success
        /// and ErrorMessage sit beside the gateway's id, order_id and short_url, which lets a
        /// single object report either a created link or a failure.
        /// </summary>
        public class LinkResponse
        {
            public bool Success;
            public string ErrorMessage;
            public string id;                           //plink_8XkXkXkXkXkXkX
            public string order_id;                     //order_GnJBJOzdr8xFu7
            public string short_url;	// https://rzp.io/i/qRuDeJA
        }
        #endregion
        #region Shopify Structures
        /// <summary>
        /// Catalog variant record whose property names follow lower_snake_case wire keys, so a
        /// name-based deserialiser can map them without extra attributes.
        /// </summary>
        public class VariantInfo
        {
            /// <summary>
            /// The empty constructor lets a deserialiser or caller create the object first and fill
            /// its properties afterwards.
            /// </summary>
            public VariantInfo()
            {
            }
            /// <summary>
            /// Sets eight of the properties. The rest keep their defaults: position 0, grams null,
            /// taxable and requires_shipping false, weight 0, and the remaining strings null.
            /// </summary>
            public VariantInfo(
                     object id
                     , object product_id
                     , string title
                     , string price
                     , string sku
                     , string option1
                     , string option2
                     , int inventory_quantity)
            {
                this.id = id;
                this.product_id = product_id;
                this.title = title;
                this.price = price;
                this.sku = sku;
                this.option1 = option1;
                this.option2 = option2;
                this.inventory_quantity = inventory_quantity;
            }
            /// <summary>
            /// id and product_id are typed object so they accept whatever JSON value type arrives.
            /// Code reading them has to check the runtime type before comparing or converting.
            /// </summary>
            public object id { get; set; }
            public object product_id { get; set; }
            public string title { get; set; }
            /// <summary>
            /// Price is kept as the string it arrived as, so any arithmetic needs an explicit parse
            /// first.
            /// </summary>
            public string price { get; set; }
            public string sku { get; set; }
            public int position { get; set; }
            /// <summary>
            /// Nullable, so a missing grams value stays null and is not confused with a real 0.
            /// </summary>
            public int? grams { get; set; }
            public string inventory_policy { get; set; }
            public Object compare_at_price { get; set; }
            public string fulfillment_service { get; set; }
            public string inventory_management { get; set; }
            public string option1 { get; set; }
            public string option2 { get; set; }
            /// <summary>
            /// Unlike option1 and option2, option3 is object, so it can hold a non-string value or
            /// null.
            /// </summary>
            public object option3 { get; set; }
            public string created_at { get; set; }
            public string updated_at { get; set; }
            public bool taxable { get; set; }
            public string barcode { get; set; }
            public object image_id { get; set; }
            public int inventory_quantity { get; set; }
            public double weight { get; set; }
            public string weight_unit { get; set; }
            public int old_inventory_quantity { get; set; }
            public bool requires_shipping { get; set; }
        }

        public class PayOption
        {
            public Object id { get; set; }
            public Object product_id { get; set; }
            public string name { get; set; }
            public int position { get; set; }
            public List<string> values { get; set; }
        }

        public class PayImage
        {
            public Object id { get; set; }
            public Object product_id { get; set; }
            public int position { get; set; }
            public string created_at { get; set; }
            public string updated_at { get; set; }
            public string src { get; set; }
            public List<Object> variant_ids { get; set; }
        }

        /// <summary>
        /// Has the same members as PayImage. PayProduct uses this type for its single image and
        /// PayImage for its images list.
        /// </summary>
        public class RazorPayImage2
        {
            public Object id { get; set; }
            public Object product_id { get; set; }
            public int position { get; set; }
            public string created_at { get; set; }
            public string updated_at { get; set; }
            public string src { get; set; }
            public List<Object> variant_ids { get; set; }
        }

        /// <summary>
        /// The lists and image stay null until they are deserialised or assigned, so code walking
        /// variants, options or images must handle null as well as empty.
        /// </summary>
        public class PayProduct
        {
            public Object id { get; set; }
            public string title { get; set; }
            public string body_html { get; set; }
            public string vendor { get; set; }
            public string product_type { get; set; }
            public string created_at { get; set; }
            public string handle { get; set; }
            public string updated_at { get; set; }
            public string published_at { get; set; }
            public string template_suffix { get; set; }
            public string published_scope { get; set; }
            public string tags { get; set; }
            public List<VariantInfo> variants { get; set; }
            public List<PayOption> options { get; set; }
            public List<PayImage> images { get; set; }
            public RazorPayImage2 image { get; set; }
        }

        /// <summary>
        /// Wrapper whose single products list matches a payload with a top-level products array.
        /// </summary>
        public class RootObject
        {
            public List<PayProduct> products { get; set; }
        }
        #endregion
        /// <summary>
        /// Bank branch record with upper-case field names. The bool flags mark which transfer
        /// methods the branch supports, and when a flag is absent in the data it stays false.
        /// </summary>
        [DataContract()]
        public class IFSCDetail
        {
            [DataMember()]
            public string SWIFT;
            [DataMember()]
            public string CENTRE;
            [DataMember()]
            public bool RTGS;
            [DataMember()]
            public bool IMPS;
            [DataMember()]
            public string ADDRESS;
            [DataMember()]
            public string STATE;
            [DataMember()]
            public string CONTACT;
            [DataMember()]
            public string DISTRICT;
            [DataMember()]
            public string MICR;
            [DataMember()]
            public string CITY;
            [DataMember()]
            public bool NEFT;
            [DataMember()]
            public string BRANCH;
            [DataMember()]
            public bool UPI;
            [DataMember()]
            public string BANK;
            [DataMember()]
            public string BANKCODE;
            [DataMember()]
            public string IFSC;
        }
        /// <summary>
        /// Per-merchant credentials and bank id held as instance data, separate from the static key
        /// pairs above, which are shared by the whole process.
        /// </summary>
        [DataContract()]
        public class IntegrationSetup
        {
            [DataMember()]
            public string merchant_id;
            [DataMember()]
            public string api_key;
            [DataMember()]
            public string secret_api_key;
            [DataMember()]
            public string bank_id;
        }
        /// <summary>
        /// Counts are ints and amounts are doubles, arranged in matched pairs for generated and
        /// paid links across three windows: unsuffixed, _MTD and _YTD. Nothing here links the
        /// windows or the generated and paid figures, so any relation between them is up to whoever
        /// fills the object.
        /// </summary>
        [DataContract()]
        public class StatsticsInfo
        {
            [DataMember()]
            public int LinkGenerated_Count;
            [DataMember()]
            public double LinkGenerated_Amount;
            [DataMember()]
            public int LinkGenerated_Count_MTD;
            [DataMember()]
            public double LinkGenerated_Amount_MTD;
            [DataMember()]
            public int LinkGenerated_Count_YTD;
            [DataMember()]
            public double LinkGenerated_Amount_YTD;

            [DataMember()]
            public int LinkPaid_Count;
            [DataMember()]
            public double LinkPaid_Amount;
            [DataMember()]
            public int LinkPaid_Count_MTD;
            [DataMember()]
            public double LinkPaid_Amount_MTD;
            [DataMember()]
            public int LinkPaid_Count_YTD;
            [DataMember()]
            public double LinkPaid_Amount_YTD;
        }
        #region Razorpay_Linked_Accounts
        /// <summary>
        /// Onboarding details for a linked account, all plain strings. No format checks are made on
        /// pan, gst, cin or postal_code.
        /// </summary>
        [DataContract()]
        public class AccountsDetail
        {
            [DataMember()]
            public string legal_business_name;
            [DataMember()]
            public string email;
            [DataMember()]
            public string phone;
            [DataMember()]
            public string business_type;
            [DataMember()]
            public string category;
            [DataMember()]
            public string subcategory;
            [DataMember()]
            public string street1;
            [DataMember()]
            public string street2;
            [DataMember()]
            public string city;
            [DataMember()]
            public string state;
            [DataMember()]
            public string postal_code;
            [DataMember()]
            public string country;
            [DataMember()]
            public string pan;
            [DataMember()]
            public string gst;
            [DataMember()]
            public string cin;
            [DataMember()]
            public string description;
        }
        [DataContract()]
        public class ProductDetail
        {
            [DataMember()]
            public bool payment_gateway;
            [DataMember()]
            public bool payment_link;
        }
        [DataContract()]
        public class StakeholderDetail
        {
            [DataMember()]
            public string name;
            [DataMember()]
            public string email;
            [DataMember()]
            public string phone;
            [DataMember()]
            public string pan;
        }
        [DataContract()]
        public class UploadDocumentDetail
        {
            /// <summary>
            /// Typed as the DocumentType enum, so on the wire it follows the serialiser's enum
            /// handling rather than a free string. sub_type stays an unchecked string.
            /// </summary>
            [DataMember()]
            public DocumentType document_type;
            [DataMember()]
            public string sub_type;
            [DataMember()]
            public string file;
        }
        /// <summary>
        /// Three text fields plus an accepted flag that starts false until it is set.
        /// </summary>
        [DataContract()]
        public class FetchTermConditionDetail
        {
            [DataMember()]
            public string terms;
            [DataMember()]
            public string privacy;
            [DataMember()]
            public string agreement;
            [DataMember()]
            public bool accepted;
        }
        #endregion
        #region Razorpay_Payout
        /// <summary>
        /// type uses the ContactType enum, and reference_id is a free string the caller can use to
        /// match the contact against its own records.
        /// </summary>
        [DataContract()]
        public class ContactDetail
        {
            [DataMember()]
            public string name;
            [DataMember()]
            public string email;
            [DataMember()]
            public string phone;
            [DataMember()]
            public ContactType type;
            [DataMember()]
            public string reference_id;
        }
        [DataContract()]
        public class FundAccountDetail
        {
            /// <summary>
            /// A plain string, so nothing here checks that it names an existing contact. The same
            /// goes for fund_account_id in PayoutDetail.
            /// </summary>
            [DataMember()]
            public string contact_id;
            [DataMember()]
            public FundAccountType account_type;
            [DataMember()]
            public string name;
            [DataMember()]
            public string account_no;
            [DataMember()]
            public string ifsc;
        }
        [DataContract()]
        public class PayoutDetail
        {
            [DataMember()]
            public string account_number;
            [DataMember()]
            public string fund_account_id;
            /// <summary>
            /// Unlike PaymentLinkInfo.amount, the name states the unit. As an int the largest value
            /// is 2,147,483,647, and a fractional amount must be converted to a whole number before
            /// it is stored.
            /// </summary>
            [DataMember()]
            public int amount_in_paisa;
            [DataMember()]
            public string currency;
            [DataMember()]
            public PayoutMode mode;
            [DataMember()]
            public PayoutPurpose purpose;
            [DataMember()]
            public string reference_id;
            [DataMember()]
            public string narration;
        }
        /// <summary>
        /// Each tax component and total_amount are separate doubles. The class never adds them up,
        /// so total_amount only matches the parts if the caller computes it, for example tax_amount
        /// 1000 plus interest 50 with everything else 0 gives 1050. ass_month and ass_year are ints
        /// with no range check.
        /// </summary>
        [DataContract()]
        public class PayoutTDSDetail
        {
            [DataMember()]
            public PayoutTDSTaxFor tax_for;
            [DataMember()]
            public PayoutTDSTaxType tax_type;
            [DataMember()]
            public int ass_month;
            [DataMember()]
            public int ass_year;
            [DataMember()]
            public double tax_amount;
            [DataMember()]
            public double interest;
            [DataMember()]
            public double surcharge;
            [DataMember()]
            public double edu_cess;
            [DataMember()]
            public double fees;
            [DataMember()]
            public double penalty;
            [DataMember()]
            public PayoutTDSPenaltyCode penalty_code;
            [DataMember()]
            public double other;
            [DataMember()]
            public double total_amount;
        }
        /// <summary>
        /// Embeds a full ContactDetail instead of a contact id string, unlike FundAccountDetail.
        /// The payee details therefore travel inside the payout-link request itself.
        /// </summary>
        [DataContract()]
        public class PayoutLinkDetail
        {
            [DataMember()]
            public string account_number;
            [DataMember()]
            public ContactDetail contact;
            [DataMember()]
            public int amount_in_paisa;
            [DataMember()]
            public string currency;
            [DataMember()]
            public PayoutPurpose purpose;
            [DataMember()]
            public string description;
            [DataMember()]
            public string receipt_no;
        }
        #endregion
    }
}
