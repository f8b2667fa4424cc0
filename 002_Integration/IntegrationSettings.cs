using System.Configuration;

namespace Integration
{
    /// <summary>
    /// The addresses and account values of the outside services that the clients written here
    /// call. Each is an appSettings key of the host's config; a key that is absent falls back to
    /// a default, and every default address points at this machine, so nothing leaves it unless a
    /// key says so.
    /// </summary>
    internal static class IntegrationSettings
    {
        internal static string Get(string key, string defaultValue = "")
        {
            string value = null;
            try
            {
                value = ConfigurationManager.AppSettings[key];
            }
            catch (ConfigurationErrorsException)
            {
                // A broken config file reads as no setting at all.
            }
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value.Trim();
        }

        /// <summary>
        /// An address setting without its trailing slash, so paths can be appended to it.
        /// </summary>
        internal static string Url(string key, string defaultValue)
        {
            return Get(key, defaultValue).TrimEnd('/');
        }

        internal static double GetDouble(string key, double defaultValue = 0)
        {
            string value = Get(key);
            return string.IsNullOrWhiteSpace(value) ? defaultValue : IntegrationConvert.ToDouble(value);
        }
    }
}
