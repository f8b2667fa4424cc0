using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Integration
{
    /// <summary>
    /// What every Integration client returns: a code, a message for the caller, and the data as
    /// JSON text (or a single value such as an id, token or URL) in JsonDataTable and its
    /// extensions. It travels between servers (ExpressGST relay), so it is a data contract.
    /// </summary>
    [DataContract]
    public class IntegrationRetObject
    {
        [DataMember]
        public IntegrationReturnCode ReturnCode;

        [DataMember]
        public string Message;

        [DataMember]
        public string JsonDataTable;

        [DataMember]
        public string JsonDataTableExtn;

        [DataMember]
        public string JsonDataTableExtn2;

        /// <summary>
        /// Files the provider returned (e.g. e-way bill PDFs), one byte array each.
        /// </summary>
        [DataMember]
        public List<byte[]> ListDocumentFile;

        /// <summary>
        /// Its parameter names match the members, so a JSON reply of this class reads back
        /// through it.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public IntegrationRetObject(IntegrationReturnCode returnCode, string message = "")
        {
            ReturnCode = returnCode;
            Message = message;
        }

        /// <summary>
        /// A message read from a provider's JSON reply as a dynamic value (e.g. obj.message).
        /// </summary>
        public IntegrationRetObject(IntegrationReturnCode returnCode, Newtonsoft.Json.Linq.JToken message)
            : this(returnCode, message == null ? "" : message.ToString())
        {
        }
    }
}
