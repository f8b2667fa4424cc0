/*
 * Carries SMTP server and sender account settings as plain public fields with no validation, so
 * any value a caller never sets keeps its default.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ABServer
{
    public class Sender_Smtp_Detail
    {
        public string smtpHost = string.Empty;

        /// <summary>
        /// Stays 0 until a caller assigns a port.
        /// </summary>
        public int smtpPort;

        public bool ssl_required;

        public string emailfrom = string.Empty;

        public string emailPassword = string.Empty;

        public string displayname = string.Empty;

        /// <summary>
        /// Default used unless the caller sets another value.
        /// </summary>
        public int timeout = 50000;

        public Sender_Smtp_Detail() : base()
        {
        }
    }
}
