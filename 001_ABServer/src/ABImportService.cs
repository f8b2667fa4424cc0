/*
 * Exposes the server's import, export, template-download and Excel column-mapping operations, most
 * of which are thin wrappers over the FAB* business classes. The import entry points first check
 * whether advanced import is paused for maintenance, then build per-request APIExtendedData and
 * hand the work to FABImportService or the integration layer. After the delegated call returns,
 * they clear the shared ServerStatic.is_import flag. Column mappings are read from
 * mst_excel_format and written back as one batch of queued queries, in which the old format is
 * deleted and then the new rows are inserted.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ABServer
{
    public class ABImportService : IABImportService
    {
        #region _Import

        /// <summary>
        /// Imports master data without a date range, so empty strings are passed as from/to dates.
        /// When maintenance is active or the request context cannot be built, it returns an
        /// ApplicationError object. ServerStatic.is_import is reset only when
        /// Import_MasterTransaction returns normally, because an exception skips that line.
        /// </summary>
        public ABServiceRetObject Import_Master(AbMenuMaster master_type, string format, string json_data)
        {
            // Maintenance check comes before any work, so a paused import never touches request
            // data.
            if (FABDataService.StopAdvanceOperation(AdvanceOperationType.AdvanceImport))
                return new ABServiceRetObject(APIReturnCode.ApplicationError, "Import Operation under maintenance, will come back soon");

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ApplicationError, "Error");

            APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject);
            // GetExtendedData received retObject; on a null result that same generic "Error"
            // object is returned unchanged.
            if (apiData == null)
                return retObject;

            retObject = FABImportService.Import_MasterTransaction(apiData, master_type, format, json_data, "", "", CustomerSpecific.Lornemex);
            ServerStatic.is_import = false;
            return retObject;
        }

        #region _Import From SAP

        /// <summary>
        /// Unlike the other imports, this one does no maintenance check, does not touch
        /// ServerStatic.is_import, and turns any exception into an ApplicationError carrying the
        /// exception message.
        /// </summary>
        public ABServiceRetObject ImportFromSAP(AbMenuMaster master_type, string from_date, string to_date)
        {
            try
            {
                // ConfigCodes is redirected to UnitPrimary, so both requests run the same import.
                if (master_type == AbMenuMaster.ConfigCodes)
                    master_type = AbMenuMaster.UnitPrimary;

                ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ApplicationError, "Error");

                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject);
                if (apiData == null)
                    return new ABServiceRetObject(APIReturnCode.ApplicationError, "apiData is null : " + retObject.Message);

                return FABSAPIntegration.ImportFromSAP(apiData, master_type, from_date, to_date);
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.ApplicationError, ex.Message);
            }
        }

        #endregion

        #region _Import Transaction

        /// <summary>
        /// Same flow as Import_Master, but it forwards the caller's date range, which the
        /// transaction import uses to limit what is read.
        /// </summary>
        public ABServiceRetObject Import_Transaction(AbMenuMaster vtype, string format, string json_data, string from_date, string to_date)
        {
            if (FABDataService.StopAdvanceOperation(AdvanceOperationType.AdvanceImport))
                return new ABServiceRetObject(APIReturnCode.ApplicationError, "Import Operation under maintenance, will come back soon");

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ApplicationError, "Error");

            APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject);
            if (apiData == null)
                return retObject;

            retObject = FABImportService.Import_MasterTransaction(apiData, vtype, format, json_data, from_date, to_date, CustomerSpecific.Lornemex);
            ServerStatic.is_import = false;
            return retObject;
        }

        #endregion

        #region _Import LANRERIA

        /// <summary>
        /// Delegates with no maintenance check and no request context, then clears the shared
        /// import flag.
        /// </summary>
        public ABServiceRetObject ImportFromLANRERIA(AbMenuMaster master_type, AbMenuMaster import_type, string json_data)
        {
            ABServiceRetObject retObject = FABImportService.ImportFromLANRERIA(master_type, import_type, json_data);
            ServerStatic.is_import = false;
            return retObject;
        }

        #endregion

        #endregion

        #region _Import/Export Format

        /// <summary>
        /// Lookup is delegated, and an empty or whitespace result means no template exists for that
        /// master and format pair.
        /// </summary>
        public string GetExcelFileName(AbMenuMaster master_type, string format)
        {
            return ABConvertBusiness.GetExcelFileName(master_type, format);
        }

        /// <summary>
        /// Returns the Excel import template as bytes serialized to JSON. Each failure path gives
        /// InvalidData with its own message, checked in this order: no file name, file missing on
        /// disk, read failure, then size limit.
        /// </summary>
        public ABServiceRetObject DownloadExcelImportFormat(AbMenuMaster master_type, string format)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ApplicationError, "Error");
            // Normalises null to "" so the file-name lookup always gets a string.
            format = (format == null) ? "" : format;
            string excel_file_name = GetExcelFileName(master_type, format);
            if (string.IsNullOrWhiteSpace(excel_file_name))
            {
                retObject.ReturnCode = APIReturnCode.InvalidData;
                retObject.Message = "No import format available for the master/voucher";
                return retObject;
            }

            // Get Excel Import formats path from the service sub directory
            string excel_format_path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.ExcelImportFormat) + "\\" + excel_file_name;
            if (!File.Exists(excel_format_path))
            {
                retObject.ReturnCode = APIReturnCode.InvalidData;
                retObject.Message = "No import format available for the master/voucher on path " + excel_format_path;
                return retObject;
            }

            bool is_file_size_error = false;
            // The second argument is passed as 0 and the out flag reports a size problem; the null
            // check runs first, so a null result is reported as a stream failure even if the flag
            // is set.
            byte[] file_data = ABConvert.FileToByteArray(excel_format_path, 0, out is_file_size_error);
            if (file_data == null)
            {
                retObject.ReturnCode = APIReturnCode.InvalidData;
                retObject.Message = "No import format available for the master/voucher (stream conversion fail)";
                return retObject;
            }

            if (is_file_size_error)
            {
                retObject.ReturnCode = APIReturnCode.InvalidData;
                retObject.Message = "File size exceed";
                return retObject;
            }

            retObject.ReturnCode = APIReturnCode.OK;
            retObject.Message = "";
            // The raw file bytes go in JsonDataTable, and the client has to deserialize them back
            // into a byte array.
            retObject.JsonDataTable = ABConvert.ClassToJson(file_data);
            return retObject;
        }

        #endregion

        #region _Export

        #region _Export Voucher To Excel

        /// <summary>
        /// Pure delegation; the date strings are passed through without validation here.
        /// </summary>
        public ABServiceRetObject ExportVoucherToExcel(AbExportVoucherType master_type, string from_date, string to_date)
        {
            return FABExportService.ExportVoucher(master_type, from_date, to_date);
        }

        #endregion

        #endregion _Export

        #region _Excel Column Mapping

        /// <summary>
        /// Builds the full column list for the voucher type and overlays any saved Excel column
        /// names and defaults. JsonDataTableExtn is "1" when the saved format belongs to an
        /// enterprise and "0" otherwise. A non-GUID format_id, such as "" for a new format, skips
        /// the lookup and returns the bare column list with "0".
        /// </summary>
        public ABServiceRetObject Display_ExcelColumnMapping(AbMenuMaster vtype, string format_id)
        {
            if (format_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: format_id");

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ApplicationError, "Error");
            try
            {
                List<ABExcelColumnMapping> info_list = FABImportService.GetCalveRiaColumn(vtype);

                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject);
                string error;
                bool is_enterprise_specific = false;

                // Display the existing mappings
                if (AbValidateData.IsValidGUID(format_id))
                {
                    DataSet ds = FABDataService.GetMisc(apiData, "Select ab_col_name, excel_col_name, default_value, enterprise_id " +
                                                            " from mst_excel_format " +
                                                            " where master_id = '" + format_id + "'", DatabaseType.Online, out error, true);

                    if (!AbValidateData.IsNotValidDataSet(ds))
                    {
                        // Enterprise scope is read only from the first returned row, so all rows
                        // of a format are treated as sharing one scope.
                        is_enterprise_specific = (ABConvert.ToGuid(ds.Tables[0].Rows[0]["enterprise_id"]) != Guid.Empty);
                        foreach (var info in info_list)
                        {
                            // Matches saved rows by the internal column name. When several rows
                            // match, only the first is used, and columns with no saved row keep
                            // their default values from GetCalveRiaColumn.
                            DataRow[] drs = ds.Tables[0].Select("ab_col_name = '" + info.ab_col_name + "'");
                            if (drs == null || drs.Length == 0)
                                continue;

                            info.excel_col_name = ABConvert.ToString(drs[0]["excel_col_name"]);
                            info.default_value = ABConvert.ToString(drs[0]["default_value"]);
                        }
                    }
                }

                retObject.JsonDataTable = ABConvert.ClassToJson(info_list);
                retObject.JsonDataTableExtn = is_enterprise_specific ? "1" : "0";
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                // Logs, then returns a new error object built from the exception message instead
                // of the partly filled retObject.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ApplicationError, ex.Message);
            }
        }

        /// <summary>
        /// Removes a saved mapping, identified by the voucher type's numeric value and the format
        /// GUID, through a single queued delete query.
        /// </summary>
        public ABServiceRetObject Delete_ExcelColumnMapping(AbMenuMaster vtype, string format_id)
        {
            if (format_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: format_id");

            if (vtype == AbMenuMaster.None)
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: vtype");

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ApplicationError, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject);
                List<SetDataInfo> qList = new List<SetDataInfo>();

                // For an int-backed enum, GetHashCode returns its underlying numeric value, and
                // that number is the stored type key.
                qList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_ExcelColumnMapping, new QueryParamML[]{
                    new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, format_id) }));

                return DataAccess.SetData(apiData, qList);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ApplicationError, ex.Message);
            }
        }

        /// <summary>
        /// Replaces a mapping format in one SetData batch: the old rows are deleted first, then one
        /// insert is added for each non-empty mapping. All validation, including the duplicate
        /// check, runs before anything reaches the database, so a rejected request leaves the
        /// stored format untouched.
        /// </summary>
        public ABServiceRetObject Save_ExcelColumnMapping(AbMenuMaster vtype, string format_id, string format_name, bool enterprise_specific, List<ABExcelColumnMapping> mapping_list)
        {
            // Validation
            if (format_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: format_id");

            if (vtype == AbMenuMaster.None)
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: vtype");

            if (string.IsNullOrWhiteSpace(format_name))
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: format_name");

            if (mapping_list == null || mapping_list.Count <= 0)
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: mapping_list");

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.ApplicationError, "Error");
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObject);
                List<SetDataInfo> qList = new List<SetDataInfo>();

                // Delete old format if any
                if (!AbValidateData.IsValidGUID(format_id))
                    format_id = Guid.NewGuid().ToString();

                // The delete is queued ahead of the inserts so the new rows replace the old rows
                // instead of being added to them.
                qList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_ExcelColumnMapping, new QueryParamML[]{
                    new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                    new QueryParamML(ParamTypeML.Guid, format_id) }));

                // Holds upper-cased names so the duplicate check ignores case: "Qty" followed by
                // "QTY" is rejected on the second row.
                List<string> excel_col_name = new List<string>();
                // Save the new mappings
                foreach (var info in mapping_list)
                {
                    // Ignore the rows which donot have any value
                    if (string.IsNullOrWhiteSpace(info.excel_col_name) && string.IsNullOrWhiteSpace(info.default_value))
                        continue;

                    // Check duplicate
                    if (!string.IsNullOrWhiteSpace(info.excel_col_name))
                    {
                        // An early return here discards the whole queued batch, so nothing is
                        // deleted or saved.
                        if (excel_col_name.Contains(info.excel_col_name.ToUpper()))
                            return new ABServiceRetObject(APIReturnCode.ApplicationError, "Column " + info.excel_col_name + " mapped more than once");
                        else
                            excel_col_name.Add(info.excel_col_name.ToUpper());
                    }

                    // Parameter order must match the Save_ExcelColumnMapping query. Each row gets
                    // its own GUID and timestamp, and the length limits are 50 for names and 100
                    // for the default value. Non-enterprise formats store "" as enterprise_id,
                    // which Display_ExcelColumnMapping treats as not enterprise-specific.
                    qList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Save_ExcelColumnMapping, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, enterprise_specific ? apiData.enterprise_id : ""),
                        new QueryParamML(ParamTypeML.Guid, format_id),
                        new QueryParamML(ParamTypeML.String, format_name, 50),
                        new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, info.ab_col_name, 50),
                        new QueryParamML(ParamTypeML.String, info.excel_col_name == null ? null : info.excel_col_name.ToUpper(), 50),
                        new QueryParamML(ParamTypeML.String, info.default_value, 100) }));
                }
                // Sends the delete and the inserts together in the order they were queued.
                return DataAccess.SetData(apiData, qList);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ApplicationError, ex.Message);
            }
        }

        #endregion

        #region _Import External

        /// <summary>
        /// The external POS order, POS invoice, invoice and cancel calls pass their arguments
        /// straight to FABImportExternal with no checks at this level.
        /// </summary>
        public ABServiceRetObject SaveExternal_POSOrder(List<ABExternalPOSOrder> info_list)
        {
            return FABImportExternal.Save_POSOrder(info_list);
        }

        public ABServiceRetObject SaveExternal_POSInvoice(List<ABExternalPOSOrder> info_list)
        {
            return FABImportExternal.Save_POSInvoice(info_list);
        }

        public ABServiceRetObject SaveExternal_Invoice(List<ABExternalInvoice> info_list)
        {
            return FABImportExternal.Save_Invoice(info_list);
        }

        public ABServiceRetObject CancelExternal_POSInvoice(string voucher_no, string remark)
        {
            return FABImportExternal.CancelExternal_POSInvoice(voucher_no, remark);
        }

        #endregion
    }

    /// <summary>
    /// Holds a list of query strings; the constructor creates an empty list, but the public field
    /// can still be reassigned, including to null.
    /// </summary>
    public class UpdateDataDBStructure
    {
        public List<string> Query;

        public UpdateDataDBStructure()
        {
            this.Query = new List<string>();
        }
    }
}
