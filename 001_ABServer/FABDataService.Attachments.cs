using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Attachments of documents and images of masters. They are kept in the database
    /// (et_document_attachment.attachment, the image column of the master) unless the setting
    /// doc_save_on_ftp names a file server; then the bytes go to the server under the company code
    /// and the document type, and the database keeps only the row.
    /// </summary>
    internal static partial class FABDataService
    {
        internal enum URLType
        {
            MasterImageCase,
            JwelleryTagCase
        }

        /// <summary>
        /// True when attachments and images are kept in the database (no file server set up).
        /// </summary>
        internal static bool IsAttachmentSaveInDatabase()
        {
            return string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["doc_save_on_ftp"]);
        }

        private static string AttachmentFolder(APIExtendedData apiData, int vtype, string company_code = "")
        {
            string code = string.IsNullOrWhiteSpace(company_code) ? ServerStatic.GetCompanyBasicSetup(apiData).code : company_code;
            return code + "//" + vtype;
        }

        /// <summary>
        /// Queues the attachments of a document or master. With add_only the list is added to what
        /// the document has; otherwise the list is the document's whole set: attachments left out
        /// are removed, listed ones without new content keep their file and get the new description.
        /// </summary>
        internal static ABServiceRetObject SaveDocumentAttachment(APIExtendedData apiData, string vid, int vtype, string vno, List<AbAttachment> attachments, List<SetDataInfo> lstSetData, bool add_only = false)
        {
            if (!AbValidateData.IsValidGUID(vid))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : vid");
            }
            attachments = attachments ?? new List<AbAttachment>();
            bool in_database = IsAttachmentSaveInDatabase();

            foreach (AbAttachment item in attachments)
            {
                if (item == null) continue;
                if (!string.IsNullOrWhiteSpace(item.base64string_attachment))
                {
                    item.attachment = Convert.FromBase64String(item.base64string_attachment.Substring(item.base64string_attachment.IndexOf(',') + 1));
                }
                if (!string.IsNullOrWhiteSpace(item.file_name) && item.file_name.IndexOfAny(new[] { '/', '\\' }) >= 0)
                {
                    item.file_name = Path.GetFileName(item.file_name.Replace('\\', '/'));
                }
            }

            if (!add_only)
            {
                List<string> kept = attachments.Where(a => a != null && AbValidateData.IsValidGUID(a.id) && (a.attachment == null || a.attachment.Length == 0)).Select(a => "'" + ABConvert.ToGuid(a.id) + "'").ToList();
                lstSetData.Add(MiscSet(DatabaseType.Online, "delete from et_document_attachment where company_id = @1 and vid = @2" + (kept.Count > 0 ? " and id not in (" + string.Join(", ", kept) + ")" : ""),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid)));
            }

            foreach (AbAttachment item in attachments)
            {
                if (item == null) continue;
                bool has_content = item.attachment != null && item.attachment.Length > 0;
                if (!has_content)
                {
                    if (AbValidateData.IsValidGUID(item.id))
                    {
                        lstSetData.Add(MiscSet(DatabaseType.Online, "update et_document_attachment set description = @3, category = @4, vno = @5 where company_id = @1 and id = @2",
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, item.id), new QueryParamML(ParamTypeML.String, item.description, 500),
                            new QueryParamML(ParamTypeML.Int, item.category.GetHashCode()), new QueryParamML(ParamTypeML.String, vno, 100)));
                    }
                    continue;
                }
                if (string.IsNullOrWhiteSpace(item.file_name))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Attachment file name cannot be left blank");
                }
                if (!AbValidateData.IsValidGUID(item.id)) item.id = Guid.NewGuid().ToString();
                lstSetData.Add(MiscSet(DatabaseType.Online, "delete from et_document_attachment where company_id = @1 and id = @2",
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, item.id)));
                lstSetData.Add(MiscSet(DatabaseType.Online, "insert into et_document_attachment (id, updated_at, enterprise_id, company_id, vid, vtype, vno, category, vdate, description, file_name, attachment) values (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @12)",
                    new QueryParamML(ParamTypeML.Guid, item.id), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid), new QueryParamML(ParamTypeML.Int, vtype),
                    new QueryParamML(ParamTypeML.String, vno, 100), new QueryParamML(ParamTypeML.Int, item.category.GetHashCode()),
                    new QueryParamML(ParamTypeML.Date, string.IsNullOrWhiteSpace(item.vdate) ? ABConvert.ToDateTimeString(DateTime.Now) : item.vdate),
                    new QueryParamML(ParamTypeML.String, item.description, 500), new QueryParamML(ParamTypeML.String, item.file_name, 200),
                    new QueryParamML(ParamTypeML.Binary, in_database ? item.attachment : null)));
                if (!in_database)
                {
                    FABUtilityService.SaveAttachmentFileToFTPServer(AttachmentFolder(apiData, vtype), item.id + "_" + item.file_name, item.attachment, AbFilePath.DocumentAttachement);
                }
            }
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }

        /// <summary>
        /// The attachments of a document: file name, description, category, date and the address
        /// of the file; with with_data the content too.
        /// </summary>
        internal static List<AbAttachment> Display_DocumentAttachmentList(APIExtendedData apiData, string vid, bool with_data = false)
        {
            List<AbAttachment> lst = new List<AbAttachment>();
            if (!AbValidateData.IsValidGUID(vid)) return lst;
            string error;
            DataSet ds = GetMiscParam(apiData, "select id, vtype, category, vdate, description, file_name" + (with_data ? ", attachment" : "") + " from et_document_attachment where company_id = @1 and vid = @2 order by updated_at",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, vid));
            if (ABConvert.IsEmptyDataSet(ds)) return lst;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                AbAttachment item = new AbAttachment();
                item.id = ABConvert.ToString(dr["id"]);
                item.category = (ABAttachmentCategory)ABConvert.ToInt32(dr["category"]);
                item.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                item.description = ABConvert.ToString(dr["description"]);
                item.file_name = ABConvert.ToString(dr["file_name"]);
                AbMenuMaster vtype = (AbMenuMaster)ABConvert.ToInt32(dr["vtype"]);
                item.url = GetAttachmentURL(apiData, vtype, item.id, URLType.MasterImageCase, item.id + "_" + item.file_name, "");
                if (with_data)
                {
                    item.attachment = GetAttachmentBinary(apiData, vtype, item.id, dr["attachment"] as byte[], item.id + "_" + item.file_name);
                }
                lst.Add(item);
            }
            return lst;
        }

        /// <summary>
        /// The attachments that go with a mail of the document: those with content, as files.
        /// </summary>
        internal static List<AbAttachment> Display_DocumentAttachmentListForMail(APIExtendedData apiData, string vid, bool with_data)
        {
            return Display_DocumentAttachmentList(apiData, vid, with_data).Where(a => !with_data || (a.attachment != null && a.attachment.Length > 0)).ToList();
        }

        /// <summary>
        /// The content of an attachment or image: what the database row holds, or else the file of
        /// the file server (named after the id when no file name is given).
        /// </summary>
        internal static byte[] GetAttachmentBinary(APIExtendedData apiData, AbMenuMaster vtype, string id, byte[] database_data, string file_name = "")
        {
            if (database_data != null && database_data.Length > 0)
            {
                return database_data;
            }
            if (IsAttachmentSaveInDatabase() || !AbValidateData.IsValidGUID(id))
            {
                return null;
            }
            string name = string.IsNullOrWhiteSpace(file_name) ? id + ".jpg" : file_name;
            return FABUtilityService.GetAttachmentFileFromFTPServer(AttachmentFolder(apiData, vtype.GetHashCode()), name, AbFilePath.DocumentAttachement,
                Path.Combine(FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.TempFolder), Guid.NewGuid().ToString()));
        }

        /// <summary>
        /// Where a client can fetch the file of an attachment or master image: the document folder
        /// of the company (company_code when the master belongs to a parent company) on the file
        /// server. Empty while files are kept in the database: the content then comes with the data.
        /// </summary>
        internal static string GetAttachmentURL(APIExtendedData apiData, AbMenuMaster vtype, string id, URLType url_type, string file_name = "", string company_code = "")
        {
            if (IsAttachmentSaveInDatabase())
            {
                return string.Empty;
            }
            string name = string.IsNullOrWhiteSpace(file_name) ? id + ".jpg" : file_name;
            string basePath = FABDataService.GetFTPBasePath(apiData, AbFilePath.DOCUMENT_FILE, vtype.GetHashCode());
            if (!string.IsNullOrWhiteSpace(company_code) && vtype != AbMenuMaster.COMPANY_LOGO)
            {
                basePath = basePath.Replace("//" + ServerStatic.GetCompanyBasicSetup(apiData).code + "//", "//" + company_code + "//");
            }
            return basePath + Uri.EscapeDataString(name);
        }

        /// <summary>
        /// A master's image (user, employee, company logo) kept on the file server when files are
        /// not kept in the database: written under the master's id; with delete_old and no image the
        /// old file is removed. image_url names an image already on the server, nothing to write.
        /// </summary>
        internal static void SaveBinaryToPath(APIExtendedData apiData, AbMenuMaster master_type, string id, byte[] data, string image_url, bool delete_old, bool is_new_mode, string file_name = "")
        {
            if (IsAttachmentSaveInDatabase() || !AbValidateData.IsValidGUID(id)) return;
            string name = string.IsNullOrWhiteSpace(file_name) ? id + ".jpg" : file_name;
            string folder = AttachmentFolder(apiData, master_type.GetHashCode());
            if (data != null && data.Length > 0)
            {
                FABUtilityService.SaveAttachmentFileToFTPServer(folder, name, data, AbFilePath.DocumentAttachement);
            }
            else if (delete_old && !is_new_mode && string.IsNullOrWhiteSpace(image_url))
            {
                FABUtilityService.DeleteAttachmentFileToFTPServer(folder, name, AbFilePath.DocumentAttachement);
            }
        }
    }

    internal static partial class FABUtilityService
    {
        /// <summary>
        /// ToFIle when attachments go to the file server (setting doc_save_on_ftp), None when they are
        /// kept in the database.
        /// </summary>
        internal static AbAttachmentMode GetAttachmentMode(APIExtendedData apiData)
        {
            return FABDataService.IsAttachmentSaveInDatabase() ? AbAttachmentMode.None : AbAttachmentMode.ToFIle;
        }

        /// <summary>
        /// The service's own folder for a kind of file (temporary files, print formats, exports,
        /// ...): a folder of that name beside the program, made when missing. A mailed document link
        /// (temp_url_access_file) shows the PDF its print left in the temporary PDF folder.
        /// </summary>
        internal static string GetServiceSubDirectoryPath(AbFilePath path_type)
        {
            if (path_type == AbFilePath.temp_url_access_file) path_type = AbFilePath.ABTempPDFPath;
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path_type.ToString());
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            return path;
        }

        internal static string GetServiceSubDirectoryPath(int path_type)
        {
            return GetServiceSubDirectoryPath((AbFilePath)path_type);
        }
    }
}
