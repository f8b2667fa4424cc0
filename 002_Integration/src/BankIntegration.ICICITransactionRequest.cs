/*
 * Defines the JSON request body for an ICICI payment transfer as a data contract, nested in the
 * partial BankIntegration.ICICI classes, and an encryption-mode enum whose ECB name is an alias of
 * Deposite. Only shapes are declared here, so the code that fills, serializes and encrypts these
 * values decides how they are used.
 */
namespace Integration
{
    using Newtonsoft.Json;
    using System.Runtime.Serialization;
    using System.Web;
    using System.Net.Http;
    using System.Security.Cryptography.X509Certificates;

    public static partial class BankIntegration
    {
        public static partial class ICICI
        {

            /// <summary>
            /// With [DataContract], serializers that honor it, Newtonsoft.Json among them, include
            /// only members marked [DataMember], and each key keeps the field's exact spelling, so
            /// renaming a field changes its wire name.
            /// </summary>
            [DataContract]
            public class PaymentTransactionRequest
            {
                [DataMember]
                public string corp_id;

                [DataMember]
                public string urn;

                [DataMember]
                public string user_id;

                [DataMember]
                public string debit_account;

                /// <summary>
                /// IsRequired = false is already DataMember's default, so these fields behave like
                /// the unmarked ones and none is checked for presence when deserializing.
                /// </summary>
                [DataMember(IsRequired = false)]
                public string debit_name;

                [DataMember(IsRequired = false)]
                public string debit_address1;

                [DataMember(IsRequired = false)]
                public string debit_address2;

                [DataMember(IsRequired = false)]
                public string debit_address3;

                [DataMember]
                public string credit_account;

                [DataMember]
                public string payee_name;

                [DataMember(IsRequired = false)]
                public string payee_email;

                [DataMember]
                public string ifsc_code;

                [DataMember]
                public string transaction_id;

                [DataMember]
                public double amount;

                [DataMember]
                public bool otp_based;

                [DataMember(IsRequired = false)]
                public AbIntegrationType int_type;

                [DataMember]
                public string bank_otp;

                [DataMember(IsRequired = false)]
                public string Agregator;

                [DataMember(IsRequired = false)]
                public string transfer_through;

                [DataMember(IsRequired = false)]
                public string token;
            }

            public enum EncryptionMode
            {
                /// <summary>
                /// Other is 0, so a default-initialized EncryptionMode is Other.
                /// </summary>
                Other,

                /// <summary>
                /// Deposite and ECB share the value 1, so they compare equal and ToString on that
                /// value may return either name.
                /// </summary>
                Deposite,
                ECB = Deposite // the deposit callbacks' key, as ABBankIntegration names it
            }
        }
    }
}
