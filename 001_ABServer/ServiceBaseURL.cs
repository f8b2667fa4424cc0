using System.Configuration;

namespace ABServer
{
    /// <summary>
    /// The address (scheme and host, or host alone where the code builds the scheme itself) of each
    /// outside server the server classes held as a literal. Each is read from the host's appSettings
    /// key named beside it, falling back to that literal. Paths, queries, credentials and bodies are
    /// built as before, so the setting changes only where a request goes, not what it says.
    /// </summary>
    internal static class ServiceBaseURL
    {
        internal static string Setting(string key, string literal)
        {
            string value = null;
            try
            {
                value = ConfigurationManager.AppSettings[key];
            }
            catch (ConfigurationErrorsException)
            {
                // An unreadable config file counts as no setting.
            }
            return string.IsNullOrWhiteSpace(value) ? literal : value.Trim();
        }

        internal static string ActiveCampaign = Setting("activecampaign_url", "https://crm-account.example");
        /// <summary>The background e-mail service reached in offline mode (port 9702 as on this machine).</summary>
        internal static string AsyncService = Setting("async_service_url", "http://asyncservice.fentemexs.com:9702");
        internal static string FCAIntegral = Setting("fcaintegral_url", "http://service.fcaintegral.example");
        /// <summary>Host name (and port) of the file server; the code puts ftp:// before it.</summary>
        internal static string FTPHost = Setting("ftp_host", "ftpsite.example");
        internal static string GoogleTextToSpeech = Setting("google_texttospeech_url", "https://texttospeech.googleapis.com");
        /// <summary>The hosted database servers that company databases are routed to by name.</summary>
        internal static string HostedDBServer1 = Setting("hosted_db_server_1", "100.64.144.41");
        internal static string HostedDBServer2 = Setting("hosted_db_server_2", "100.64.117.201");
        internal static string IPInfo = Setting("ipinfo_url", "http://ipinfo.io");
        internal static string LeadService = Setting("lead_service_url", "https://leads.crm-service.example");
        /// <summary>The database server whose schema CreateSQLSchemaWithConstant reads.</summary>
        internal static string MaintenanceDBServer = Setting("maintenance_db_server", "203.0.113.10");
        /// <summary>The WhatsApp gateway; a URL starting with it takes the gateway's own protocol.</summary>
        internal static string MessageAutoSender = Setting("messageautosender_url", "https://app.messageautosender.com");
        internal static string SendGrid = Setting("sendgrid_url", "https://api.sendgrid.com");
        internal static string SAP = Setting("sap_url", "https://203.0.113.10:180");
        internal static string SMSGateway = Setting("sms_gateway_url", "https://messaging.charteredinfo.com");
        internal static string SMTPHost = Setting("smtp_host", "mail.vendor.example");
        internal static int SMTPPort = int.Parse(Setting("smtp_port", "25"));
        internal static string ZeptoMail = Setting("zeptomail_url", "https://api.zeptomail.com");
        internal static string ZohoBooks = Setting("zoho_books_url", "https://books.zoho.com");
    }
}
