namespace ABGeneral
{
    /// <summary>The address and login of a MySQL server (from the read/write appSettings).</summary>
    public class ABServerConnectionInfo
    {
        public string server_name = string.Empty;
        public string port = string.Empty;
        public string user_id = string.Empty;
        public string password = string.Empty;
    }
}
