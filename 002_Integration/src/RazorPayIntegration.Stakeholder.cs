/*
 * Builds a compact JSON body for a Razorpay Route stakeholder from a StakeholderDetail, posts it
 * for the given account through postData, and turns the reply into an IntegrationRetObject.
 * Success carries the returned id as text. A blank, unparsable or id-less reply gives Error, and
 * only the last two are logged.
 */
namespace Integration
{
    /*
         Razorpay Route APIS integration C#
     */


    using RestSharp;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;
    using System.Linq;
    

    public static partial class RazorPayIntegration
    {

        // Stakeholder create

        public static IntegrationRetObject CreateStakeholder(StakeholderDetail info, string account_id)
        {
            dynamic param = new JObject();
            param.name = info.name;
            param.email = info.email;

            param.relationship = new JObject();

            // The stakeholder is always flagged as an executive, and no other relationship field
            // is set.
            param.relationship.executive = true;

            param.phone = new JObject();

            param.phone.primary = info.phone;
            // The single phone value from info fills both the primary and secondary slots.
            param.phone.secondary = info.phone;


            param.kyc = new JObject();
            param.kyc.pan = info.pan;

            string requestData = param.ToString(Formatting.None);

            var dataResult = postData(url_type.CreateStakeholder, requestData, account_id, "", "", "");

            if (string.IsNullOrWhiteSpace(dataResult)) { return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response from Razorpay Create Stakeholder"); }

            var dataObj = IntegrationConvert.JsonToDynamicObject(dataResult);

            if (dataObj == null)
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(),null,"Razorpay Create Stakeholder Failure : " + dataResult,"");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "unable to cast in response, Response is " + dataResult);
            }

            // A parsed reply without an id counts as failure. Its description becomes the message
            // when present, otherwise the raw reply text does.
            if (dataObj.id == null)
            {
                ABLogger.LogException(System.Reflection.MethodBase.GetCurrentMethod(), null, "Razorpay Create Stakeholder Failure : " + dataResult, "");

                if (dataObj.description != null)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, IntegrationConvert.ToString(dataObj.description));
                } 
                return new IntegrationRetObject(IntegrationReturnCode.Error, dataResult);
            }

            // The id is the value callers receive to identify the created stakeholder.
            return new IntegrationRetObject(IntegrationReturnCode.Success, IntegrationConvert.ToString(dataObj.id));
           
        }

       
    }
}
