/*
 * Fetches the invoices in a date range from a remote service and posts each one as a bill. It
 * checks the credentials, stores them in instance fields, fills the date placeholders in the URL
 * and sends a GET request. It then calls PostBill for each invoice ID and counts the successes and
 * failures. Both totals are added to dtError, which is returned as JSON.
 */
using System;
using ABGeneral;

namespace ABServer
{
    static partial class ABOtherCompanyInteration
    {
        internal partial class Zoho
        {
            internal ABServiceRetObject PostBills(APIExtendedData apiData, DateTime FromDate, DateTime ToDate, string organization_id, string auth_token)
            {

                int retCount = 0;
                int retFailedCount = 0;
                // A blank or whitespace-only organization ID fails before anything else. The token
                // is checked only after the ID passes.
                if (string.IsNullOrWhiteSpace(organization_id))
                {

                    return new ABServiceRetObject(APIReturnCode.Failed, "Organization ID can not be blank");


                }
                else if (string.IsNullOrWhiteSpace(auth_token))
                {

                    return new ABServiceRetObject(APIReturnCode.Failed, "Auth Token can not be blank");


                }

                // Both values are kept in instance fields before the URL is built and the request
                // is sent.
                m_organization_id = organization_id;
                m_AuthToken = auth_token;

                string url = getUrl(urlType.GetInvoiceList);
                // Only the date part is used, so the time of day in FromDate or ToDate is dropped.
                url = url.Replace("[date_start]", FromDate.ToString("yyyy-MM-dd"));
                url = url.Replace("[date_end]", ToDate.ToString("yyyy-MM-dd"));





                var retString = postData(url, "", requestType.Get);
                var jsonData = ABGeneral.ABConvert.JsonToDynamicObject(retString);

                // Processing goes on only if the response parses, its code is 0 and it has at
                // least one invoice. Anything else returns Failed.
                if (jsonData != null && ABGeneral.ABConvert.ToInt32(jsonData.code) == 0 && jsonData.invoices != null && jsonData.invoices.Count > 0)
                {

                    foreach (var q in jsonData.invoices)
                    {
                        // An invoice with a blank ID is skipped and counted in neither total.
                        if (!string.IsNullOrWhiteSpace(ABGeneral.ABConvert.ToString(q.invoice_id)))
                        {
                            // Invoices are posted one at a time. Any return code other than
                            // Success counts as a failure.
                            if (PostBill(apiData, ABGeneral.ABConvert.ToString(q.invoice_id)).ReturnCode == APIReturnCode.Success)
                            {
                                retCount = retCount + 1;

                            }
                            else
                            {
                                retFailedCount++;
                            }

                        }

                    }


                }
                else
                {
                    return new ABServiceRetObject(APIReturnCode.Failed, "No Record Found for the Period");


                }

                // The result is Success even when every invoice failed, so callers must read the
                // counts in the returned table.
                AddInError("Invoice", "Sucess", retCount.ToString());
                AddInError("Invoice", "Failed", retFailedCount.ToString());
                return new ABServiceRetObject(APIReturnCode.Success, "")
                {
                    JsonDataTable = ABGeneral.ABConvert.DataTableToJSon(dtError)
                };

            }




        }
    }

}
