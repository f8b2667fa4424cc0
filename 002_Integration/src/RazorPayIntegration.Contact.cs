/*
 * Sends a contact built from a ContactDetail to Razorpay through postData and turns the reply into
 * an IntegrationRetObject. A reply carrying an id counts as success and returns that id; a blank,
 * unparsable or id-less reply logs where noted and returns an error.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
	public static partial class RazorPayIntegration
	{
		public static IntegrationRetObject CreateContact(ContactDetail info)
		{
			dynamic obj = new JObject();
			obj.name = info.name;
			obj.email = info.email;
			obj.contact = info.phone;
			// The type goes out as the name of the ContactType member whose value equals
			// info.type's hash code.
			obj.type = ((ContactType)info.type.GetHashCode()).ToString();
			obj.reference_id = info.reference_id;
			// Formatting.None serializes the body as compact, single-line JSON.
			string data = obj.ToString(Formatting.None);
			string retStr = postData(url_type.CreateContact, data);
			if (string.IsNullOrWhiteSpace(retStr))
              return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Create Fund Account");
          	dynamic ret = IntegrationConvert.JsonToDynamicObject(retStr);
			if (ret == null)
			{
				ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Create Fund Account Failure : " + retStr, "");
              	return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + retStr);
			}
			else if (IntegrationConvert.ToString(ret.id) == "")
			{
				ABLogger.LogException(MethodBase.GetCurrentMethod(), null, "Razorpay Create Fund Account Failure : " + retStr, "");
				return new IntegrationRetObject(IntegrationReturnCode.Error, "Error: " + ret.errors);
			}
			else
				return new IntegrationRetObject(IntegrationReturnCode.Success, IntegrationConvert.ToString(ret.id));
		}
	}
}
