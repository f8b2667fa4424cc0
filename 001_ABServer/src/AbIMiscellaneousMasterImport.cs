/*
 * Carries one master record as five strings, name, master_type, code, code_no and parent, all
 * optional under the DataMember default and null when absent.
 */
using System;
using System.Runtime.Serialization;

namespace ABServer
{
    [DataContract]
    public class AbIMiscellaneousMasterImport
    {
        public AbIMiscellaneousMasterImport()
        {
        }

        [DataMember]
        public String name { get; set; }

        [DataMember]
        public String master_type { get; set; }

        [DataMember]
        public String code { get; set; }

        [DataMember]
        public String code_no { get; set; }

        [DataMember]
        public String parent { get; set; }
    }
}
