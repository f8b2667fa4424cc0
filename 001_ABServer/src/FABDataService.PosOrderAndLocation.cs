/*
 * Serves point-of-sale orders and locations through static helpers that all follow one pattern:
 * check the input, resolve the caller's context as APIExtendedData, then read or write through
 * DataAccess with typed QueryParamML lists scoped by enterprise_id and company_id.
 * UpdatePOSOrderStatus gathers every write for a status change into one list and sends it to
 * SetData in a single call. Display_Location and GetMasterName read one row and map it onto a
 * return object, reporting failure as null. A distance helper and a report-to-PDF helper are also
 * kept here as private functions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ABGeneral;
using System.ServiceModel;

namespace ABServer
{
    internal static partial class FABDataService
    {        
        #region UpdatePOSOrderStatus

        /// <summary>
        /// Validates the inputs, builds the writes for the new status, saves them together and, on
        /// a successful delivery, sends the voucher email or SMS. remark and receiver_signature are
        /// not null-checked and are passed on as given. Any exception is logged and returned as an
        /// Error result carrying the message.
        /// </summary>
        internal static ABServiceRetObject UpdatePOSOrderStatus(string order_id, POSOrderStatus status, string remark, string received_by, string receiver_mobile, string receiver_id, byte[] receiver_signature)
        {
            if (order_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : order_id");
            }

            if (received_by == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : received_by");
            }

            if (receiver_mobile == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : receiver_mobile");
            }
            if (receiver_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : receiver_id");
            }

            // Starts as a generic Error result and is handed to GetExtendedData, so if no caller
            // context can be resolved, this object is what the caller gets back.
            ABServiceRetObject returnData = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(returnData);

                if (apiData == null) return returnData;

                if (IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // The writes are collected first and sent to SetData together in this order: the
                // order status, then a new status-history row, then the receiving details. Each
                // history and detail row gets a fresh Guid and the current local time.
                List<SetDataInfo> allQuery = new List<SetDataInfo>();
                // The enum is passed as its GetHashCode value in an Int parameter. Here remark has
                // no length argument, while the history row below passes 100.
                allQuery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdatePOSOrderStatus, new[] { new QueryParamML(ParamTypeML.Guid, order_id), new QueryParamML(ParamTypeML.Int, status.GetHashCode()), new QueryParamML(ParamTypeML.String, remark) }));
                allQuery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePOSOrderStatus, new[] { new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, order_id), new QueryParamML(ParamTypeML.Int, status.GetHashCode()), new QueryParamML(ParamTypeML.String, remark, 100) }));
                // Stores who received the order, with name, mobile and id given a size of 50, and
                // the signature bytes as a binary parameter. The row is tagged with
                // AbMenuMaster.POSOrder so it is linked to this module.
                allQuery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateOrderReceivingDetail, new[] { new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, AbMenuMaster.POSOrder.GetHashCode()), new QueryParamML(ParamTypeML.Guid, order_id), new QueryParamML(ParamTypeML.String, received_by, 50), new QueryParamML(ParamTypeML.String, receiver_mobile, 50), new QueryParamML(ParamTypeML.String, receiver_id, 50), new QueryParamML(ParamTypeML.Binary, receiver_signature) }));

                // Only Delivered adds more writes. Every other status saves just the three rows
                // above.
                if (status == POSOrderStatus.Delivered)
                {
                    string error = string.Empty;
                    // The payment lookup is read now, before SetData, and only decides whether the
                    // payment row is added. Its error text is not checked; the outcome rests only
                    // on whether IsNotValidDataSet rejects the returned data set.
                    if (!AbValidateData.IsNotValidDataSet(DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetOrderPaymentDetail, out error, new[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, order_id) })))
                    {
                        allQuery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePOSOrderCancellationPayment, new[] { new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, order_id), new QueryParamML(ParamTypeML.String, remark, 100) }));
                    }
                    // Unlike the payment row, this pick-back row is added on every Delivered
                    // update, whether or not a payment detail was found.
                    allQuery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePOSOrderCancellationPickBack, new[] { new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, order_id), new QueryParamML(ParamTypeML.String, remark, 100) }));
                }
                returnData = DataAccess.SetData(apiData, allQuery);
                // The notification goes out only after SetData reports Success, so a failed save
                // never sends a voucher email or SMS.
                if (returnData != null && returnData.ReturnCode == APIReturnCode.Success && status == POSOrderStatus.Delivered)
                {
                    ABEmailUtility.SendVoucherEmailSMS(apiData, AbMenuMaster.svPOSOrder, order_id, ABCalledFrom.SendEmailSMS, AbMenuMaster.None);
                }
                return returnData;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdatePOSOrderStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region GetMasterName

        /// <summary>
        /// Looks up the name, code and id of one record in the table mapped from master_type. It
        /// returns null when no table name is mapped, when id is not a GUID, when the query reports
        /// an error or when no row comes back. When several rows match, only the first is used.
        /// </summary>
        internal static ABNameCode GetMasterName(APIExtendedData apiData, AbMenuMaster master_type, string id)
        {
            string error = string.Empty;
            string mastertable = FABUtilityService.GetTableName(master_type);
            if (string.IsNullOrWhiteSpace(mastertable))
            {
                return null;
            }
            if (AbValidateData.IsValidGUID(id) == false)
            {
                return null;
            }
            // id and the table name are passed as ReplaceInQuery values, which are put into the
            // query text rather than bound as typed parameters. Any single quotes are removed from
            // id first, after the GUID check has passed.
            id = id.Replace("'", "");
            var ds = (DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetMasterName, out error, new[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.ReplaceInQuery, id), new QueryParamML(ParamTypeML.ReplaceInQuery, mastertable) }));
            if (!string.IsNullOrWhiteSpace(error))
            {
                return null;
            }
            if (ds.IsEmptyDataSet())
            {
                return null;
            }
            var dr = ds.Tables[0].Rows[0];
            return new ABNameCode(dr["name"].ToString(), dr["code"].ToString()) { id = dr["id"].ToString() };
        }

        #endregion

        #region private Functions

        /// <summary>
        /// Great-circle distance by the haversine formula, returned in miles because the radius is
        /// 3956. Tracing two points one degree of latitude apart on the same meridian: aValue =
        /// sin(0.0087266)^2 ≈ 7.615e-5, cValue ≈ 0.017453 rad, and the distance ≈ 3956 × 0.017453 ≈
        /// 69.05 miles. Identical points give 0.
        /// </summary>
        private static double CalculateDistance(double sLatitude, double sLongitude, double eLatitude, double eLongitude)
        {
            double RadiusOfEarth = 3956; // in miles
            double d_radian = (Math.PI / 180);
            double rad_sLatitude = sLatitude * d_radian;
            double rad_sLongitude = sLongitude * d_radian;
            double rad_eLatitude = eLatitude * d_radian;
            double rad_eLongitude = eLongitude * d_radian;
            double dLongitude = rad_eLongitude - rad_sLongitude;
            double aValue = Math.Pow(Math.Sin((rad_eLatitude - rad_sLatitude) / 2), 2) + Math.Cos(rad_sLatitude) * Math.Cos(rad_eLatitude) * Math.Pow(Math.Sin(dLongitude / 2), 2);
            double cValue = 2 * Math.Atan2(Math.Sqrt(aValue), Math.Sqrt(1 - aValue));
            double distance = RadiusOfEarth * cValue;
            return distance;
        }


        /// <summary>
        /// Turns a print-format row into a PDF. It fetches print data for the row's vtype and
        /// print_type, writes the row's format_data bytes to a .repx file, loads that file as a
        /// report, binds the data and exports a PDF beside it. Every failure returns silently, with
        /// no result or error reported to the caller.
        /// </summary>
        private static void GeneratePrintout(APIExtendedData apiData, System.Data.DataRow dr)
        {
            ABServiceRetObject returnData;
            System.Data.DataSet dsReport;

            //Test printout with device print format
            APIExtendedData apiData2 = apiData;
            int vtype = ABConvert.ToInt32(dr["vtype"]);
            Guid doc_id = Guid.Empty;
            // The document id passed is Guid.Empty, so the print data is not tied to a saved
            // document.
            returnData = FABUtilityService.GetDocumentPrintData(apiData2, (ABPrintMenuMaster)vtype, doc_id.ToString(), ABConvert.ToInt32(dr["print_type"]), true);
            if (returnData.ReturnCode != APIReturnCode.Success)
            {
                return;
            }
            dsReport = ABConvert.JsonToClass(typeof(System.Data.DataSet), returnData.JsonDataTable) as System.Data.DataSet;
            // The file name is "Voucher_", the vtype enum member name with "Et_" removed, "_" and
            // the row id. A member named Et_X on row 7 gives Voucher_X_7, so the .repx and .pdf
            // files share that stem.
            string reportFileName = "Voucher_" + ((ABPrintMenuMaster)ABConvert.ToInt32(dr["vtype"])).ToString().Replace("Et_", "") + "_" + ABConvert.ToString(dr["id"]);
            string reportBasePath = @"D:\DevUser\CalveRia\ServiceSupport\SamplePrintFormat\Voucher\New\";
            string samplePdfPath = reportBasePath + reportFileName + @"." + "pdf";
            string tempPath = reportBasePath + reportFileName + @"." + "repx";
            FileStream oFileStream = null;
            try
            {
                oFileStream = new FileStream(tempPath, FileMode.Create);
                if (oFileStream == null)
                {
                    return;
                }
                else
                {
                    byte[] imgArray = dr["format_data"] as byte[];
                    if (imgArray == null)
                    {
                        return;
                    }
                    oFileStream.Write(imgArray, 0, imgArray.Length);
                    // The stream is closed here so the bytes are flushed before the report loads
                    // the file. The finally block closes it again, so it is released on the early
                    // returns too.
                    oFileStream.Close();
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                if (oFileStream != null)
                {
                    oFileStream.Close();
                }
            }
            // The report is only built when the template file exists. After export, or after a
            // load or export failure, the .repx is deleted so only the PDF stays.
            if (System.IO.File.Exists(tempPath))
            {
                //Create PDF
                try
                {
                    DevExpress.XtraReports.UI.XtraReport printReport = new DevExpress.XtraReports.UI.XtraReport();
                    printReport.BeginUpdate();
                    // FromFile returns a new report built from the template file, and that loaded
                    // instance is the one whose data source is set and exported.
                    printReport = DevExpress.XtraReports.UI.XtraReport.FromFile(tempPath, true);
                    if (printReport == null)
                    {
                        System.IO.File.Delete(tempPath);
                        return;
                    }
                    printReport.DataSource = dsReport;
                    printReport.CreateDocument();
                    printReport.EndUpdate();
                    printReport.ExportToPdf(samplePdfPath);
                    System.IO.File.Delete(tempPath);
                }
                catch (Exception)
                {
                    System.IO.File.Delete(tempPath);
                }
            }
        }

        #endregion

        #region Display_Location
        /// <summary>
        /// Loads one location and maps its row, address, party, tax and bank fields onto an
        /// AbILocationInformation. Each failure sets error and returns null: a null id, an id that
        /// is not a GUID, a failed permission check, a query error, no matching row or an
        /// exception. On success, error keeps the value GetData set, which passed the blank check.
        /// </summary>
        internal static AbILocationInformation Display_Location(APIExtendedData apiData, string location_id, out string error)
        {
            if (location_id == null)
            {
                error = "Invalid Input : location_id";
                return null;
            }

            if (AbValidateData.IsValidGUID(location_id) == false)
            {
                error = "location_id is blank";
                return null;
            }

            AbILocationInformation returnMaster = new AbILocationInformation();
            try
            {
                // Permission for the location menu is checked before any data is read. A refusal
                // passes its message back through error.
                var permissionData = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.svLocation, AbDocumentRightBasedAction.None);
                if (permissionData.ReturnCode != APIReturnCode.Success)
                {
                    error = permissionData.Message;
                    return null;
                }

                var ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Location, out error, new[] { new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, location_id) });
                if (!string.IsNullOrWhiteSpace(error))
                {
                    return null;
                }
                if (ds.IsEmptyDataSet())
                {
                    error = "No Record Found";
                    return null;
                }
                var drParent = ds.Tables[0].Rows[0];
                returnMaster.id = drParent["id"].ToGuid().ToString();
                returnMaster.name = drParent["name"].ToString();
                // Fills the code configuration straight from the same row through a ref to the
                // field.
                DisplayCode(ref returnMaster.code_config, drParent);
                returnMaster.inactive = drParent["inactive"].ToInt32() == 1;
                returnMaster.address = new ABGeneral.ABAddressInfo();
                returnMaster.address.address = drParent["address"].ToString();
                returnMaster.address.country = ABGeneral.ABConvert.ToString(drParent["country"]);
                // State and city are returned as GUID strings from state_id and city_id, while
                // country is copied as a plain string.
                returnMaster.address.state = drParent["state_id"].ToGuid().ToString();
                returnMaster.address.state_name = ABConvert.ToString(drParent["state_name"]);
                returnMaster.address.city = drParent["city_id"].ToGuid().ToString();
                returnMaster.address.pin = drParent["pin"].ToString();
                returnMaster.address.phone = drParent["phone"].ToString();
                returnMaster.address.email = drParent["email"].ToString();
                returnMaster.address.longitude = drParent["longitude"].ToString();
                returnMaster.address.latitude = drParent["latitude"].ToString();
                returnMaster.party = new AbIIDValue(drParent["party_id"], drParent["party_name"]);
                returnMaster.gst_no = drParent["gst_no"].ToString();
                returnMaster.eway_user_name = ABConvert.ToString(drParent["eway_user_name"]);
                returnMaster.eway_password = ABConvert.ToString(drParent["eway_password"]);
                returnMaster.gstn_user_name = ABConvert.ToString(drParent["gstn_user_name"]);
                returnMaster.gstn_password = ABConvert.ToString(drParent["gstn_password"]);
                returnMaster.other_license_1 = drParent["other_license_1"].ToString();
                returnMaster.other_license_2 = drParent["other_license_2"].ToString();
                returnMaster.bank_name = ABConvert.ToString(drParent["bank_name"]);
                returnMaster.bank_branch = ABConvert.ToString(drParent["bank_branch"]);
                returnMaster.bank_account_no = ABConvert.ToString(drParent["bank_account_no"]);
                returnMaster.bank_rtgs_no = ABConvert.ToString(drParent["bank_rtgs_no"]);
                returnMaster.bank_benificiery = ABConvert.ToString(drParent["bank_benificiery"]);
                returnMaster.predefined = ABConvert.ToBoolean(drParent["predefined"]);

                // Linked data is loaded in separate calls: the foreign-language names, with the
                // permission result passed along, and the warehouse ids mapped to this location.
                returnMaster.fl_names = GetFLNames(apiData, permissionData, apiData.enterprise_id, apiData.company_id, location_id);
                returnMaster.allowed_warehouse_ids = GetMapCommonID2(apiData, ABGeneral.ABMappingType.Location_Warehouse, location_id);

                // Image bytes are filled only when attachments are not kept in files. The image
                // URL is always set, so callers in file mode get only the URL.
                if (FABUtilityService.GetAttachmentMode(apiData) != ABGeneral.AbAttachmentMode.ToFIle)
                {
                    returnMaster.location_image = FABDataService.GetAttachmentBinary(apiData, AbMenuMaster.svLocation, location_id, drParent["image_data"] as byte[]);
                }
                returnMaster.image_url = FABDataService.GetAttachmentURL(apiData, AbMenuMaster.svLocation, location_id, FABDataService.URLType.MasterImageCase, "", "");

                return returnMaster;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                error = "API: Display_Location" + Environment.NewLine + ex.Message.ToString();
                return null;
            }
        }
        #endregion
    }
}
