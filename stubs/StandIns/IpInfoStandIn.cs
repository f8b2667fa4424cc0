// Stand-in for the IP address lookup (ipinfo: GET /<ip> under ipinfo_url), a plain one: it answers as the service
// does for the address asked, marking loopback and private addresses as "bogon" (no place known); it knows no
// places for public addresses, so it gives the address only.
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class IpInfoStandIn
    {
        public static bool Asks(string path)
        {
            IPAddress ip;
            return path.Length > 1 && IPAddress.TryParse(path.Substring(1), out ip);
        }

        public static Reply Handle(Received r)
        {
            IPAddress ip = IPAddress.Parse(r.Path.Substring(1));
            byte[] b = ip.GetAddressBytes();
            bool bogon = IPAddress.IsLoopback(ip) || (ip.AddressFamily == AddressFamily.InterNetwork
                && (b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] <= 31) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254)));
            JObject answer = new JObject { { "ip", ip.ToString() } };
            if (bogon)
                answer["bogon"] = true;
            return new Reply { Body = answer.ToString(Newtonsoft.Json.Formatting.None) };
        }
    }
}
