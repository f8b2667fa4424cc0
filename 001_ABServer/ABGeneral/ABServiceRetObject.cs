using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization;

namespace ABGeneral
{
    /// <summary>
    /// What every service operation returns: a return code, a message and the data as JSON text
    /// (JsonDataTable and its extensions), an id value and binary documents.
    /// DataContractSerializer runs no constructor, so the lists are made again on deserializing.
    /// </summary>
    [DataContract]
    public class ABServiceRetObject
    {
        [DataMember]
        public APIReturnCode ReturnCode;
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
        public List<byte[]> ListDocumentFile;
        [DataMember]
        public List<ABKeyValue> KeyValue;
        /// <summary>Errors gathered by AddError while an operation goes on (the Message may be reset after).</summary>
        [DataMember]
        public List<string> Errors;

        /// <summary>Tables handed back in process (offline mode and reports); not sent over the wire.</summary>
        [IgnoreDataMember]
        public DataTable objDataTable;
        [IgnoreDataMember]
        public DataTable objDataTable2;

        // For JSON readers (ABConvert.JsonToClass) of an answer.
        private ABServiceRetObject()
        {
            InitLists();
        }

        public ABServiceRetObject(APIReturnCode returnCode)
            : this(returnCode, string.Empty)
        {
        }

        public ABServiceRetObject(APIReturnCode returnCode, string strMessage)
        {
            this.ReturnCode = returnCode;
            this.Message = strMessage;
            InitLists();
        }

        public ABServiceRetObject(int returnCode, string strMessage)
            : this((APIReturnCode)returnCode, strMessage)
        {
        }

        public ABServiceRetObject(APIReturnCode returnCode, string strMessage, string jsonDataTable)
            : this(returnCode, strMessage)
        {
            this.JsonDataTable = jsonDataTable;
        }

        public ABServiceRetObject(APIReturnCode returnCode, string strMessage, string jsonDataTable, string jsonDataTableExtn)
            : this(returnCode, strMessage, jsonDataTable)
        {
            this.JsonDataTableExtn = jsonDataTableExtn;
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            InitLists();
        }

        private void InitLists()
        {
            KeyValue = new List<ABKeyValue>();
            ListDocumentFile = new List<byte[]>();
            Errors = new List<string>();
        }

        /// <summary>
        /// Marks the object as succeeded and returns it. A message left from the failed state the
        /// object started in ("Error", ...) no longer holds, so it is cleared, also where the
        /// caller set the code to OK just before; a message set on an OK answer is kept.
        /// </summary>
        public ABServiceRetObject ReturnOK()
        {
            if (this.ReturnCode != APIReturnCode.OK || this.Message == "Error")
            {
                this.Message = string.Empty;
            }
            this.ReturnCode = APIReturnCode.OK;
            return this;
        }

        /// <summary>
        /// Records an error of one step while the operation carries on.
        /// </summary>
        public void AddError(string source, string message)
        {
            if (Errors == null) Errors = new List<string>();
            Errors.Add((string.IsNullOrWhiteSpace(source) ? "" : source + ": ") + message);
        }

        /// <summary>
        /// Stores the XML schema of the data set, so a reader can rebuild the same tables from
        /// the JSON data.
        /// </summary>
        public void WriteDatasetSchema(DataSet ds)
        {
            if (ds == null) return;
            StringWriter schemaWriter = new StringWriter();
            ds.WriteXmlSchema(schemaWriter);
            this.JsonDataTableSchema = schemaWriter.ToString();
        }
    }
}
