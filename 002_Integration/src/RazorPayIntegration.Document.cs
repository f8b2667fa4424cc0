/*
 * Uploads a KYB document to Razorpay for an account or a stakeholder. The file and sub type go
 * into a compact JSON body, which is posted through the class's postData helper. A blank,
 * unparsable or error-bearing reply maps to an Error result; any other reply maps to Ok.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace Integration
{
	public static partial class RazorPayIntegration
	{
		#region "RazorPayAccount KYB Required APIs"
		public static IntegrationRetObject UploadDocument(UploadDocumentDetail info, string account_id, string stakeholder_id)
		{
			dynamic res_object = new JObject();
			res_object.file = info.file;
			// Razorpay's document_type field takes info.sub_type, while info.document_type only
			// chooses the endpoint below.
			res_object.document_type = info.sub_type;
			string json = res_object.ToString(Formatting.None);
			// Any value other than Account selects the stakeholder endpoint, and both ids are
			// passed either way.
			string res = postData(info.document_type == DocumentType.Account ? url_type.UploadDocumentAccount : url_type.UploadDocumentStakeholder, json, account_id, stakeholder_id);
			if (string.IsNullOrWhiteSpace(res))
				return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Upload Document");
			dynamic dostmn_res_data = IntegrationConvert.JsonToDynamicObject(res);
			if (dostmn_res_data == null)
			{
				ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Upload Document Failure : " + res, "");
				return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + res);
			}

			// A refusal comes back as Razorpay's error (code, description), which no document reply carries.
			if (dostmn_res_data.description != null)
			{
				ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Upload Document Failure : " + res, "");
				return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + IntegrationConvert.ToString(dostmn_res_data.description));
			}
			// Nothing from the parsed reply is returned on success.
			return new IntegrationRetObject(IntegrationReturnCode.Ok);
		}
		#endregion	
	}
}
