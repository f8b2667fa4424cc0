using System.Runtime.Serialization;

namespace ABGeneral
{
    /// <summary>
    /// The request headers of a call (apikey, username, password, enterprise_id, company_id, user_id,
    /// master_type, client_date_time), read one by one or from the encrypted ab_token, which is this
    /// class as JSON encrypted by ABConvert.EncryptWebRequest.
    /// </summary>
    [DataContract]
    public class headerInfo
    {
        [DataMember]
        public string apiname = string.Empty;
        [DataMember]
        public string apikey = string.Empty;
        [DataMember]
        public string username = string.Empty;
        [DataMember]
        public string password = string.Empty;
        [DataMember]
        public string enterprise_id = string.Empty;
        [DataMember]
        public string company_id = string.Empty;
        [DataMember]
        public string user_id = string.Empty;
        [DataMember]
        public AbMenuMaster master_type = AbMenuMaster.None;
        /// <summary>The client's date and time as text (ABConvert.ToDateTimeString form).</summary>
        [DataMember]
        public string client_date_time = string.Empty;
    }
}
