/*
 * Sends a stored order to another service over HTTP. SavePOSOrder loads the order's rows by
 * enterprise, company and order id and wraps the first table in a JSON object. It then posts that
 * object through postData and turns the reply into an ABServiceRetObject. postData returns the
 * response body, the error.message text from a JSON error reply, or an empty string when neither
 * can be read.
 */
using System;
using System.Text;
using System.Net;
using System.Data;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using MySql.Data.MySqlClient;
using ABGeneral;

namespace ABServer
{
	internal static partial class ABOtherCompanyInteration
	{
		private enum requestType
		{
			Get,
			Post,
			Delete,
			Put
		}

		internal class LANRERIAIntergral
		{
			private string postData(string url, string dataString, ABOtherCompanyInteration.requestType rtype)
			{
				string result = string.Empty;
				WebResponse webResponse = null;
				Stream stream = null;
				try
				{
					// ServicePointManager.SecurityProtocol is a process-wide setting, so this also
					// affects later requests made elsewhere in the process.
					ServicePointManager.SecurityProtocol = (SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
					byte[] bytes = Encoding.UTF8.GetBytes(dataString);
					WebRequest webRequest = WebRequest.Create(url);
					// 12,000,000 ms is a limit of 200 minutes.
					webRequest.Timeout = 12000000;
					webRequest.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
					webRequest.Headers.Add("Authorization", "YOUR_API_KEY");
					if (rtype == ABOtherCompanyInteration.requestType.Delete)
					{
						webRequest.Method = "DELETE";
					}
					else
					{
						if (rtype == ABOtherCompanyInteration.requestType.Post)
						{
							webRequest.Method = "POST";
						}
						else
						{
							if (rtype == ABOtherCompanyInteration.requestType.Put)
							{
								webRequest.Method = "PUT";
							}
							else
							{
								if (rtype == ABOtherCompanyInteration.requestType.Get)
								{
									webRequest.Method = "GET";
								}
							}
						}
					}
					// An empty body never opens the request stream. ContentLength is the encoded
					// byte count, which can exceed the character count; for example, "é" is one
					// character but two UTF-8 bytes.
					if (dataString.Length > 0)
					{
						webRequest.ContentLength = bytes.Length;
						stream = webRequest.GetRequestStream();
						stream.Write(bytes, 0, bytes.Length);
						stream.Close();
					}
					webResponse = webRequest.GetResponse();
					if (webResponse != null)
					{
						using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream()))
						{
							result = streamReader.ReadToEnd();
						}
					}
				}
				catch (WebException ex)
				{
					// A missing Response, or a reply without error.message, throws here and falls
					// to the inner catch, which leaves result empty.
					try
					{
						dynamic d;
						using (WebResponse errResp = ex.Response)
						using (StreamReader errReader = new StreamReader(errResp.GetResponseStream()))
						{
							d = JsonConvert.DeserializeObject(errReader.ReadToEnd());
						}
						// The error text is returned in place of a body, so the caller receives a
						// string in either case.
						result = ABGeneral.ABConvert.ToString(d.error.message);
						ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ABGeneral.ABConvert.ToString(d.error.message));
					}
					catch (Exception ee)
					{
						ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
					}
				}
				finally
				{
					if (stream != null)
					{
						stream.Close();
					}
					if (webResponse != null)
					{
						webResponse.Close();
					}
				}
				return result;
			}

			internal ABServiceRetObject SavePOSOrder(APIExtendedData apiData, string order_id)
			{
				string url = ServiceBaseURL.FCAIntegral + "/FWDataService/SaveUpdate_POSOrder_FromCalveria";
				string error = string.Empty;
				DataSet data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Order, out error, new QueryParamML[]
				{
					new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
					new QueryParamML(ParamTypeML.Guid, apiData.company_id),
					new QueryParamML(ParamTypeML.Guid, order_id)
				});

				// A query error is reported before the dataset is checked for rows.
				if (!string.IsNullOrWhiteSpace(error))
				{
					return new ABServiceRetObject(APIReturnCode.Fail, error);
				}
				if (ABGeneral.ABConvert.IsEmptyDataSet(data))
				{
					return new ABServiceRetObject(APIReturnCode.NoRecordFound, "No Record Found");
				}
				// The payload is one JSON object whose dt_json field holds the first table as
				// JSON.
				dynamic d = new Newtonsoft.Json.Linq.JObject();
				d.dt_json = ABGeneral.ABConvert.DataTableToJSon(data.Tables[0]);
				string data2 = d.ToString(Newtonsoft.Json.Formatting.None);
			
				string json = postData(url, data2, ABOtherCompanyInteration.requestType.Post);
				// The as cast gives null whenever the converted reply is not an
				// ABServiceRetObject.
				return ABGeneral.ABConvert.JsonToClass(typeof(ABServiceRetObject), json) as ABServiceRetObject;
			}
		}
	}
}
