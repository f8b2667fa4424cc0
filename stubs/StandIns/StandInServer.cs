// The HTTP server the stand-ins of outside services run in (no outside product: a small HttpListener
// on 127.0.0.1 that records each request and answers what the stand-in's handler computes from it).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
    /// <summary>A request as the stand-in server received it.</summary>
    public sealed class Received
    {
        public string Method, Path, Query, Body;
        public NameValueCollection Headers;
        /// <summary>The body as sent (a file in a multipart form is not text).</summary>
        public byte[] Bytes;
    }

    /// <summary>What the stand-in server answers.</summary>
    public sealed class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public string Body = "";
        /// <summary>A body that is not text (a file), sent in place of Body.</summary>
        public byte[] Bytes;
        /// <summary>Where a redirect (3xx) sends the client.</summary>
        public string Location;
    }

    /// <summary>
    /// A small HTTP server on 127.0.0.1 (a free port) standing in for an outside service: each
    /// request is recorded and answered by the handler, which computes the reply from it.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Func<Received, Reply> handler;
        readonly Thread thread;
        public readonly string BaseUrl;
        public readonly List<Received> Requests = new List<Received>();

        /// <summary>On a free port, or at baseUrl where the server under test is set to find it.</summary>
        public StandInServer(Func<Received, Reply> handler, string baseUrl = null)
        {
            this.handler = handler;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = baseUrl == null ? "http://127.0.0.1:" + port : baseUrl.TrimEnd('/');
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                Received r = new Received
                {
                    Method = ctx.Request.HttpMethod,
                    Path = ctx.Request.Url.AbsolutePath,
                    Query = ctx.Request.Url.Query,
                    Headers = ctx.Request.Headers,
                };
                using (MemoryStream ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    r.Bytes = ms.ToArray();
                    r.Body = Encoding.UTF8.GetString(r.Bytes);
                }
                lock (Requests) Requests.Add(r);
                Reply reply;
                try { reply = handler(r); }
                catch (Exception ex) { reply = new Reply { Status = 500, ContentType = "text/plain", Body = ex.Message }; }
                byte[] bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Body ?? "");
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                if (reply.Location != null)
                    ctx.Response.RedirectLocation = reply.Location;
                // no keep-alive: a caller's pooled connection would outlive this server and reach a disposed one
                ctx.Response.KeepAlive = false;
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
