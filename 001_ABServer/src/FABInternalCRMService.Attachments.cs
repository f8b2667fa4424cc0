/*
 * Stores a CRM support attachment, given as raw bytes or as a base64 string, in a per-menu folder
 * under the service's other-files directory. A non-blank base64 string replaces any bytes passed
 * in, and the path must resolve inside the menu folder before anything is written.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using ABGeneral;
using Newtonsoft.Json.Linq;
using RestSharp;
using Newtonsoft.Json;
using System.Drawing.Imaging;

namespace ABServer
{
    internal static partial class FABInternalCRMService
    {
        internal static void SaveBinaryToPath(AbMenuMaster menu_master, string id, byte[] attachment_data, string base64string_attachment, string file_name = "")
        {
            if (!string.IsNullOrWhiteSpace(base64string_attachment))
            {
                // Drops everything up to the first comma, so "data:image/png;base64,AAA" becomes
                // "AAA"; with no comma IndexOf gives -1 and the whole string is kept.
                base64string_attachment = base64string_attachment.Substring(base64string_attachment.IndexOf(',') + 1);
                attachment_data = Convert.FromBase64String(base64string_attachment);
            }

            if (attachment_data == null)
            {
                return;
            }

            String path = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.OtherFiles);
            path += "\\CRM_Support";
            path += @"\" + menu_master.GetHashCode();
            string menu_folder = path;
            path = path + @"\" + id;
            if (!string.IsNullOrWhiteSpace(file_name))
            {
                path = path + "_" + file_name;
            }
            else
            {
                // With no file name the file is named id plus ".jpg"; otherwise it is named
                // id_filename as given.
                path += ".jpg";
            }

            // The trailing backslash stops a sibling folder sharing the same prefix from passing;
            // an id or file name that leads outside the folder is dropped without error.
            string full_menu_folder = System.IO.Path.GetFullPath(menu_folder).TrimEnd('\\') + @"\";
            string full_path = System.IO.Path.GetFullPath(path);
            if (!full_path.StartsWith(full_menu_folder, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (FABUtilityService.checkAndCreatePath(path) == true)
            {
                FABUtilityService.SaveFile(path, attachment_data);
            }
        }
    }
}
