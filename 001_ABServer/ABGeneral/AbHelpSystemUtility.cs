using System.Collections.Generic;
using System.IO;

namespace ABGeneral
{
    /// <summary>
    /// The help texts of the client's screens: one XML file per screen and language,
    /// Config/Help/&lt;language_key&gt;/&lt;ui_name&gt;.xml, holding a list of HelpSystemConfiguration
    /// (ControlKey, HelpText).
    /// </summary>
    public static class AbHelpSystemUtility
    {
        /// <summary>The help of a screen; empty when the screen has none, null when its file cannot be read.</summary>
        public static List<HelpSystemConfiguration> GetHelp(string ui_name, string language_key)
        {
            string folder = Path.Combine(AbResourceUtility.GetPath(AbFilePath.Config), "Help", SafeName(language_key));
            string file = Path.Combine(folder, SafeName(ui_name) + ".xml");
            if (!File.Exists(file))
            {
                return new List<HelpSystemConfiguration>();
            }
            return AbGeneralFunction.ReadObjectFromFile(typeof(List<HelpSystemConfiguration>), file) as List<HelpSystemConfiguration>;
        }

        // A name from the request becomes one path segment: no folders, no "..".
        private static string SafeName(string name)
        {
            string s = name ?? string.Empty;
            foreach (char c in Path.GetInvalidFileNameChars()) s = s.Replace(c, '_');
            return s.Replace("..", "_").Trim();
        }
    }
}
