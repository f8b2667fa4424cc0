/*
 * Connects the server's bill records with the tax portal integration layer for e-invoices and
 * e-way bills. Each entry point gets an access token for one GSTIN and hands the bills to the
 * matching Integration call. It then turns each successful per-bill response into queued database
 * changes, which one DataAccess.SetData call writes together. When apiData is null there is no
 * company context: bill data comes from pipe-delimited strings instead of a query, credentials are
 * used as passed, and the e-invoice methods save nothing. Notifications go out only after a
 * successful save, and only when the new mail system is on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Script.Serialization;
using System.ServiceModel.Activation;
using ABGeneral;
using System.Net.Mail;
using static ABGeneral.AbValidateData;
using System.Runtime.Serialization;

namespace ABServer
{
    internal static partial class ABGSPIntegrationService
    {
        internal partial class TaxPro
        {
            #region EInvoice
            internal partial class EInvoice
            {
                /// <summary>
                /// Generates e-invoices for lstInfo under user_gstin and returns the integration
                /// result, with JsonDataTable replaced by the parsed per-bill responses. When
                /// apiData is present, each successful response stores its IRN, acknowledgement and
                /// signed data. It also stores the e-way bill number when the response carries one,
                /// and a usage record when the server is neither in MDB data mode nor offline. All
                /// of these are written by one SetData call after the loop. Failed responses stay
                /// in the returned list but change nothing locally.
                /// </summary>
                internal static ABServiceRetObject GenerateEInvoice(APIExtendedData apiData, string user_gstin, string company_name, List<Integration.GSPIntegrationService.TaxPro.EInvoice.UploadMain> lstInfo, int data_from, string mail_to, string einv_user_name, string einv_password, AbMenuMaster vtype)
                {
                    // A null or empty list returns InvalidInput before any token or portal call is
                    // made.
                    if (lstInfo == null || lstInfo.Count <= 0)
                    {
                        return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: lstInfo");
                    }

                    ABServiceRetObject returnObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
                    string errMsg = string.Empty;
                    // Collects every database change for the batch so that they are written in a
                    // single SetData call rather than one call per bill.
                    List<SetDataInfo> lst = new List<SetDataInfo>();

                    try
                    {
                        // Stored credentials for this GSTIN are looked up only when company
                        // context exists and no user name was passed; without apiData the caller's
                        // credentials are used exactly as given.
                        if ((apiData != null) && (String.IsNullOrWhiteSpace(einv_user_name)))
                        {
                            ABGSPIntegrationService.UserInfo userInfo = ABGSPIntegrationService.GetABUserInfo(apiData, user_gstin);
                            einv_user_name = userInfo.UserName;
                            einv_password = userInfo.UserPassword;
                        }
                        // On success the token travels in Message; any non-OK result is returned
                        // to the caller unchanged.
                        ABServiceRetObject objAccesstoken = GetToken(apiData, user_gstin, einv_user_name, einv_password);
                        if (objAccesstoken.ReturnCode != APIReturnCode.OK)
                        {
                            return objAccesstoken;
                        }

                        // Sends the bills with the token, company name, mail recipient and
                        // credentials; the per-bill outcomes come back as JSON in ret.Message.
                        Integration.IntegrationRetObject ret = Integration.GSPIntegrationService.TaxPro.EInvoice.GenerateEInvoice(user_gstin, company_name, objAccesstoken.Message, lstInfo, mail_to, einv_user_name, einv_password);
                        // A null result counts as failure too, and ReturnFromIntegration converts
                        // it into the service result.
                        if (ret == null || ret.ReturnCode != Integration.IntegrationReturnCode.OK)
                        {
                            // Calls ClearTaxProAccessToken for this GSTIN under the "einv" kind
                            // before returning the failure, so the cached token is dropped
                            // whenever generation fails.
                            ServerLocalStaticData.ClearTaxProAccessToken(user_gstin, "einv");
                            return FABDataService.ReturnFromIntegration(ret);
                        }

                        // The outcomes are read from Message here, not from JsonDataTable as in
                        // the other methods; the as-cast yields null when the parsed object is not
                        // this list type, and the foreach would then throw into the catch below.
                        List<Integration.GSPIntegrationService.EWayResponse> objLst = ABConvert.JsonToClass(typeof(List<Integration.GSPIntegrationService.EWayResponse>), ret.Message) as List<Integration.GSPIntegrationService.EWayResponse>;
                        // Ids of bills whose update was queued, used after the save to send one
                        // notification per bill.
                        List<string> einv_ids = new List<string>();

                        foreach (Integration.GSPIntegrationService.EWayResponse l in objLst)
                        {
                            // Only successful responses lead to saves or mail; failed ones still
                            // reach the caller through objLst.
                            if (l.Success)
                            {
                                // The queued rows need enterprise_id and company_id, so without
                                // apiData nothing is queued and only the mail step below can run.
                                if (apiData != null)
                                {
                                    einv_ids.Add(l.bill_id);
                                    // Parameter order must match the UpdateEInvoiceInfo query: a
                                    // fresh row id and timestamp; the enterprise, company and
                                    // bill; the acknowledgement number; the acknowledgement date
                                    // parsed from text; the IRN; the signed invoice; the signed QR
                                    // code as text; and two empty strings. UpdateEInvoiceInfo
                                    // below queues the same layout.
                                    lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateEInvoiceInfo,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                                        new QueryParamML(ParamTypeML.Guid, l.bill_id, 0),
                                        new QueryParamML(ParamTypeML.String, l.AckNo, 100),
                                        new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFromString(l.AckDt), 0),
                                        new QueryParamML(ParamTypeML.String, l.Irn, 100),
                                        new QueryParamML(ParamTypeML.String, l.SignedInvoice, 0),
                                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(l.SignedQRCode), 0),
                                        new QueryParamML(ParamTypeML.String, "", 0),
                                        new QueryParamML(ParamTypeML.String, "", 0)));

                                    // When the response carries an e-way bill number, it is stored
                                    // against the same bill, with its date and validity parsed
                                    // from text by ToDateTimeFromString.
                                    if (!string.IsNullOrWhiteSpace(l.eway_bill_no))
                                    {
                                        // Record E-Way Bill No
                                        lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateEWayBillInfo,
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                                            new QueryParamML(ParamTypeML.Guid, l.bill_id, 0),
                                            new QueryParamML(ParamTypeML.String, l.eway_bill_no, 0),
                                            new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFromString(l.EwbDt), 0),
                                            new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFromString(l.EwbValidTill), 0)));
                                    }

                                    // The usage record uses the IRN as the document reference, a
                                    // Debit entry, and the response's rate, status and request id.
                                    // Its source tag comes from data_from: 0 gives "AB" and any
                                    // other value gives the second tag. LeftString cuts the
                                    // message to 100 characters.
                                    if (!ABGeneral.offlineparameters.isMDBDataModeforService()
                                        && !ABGeneral.offlineparameters.offlinemode)
                                    {
                                        // Transfer this Call to ASys
                                        lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEwayPayment,
                                            new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                                            new QueryParamML(ParamTypeML.String, company_name, 100),
                                            new QueryParamML(ParamTypeML.String, l.doc_no, 45),
                                            new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFromString(l.doc_date), 0),
                                            new QueryParamML(ParamTypeML.String, l.Irn, 45),
                                            new QueryParamML(ParamTypeML.Int, AbDebitCredit.Debit.GetHashCode(), 0),
                                            new QueryParamML(ParamTypeML.Decimal, l.rate, 0),
                                            new QueryParamML(ParamTypeML.String, data_from == 0 ? "AB" : "LANRERIA", 0),
                                            new QueryParamML(ParamTypeML.Int, l.status, 0),
                                            new QueryParamML(ParamTypeML.String, ABConvert.LeftString(l.message, 100), 0),
                                            new QueryParamML(ParamTypeML.String, l.request_id, 50)));
                                    }
                                }


                                // Send Mail to Party with E-Way Bill No ANd PDF
                                try
                                {
                                    // Mail needs both a recipient and an e-way bill number, and it
                                    // runs even when apiData is null. The inner try keeps a mail
                                    // failure from stopping the loop, so the portal results are
                                    // still saved.
                                    if ((!string.IsNullOrWhiteSpace(mail_to)) && (!string.IsNullOrWhiteSpace(l.eway_bill_no)))
                                    {
                                        MailDetail ma = new MailDetail()
                                        {
                                            strSubject = "Eway Bill No " + l.eway_bill_no + " Generated through CalveRia ",
                                            strMessage = l.eway_mail_message,
                                            emailAddressTo = mail_to,
                                            emailfromDisplayName = "CalveRia-EwayBillService",
                                            mailtype = mailtypes.einvoice
                                        };
                                        // The attachment is the PDF path given in the response,
                                        // and the body is the mail text the response carries.
                                        ma.lstAttachmentPaths.Add(l.eway_mail_pdfPath);
                                        // apiData is passed as is and may be null on this path.
                                        AbAsysncService.SendEmail(apiData, ma);
                                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "EInvoice:EWay:MailSent", "");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The failure is logged at info level with only the exception
                                    // message, and the loop moves on to the next response.
                                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "EInvoice:EWay:Error in PDF" + ex.Message, "");
                                }
                            }
                        }

                        // Nothing is written when no response succeeded or when apiData was null.
                        if (lst.Count > 0)
                        {
                            // All queued changes go in one call; a non-OK result is returned as
                            // is, and then no notifications are sent.
                            returnObj = DataAccess.SetData(apiData, lst);
                            if (returnObj.ReturnCode != APIReturnCode.OK)
                            {
                                return returnObj;
                            }

                            // Notifications follow only a successful save and only under the new
                            // mail system. Each one uses the caller's vtype and the
                            // e-invoice-generated event.
                            if (ABEmailUtility.UseNewMailSystem)
                            {
                                // Send document Notification For All Handled Bills
                                foreach (string l in einv_ids )
                                {
                                    ABNotificationUtility.SendVoucherNotification(apiData, vtype, l, ABDocumentEvent.Send_EInvoiceGenerated, ABNotificationType.AsApplicable);
                                }
                            }
                        }

                        // The returned JsonDataTable holds the parsed responses serialized again,
                        // failed ones included; the return code and message still come from the
                        // portal call.
                        ret.JsonDataTable = ABConvert.ClassToJson(objLst);
                        return FABDataService.ReturnFromIntegration(ret);
                    }
                    catch (Exception ex)
                    {
                        // Any exception, from parsing, mail set-up outside the inner try, or
                        // saving, is logged and returned as InternalError naming the method; rows
                        // already written by SetData are left as they are.
                        ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                        return new ABGeneral.ABServiceRetObject(APIReturnCode.InternalError, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
                    }
                }

                /// <summary>
                /// Accepts bill_ids only if every character is a hex digit, a dash, comma, single
                /// quote, space, brace or double quote, which are the characters of a list of
                /// quoted GUIDs. For example, "'0a1b-ff','c3d4'" passes, while a g or a semicolon
                /// makes it fail. Null or empty returns true. Both callers check it before passing
                /// the string as a ReplaceInQuery parameter.
                /// </summary>
                private static bool IsSafeIdList(string ids)
                {
                    if (string.IsNullOrEmpty(ids))
                    {
                        return true;
                    }
                    foreach (char ch in ids)
                    {
                        // Uri.IsHexDigit accepts 0-9, a-f and A-F, and IndexOf returns -1 when the
                        // character is not in the allowed punctuation.
                        if (!Uri.IsHexDigit(ch) && "-,' {}\"".IndexOf(ch) < 0)
                        {
                            return false;
                        }
                    }
                    return true;
                }

                /// <summary>
                /// Fetches the current e-invoice details of existing bills from the portal and
                /// returns dtOut, which the integration call fills, as JSON. With apiData, the
                /// bills come from a query over bill_ids, and successful results are stored in the
                /// same layout GenerateEInvoice uses. Without apiData, each lstEInvoice entry reads
                /// "id|vno|vdate|location GST number", and nothing is saved.
                /// </summary>
                internal static ABServiceRetObject UpdateEInvoiceInfo(APIExtendedData apiData, string bill_ids, List<string> lstEInvoice, string einv_user_name, string einv_password)
                {
                    DataSet ds = null;
                    string errMsg = "";

                    if (apiData != null)
                    {
                        // Rejected before any query runs; IsSafeIdList lists the accepted
                        // characters.
                        if (!IsSafeIdList(bill_ids))
                        {
                            return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: bill_ids");
                        }
                        // The bill_ids text goes into the query through ReplaceInQuery, scoped by
                        // enterprise and company, and any error text from GetData ends the call
                        // with InternalError.
                        ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.UpdateEInvoiceInfo, out errMsg
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, bill_ids, 0)
                        );
                        if (!string.IsNullOrWhiteSpace(errMsg))
                        {
                            return new ABServiceRetObject(APIReturnCode.InternalError, errMsg);
                        }
                    }
                    else
                    {
                        // Builds an in-memory table with the same column names the rest of the
                        // method reads, so both sources are handled the same way after this point.
                        ds = new DataSet();
                        DataTable dtBillRecords = new DataTable();
                        dtBillRecords.Columns.Add("id");
                        dtBillRecords.Columns.Add("vno");
                        dtBillRecords.Columns.Add("vdate");
                        dtBillRecords.Columns.Add("location_gst_no");
                        // Each entry must split into at least four parts. A shorter entry, or a
                        // null lstEInvoice, throws here, outside the try block, so the exception
                        // reaches the caller without being logged.
                        foreach (string str in lstEInvoice)
                        {
                            string[] fields = str.Split('|');

                            DataRow r = dtBillRecords.NewRow();
                            r["id"] = fields[0];
                            r["vno"] = fields[1];
                            r["vdate"] = fields[2];
                            r["location_gst_no"] = fields[3];
                            dtBillRecords.Rows.Add(r);
                        }
                        ds.Tables.Add(dtBillRecords);
                    }

                    // Covers both an empty query result and an empty lstEInvoice.
                    if (ABConvert.IsEmptyDataSet(ds))
                    {
                        return new ABServiceRetObject(APIReturnCode.InternalError, "No Selected record is available for Fetch IRN");
                    }
                
                    DataTable dtOut = new DataTable();
                    ABServiceRetObject returnObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
                    try
                    {
                        // The whole batch goes out under one GSTIN. For multi-location companies,
                        // and without apiData, it is the first row's location_gst_no; otherwise it
                        // is the company's own GST number from the basic setup.
                        string gst_no_for_token = string.Empty;
                        if (apiData != null)
                        {
                            if (ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location == true)
                            {
                                // Multilocation.
                                gst_no_for_token = ABConvert.ToString(ds.Tables[0].Rows[0]["location_gst_no"]);
                            }
                            else
                            {
                                // Not Multi Location. So use current location.
                                gst_no_for_token = ServerStatic.GetCompanyBasicSetup(apiData).vat_gst_no;
                            }
                        }
                        else
                        {
                            gst_no_for_token = ABConvert.ToString(ds.Tables[0].Rows[0]["location_gst_no"]);
                        }

                        // Stored credentials are looked up for the GSTIN chosen above, not for the
                        // caller, when company context exists and no user name was given.
                        if ((apiData != null) && (string.IsNullOrWhiteSpace(einv_user_name)))
                        {
                            ABGSPIntegrationService.UserInfo userInfo = ABGSPIntegrationService.GetABUserInfo(apiData, gst_no_for_token);
                            einv_user_name = userInfo.UserName;
                            einv_password = userInfo.UserPassword;
                        }

                        // On success the token is in Message and is copied into the request below;
                        // a failure is returned unchanged.
                        ABServiceRetObject objAccesstoken = GetToken(apiData, gst_no_for_token, einv_user_name, einv_password);
                        if (objAccesstoken.ReturnCode != APIReturnCode.OK)
                        {
                            return objAccesstoken;
                        }

                        Integration.GSPIntegrationService.TaxPro.EInvoice.GetInfoInput objInput = new Integration.GSPIntegrationService.TaxPro.EInvoice.GetInfoInput();
                        objInput.userGstin = gst_no_for_token;
                        objInput.token = objAccesstoken.Message;
                        objInput.einv_user_name = einv_user_name;
                        objInput.einv_password = einv_password;

                        if (!AbValidateData.IsNotValidDataSet(ds))
                        {
                            foreach (DataRow r in ds.Tables[0].Rows)
                            {
                                Integration.GSPIntegrationService.TaxPro.EInvoice.GetInfoInput.DetailInfo objDetail = new Integration.GSPIntegrationService.TaxPro.EInvoice.GetInfoInput.DetailInfo();
                                objDetail.bill_id = ABConvert.ToString(r["id"]);
                                objDetail.docNum = ABConvert.ToString(r["vno"]);
                                // ToDateTime reads either the stored value or the string from
                                // lstEInvoice, and the request carries it as dd/MM/yyyy text.
                                objDetail.docDate = ABConvert.ToDateTime(r["vdate"]).ToString("dd/MM/yyyy");
                                objInput.detail.Add(objDetail);
                            }
                        }

                        // The integration call fills dtOut and returns the per-bill outcomes as
                        // JSON in JsonDataTable.
                        Integration.IntegrationRetObject objRet = Integration.GSPIntegrationService.TaxPro.EInvoice.GetEInvoiceInfo(objInput, dtOut);
                        // Unlike GenerateEInvoice, this failure path does not clear the cached
                        // token.
                        if (objRet == null || (objRet.ReturnCode != Integration.IntegrationReturnCode.OK))
                        {
                            return FABDataService.ReturnFromIntegration(objRet);
                        }

                        List<Integration.GSPIntegrationService.EWayResponse> objLst = ABConvert.JsonToClass(typeof(List<Integration.GSPIntegrationService.EWayResponse>), objRet.JsonDataTable) as List<Integration.GSPIntegrationService.EWayResponse>;
                        // Results are written back only with company context; without it the
                        // method just returns what the portal reported.
                        if (apiData != null)
                        {
                            List<SetDataInfo> lst = new List<SetDataInfo>();
                            foreach (Integration.GSPIntegrationService.EWayResponse l in objLst)
                            {
                                if (l.Success)
                                {
                                    lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateEInvoiceInfo,
                                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                                        new QueryParamML(ParamTypeML.Guid, l.bill_id, 0),
                                        new QueryParamML(ParamTypeML.String, l.AckNo, 100),
                                        new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFromString(l.AckDt), 0),
                                        new QueryParamML(ParamTypeML.String, l.Irn, 100),
                                        new QueryParamML(ParamTypeML.String, l.SignedInvoice, 0),
                                        new QueryParamML(ParamTypeML.String, ABConvert.ToString(l.SignedQRCode), 0),
                                        new QueryParamML(ParamTypeML.String, "", 0),
                                        new QueryParamML(ParamTypeML.String, "", 0)));
                                }
                            }
                            if (lst.Count > 0)
                            {
                                // A failed update returns the failing save result in place of
                                // the fetched data.
                                ABServiceRetObject retSave = DataAccess.SetData(apiData, lst);
                                if (retSave.ReturnCode != APIReturnCode.OK)
                                {
                                    return retSave;
                                }
                            }
                        }

                        // The caller gets the table filled by the integration call, not objLst,
                        // passed through ReturnOK whatever the per-bill outcomes were.
                        returnObj.JsonDataTable = ABConvert.DataTableToJSon(dtOut);
                        return ABGeneral.AbGeneralFunction.ReturnOK(returnObj);
                    }
                    catch (Exception ex)
                    {
                        ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                        return new ABGeneral.ABServiceRetObject(APIReturnCode.InternalError, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
                    }
                }

                /// <summary>
                /// Cancels the IRNs of the selected bills at the portal with CancelReason. With
                /// apiData, each successful cancellation is marked on its bill, and the first
                /// bill's e-way bill is marked too when one exists. Without apiData, each
                /// lstEInvoice entry reads "bill_id|irn|vno|location GST number|e-way bill no", and
                /// nothing is saved. Returns dtOut, as filled by the integration call, as JSON.
                /// </summary>
                internal static ABServiceRetObject CancelEInvoice(APIExtendedData apiData, string CancelReason, string bill_ids, List<string> lstEInvoice, string einv_user_name, string einv_password)
                {
                    DataSet ds = null;
                    string errMsg = "";
                    // Stays None unless the query returns rows; it is read from the first row only
                    // and used for every notification.
                    AbMenuMaster vtype = AbMenuMaster.None;

                    if (apiData != null)
                    {
                        if (!IsSafeIdList(bill_ids))
                        {
                            return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: bill_ids");
                        }
                        // Same ReplaceInQuery lookup as UpdateEInvoiceInfo but with the cancel
                        // query, whose rows are read for bill_id, irn, vno, location_gst_no,
                        // eway_bill_no and vtype.
                        ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.CancelEInvoice, out errMsg
                        , new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, bill_ids, 0)
                        );
                        if (!string.IsNullOrWhiteSpace(errMsg))
                        {
                            return new ABServiceRetObject(APIReturnCode.InternalError, errMsg);
                        }

                        if (!AbValidateData.IsNotValidDataSet(ds))
                        {
                            vtype = (AbMenuMaster)ABConvert.ToInt32(ds.Tables[0].Rows[0]["vtype"]);
                        }
                    }
                    else
                    {
                        ds = new DataSet();
                        DataTable dtBillRecords = new DataTable();
                        dtBillRecords.Columns.Add("bill_id");
                        dtBillRecords.Columns.Add("irn");
                        dtBillRecords.Columns.Add("vno");
                        dtBillRecords.Columns.Add("location_gst_no");
                        dtBillRecords.Columns.Add("eway_bill_no");
                        // Needs five parts per entry; a shorter entry throws here, outside the
                        // try, and reaches the caller.
                        foreach (string str in lstEInvoice)
                        {
                            string[] fields = str.Split('|');

                            DataRow r = dtBillRecords.NewRow();
                            r["bill_id"] = fields[0];
                            r["irn"] = fields[1];
                            r["vno"] = fields[2];
                            r["location_gst_no"] = fields[3];
                            r["eway_bill_no"] = fields[4];
                            dtBillRecords.Rows.Add(r);
                        }
                        ds.Tables.Add(dtBillRecords);
                    }
                    if (ABConvert.IsEmptyDataSet(ds))
                    {
                        return new ABServiceRetObject(APIReturnCode.InternalError, "No Selected record is available for Cancel Invoice");
                    }

                    DataTable dtOut = new DataTable();
                    ABServiceRetObject returnObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
                    try
                    {
                        // The GSTIN is chosen as in UpdateEInvoiceInfo: the first row's location
                        // for multi-location companies or when there is no apiData, and otherwise
                        // the company GST number.
                        string gst_no_for_token = string.Empty;
                        if (apiData != null)
                        {
                            if (ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location == true)
                            {
                                // Multilocation.
                                gst_no_for_token = ABConvert.ToString(ds.Tables[0].Rows[0]["location_gst_no"]);
                            }
                            else
                            {
                                // Not Multi Location. So use current location.
                                gst_no_for_token = ServerStatic.GetCompanyBasicSetup(apiData).vat_gst_no;
                            }
                        }
                        else
                        {
                            gst_no_for_token = ABConvert.ToString(ds.Tables[0].Rows[0]["location_gst_no"]);
                        }

                        if ((apiData != null) && (string.IsNullOrWhiteSpace(einv_user_name)))
                        {
                            ABGSPIntegrationService.UserInfo userInfo = ABGSPIntegrationService.GetABUserInfo(apiData, gst_no_for_token);
                            einv_user_name = userInfo.UserName;
                            einv_password = userInfo.UserPassword;
                        }

                        // Stored credentials were resolved above for the chosen GSTIN; a token
                        // failure is returned unchanged.
                        ABServiceRetObject objAccesstoken = GetToken(apiData, gst_no_for_token, einv_user_name, einv_password);
                        if (objAccesstoken.ReturnCode != APIReturnCode.OK)
                        {
                            return objAccesstoken;
                        }

                        Integration.GSPIntegrationService.TaxPro.EInvoice.CancelInput objInput = new Integration.GSPIntegrationService.TaxPro.EInvoice.CancelInput();
                        objInput.userGstin = gst_no_for_token;
                        objInput.CancelReason = CancelReason;
                        objInput.token = objAccesstoken.Message;
                        objInput.einv_user_name = einv_user_name;
                        objInput.einv_password = einv_password;

                        // Only the first row's e-way bill number is sent, one per request however
                        // many bills are selected, and the save step below links it back to that
                        // first bill.
                        objInput.eway_bill_no = ABConvert.ToString(ds.Tables[0].Rows[0]["eway_bill_no"]);

                        if (!AbValidateData.IsNotValidDataSet(ds))
                        {
                            foreach (DataRow r in ds.Tables[0].Rows)
                            {
                                Integration.GSPIntegrationService.TaxPro.EInvoice.CancelInput.DetailInfo objDetail = new Integration.GSPIntegrationService.TaxPro.EInvoice.CancelInput.DetailInfo();
                                objDetail.bill_id = ABConvert.ToString(r["bill_id"]);
                                objDetail.irn = ABConvert.ToString(r["irn"]);
                                objDetail.vno = ABConvert.ToString(r["vno"]);
                                objInput.detail.Add(objDetail);
                            }
                        }

                        // The integration call fills dtOut and returns the per-bill outcomes as
                        // JSON in JsonDataTable.
                        Integration.IntegrationRetObject objRet = Integration.GSPIntegrationService.TaxPro.EInvoice.CancelEInvoice(objInput, dtOut);
                        if (objRet == null || (objRet.ReturnCode != Integration.IntegrationReturnCode.OK))
                        {
                            return FABDataService.ReturnFromIntegration(objRet);
                        }

                        List<Integration.GSPIntegrationService.EWayResponse> objLst = ABConvert.JsonToClass(typeof(List<Integration.GSPIntegrationService.EWayResponse>), objRet.JsonDataTable) as List<Integration.GSPIntegrationService.EWayResponse>;
                        // Ids of bills whose cancellation is queued for saving, used for
                        // notifications after the save.
                        List<string> einv_ids = new List<string>();

                        if (apiData != null)
                        {
                            List<SetDataInfo> lst = new List<SetDataInfo>();
                            foreach (Integration.GSPIntegrationService.EWayResponse l in objLst)
                            {
                                if (l.Success)
                                {
                                    // The acknowledgement date is read as dd/MM/yyyy. When the
                                    // parse gives DBMinimumDate, the server's current time is used
                                    // as the cancel date instead.
                                    DateTime cdate = ABConvert.ToDateTimeFrom_DDMMYYYY(l.AckDt);
                                    if (cdate == ABConvert.DBMinimumDate)
                                    {
                                        cdate = DateTime.Now;
                                    }
                                    einv_ids.Add(l.bill_id);
                                    // Records the cancel reason and cancel date on the bill
                                    // itself.
                                    lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateEInvoiceCancelBillInfo,
                                        new QueryParamML(ParamTypeML.Guid, l.bill_id, 0),
                                        new QueryParamML(ParamTypeML.String, CancelReason, 0),
                                        new QueryParamML(ParamTypeML.Date, cdate, 0)));
                                    // The e-way bill cancelled before the IRN (the first bill's) is kept as cancelled on its invoice.
                                    if (!string.IsNullOrWhiteSpace(objInput.eway_bill_no) && l.bill_id == objInput.detail[0].bill_id)
                                        lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateEWayCancelBillInfo, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, l.bill_id), new QueryParamML(ParamTypeML.Date, cdate)));
                                }
                            }
                            // A failed save is returned as is and skips notifications; after a
                            // successful save, each cancelled bill gets a cancellation
                            // notification with the first row's vtype.
                            if (lst.Count > 0)
                            {
                                ABServiceRetObject ret = DataAccess.SetData(apiData, lst);
                                if (ret.ReturnCode != APIReturnCode.OK)
                                {
                                    return ret;
                                }
                                if (ret.ReturnCode == APIReturnCode.OK)
                                {
                                    if (ABEmailUtility.UseNewMailSystem)
                                    {
                                        // Send document Notification For All Handled Bills
                                        foreach (string l in einv_ids)
                                        {
                                            ABNotificationUtility.SendVoucherNotification(apiData, vtype, l, ABDocumentEvent.Send_EInvoice_Cancelled, ABNotificationType.AsApplicable);
                                        }
                                    }
                                }
                            }
                        }

                        // The result is OK when the portal call and any local save succeeded.
                        returnObj.JsonDataTable = ABConvert.DataTableToJSon(dtOut);
                        return ABGeneral.AbGeneralFunction.ReturnOK(returnObj);
                    }
                    catch (Exception ex)
                    {
                        ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                        return new ABGeneral.ABServiceRetObject(APIReturnCode.InternalError, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
                    }
                }
            }
            #endregion

            #region EWay
            [DataContract()]
            internal partial class EWay
            {
                /// <summary>
                /// Returns an e-way access token for user_gstin in Message, reusing the one cached
                /// under the "eway" kind when present. Otherwise it resolves stored credentials
                /// when apiData exists and no user name was passed, asks the integration layer for
                /// a token, caches it and returns it. A failed or null result is converted and
                /// returned, and the cache is left untouched.
                /// </summary>
                private static ABServiceRetObject GetToken(APIExtendedData apiData, string user_gstin, string einv_user_name, string einv_password)
                {
                    string token = ServerLocalStaticData.GetTaxProAccessToken(user_gstin, "eway");
                    // Any non-blank cached value is returned without checking it against the
                    // portal.
                    if (false == string.IsNullOrWhiteSpace(token))
                    {
                        return new ABServiceRetObject(APIReturnCode.OK, token);
                    }

                    if ((apiData != null) && (String.IsNullOrWhiteSpace(einv_user_name)))
                    {
                        ABGSPIntegrationService.UserInfo userInfo = ABGSPIntegrationService.GetABUserInfo(apiData, user_gstin);
                        einv_user_name = userInfo.UserName;
                        einv_password = userInfo.UserPassword;
                    }

                    Integration.IntegrationRetObject ret = Integration.GSPIntegrationService.TaxPro.EWay.GetToken(user_gstin,einv_user_name,einv_password);
                    if (ret == null || ret.ReturnCode != Integration.IntegrationReturnCode.OK)
                    {
                        return FABDataService.ReturnFromIntegration(ret);
                    }

                    token = ret.Message;
                    ServerLocalStaticData.SetTaxProAccessToken(user_gstin, "eway", token);

                    return new ABServiceRetObject(APIReturnCode.OK, token);
                }

                /// <summary>
                /// Generates e-way bills for info.billLists. It fills dtResult through the
                /// integration call and returns it as JSON along with the document files the call
                /// produced. The token and credentials come from the first bill's userGstin, so the
                /// batch goes out under that one GSTIN. Successful bills with apiData get their
                /// e-way number, date and validity stored; usage records can be queued for every
                /// response.
                /// </summary>
                internal static ABServiceRetObject GenerateEWayBill(APIExtendedData apiData, string company_name, Integration.GSPIntegrationService.TaxPro.EWay.BillUploadMain info, int data_from, DataTable dtResult, string mail_to, string eway_user_name, string eway_password, AbMenuMaster vtype)
                {
                    // Null info, a null bill list or an empty one return InvalidInput before any
                    // portal call.
                    if ((info == null) || (info.billLists == null) || (info.billLists.Count <= 0))
                    {
                        return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: info");
                    }

                    ABServiceRetObject returnObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
                    string errMsg = string.Empty;
                    List<SetDataInfo> lst = new List<SetDataInfo>();
                    // Replaced by the integration result's file list, then returned to the caller
                    // as received.
                    List<byte[]> lstDocumentFile = new List<byte[]>();
                    try
                    {
                        // The first bill's userGstin drives the credential lookup and the token
                        // for the whole batch.
                        string user_gstin = info.billLists[0].userGstin;
                        if ((apiData != null) && (String.IsNullOrWhiteSpace(eway_user_name)))
                        {
                            ABGSPIntegrationService.UserInfo userInfo = ABGSPIntegrationService.GetABUserInfo(apiData, user_gstin);
                            eway_user_name = userInfo.UserName;
                            eway_password = userInfo.UserPassword;
                        }
                        ABServiceRetObject objAccesstoken = GetToken(apiData, user_gstin, eway_user_name, eway_password);
                        if (objAccesstoken.ReturnCode != APIReturnCode.OK)
                        {
                            return objAccesstoken;
                        }

                        // The integration call fills dtResult, returns the per-bill outcomes in
                        // JsonDataTable and returns the generated documents in ListDocumentFile.
                        Integration.IntegrationRetObject ret = Integration.GSPIntegrationService.TaxPro.EWay.GenerateEWayBill(company_name, objAccesstoken.Message, info, dtResult, mail_to, eway_user_name, eway_password);
                        if (ret == null || ret.ReturnCode != Integration.IntegrationReturnCode.OK)
                        {
                            return FABDataService.ReturnFromIntegration(ret);
                        }

                        List<Integration.GSPIntegrationService.EWayResponse> objLst = ABConvert.JsonToClass(typeof(List<Integration.GSPIntegrationService.EWayResponse>), ret.JsonDataTable) as List<Integration.GSPIntegrationService.EWayResponse>;
                        lstDocumentFile = ret.ListDocumentFile;
                        List<string> bill_ids = new List<string>();
                        foreach (Integration.GSPIntegrationService.EWayResponse l in objLst)
                        {
                            if (l.Success)
                            {
                                if (apiData != null)
                                {
                                    bill_ids.Add(l.bill_id);
                                    // The generation date and validity are parsed as dd/MM/yyyy
                                    // from AckDt and EwbValidTill, whereas the e-invoice path uses
                                    // ToDateTimeFromString with EwbDt.
                                    lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateEWayBillInfo,
                                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                                        new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                                        new QueryParamML(ParamTypeML.Guid, l.bill_id, 0),
                                        new QueryParamML(ParamTypeML.String, l.eway_bill_no, 0),
                                        new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFrom_DDMMYYYY(l.AckDt), 0),
                                        new QueryParamML(ParamTypeML.Date, ABConvert.ToDateTimeFrom_DDMMYYYY(l.EwbValidTill), 0)));
                                }

                                // Here mail goes out for every success when mail_to is set, even
                                // when apiData is null. A mail failure is logged and does not
                                // stop the save of a generation the portal accepted.
                                try
                                {
                                if (!string.IsNullOrWhiteSpace(mail_to))
                                {
                                    // Send Mail to Party with E-Way Bill No ANd PDF
                                    MailDetail ma = new MailDetail()
                                    {
                                        strSubject = "Eway Bill No " + l.eway_bill_no + " Generated through CalveRia ",
                                        strMessage = l.eway_mail_message,
                                        emailAddressTo = mail_to,
                                        emailfromDisplayName = "CalveRia-EwayBillService",
                                        mailtype = mailtypes.einvoice
                                    };
                                    ma.lstAttachmentPaths.Add(l.eway_mail_pdfPath);
                                    AbAsysncService.SendEmail(apiData, ma);
                                }
                                }
                                catch (Exception ex)
                                {
                                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "EWay:Error in PDF" + ex.Message, "");
                                }
                            }
                            // This block sits outside the success check, so when the server is
                            // neither in MDB data mode nor offline a usage record is queued for
                            // every response, failed or not, and also when apiData is null. Status
                            // and message carry each outcome. The e-way bill number is the
                            // document reference here, doc_date is passed as the raw response
                            // value, and the message is trimmed to 100 characters.
                            if (!ABGeneral.offlineparameters.isMDBDataModeforService()
                                && !ABGeneral.offlineparameters.offlinemode)
                            {
                                // Transfer this Call to ASys
                                lst.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEwayPayment,
                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                                    new QueryParamML(ParamTypeML.String, company_name, 100),
                                    new QueryParamML(ParamTypeML.String, l.doc_no, 45),
                                    new QueryParamML(ParamTypeML.Date, l.doc_date, 0),
                                    new QueryParamML(ParamTypeML.String, l.eway_bill_no, 45),
                                    new QueryParamML(ParamTypeML.Int, AbDebitCredit.Debit.GetHashCode(), 0),
                                    new QueryParamML(ParamTypeML.Decimal, l.rate, 0),
                                    new QueryParamML(ParamTypeML.String, data_from == 0 ? "AB" : "LANRERIA", 0),
                                    new QueryParamML(ParamTypeML.Int, l.status, 0),
                                    new QueryParamML(ParamTypeML.String, ABConvert.LeftString(l.message,100), 0),
                                    new QueryParamML(ParamTypeML.String, l.request_id, 50)));
                            }
                        }

                        // Nothing is saved when no update or usage record was queued.
                        if (lst.Count > 0)
                        {
                            // Unlike the e-invoice methods, a failed save is not returned here:
                            // the method still reports OK with the portal results, and only the
                            // notifications are skipped.
                            ABServiceRetObject ret1 = DataAccess.SetData(apiData, lst);
                            if (ret1.ReturnCode == APIReturnCode.OK)
                            {
                                if (ABEmailUtility.UseNewMailSystem)
                                {
                                    // Send document Notification For All Handled Bills
                                    foreach (string l in bill_ids)
                                    {
                                        // One e-way-bill-generated notification for each bill
                                        // whose update was queued.
                                        ABNotificationUtility.SendVoucherNotification(apiData, vtype, l, ABDocumentEvent.Send_EwayBillGenerated, ABNotificationType.AsApplicable);
                                    }
                                }
                            }
                        }

                        // dtResult is the caller's table as filled by the integration call, and
                        // the document files are passed through with it.
                        returnObj.JsonDataTable = ABConvert.DataTableToJSon(dtResult);
                        returnObj.ListDocumentFile = lstDocumentFile;
                        return ABGeneral.AbGeneralFunction.ReturnOK(returnObj);
                    }
                    catch (Exception ex)
                    {
                        ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                        return new ABGeneral.ABServiceRetObject(APIReturnCode.InternalError, "API: " + MethodBase.GetCurrentMethod() + Environment.NewLine + ex.Message.ToString());
                    }
                }

            }
            #endregion
        }
    }
}
