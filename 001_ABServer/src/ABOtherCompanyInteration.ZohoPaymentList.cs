/*
 * Fetches customer payments for a date range from Zoho and posts each one as a receipt through the
 * single-payment PostReceipt overload, counting successes and failures. Each failure and both
 * totals are recorded with AddInError, and dtError is returned as JSON.
 */
using System;
using System.Linq;
using System.Net.Http;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace ABServer
{
		internal static partial class ABOtherCompanyInteration
	{
		internal partial class Zoho
		{
			internal ABGeneral.ABServiceRetObject PostReceipt(APIExtendedData apiData, DateTime FromDate, DateTime ToDate, string organization_id, string auth_token)
			{
				if (string.IsNullOrWhiteSpace(organization_id)) return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.RequiredParamNotSent,"Organization ID can not be blank");
				if (string.IsNullOrWhiteSpace(auth_token)) return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.RequiredParamNotSent, "Auth Token can not be blank");
				int sucessCount = 0;int FailCount = 0;
				// These are stored on the instance, so later calls on the same Zoho object see
				// these values too.
				m_organization_id = organization_id;
				m_AuthToken = auth_token;
				
				var url = getUrl(urlType.GetPaymentList);
				// Only the date part is sent, so any time of day on FromDate or ToDate is dropped.
				url = url.Replace("[date_start]", FromDate.ToString("yyyy-MM-dd"));
				url = url.Replace("[date_end]", ToDate.ToString("yyyy-MM-dd"));

				dynamic ret = ABGeneral.ABConvert.JsonToDynamicObject(postData(url,"", requestType.Get));

                // A null response, a nonzero code or an empty payment list all return
                // RequiredParamNotSent, the same code used for missing parameters.
                if(ret == null || ret.code != 0 || ret.customerpayments == null || ret.customerpayments.Count <= 0) 
					return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.RequiredParamNotSent,"No Record Found for the Period");

				foreach (var item in ret.customerpayments)
				{
					// Entries with a blank payment_id are skipped and counted in neither total.
					if (!string.IsNullOrWhiteSpace(ABGeneral.ABConvert.ToString(item.payment_id))) 
					{
						ABGeneral.ABServiceRetObject retRespons = PostReceipt(apiData, ABGeneral.ABConvert.ToString(item.payment_id));
						if (retRespons.ReturnCode == ABGeneral.APIReturnCode.NoError)
						{
							sucessCount ++;
						}
						else 
						{
							FailCount++;
							AddInError("Payment", ABGeneral.ABConvert.ToString(item.payment_id), retRespons.Message);
						}
					}
				}

				// The totals go into the same table as the failures, so the returned JSON holds
				// both.
				AddInError("Invoice", "Sucess", sucessCount.ToString());	
				AddInError("Invoice", "Failed", FailCount.ToString());				
				// NoError is returned even when every payment failed, so callers must read the
				// counts.
				return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.NoError, ""){JsonDataTable = ABGeneral.ABConvert.DataTableToJSon(dtError)};

			}



		}


	}




}
