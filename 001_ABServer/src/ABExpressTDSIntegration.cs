/*
 * Connects the company's TDS data to the Express TDS service. The OTP request goes straight to the
 * integration, and Signup saves the setup the service returns as the ExpressTDS integration
 * config. The detail and transaction entry points each build the request context and stop on an
 * expired subscription. They then call GetDedID, which logs in with the stored setup and yields
 * the deductor id plus a login token; a blank deductor id is fetched and stored in
 * con_setup_general. ExpressTDS_AddTransaction then walks the TDS rows for a date range, creates
 * missing deductees through SaveDeductee, obtains return ids through GetReturnID and gathers
 * per-row failures into a table.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using ABGeneral;
using DatabaseType = ABGeneral.DatabaseType;
using System.Reflection;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static class ABExpressTDSIntegration
    {
        /// <summary>
        /// Converts any value to its string form (null becomes empty) and escapes it with
        /// MySqlHelper.EscapeString, for use inside the single-quoted literals of the queries built
        /// in this class.
        /// </summary>
        private static string SqlValue(object value)
        {
            return MySqlHelper.EscapeString(Convert.ToString(value));
        }

        /// <summary>
        /// Asks Express TDS for the deductor id of a TAN using a login token, writes it to
        /// con_setup_general.deductor_id for the current company and returns it in JsonDataTable.
        /// GetDedID calls this only when the stored id is blank.
        /// </summary>
        private static ABServiceRetObject GetDeductorID(APIExtendedData apiData, string tan, string login_token)
        {
            if (apiData == null)
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, "Invalid api data");
            }

            try
            {
                Integration.IntegrationRetObject result = Integration.ExpressTDSIntegration.GetDeductorID(tan, login_token);
                if (result == null)
                {
                    return new ABServiceRetObject(APIReturnCode.CustomError, "Null Response");
                }

                if (result.ReturnCode != Integration.IntegrationReturnCode.Pass)
                {
                    return new ABServiceRetObject(APIReturnCode.CustomError, result.Message);
                }

                // On success the integration returns the deductor id in Message, not in
                // JsonDataTable.
                string deductor_id = result.Message;

                ABServiceRetObject retObject = FABDataService.ExecuteMisc(apiData, "Update con_setup_general set deductor_id='" + SqlValue(deductor_id) + "' where company_id = '" + SqlValue(apiData.company_id) + "'", DatabaseType.Online,
                    null);

                // If the update fails, its error is returned and the fetched id is dropped, so the
                // next call asks Express TDS again.
                if (retObject.ReturnCode != APIReturnCode.Pass)
                {
                    return retObject;
                }

                // The id goes in JsonDataTable because GetDedID reads it from there.
                retObject.JsonDataTable = deductor_id;
                
                return retObject;
            }
            catch (Exception ex)
            {
                // Any exception from the integration or the update becomes a CustomError carrying
                // the exception text.
                return new ABServiceRetObject(APIReturnCode.CustomError, ex.Message);
            }
        }
        
        /// <summary>
        /// Reads the ExpressTDS config row, decodes it to AbIIntegrationConfigResponse, then
        /// decodes its config_value into the setup whose mobile_no and password GetDedID uses to
        /// log in. Any failure gives null and the message.
        /// </summary>
        internal static Integration.ExpressTDSIntegration.IntegrationSetup GetSetup(APIExtendedData apiData, out string strError)
        {
            strError = "";

            ABServiceRetObject retObject = FABConfigurationService.Display_Integration_Config(apiData, "", "", Integration.AbIntegrationType.ExpressTDS);
            if (retObject == null || retObject.ReturnCode != APIReturnCode.Pass)
            {
                strError = "Integration_Config not found";
                return null;
            }

            AbIIntegrationConfigResponse response = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), retObject.JsonDataTable) as AbIIntegrationConfigResponse;
            if (response == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            Integration.ExpressTDSIntegration.IntegrationSetup result = ABConvert.JsonToClass(typeof(Integration.ExpressTDSIntegration.IntegrationSetup), response.config_value) as Integration.ExpressTDSIntegration.IntegrationSetup;
            if (result == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            return result;
        }

        /// <summary>
        /// Needs no request context or subscription check; the integration result is converted
        /// directly.
        /// </summary>
        internal static ABServiceRetObject GetOTPForSignup(string mobile_no, string email)
        {
            return FABDataService.ReturnFromIntegration(Integration.ExpressTDSIntegration.GetOTPForSignup(mobile_no, email));
        }
        /// <summary>
        /// Registers with Express TDS using the OTP and verification id pair and the company name.
        /// The setup returned by the service is then stored as this company's ExpressTDS
        /// integration config.
        /// </summary>
        internal static ABServiceRetObject ExpressTDS_Signup(Integration.ExpressTDSIntegration.IntegrationSetup info, string otp, string otp_verification_id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.CustomError, "Error");

            // When no request context is obtained, retObject is returned as it stands after this
            // call.
            APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject, false, "");
            if (apiData == null)
            {
                return retObject;
            }

            if (FABDataService.IsSubscriptionExpired(apiData))
            {
                return new ABServiceRetObject(APIReturnCode.SubscriptionIsExpired, "SubscriptionExpired");
            }

            Integration.IntegrationRetObject result = Integration.ExpressTDSIntegration.Signup(info, otp, otp_verification_id, ServerStatic.GetCompanyBasicSetup(apiData).company_name);
            if (result == null)
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, "Null Response");
            }

            if (result.ReturnCode != Integration.IntegrationReturnCode.Pass)
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, result.Message);
            }
            
            List<SetDataInfo> listsaveinfo = new List<SetDataInfo>();
            // The config save is placed in listsaveinfo, which DataAccess.SetData writes below, so
            // the SetData call must come after this one.
            retObject = FABConfigurationService.SaveUpdate_Integration_Config(apiData, "", "", Integration.AbIntegrationType.ExpressTDS, result.JsonDataTable,  listsaveinfo);
            if (retObject.ReturnCode != APIReturnCode.Pass)
            {
                return retObject;
            }

            retObject = DataAccess.SetData(apiData, listsaveinfo);
            return retObject;
        }

        /// <summary>
        /// Returns Pass with the deductor id in Message and a fresh Express TDS login token in
        /// JsonDataTable. When the company has no con_setup_general row, it returns Pass with an
        /// empty Message and no login; callers treat an empty Message as nothing to do and return
        /// that object as is.
        /// </summary>
        private static ABServiceRetObject GetDedID(APIExtendedData apiData)
        {
            string strError = "";
            DataSet ds = FABDataService.GetMisc(apiData, "select con_setup_general.deductor_id " +
                " from con_setup_general " +
                " where company_id = '" + SqlValue(apiData.company_id) + "'", DatabaseType.Online, out strError, true);

            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.Pass, "");
            }

            string strOut = "";
            var setup = GetSetup(apiData, out strOut);
            if (setup == null)
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, strOut);
            }
            // Login runs before the stored id is checked, so a failed login ends the call even
            // when the deductor id is already known. The token is handed to the caller in
            // JsonDataTable.
            Integration.IntegrationRetObject ret1 = Integration.ExpressTDSIntegration.Login(setup.mobile_no, setup.password);
            if (ret1.ReturnCode != Integration.IntegrationReturnCode.Pass)
            {
                return new ABServiceRetObject(APIReturnCode.CustomError, "Invalid login credential to Express TDS");
            }
            string strLoginToken = ret1.JsonDataTable;


            // Only the first row is read. A blank value triggers a lookup by the company's TAN,
            // and that lookup also stores the id for later calls.
            string deductor_id = ABConvert.ToString(ds.Tables[0].Rows[0]["deductor_id"]);
            if (string.IsNullOrWhiteSpace(deductor_id))
            {
                ABServiceRetObject response = GetDeductorID(apiData, ServerStatic.GetCompanyBasicSetup(apiData).tan, strLoginToken);
                if (response.ReturnCode != APIReturnCode.Pass)
                {
                    return response;
                }
                deductor_id = response.JsonDataTable;
            }
            return new ABServiceRetObject(APIReturnCode.Pass, deductor_id) { JsonDataTable = strLoginToken };
        }

        /// <summary>
        /// Resolves the deductor id through GetDedID and asks Express TDS for that deductor's
        /// return detail; the login token from GetDedID is not used here.
        /// </summary>
        internal static ABServiceRetObject ExpressTDS_GetTDSReturnDetail()
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.CustomError, "Error");

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiData == null)
                {
                    return retObject;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionIsExpired, "SubscriptionExpired");
                }
                
                retObject = GetDedID(apiData);
                // Also stops on Pass with an empty Message, which GetDedID gives when the company
                // has no setup row, so the caller gets Pass with no data.
                if (retObject.ReturnCode != APIReturnCode.Pass || string.IsNullOrWhiteSpace(retObject.Message))
                {
                    return retObject;
                }

                return FABDataService.ReturnFromIntegration(Integration.ExpressTDSIntegration.GetReturnDetail(retObject.Message));
            }
            catch (Exception ex)
            {
                // Logged without request context (null first argument). The reply names this
                // method and gives the exception text.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.CustomError, "API: " + MethodInfo.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Follows the same flow as ExpressTDS_GetTDSReturnDetail but fetches payment detail for
        /// the deductor.
        /// </summary>
        internal static ABServiceRetObject ExpressTDS_GetTDSPaymentDetail()
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.CustomError, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiData == null)
                {
                    return retObject;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionIsExpired, "SubscriptionExpired");
                }

                retObject = GetDedID(apiData);
                if (retObject.ReturnCode != APIReturnCode.Pass || string.IsNullOrWhiteSpace(retObject.Message))
                {
                    return retObject;
                }

                return FABDataService.ReturnFromIntegration(Integration.ExpressTDSIntegration.GetPaymentDetail(retObject.Message));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.CustomError, "API: " + MethodInfo.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Sends each TDS row of the company between from_date and to_date to Express TDS as a
        /// transaction. Rows that fail on the deductee, the return id or the send are collected in
        /// dtFail, and rows sent successfully are flagged posted in et_tds.
        /// </summary>
        internal static ABServiceRetObject ExpressTDS_AddTransaction(string from_date, string to_date)
        {
            // Only null is rejected here; an empty or malformed date string is passed on to the
            // query.
            if (from_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: from_date");
            }
            if (to_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input: to_date");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.CustomError, "Error");

            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiData == null)
                {
                    return retObject;
                }

                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionIsExpired, "SubscriptionExpired");
                }

                string ErrorMSG;
                // Enterprise and company ids come from the request context, and the dates are
                // bound as Date parameters rather than concatenated.
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.ExpressTDS_AddTransaction,
                    out ErrorMSG, new QueryParamML[] { 
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                        new QueryParamML(ParamTypeML.Date, from_date, 0),
                        new QueryParamML(ParamTypeML.Date, to_date, 0),
                    });

                // No rows means nothing to send, so Pass is returned before any login to Express
                // TDS.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Pass, "");
                }
                
                // Runs before the loop and is given the column names section_id, form_type and
                // nature_of_payment, which the loop later reads from each row.
                FABDataService.UpdateTDSInfo(apiData, ds, "section_id", "form_type", "nature_of_payment", "", "");

                // GetDedID runs once for the whole batch, and its deductor id and login token are
                // reused for every row.
                retObject = GetDedID(apiData);
                if (retObject.ReturnCode != APIReturnCode.Pass || string.IsNullOrWhiteSpace(retObject.Message))
                {
                    return retObject;
                }
                string deductor_id = retObject.Message;
                string login_token = retObject.JsonDataTable;
                // dtFail starts with no columns; AbGeneralFunction.AddInFail receives each
                // failure's number, a name or voucher number, and a message.
                DataTable dtFail = new DataTable();
                // FailCount is advanced after every row, whether sent or failed, so it numbers
                // rows by position. If the first row succeeds and the second fails, the failure is
                // recorded as number 2.
                int FailCount = 1;
                // Caches return ids by deductor, financial-period start year, quarter and form
                // type, so GetReturnID runs once per combination in this call. A blank id is
                // cached as well and fails every later row with the same key.
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    Integration.ExpressTDSIntegration.TransactionInfo info = new Integration.ExpressTDSIntegration.TransactionInfo();

                    string deductee_id = ABConvert.ToString(dr["exp_tds_deductee_id"]);
                    string ab_deductee_id = ABConvert.ToString(dr["deductee_id"]);

                    // A row with no mapped Express TDS deductee must first have one created, and
                    // that requires the deductee's PAN.
                    if (string.IsNullOrWhiteSpace(deductee_id))
                    {
                        if (ABConvert.ToString(dr["deductee_pan"]) == "")
                        {
                            AbGeneralFunction.AddInFail(dtFail, FailCount, ABConvert.ToString(dr["deductee_name"]), "Error in Save Deductee, PAN Number Blank ");
                            FailCount++;
                            continue;
                        }

                        // The integer deductee_type column is cast to Integration.AbFirmType and
                        // passed to the service unchanged.
                        Integration.AbFirmType deductee_type = (Integration.AbFirmType)ABConvert.ToInt(dr["deductee_type"]);
                        retObject = SaveDeductee(apiData, ab_deductee_id, deductee_id, deductor_id, ABConvert.ToString(dr["deductee_name"]), ABConvert.ToString(dr["deductee_pan"]), login_token, deductee_type);
                        if (retObject.ReturnCode != APIReturnCode.Pass)
                        {
                            AbGeneralFunction.AddInFail(dtFail, FailCount, ABConvert.ToString(dr["deductee_name"]), "Error in Save Deductee " + retObject.Message);
                            FailCount++;
                            continue;
                        }
                        // SaveDeductee returns the new Express TDS id in JsonDataTable.
                        deductee_id = retObject.JsonDataTable;
                        // The party's later rows of this call take the deductee just made (its mapping is saved, not read again).
                        foreach (DataRow same in ds.Tables[0].Select("deductee_id = '" + ab_deductee_id.Replace("'", "''") + "'")) same["exp_tds_deductee_id"] = deductee_id;
                    }


                    // Quarters count from April: April to June is Quarter_1, July to September
                    // Quarter_2, October to December Quarter_3 and January to March Quarter_4. A
                    // row dated in February therefore maps to Quarter_4. Every month is covered,
                    // so this starting value is always replaced.
                    Integration.QuarterEnum quarter = Integration.QuarterEnum.Quarter_1;
                    DateTime vdate = ABConvert.ToDateTime(dr["vdate"]);
                    // The year in the cache key and the return lookup is the start year of the
                    // financial period that contains vdate, not vdate's own year. For a period
                    // starting in April, a February row uses the previous calendar year.
                    ABPeriod fp = FABUtilityService.GetFinancialPeriodForDate(apiData, vdate);
                    if (vdate.Month >= 4 && vdate.Month <= 6)
                    {
                        quarter = Integration.QuarterEnum.Quarter_1;
                    }
                    else if (vdate.Month >= 7 && vdate.Month <= 9)
                    {
                        quarter = Integration.QuarterEnum.Quarter_2;
                    }
                    else if (vdate.Month >= 10 && vdate.Month <= 12)
                    {
                        quarter = Integration.QuarterEnum.Quarter_3;
                    }
                    else if (vdate.Month >= 1 && vdate.Month <= 3)
                    {
                        quarter = Integration.QuarterEnum.Quarter_4;
                    }

                    // Any form_type text containing 26Q, in any case, selects Form_26Q; everything
                    // else, including blank, is sent as Form_24Q.
                    Integration.ExpressTDSIntegration.TDSFormType form_type = Integration.ExpressTDSIntegration.TDSFormType.Form_24Q;
                    if (ABConvert.ToString(dr["form_type"]).ToUpper().Contains("26Q"))
                    {
                        form_type = Integration.ExpressTDSIntegration.TDSFormType.Form_26Q;
                    }

                    // For example, deductor D, a period starting in year Y, Quarter_4 and Form_26Q
                    // give the key "D|Y|Quarter_4|Form_26Q".
                    string strKey = deductor_id + "|" + fp.FromDate.Year + "|" + quarter + "|" + form_type.ToString();

                    info.deductor_id = deductor_id;
                    info.deductee_id = deductee_id;
                    // No challan is linked when a transaction is added.
                    info.challan_id = "";

                    if (keyValues.ContainsKey(strKey))
                    {
                        info.return_id = keyValues[strKey];
                    }
                    else
                    {
                        retObject = GetReturnID(apiData, deductor_id, fp.FromDate.Year, quarter, form_type, login_token);
                        if (retObject.ReturnCode != APIReturnCode.Pass)
                        {
                            AbGeneralFunction.AddInFail(dtFail, FailCount, ABConvert.ToString(dr["vno"]), "Error in GetReturnID " + retObject.Message);
                            // The row is recorded as failed and FailCount is advanced here.
                            FailCount++;
                            continue;
                        }

                        info.return_id = retObject.Message;
                        keyValues.Add(strKey, info.return_id);
                    }

                    if (string.IsNullOrWhiteSpace(info.return_id))
                    {
                        AbGeneralFunction.AddInFail(dtFail, FailCount, ABConvert.ToString(dr["vno"]), "Return ID Is Blank ");
                        FailCount++;
                        continue;
                    }


                    // The rate, gross amount and TDS amount are read from the row as doubles;
                    // surcharge and education cess are always sent as zero.
                    info.nature_of_payment_id = ABConvert.ToString(dr["nature_of_payment"]);
                    info.tds_rate_b100 = ABConvert.ToDouble(dr["tds_rate"]);
                    info.paid_amtp = ABConvert.ToDouble(dr["gross_amount"]);
                    // The payment date is the voucher date, and both dates are sent as yyyy-MM-dd
                    // strings.
                    info.payment_date = ABConvert.ToDateTime(dr["vdate"]).ToString("yyyy-MM-dd");
                    info.deduction_date = ABConvert.ToDateTime(dr["deduction_date"]).ToString("yyyy-MM-dd");
                    info.tds_amtp = ABConvert.ToDouble(dr["tds_amount"]);
                    info.surcharge_paid_amtp = 0;
                    info.education_cess_amtp = 0;
                    info.deduction_reason = "";
                    info.lower_deduction_certificate_no = "";

                    // Log entries use the ExpTDS_ prefix and include the full request as JSON.
                    ABLogger.LogInfo(apiData, MethodInfo.GetCurrentMethod(), "Before AddTransaction: ReturnID " + info.return_id + " deductor_id: " + deductor_id + ", info: " + ABConvert.ClassToJson(info), "ExpTDS_");
                    Integration.IntegrationRetObject ret1 = Integration.ExpressTDSIntegration.AddTransaction(info, login_token);
                    // A failed send is recorded with the voucher number and the service message,
                    // and the et_tds row is left unflagged.
                    if(ret1.ReturnCode != Integration.IntegrationReturnCode.Pass)
                    {
                        ABLogger.LogInfo(apiData, MethodInfo.GetCurrentMethod(), "AddTransaction Error Response: " + ret1.Message, "ExpTDS_");
                        AbGeneralFunction.AddInFail(dtFail, FailCount, ABConvert.ToString(dr["vno"]), "Error in AddTransaction " + ret1.Message);
                    }
                    else
                    {
                        ABLogger.LogInfo(apiData, MethodInfo.GetCurrentMethod(), "AddTransaction OK Response For ID: " + ABConvert.ToString(dr["id"]), "ExpTDS_");
                        // Marks the sent row as posted in et_tds by its id.
                        FABDataService.ExecuteMisc(apiData, "update et_tds set posted = 1 where id = '" + SqlValue(ABConvert.ToString(dr["id"])) + "'", DatabaseType.Online,
                        null);
                    }
                    FailCount++;
                    
                }

                // With any failures, the call returns CustomError with the failure table as JSON
                // in JsonDataTable and a count such as "3 Records Failed". Rows that were sent
                // stay posted.
                if (dtFail != null && dtFail.Rows.Count > 0)
                {
                    retObject.JsonDataTable = ABConvert.DataTableToJSon(dtFail);
                    retObject.Message = dtFail.Rows.Count + " Records Failed";
                    retObject.ReturnCode = APIReturnCode.CustomError;
                    retObject.ReturnCode = APIReturnCode.CustomError;
                    return retObject;
                }

                return new ABServiceRetObject(APIReturnCode.Pass, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.CustomError, "API: " + MethodInfo.GetCurrentMethod().Name + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Finds the Express TDS return id for one deductor, year, quarter and form. A row saved
        /// earlier in log_tds_return is used first; otherwise the service is asked, live endpoint
        /// first and then sandbox, and the returned id is stored for later calls.
        /// </summary>
        private static ABServiceRetObject GetReturnID(APIExtendedData apiData, string deductor_id, int year, Integration.QuarterEnum quarter, Integration.ExpressTDSIntegration.TDSFormType form_type, string LoginToken)
        {
            string strError = "";
            // Quarter is matched on its hash code and form type on its name without underscores
            // (Form_26Q becomes Form26Q), the same encodings written by the save below.
            DataSet ds = FABDataService.GetMisc(apiData, "select return_id " +
                " from log_tds_return " +
                " where enterprise_id = '" + SqlValue(apiData.enterprise_id) + "' and company_id = '" + SqlValue(apiData.company_id) + "' and deductor_id = '" + SqlValue(deductor_id) + "' " +
                " and return_year = " + year + " and quarter = " + quarter.GetHashCode() + " and form_type = '" + form_type.ToString().Replace("_", "") + "'", DatabaseType.Online, out strError, true);

            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                return new ABServiceRetObject(APIReturnCode.Pass, ABConvert.ToString(ds.Tables[0].Rows[0]["return_id"]));
            }

            //JsonDataTable variable is used as login_token so that express tds api are called only once, not before every transaction.
            Integration.IntegrationRetObject result = Integration.ExpressTDSIntegration.GetReturnID(deductor_id, year, quarter, form_type, LoginToken, Integration.ExpressTDSIntegration.url_type.Live);
            if (result == null || result.ReturnCode != Integration.IntegrationReturnCode.Pass)
            {
                // If the live call fails or returns null, the sandbox endpoint is tried with the
                // same token. Only when both fail is an error returned, carrying the sandbox
                // result's message.
                result = Integration.ExpressTDSIntegration.GetReturnID(deductor_id, year, quarter, form_type, LoginToken, Integration.ExpressTDSIntegration.url_type.Sandbox);
                if (result == null || result.ReturnCode != Integration.IntegrationReturnCode.Pass)
                {
                    return new ABServiceRetObject(APIReturnCode.CustomError, result == null ? "Null Response" : result.Message);
                }
            }
            
            // The service returns the return id in JsonDataTable, whereas the deductor and
            // deductee ids come back in Message.
            string return_id = result.JsonDataTable;
            List<SetDataInfo> listsaveinfo = new List<SetDataInfo>();
            // A new row with its own Guid and timestamp records the id so that the query above
            // finds it next time; deductor and return ids are bound with a length of 40.
            listsaveinfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTDSReturnID, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                        new QueryParamML(ParamTypeML.String, deductor_id, 40),
                        new QueryParamML(ParamTypeML.Int, year, 0),
                        new QueryParamML(ParamTypeML.Int, quarter.GetHashCode(), 0),
                        new QueryParamML(ParamTypeML.String, form_type.ToString().Replace("_", ""), 10),
                        new QueryParamML(ParamTypeML.String, return_id, 40),
                    }));

            DataAccess.SetData(apiData, listsaveinfo);

            return new ABServiceRetObject(APIReturnCode.Pass, return_id);
        }

        /// <summary>
        /// Sends a local deductee to Express TDS together with its current Express TDS id, which is
        /// blank or whitespace when called from ExpressTDS_AddTransaction. The id the service
        /// returns is then saved as a mapping of type ab_customer_exp_tds_deductee_id.
        /// </summary>
        private static ABServiceRetObject SaveDeductee(APIExtendedData apiData, string ab_deductee_id, string exp_tds_deductee_id,  string deductor_id, string deductee_name, string pan, string login_token, Integration.AbFirmType deductee_type)
        {
            try
            {
                Integration.IntegrationRetObject result =Integration.ExpressTDSIntegration.SaveDeductee(ab_deductee_id, exp_tds_deductee_id, deductor_id, deductee_name, pan, login_token, deductee_type);
                if (result == null || result.ReturnCode != Integration.IntegrationReturnCode.Pass)
                {
                    // A null or failed result is handed to ReturnFromIntegration, so the caller
                    // sees whatever that conversion makes of the service's reply.
                    return FABDataService.ReturnFromIntegration(result);
                }
                // The service returns the new id in Message; it replaces the incoming parameter so
                // the mapping row stores it.
                exp_tds_deductee_id = result.Message;

                List<SetDataInfo> listsaveinfo = new List<SetDataInfo>();
                // The mapping row links the local deductee id, bound as a Guid, to the Express TDS
                // id and is tagged with the mapping type's hash code and name.
                listsaveinfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveMapCommon, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now, 0),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id, 0),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id, 0),
                        new QueryParamML(ParamTypeML.Guid, ab_deductee_id, 0),
                        new QueryParamML(ParamTypeML.String, exp_tds_deductee_id, 50),
                        new QueryParamML(ParamTypeML.Int, ABMappingType.ab_customer_exp_tds_deductee_id.GetHashCode(), 0),
                        new QueryParamML(ParamTypeML.String, ABMappingType.ab_customer_exp_tds_deductee_id.ToString(), 50),
                    }));

                DataAccess.SetData(apiData, listsaveinfo);


                // The id is returned in JsonDataTable with an empty Message, which is where
                // ExpressTDS_AddTransaction reads it.
                return new ABServiceRetObject(APIReturnCode.Pass, "") { JsonDataTable = result.Message };
            }
            catch (Exception ex)
            {
                // Any exception, including one from the mapping save, becomes a CustomError with
                // its text, and the row is then failed by the caller.
                return new ABServiceRetObject(APIReturnCode.CustomError, ex.Message);
            }
        }
    }
}
