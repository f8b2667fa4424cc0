/*
 * Carries one service reply across a data contract: a main return code with an optional sub-code
 * and message, several string table payloads, a schema, an ID, a file's bytes and query text.
 * Callers build it with a return code and message, fill in the payloads, and test the outcome with
 * Failed().
 */
namespace ABServer
{
    using System.Data;
    using System.IO;
    using System.Runtime.Serialization;

    [DataContract]
    public class LANRERIAServiceRetObject
    {
        [DataMember]
        public LANRERIAServiceError ReturnCode;
        [DataMember]
        public LANRERIASubErrorCode ErrorCode;
        [DataMember]
        public string Message;
        [DataMember]
        public string JsonDataTable;
        [DataMember]
        public string JsonDataTableSchema;
        [DataMember]
        public string JsonDataTableExtn;
        [DataMember]
        public string JsonDataTableExtn2;
        [DataMember]
        public string JsonDataTableExtn3;
        [DataMember]
        public string JsonDataTableExtn4;
        [DataMember]
        public string IDValue;
        [DataMember]
        public byte[] DocumentFile;
        [DataMember]
        public string Queries;

        public void WriteDatasetSchema(DataSet ds)
        {
            // A null data set leaves any earlier schema text in place.
            if (ds == null) return;
            StringWriter schemaWriter = new StringWriter();
            // The schema field receives the XML schema that WriteXmlSchema produces.
            ds.WriteXmlSchema(schemaWriter);
            this.JsonDataTableSchema = schemaWriter.ToString();
        }

        // The JSON reader builds a reply through this one (it has no parameterless constructor) and then sets the other members.
        [Newtonsoft.Json.JsonConstructor]
        public LANRERIAServiceRetObject(LANRERIAServiceError returnCode, string strMessage)
        {
            this.ReturnCode = returnCode;
            this.Message = strMessage;
            this.ErrorCode = LANRERIASubErrorCode.Nothing;
        }

        public LANRERIAServiceRetObject(LANRERIAServiceError returnCode, string strMessage, LANRERIASubErrorCode errorCode)
        {
            this.ReturnCode = returnCode;
            this.Message = strMessage;
            this.ErrorCode = errorCode;
        }

        public bool Failed()
        {
            // Only the raw enum value decides: 8000 or above counts as success, so any lower code,
            // including 0, reports failure.
            if ((int)ReturnCode >= 8000)
                return false;
            return true;
        }
    }
}
