/*
 * Renders the stored print formats of each data database to PDF files on disk, and queues or runs
 * company data backups depending on hosted mode. GetAllPrintFormat goes through the databases
 * returned by AbDataSetUtility. For each format row it writes the format bytes to a temporary
 * .repx file, loads that file as an XtraReport, binds it to print data fetched from
 * GetDocumentPrintData, and exports a .pdf beside it. In hosted mode,
 * BackupRequestForFentemexHosted only adds a request row with Initiated status to the Static
 * database. ProcessBackupRequest later reads those rows oldest first, backs each one up through
 * BackupCompanyData and marks the successful ones Completed. BackupRequestForClientHosted skips
 * the queue and backs up at once, and only outside hosted mode.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using DataAccess = ABServer.DataAccess;
using System.IO;
using System.Reflection;
using Integration;

namespace ABServer
{
    public partial class ABUtilityService : IABUtilityService
    {
        /// <summary>
        /// Returns the result of the last GetDocumentPrintData call, or the initial Success when no
        /// database has format rows. A failed row is logged and skipped and does not end the run.
        /// Only an exception outside the per-row handlers returns DbBusinessException.
        /// </summary>
        public ABServiceRetObject GetAllPrintFormat()
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.Success, "");

            try
            {
                List<string> dbStringList = AbDataSetUtility.GetDataDBList();
                // Base output folder with a trailing backslash, so the vtype folder can be
                // appended to it directly.
                string format_path = FABUtilityService.GetServiceSubDirectoryPath(ABGeneral.AbFilePath.FILE_REPORT_TYPE_PRINT_FORMAT) + "\\";
                List<string> defaultPrints = new List<string>();
                AbReportCustomFunction.RegisterReportFunction();
                foreach (string db_name in dbStringList)
                {
                    APIExtendedData callerExtendedData = new APIExtendedData();
                    callerExtendedData.db_name = db_name;
                    string errordetail;
                    // Each database is queried with a fresh context that holds only its db_name.
                    DataSet dataSetFormat = FABDataService.GetMisc(callerExtendedData, "select * from ab_print_format", DatabaseType.Online, out errordetail);
                    foreach (DataRow rowData in dataSetFormat.Tables[0].Rows)
                    {
                        // One folder per voucher type, zero-padded to four digits: vtype 12 gives
                        // <format_path>0012\.
                        string extractPath = format_path + ABGeneral.ABConvert.ToInt32(rowData["vtype"]).ToString("D4") + @"\";

                        string outputPath = "";
                        
                        string filename = "";
                        // Asterisks are removed from the name before it is used as a file name:
                        // 'Sales*' becomes 'Sales'.
                        filename = ABGeneral.ABConvert.ToString(rowData["name"]).Replace("*", "");
                        
                        // An empty enterprise_id marks a default format. Default formats go under
                        // Default. Others go under Custom, with the enterprise id inside the file
                        // name.
                        if (ABGeneral.ABConvert.ToGuid(rowData["enterprise_id"]) == Guid.Empty)
                        {
                            // The key leaves out db_name. A default format with the same vtype and
                            // name found in several databases is therefore rendered only for the
                            // first database in the list.
                            if (defaultPrints.Contains(extractPath + "Default\\" + filename))
                                continue;

                            extractPath += "Default\\";
                            // For example, database db1 and name Invoice give
                            // <format_path>0012\Default\db1_Invoice.pdf.
                            outputPath = db_name + "_" + filename;
                            defaultPrints.Add(extractPath + filename);
                        }
                        else
                        {
                            extractPath += "Custom\\";
                            outputPath = db_name + "_" + ABGeneral.ABConvert.ToGuid(rowData["enterprise_id"]) + "_" + filename;
                        }
                        // Errors from creating the folder are ignored here. If the folder is still
                        // missing, opening the FileStream below throws, and that row is logged and
                        // skipped.
                        if (!Directory.Exists(extractPath))
                        {
                            try { Directory.CreateDirectory(extractPath); }
                            catch (Exception) { }
                        }
                        // retObj is overwritten for every row, which is why the method returns the
                        // outcome of the last row. Only a Success result leads to rendering.
                        retObj = FABUtilityService.GetDocumentPrintData(callerExtendedData, (ABGeneral.ABPrintMenuMaster)ABGeneral.ABConvert.ToInt32(rowData["vtype"]), "00000000-0000-0000-0000-000000000000", ABGeneral.ABConvert.ToInt32(rowData["print_type"]), true);
                        if (retObj.ReturnCode == APIReturnCode.Success)
                        {
                            DataSet printData = ABConvert.JsonToClass(typeof(DataSet), retObj.JsonDataTable) as DataSet;
                            string outputFileName = extractPath + outputPath + ".pdf";
                            // The .repx file is a temporary copy of the stored layout. It is
                            // deleted after export or after a render failure, so only the .pdf
                            // stays.
                            string resxFile = extractPath + outputPath + ".repx";
                            FileStream fp = null;
                            try
                            {
                                fp = new FileStream(resxFile, FileMode.Create);
                                if (fp == null)
                                    return new ABServiceRetObject(APIReturnCode.DbBusinessException, "Unable to create file");
                                // Rows without format bytes are skipped before any rendering.
                                byte[] printFormat = rowData["format_data"] as byte[];
                                if (printFormat == null)
                                {
                                    fp.Close();
                                    continue;
                                }
                                fp.Write(printFormat, 0, printFormat.Length);
                                fp.Close();
                            }
                            catch (Exception ex)
                            {
                                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                                if (fp != null)
                                    fp.Close();
                                continue;
                            }

                            if (File.Exists(resxFile))
                            {
                                try
                                {
                                    // A blank report is created and put into update mode, then
                                    // replaced by the report loaded from the .repx file. The
                                    // finally block disposes the blank report whether or not
                                    // loading throws, and the using block disposes the loaded one.
                                    DevExpress.XtraReports.UI.XtraReport formatReport = new DevExpress.XtraReports.UI.XtraReport();
                                    formatReport.BeginUpdate();
                                    DevExpress.XtraReports.UI.XtraReport blankReport = formatReport;
                                    try
                                    {
                                        formatReport = DevExpress.XtraReports.UI.XtraReport.FromFile(resxFile, true);
                                    }
                                    finally
                                    {
                                        blankReport.Dispose();
                                    }
                                    using (formatReport)
                                    {
                                        if (formatReport == null)
                                        {
                                            File.Delete(resxFile);
                                            continue;
                                        }
                                        // The data is bound before CreateDocument builds the
                                        // pages. ExportToPdf then writes the built document to
                                        // outputFileName, and the temporary layout file is
                                        // removed.
                                        formatReport.DataSource = printData;
                                        formatReport.CreateDocument();
                                        formatReport.EndUpdate();
                                        formatReport.ExportToPdf(outputFileName);
                                        File.Delete(resxFile);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Render errors are logged and the temporary .repx file is
                                    // removed. The loop then goes on with the next row.
                                    ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                                    File.Delete(resxFile);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.DbBusinessException, ex.Message);
            }
            return retObj;
        }

        /// <summary>
        /// Only queues the backup. It inserts one Static-database row through SaveLogBackupRequest
        /// holding the caller's user, company and enterprise ids with Initiated status, and returns
        /// the result of SetData. ProcessBackupRequest does the actual backup.
        /// </summary>
        public ABServiceRetObject BackupRequestForFentemexHosted()
        {
            if (!FABDataService.IsCalveriaHostedMode())
                return new ABServiceRetObject(APIReturnCode.DbBusinessException, "Request can raise only for Fentemexs Hosted Mode");

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.DbBusinessException, "Error");

            try
            {
                // When the caller context cannot be resolved, the preset 'Error' object is
                // returned.
                APIExtendedData callerExtendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (callerExtendedData == null)
                    return retObj;
                List<SetDataInfo> affectedEntityRow = new List<SetDataInfo>();
                affectedEntityRow.Add(
                                       new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveLogBackupRequest, new QueryParamML[] {
                                           new QueryParamML(ParamTypeML.Guid, callerExtendedData.user_id),
                                           new QueryParamML(ParamTypeML.Guid, callerExtendedData.company_id),
                                           new QueryParamML(ParamTypeML.Guid, callerExtendedData.enterprise_id),
                                           new QueryParamML(ParamTypeML.Int, ABBackupRequestStatus.Initiated.GetHashCode())
                                       })
                                   );
                return DataAccess.SetData(null, affectedEntityRow);
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.DbBusinessException, ex.Message);
            }
        }

        /// <summary>
        /// Works through the queued requests. Rows with Initiated status are read oldest updated_at
        /// first, and each is backed up with a context rebuilt from the row's three ids. Only
        /// successful backups are set to Completed, so failed ones stay Initiated and are read
        /// again on the next call. An exception stops the loop and leaves the remaining rows
        /// queued.
        /// </summary>
        public ABServiceRetObject ProcessBackupRequest()
        {
            if (!FABDataService.IsCalveriaHostedMode())
                return new ABServiceRetObject(APIReturnCode.DbBusinessException, "Request can raise only for Fentemexs Hosted Mode");

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.DbBusinessException, "Error");

            try
            {
                string error;
                DataSet unprocessedReq = FABDataService.GetMisc(null, @"select * from log_backup_request  where status = " + ABBackupRequestStatus.Initiated.GetHashCode() + " order by updated_at ", DatabaseType.Static, out error);
                foreach (DataRow rowData in unprocessedReq.Tables[0].Rows)
                {
                    APIExtendedData tempCallerExtendedData = new APIExtendedData();
                    tempCallerExtendedData.enterprise_id = ABConvert.ToString(rowData["enterprise_id"]);
                    tempCallerExtendedData.company_id = ABConvert.ToString(rowData["company_id"]);
                    tempCallerExtendedData.user_id = ABConvert.ToString(rowData["user_id"]);
                    // The true flag here differs from the false passed by
                    // BackupRequestForClientHosted.
                    ABServiceRetObject serviceRetObj = FABUtilityService.BackupCompanyData(tempCallerExtendedData, true);
                    if (serviceRetObj.ReturnCode == APIReturnCode.Success)
                    {
                        List<SetDataInfo> affectedEntityRow = new List<SetDataInfo>();
                        affectedEntityRow.Add(
                                                new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.UpdateLogBackupRequestStatus, new QueryParamML[] {
                                        new QueryParamML(ParamTypeML.Guid, ABConvert.ToString(rowData["id"])),
                                        new QueryParamML(ParamTypeML.Int, ABBackupRequestStatus.Completed.GetHashCode())
                                                })
                                            );
                        DataAccess.SetData(null, affectedEntityRow);
                    }
                }
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.DbBusinessException, ex.Message);
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// Backs up the calling company directly, with no queue row, and returns the result of
        /// BackupCompanyData. Outside hosted mode only.
        /// </summary>
        public ABServiceRetObject BackupRequestForClientHosted()
        {
            if (FABDataService.IsCalveriaHostedMode())
                return new ABServiceRetObject(APIReturnCode.DbBusinessException, "Request can raise only for Client Hosted Mode");

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.DbBusinessException, "Error");

            try
            {
                APIExtendedData callerExtendedData = APIExtendedData.GetExtendedData(retObj, false);
                if (callerExtendedData == null)
                    return retObj;
                retObj = FABUtilityService.BackupCompanyData(callerExtendedData, false);
                return retObj;
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.DbBusinessException, ex.Message);
            }
        }
    }
}
