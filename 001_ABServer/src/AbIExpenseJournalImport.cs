/*
 * Holds one flat record in which header members and the detail_ members of a single line sit side
 * by side, so a document with several lines needs one instance per line. Every member is a string:
 * amounts, rates and dates arrive as text, and nothing in the class parses, checks or converts
 * them. A serializer that honours DataContract fills the properties by name, and any member the
 * input omits stays null.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{
    /// <summary>
    /// With no Name or Namespace given, the contract takes the class name and a namespace built
    /// from the CLR namespace ABServer, so renaming or moving the class changes what the other side
    /// must send.
    /// </summary>
    [DataContract]
    public class AbIExpenseJournalImport
    {
        /// <summary>
        /// Serializers that honour DataContract do not call constructors when they deserialize, so
        /// setup added here would not reach incoming objects.
        /// </summary>
        public AbIExpenseJournalImport()
        {
        }

        [DataMember]
        public String branch { get; set; }

        [DataMember]
        public String category { get; set; }

        [DataMember]
        public String party { get; set; }

        [DataMember]
        public String prefix { get; set; }

        [DataMember]
        public String num { get; set; }

        [DataMember]
        public String suffix { get; set; }

        [DataMember]
        public String vno { get; set; }

        [DataMember]
        public String vdate { get; set; }

        [DataMember]
        public String ref_no { get; set; }

        [DataMember]
        public String ref_date { get; set; }

        [DataMember]
        public String currency_code { get; set; }

        [DataMember]
        public String conv_rate { get; set; }

        /// <summary>
        /// IsRequired = false is already the DataMember default, so narration behaves exactly like
        /// the unmarked members around it.
        /// </summary>
        [DataMember(IsRequired = false)]
        public String narration { get; set; }

        [DataMember]
        public String tax_code { get; set; }

        [DataMember]
        public String tax_amount { get; set; }

        [DataMember]
        public String tds_section { get; set; }

        [DataMember]
        public String tds_gl { get; set; }

        [DataMember]
        public String tds_rate { get; set; }

        [DataMember]
        public String tds_amount { get; set; }

        [DataMember]
        public String item { get; set; }

        [DataMember]
        public String detail_sequence { get; set; }

        [DataMember]
        public String detail_ledger { get; set; }

        [DataMember]
        public String detail_amount { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_remark { get; set; }

        [DataMember]
        public String detail_debit_credit { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute1 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute2 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute3 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute4 { get; set; }

        [DataMember(IsRequired = false)]
        public String detail_attribute5 { get; set; }

        [DataMember]
        public String detail_party { get; set; }
    }
}
