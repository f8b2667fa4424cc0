// Stand-in for the background mail service (ABasyncService, POST /ABasyncService/SendEmail) that the server
// hands its mails to: it reads the mail as the server sends it (the body encrypted with the server's stored-data
// scheme behind "#Encrypt", line breaks as \n, attachments as name and bytes) and sends it over SMTP to the host
// and port the mail names, as the service does.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class MailServiceStandIn
    {
        private static readonly byte[] DataKey = Key("ABServer stored data v1");

        private static byte[] Key(string phrase)
        {
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(phrase, Encoding.UTF8.GetBytes("ABServer." + phrase.Length + ".salt"), 10000))
                return kdf.GetBytes(32);
        }

        /// <summary>The text of the server's stored-data encryption (Base64 of IV and AES-256-CBC cipher text).</summary>
        public static string Decrypt(string text)
        {
            byte[] all = Convert.FromBase64String(text.Trim().Replace(' ', '+'));
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = DataKey;
                aes.IV = all.Take(16).ToArray();
                using (ICryptoTransform dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(all, 16, all.Length - 16));
            }
        }

        public Reply Handle(Received r)
        {
            if (r.Method != "POST" || !r.Path.EndsWith("/ABasyncService/SendEmail"))
                return new Reply { Status = 404, ContentType = "text/plain", Body = "No such API " + r.Path };
            JObject mail = JObject.Parse(r.Body);
            string body = (string)mail["mail_body"] ?? "";
            if (body.StartsWith("#Encrypt"))
                body = Decrypt(body.Substring("#Encrypt".Length));
            string from = (string)mail["smtp_client_user_name"], to = (string)mail["email_to_address"];
            if (string.IsNullOrWhiteSpace(to))
                return new Reply { Status = 400, ContentType = "text/plain", Body = "Error: no recipient" };
            using (MailMessage message = new MailMessage())
            {
                message.From = new MailAddress(from, (string)mail["email_from_name"] ?? "");
                foreach (string a in to.Split(',', ';').Where(a => !string.IsNullOrWhiteSpace(a)))
                    message.To.Add(a.Trim());
                foreach (string a in ((string)mail["email_to_cc"] ?? "").Split(',', ';').Where(a => !string.IsNullOrWhiteSpace(a)))
                    message.CC.Add(a.Trim());
                foreach (string a in ((string)mail["email_to_bcc"] ?? "").Split(',', ';').Where(a => !string.IsNullOrWhiteSpace(a)))
                    message.Bcc.Add(a.Trim());
                message.Subject = (string)mail["mail_subject"] ?? "";
                message.Body = body;
                foreach (JToken a in (mail["attachments"] as JArray) ?? new JArray())
                    message.Attachments.Add(new Attachment(new MemoryStream(Convert.FromBase64String((string)a["data"] ?? "")), (string)a["name"]));
                using (SmtpClient smtp = new SmtpClient((string)mail["smtp_client_host"], (int)mail["smtp_client_port"]))
                {
                    smtp.EnableSsl = (bool?)mail["ssl_required"] ?? false;
                    smtp.Credentials = new NetworkCredential(from, (string)mail["smtp_client_password"] ?? "");
                    smtp.Send(message);
                }
            }
            return new Reply { ContentType = "text/plain", Body = "Mail sent to " + to };
        }
    }
}
