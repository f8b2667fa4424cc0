// Stand-in for the mail server (SMTP) the server's mails are sent through: takes each message as an SMTP server
// does (HELO/EHLO, AUTH LOGIN/PLAIN, MAIL FROM, RCPT TO, DATA, QUIT) and keeps it with its sender and recipients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
    public sealed class SmtpMessage
    {
        public string From;
        public List<string> To = new List<string>();
        public string Data;

        /// <summary>The text of the message after its headers (base64 or quoted-printable undone).</summary>
        public string Body
        {
            get
            {
                int start = Data.IndexOf("\r\n\r\n");
                string body = start < 0 ? "" : Data.Substring(start + 4);
                string encoding = (Header("Content-Transfer-Encoding") ?? "").ToLowerInvariant();
                if (encoding == "base64")
                    return Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\r\n", "")));
                if (encoding == "quoted-printable")
                {
                    body = body.Replace("=\r\n", "");
                    List<byte> bytes = new List<byte>();
                    for (int i = 0; i < body.Length; i++)
                    {
                        if (body[i] == '=' && i + 2 < body.Length) { bytes.Add(Convert.ToByte(body.Substring(i + 1, 2), 16)); i += 2; }
                        else bytes.AddRange(Encoding.UTF8.GetBytes(body[i].ToString()));
                    }
                    return Encoding.UTF8.GetString(bytes.ToArray());
                }
                return body;
            }
        }

        /// <summary>A header of the message (the first with that name).</summary>
        public string Header(string name)
        {
            foreach (string line in Data.Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                if (line.Length == 0) break;
                if (line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase)) return line.Substring(name.Length + 1).Trim();
            }
            return null;
        }
    }

    public sealed class SmtpStandIn : IDisposable
    {
        private readonly TcpListener listener;
        public readonly List<SmtpMessage> Messages = new List<SmtpMessage>();
        public Action<SmtpMessage> Received;

        public SmtpStandIn(string host, int port)
        {
            listener = new TcpListener(IPAddress.Parse(host), port);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Talk(client)) { IsBackground = true }.Start();
            }
        }

        private void Talk(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
            using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 127.0.0.1 SMTP stand-in ready");
                SmtpMessage message = new SmtpMessage();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    switch (verb)
                    {
                        case "EHLO":
                            writer.WriteLine("250-127.0.0.1");
                            writer.WriteLine("250 AUTH LOGIN PLAIN");
                            break;
                        case "HELO": writer.WriteLine("250 127.0.0.1"); break;
                        // Any credentials are accepted here. AUTH LOGIN reads the user name and
                        // password lines and ignores them, and any other AUTH gets 235 at once. A
                        // real SMTP server checks the credentials. For AUTH PLAIN sent without
                        // them, it first answers 334 and waits for them.
                        case "AUTH":
                            if (line.ToUpperInvariant().StartsWith("AUTH LOGIN"))
                            {
                                writer.WriteLine("334 VXNlcm5hbWU6");
                                reader.ReadLine();
                                writer.WriteLine("334 UGFzc3dvcmQ6");
                                reader.ReadLine();
                            }
                            writer.WriteLine("235 Authentication succeeded");
                            break;
                        case "MAIL":
                            message = new SmtpMessage { From = Address(line) };
                            writer.WriteLine("250 OK");
                            break;
                        // RCPT is accepted here even before MAIL FROM, where an SMTP server
                        // answers 503. DATA still answers 503 until both have been given.
                        case "RCPT":
                            message.To.Add(Address(line));
                            writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            if (message.From == null || message.To.Count == 0)
                            {
                                writer.WriteLine("503 MAIL FROM and RCPT TO first");
                                break;
                            }
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            StringBuilder data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            message.Data = data.ToString();
                            lock (Messages) Messages.Add(message);
                            Received?.Invoke(message);
                            writer.WriteLine("250 OK queued as " + Messages.Count);
                            break;
                        case "QUIT":
                            writer.WriteLine("221 Bye");
                            return;
                        case "RSET": message = new SmtpMessage(); writer.WriteLine("250 OK"); break;
                        case "NOOP": writer.WriteLine("250 OK"); break;
                        default: writer.WriteLine("502 Command not implemented"); break;
                    }
                }
            }
        }

        private static string Address(string line)
        {
            int open = line.IndexOf('<'), close = line.IndexOf('>');
            return open >= 0 && close > open ? line.Substring(open + 1, close - open - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
