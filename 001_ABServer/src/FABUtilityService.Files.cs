/*
 * Helpers for server-side file handling, activity logging, financial-year periods and client
 * address lookup. Attachment uploads first reject any path or name with a ".." segment, then
 * create the remote folder chain with MakeFTPDir and send the bytes with UploadFileOnFTP.
 * Downloads go through DownloadFileFromFTP, which can also copy the bytes to local disk through
 * SaveFile and checkAndCreatePath. GetFinancialPeriodForDate picks a period from the list that
 * GetFinancialPeriodList builds from the company's book start date and country. Both log writers
 * queue a single row through DataAccess.SetData, and every public entry point catches its own
 * exceptions instead of passing them to the caller.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel.Channels;
using System.Net;
using System.IO;
using ABGeneral;
using System.Threading.Tasks;
using System.Reflection;
using static ABServer.DataAccess;
using StackExchange.Redis;

namespace ABServer
{
    static partial class FABUtilityService
    {
        /// <summary>
        /// Treats path as a file path and creates any missing ancestor folders, never the last
        /// segment itself. It walks upward collecting folders until one exists, e.g. for
        /// C:\a\b\f.txt where only C:\ exists it collects C:\a\b and then C:\a. It returns true
        /// even if a single create fails, and false only when the walk itself throws.
        /// </summary>
        internal static bool checkAndCreatePath(string path)
        {
            try
            {
                String cur_dir = path;
                List<String> createdir = new List<string>();
                while (cur_dir != null)
                {
                    // The first step moves to the parent, so the final segment of path is never
                    // put in the list.
                    cur_dir = Path.GetDirectoryName(cur_dir);
                    if (cur_dir == null)
                        break;
                    if (Directory.Exists(cur_dir))
                        break;
                    // A root such as C:\ has a null parent, so a missing root is never added or
                    // created.
                    if (Path.GetDirectoryName(cur_dir) == null)
                        break;
                    createdir.Add(cur_dir);
                }
                // Goes through the list in reverse, outermost folder first, because it was
                // collected from the innermost folder outward.
                for (int i = createdir.Count - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrWhiteSpace(createdir[i]))
                    {
                        try
                        {
                            Directory.CreateDirectory(createdir[i]);
                        }
                        catch (Exception) { }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
              
                return false;
            }
        }


        /// <summary>
        /// Rebuilds the period list from the company's book start date and country, then returns
        /// the first period whose IsCover check passes for vdate. If none match, it returns a
        /// default ABPeriod rather than null.
        /// </summary>
        internal static ABPeriod GetFinancialPeriodForDate(APIExtendedData apiData, DateTime vdate)
        {
            AbICompanyGeneralSetup cSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbICompanyBasicInformation cInfo = ServerStatic.GetCompanyBasicSetup(apiData);
            var periodList = GetFinancialPeriodList(ABConvert.ToDateTimeFromString(cSetup.book_start_date), cInfo.address.country);
            foreach (var period in periodList)
            {
                if (period.IsCover(vdate, true))
                    return period;
            }
            return new ABPeriod();
        }


        /// <summary>
        /// Does nothing when apiData is null or description is blank. Database errors are logged
        /// and swallowed, so callers cannot tell whether the row was written.
        /// </summary>
        internal static void SaveMiscLog(APIExtendedData apiData, AbMiscLogType log_type, string description)
        {
            if (apiData == null || string.IsNullOrWhiteSpace(description))
                return;
            List<SetDataInfo> arrResult = new List<SetDataInfo>();
            try
            {
                // The parameters are positional: new row id, local timestamp, enterprise, company,
                // user, type code and text. The LogMisc query must take them in this order.
                QueryParamML[] queryPara = new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                                            new QueryParamML(ParamTypeML.Guid, apiData.user_id),
                                                            new QueryParamML(ParamTypeML.Int, log_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.String, description)
                                                        };
                arrResult.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.LogMisc, queryPara));

                DataAccess.SetData(apiData, arrResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
            }
        }


        /// <summary>
        /// Unlike SaveMiscLog, this accepts a null apiData: the three id parameters become empty
        /// strings, and the null apiData is still passed to SetData.
        /// </summary>
        internal static void SaveFailLog(APIExtendedData apiData, AbMiscFailLogType log_type, string description)
        {
            if (string.IsNullOrWhiteSpace(description))
                return;
            List<SetDataInfo> arrResult = new List<SetDataInfo>();
            try
            {
                QueryParamML[] queryPara = new QueryParamML[] { new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                                                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                                            new QueryParamML(ParamTypeML.Guid, apiData != null? apiData.enterprise_id : ""),
                                                            new QueryParamML(ParamTypeML.Guid, apiData != null ? apiData.company_id: ""),
                                                            new QueryParamML(ParamTypeML.Guid, apiData != null ? apiData.user_id: ""),
                                                            new QueryParamML(ParamTypeML.Int, log_type.GetHashCode()),
                                                            new QueryParamML(ParamTypeML.String, description)
                                                        };
                arrResult.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveFailLog, queryPara));

                DataAccess.SetData(apiData, arrResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
            }
        }

        /// <summary>
        /// For "IN" the year runs from April 1 to March 31. For other non-Nepal countries it is the
        /// calendar year of the book start. Both cases emit one period per year until the start
        /// passes now, then one more. For the Nepal case it returns fourteen fixed periods and
        /// ignores book_start_date.
        /// </summary>
        internal static List<ABPeriod> GetFinancialPeriodList(DateTime book_start_date, string country)
        {
            List<ABPeriod> ret = new List<ABPeriod>();

            DateTime dt = ABConvert.DBMinimumDate;
            if (country == "IN")
            {
                // A book start in February of year Y falls before April 1 of Y, so the first
                // period starts on April 1 of Y-1. A start in May of Y gives April 1 of Y.
                if (book_start_date < new DateTime(book_start_date.Year, 4, 1))
                    dt = new DateTime(book_start_date.Year - 1, 4, 1);
                else
                    dt = new DateTime(book_start_date.Year, 4, 1);
            }
            else if (FABDataService.IsNepalCase(country))
            {
                ret.Add(new ABPeriod(new DateTime(2019, 7, 17), new DateTime(2020, 7, 15)));
                ret.Add(new ABPeriod(new DateTime(2020, 7, 16), new DateTime(2021, 7, 15)));
                ret.Add(new ABPeriod(new DateTime(2021, 7, 16), new DateTime(2022, 7, 16)));
                ret.Add(new ABPeriod(new DateTime(2022, 7, 17), new DateTime(2023, 7, 16)));
                ret.Add(new ABPeriod(new DateTime(2023, 7, 17), new DateTime(2024, 7, 15)));
                ret.Add(new ABPeriod(new DateTime(2024, 7, 16), new DateTime(2025, 7, 15)));
                ret.Add(new ABPeriod(new DateTime(2025, 7, 16), new DateTime(2026, 7, 16)));
                ret.Add(new ABPeriod(new DateTime(2026, 7, 17), new DateTime(2027, 7, 16)));
                ret.Add(new ABPeriod(new DateTime(2027, 7, 17), new DateTime(2028, 7, 15)));
                ret.Add(new ABPeriod(new DateTime(2028, 7, 16), new DateTime(2029, 7, 15)));
                ret.Add(new ABPeriod(new DateTime(2029, 7, 16), new DateTime(2030, 7, 16)));
                ret.Add(new ABPeriod(new DateTime(2030, 7, 17), new DateTime(2031, 7, 17)));
                ret.Add(new ABPeriod(new DateTime(2031, 7, 18), new DateTime(2032, 7, 16)));
                ret.Add(new ABPeriod(new DateTime(2032, 7, 17), new DateTime(2033, 7, 16)));
                return ret;
            }
            else
                dt = new DateTime(book_start_date.Year, 1, 1);
            // The end date is the day before the next start, e.g. an April 1 start gives a period
            // ending on March 31 of the next year.
            DateTime dt2 = dt.AddYears(1).AddDays(-1);
            // The loop compares against local now. With a January start in year Y and now in mid
            // Y+1, it adds Y and Y+1 and exits with a start in Y+2.
            while (dt <= System.DateTime.Now)
            {
                ret.Add(new ABPeriod(dt, dt2));
                dt = dt.AddYears(1);
                dt2 = dt2.AddYears(1);
            }
            // After the loop, the period starting after now is always added, so the list always
            // ends one year ahead.
            ret.Add(new ABPeriod(dt, dt2));


            return ret;
        }

        /// <summary>
        /// Returns the caller's address, or an empty string when anything throws, for example when
        /// no WCF OperationContext is current.
        /// </summary>
        internal static string GetIPAddressString()
        {
            try
            {
                if (!offlineparameters.offlinemode)
                {
                    // Uses the current WCF operation's incoming message properties, so this only
                    // works while a service call is being handled.
                    var prop = System.ServiceModel.OperationContext.Current.IncomingMessageProperties;
                    var endpoint = prop[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                    string ip_address = string.Empty;
                    if (prop.Keys.Contains(HttpRequestMessageProperty.Name))
                    {
                        HttpRequestMessageProperty httpRequest = prop[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
                        if (httpRequest != null)
                        {

                            // The X-Forwarded-For value is returned as-is. By the HTTP convention
                            // it can hold a comma-separated chain of addresses, not just one.
                            if (httpRequest.Headers["X-Forwarded-For"] != null)
                            {
                                ip_address = httpRequest.Headers["X-Forwarded-For"];
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(ip_address))
                    {
                        // If the remote endpoint property is missing, endpoint is null here and
                        // the throw is caught, giving "".
                        ip_address = endpoint.Address;
                    }
                    return ip_address;
                }
                else
                {
                    // In offline mode the result is the first address that DNS lists for this
                    // machine, not a remote client address.
                    return System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName()).AddressList[0].ToString();
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Ignores a blank path and null or empty data. FileMode.Create overwrites an existing
        /// file, and failures are logged with the path.
        /// </summary>
        internal static void SaveFile(string path, byte[] data)
        {
            if (string.IsNullOrWhiteSpace(path) || data == null || data.Length == 0)
                return;
            try
            {
                // Stops only if the folder walk itself threw. A folder that could not be created
                // instead surfaces as an exception from FileStream.
                if (!checkAndCreatePath(path))
                {
                    return;
                }
                using (FileStream Fs = new FileStream(path, FileMode.Create))
                {
                    Fs.Write(data, 0, data.Length);
                    Fs.Close();
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "SaveFile: " + path);
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it or see its outcome, and DeleteFileOnFTP's
        /// result is discarded. Path types other than the two handled do nothing.
        /// </summary>
        internal static async void DeleteAttachmentFileToFTPServer(string path, string fileName, AbFilePath pathType)
        {
            string save_file_on_path = ABConvert.ToString(ConfigurationManager.AppSettings["doc_save_on_ftp"]);
            try
            {
                if (HasParentSegment(path) || HasParentSegment(fileName))
                    return;
                if (pathType == AbFilePath.DocumentAttachement)
                {
                    await Task.Run(() => DeleteFileOnFTP("ftp://" + ServiceBaseURL.FTPHost + "//DocumentAttachment//" + path + "//" + fileName, "ftpsite.example|anonymous", "<ftp-password>"));
                }
                else if (pathType == AbFilePath.DocLink)
                {
                    await Task.Run(() => DeleteFileOnFTP("ftp://" + ServiceBaseURL.FTPHost + "//ABDocLink//" + fileName, "ftpsite.example|anonymous", "<ftp-password>"));
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "DeleteAttachmentFileToFTPServer: " + path + "\\" + fileName);
            }
        }

        /// <summary>
        /// async void, so callers return before the upload finishes. For document attachments, the
        /// folder chain is created first because an upload into a missing remote folder fails.
        /// </summary>
        internal static async void SaveAttachmentFileToFTPServer(string path, string fileName, byte[] data, AbFilePath pathType)
        {
            string save_file_on_path = ABConvert.ToString(ConfigurationManager.AppSettings["doc_save_on_ftp"]);
            try
            {
                string ftp_user_name = "ftpsite.example|anonymous";
                string ftp_password = "<ftp-password>";
                string base_path = "ftp://" + ServiceBaseURL.FTPHost + "//";

                if (HasParentSegment(path) || HasParentSegment(fileName))
                    return;
                if (pathType == AbFilePath.DocumentAttachement)
                {
                    await Task.Run(() =>
                    {
                        MakeFTPDir(ServiceBaseURL.FTPHost, path, ftp_user_name, ftp_password);
                    });
                    // Runs only after the MakeFTPDir task has completed, which keeps the two steps
                    // in order.
                    await Task.Run(() => UploadFileOnFTP(base_path + "DocumentAttachment//" + path + "//" + fileName, data, ftp_user_name, ftp_password));
                }
                else if (pathType == AbFilePath.DocLink)
                    await Task.Run(() => UploadFileOnFTP(base_path + "ABDocLink//" + fileName, data, ftp_user_name, ftp_password));
                else if (pathType == AbFilePath.DBBackupServer)
                    await Task.Run(() => UploadFileOnFTP(base_path + "Backup//" + fileName, data, ftp_user_name, ftp_password));
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Synchronous, unlike the save and delete helpers. Returns null on a ".." segment, a blank
        /// path or name for attachments, a failed download, or an unhandled path type. When
        /// save_on_path is given, the bytes are also written locally.
        /// </summary>
        internal static byte[] GetAttachmentFileFromFTPServer(string path, string fileName, AbFilePath pathType, string save_on_path)
        {
            string save_file_on_path = ABConvert.ToString(ConfigurationManager.AppSettings["doc_save_on_ftp"]);            
            if (HasParentSegment(path) || HasParentSegment(fileName))
                return null;
            if(pathType == AbFilePath.DocumentAttachement)
            {
                if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(path))
                    return null;
                return DownloadFileFromFTP("ftp://" + ServiceBaseURL.FTPHost + "//DocumentAttachment//" + path + "//" + fileName, "ftpsite.example|anonymous", "<ftp-password>", save_on_path);
            }
            else if(pathType == AbFilePath.DocLink)
            {
                return DownloadFileFromFTP("ftp://" + ServiceBaseURL.FTPHost + "//ABDocLink//" + fileName, "ftpsite.example|anonymous", "<ftp-password>", save_on_path);
            }
            return null;
        }

        /// <summary>
        /// Percent-decodes first so that an encoded form counts too. For example "a/%2e%2e/b"
        /// becomes "a/../b", which splits into a, .., b and returns true. Both slash kinds separate
        /// segments, and surrounding spaces are ignored.
        /// </summary>
        private static bool HasParentSegment(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            foreach (string segment in Uri.UnescapeDataString(value).Split('/', '\\'))
            {
                if (segment.Trim() == "..")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Issues one make-directory request per cumulative prefix under DocumentAttachment, so
        /// "x/y" creates .../x and then .../x/y. It splits only on '/'.
        /// </summary>
        static private void MakeFTPDir(string ftpAddress, string pathToCreate, string login, string password)
        {
            String[] subDirs = pathToCreate.Split('/');
            string currentDir = string.Format("ftp://{0}", ftpAddress)+"//DocumentAttachment";

            foreach (string subDir in subDirs)
            {
                try
                {
                    currentDir = currentDir + "/" + subDir;
                    FtpWebRequest requestDir = (FtpWebRequest)FtpWebRequest.Create(currentDir);
                    requestDir.Method = WebRequestMethods.Ftp.MakeDirectory;
                    requestDir.UseBinary = true;
                    requestDir.Credentials = new NetworkCredential(login, password);
                    FtpWebResponse response = (FtpWebResponse)requestDir.GetResponse();

                    Stream ftpStream = response.GetResponseStream();

                    ftpStream.Close();
                    response.Close();
                }
                catch (WebException ex)
                {
                }
            }
        }

        /// <summary>
        /// Returns true after a successful delete and false on a WebException, without logging.
        /// Other exception types reach the caller.
        /// </summary>
        static private bool DeleteFileOnFTP(string FileName, string FtpUsername, string FtpPassword)
        {
            try
            {
                var request = (FtpWebRequest)WebRequest.Create(FileName);
                request.Credentials = new NetworkCredential(FtpUsername, FtpPassword);
                request.Method = WebRequestMethods.Ftp.DeleteFile;
                var response = (FtpWebResponse)request.GetResponse();
                response.Close();

                return true;
            }
            catch (WebException ex)
            {
            }
            return false;
        }

        static private bool UploadFileOnFTP(string FileName, byte[] Image, string FtpUsername, string FtpPassword)
        {
            // Empty data counts as success, and no request is sent to the server.
            if (Image == null || Image.Length == 0)
                return true;
            try
            {
                using (var webClient = new WebClient())
                {
                    webClient.Credentials = new NetworkCredential(FtpUsername, FtpPassword);
                    webClient.UploadData(FileName, Image);
                }
                return true;
            }
            catch (WebException ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "FTP File Load Error ****  " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns the downloaded bytes, or null after logging the URL on a WebException. Any error
        /// while saving locally is handled inside SaveFile and does not change the return value.
        /// </summary>
        static private byte[] DownloadFileFromFTP(string FileName, string FtpUsername, string FtpPassword, string save_on_path)
        {
            try
            {
                byte[] ret = null;
                using (var webClient = new WebClient())
                {
                    webClient.Credentials = new NetworkCredential(FtpUsername, FtpPassword);
                    ret = webClient.DownloadData(FileName);
                }
                if (ret != null && !string.IsNullOrWhiteSpace(save_on_path))
                    SaveFile(save_on_path, ret);
                return ret;
            }
            catch (WebException ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "FTP File Load Error ****  " + ex.Message + " *** " + FileName);
                return null;
            }
        }

        /// <summary>
        /// Builds a text literal for a query: a valid GUID g gives 'g' in single quotes, and
        /// anything else gives the unquoted word null.
        /// </summary>
        internal static string GetGUIDField(object objValue)
        {
            if (!AbValidateData.IsValidGUID(objValue))
                return "null";
            return "'" + objValue + "'";
        }
    }
}
