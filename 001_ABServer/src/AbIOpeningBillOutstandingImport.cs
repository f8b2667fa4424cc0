/*
 * Holds one opening entry per object: sequence, party, location, bill and due dates, currency and
 * conversion rate, paired fc and lc amounts, debit_credit, and optional salesman and agent. All of
 * them are unparsed strings that stay null when omitted.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{
    [DataContract]
    public class AbIOpeningBillOutstandingImport
    {
        public AbIOpeningBillOutstandingImport()
        {
        }

        [DataMember]
        public String sequence { get; set; }

        [DataMember]
        public String party { get; set; }

        [DataMember]
        public String location { get; set; }

        [DataMember]
        public String bill_no { get; set; }

        [DataMember]
        public String bill_date { get; set; }

        [DataMember]
        public String due_date { get; set; }

        [DataMember]
        public String currency_code { get; set; }

        [DataMember]
        public String conv_rate { get; set; }

        /// <summary>
        /// outstanding_fc and outstanding_lc are stored independently; conv_rate is not applied to
        /// derive either.
        /// </summary>
        [DataMember]
        public String outstanding_fc { get; set; }

        [DataMember]
        public String outstanding_lc { get; set; }

        [DataMember]
        public String debit_credit { get; set; }

        [DataMember(IsRequired = false)]
        public String salesman { get; set; }

        [DataMember(IsRequired = false)]
        public String agent { get; set; }
    }
}
