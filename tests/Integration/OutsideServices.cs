using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using StandIns;
using Tests.Server;

namespace Tests.Integration
{
    /// <summary>
    /// The stand-ins of the outside services (the same router the stand-ins' process runs) at the address the
    /// host's App.config names for them, in the test's own process so that a test sees what was sent (waiting
    /// while another run holds the address).
    /// </summary>
    public static class OutsideServices
    {
        public static string Setting(CompanyFixture company, string key)
        {
            return XDocument.Load(company.Host.Exe + ".config").Descendants("add").Single(a => (string)a.Attribute("key") == key).Attribute("value").Value;
        }

        public static StandInServer Start(CompanyFixture company, StandInRouter router, string key = "gsp_url")
        {
            string url = Setting(company, key);
            for (int tries = 0; ; tries++)
            {
                try { return new StandInServer(router.Handle, url); }
                catch (Exception) when (tries < 60) { Thread.Sleep(5000); }
            }
        }

        /// <summary>The background mail service where the server hands its mails (localhost:9702) and the SMTP server at smtp_host:smtp_port.</summary>
        public static SmtpStandIn StartMail(CompanyFixture company, StandInRouter router, out StandInServer mail_service)
        {
            for (int tries = 0; ; tries++)
            {
                try
                {
                    SmtpStandIn smtp = new SmtpStandIn(Setting(company, "smtp_host"), int.Parse(Setting(company, "smtp_port")));
                    try { mail_service = new StandInServer(router.Handle, "http://localhost:9702"); }
                    catch (Exception) { smtp.Dispose(); throw; }
                    return smtp;
                }
                catch (Exception) when (tries < 60) { Thread.Sleep(5000); }
            }
        }

        /// <summary>The company's Vinculum setup (owner "owner" + tag, key "key" + tag, at the stand-ins' address) and its account at the router's stand-in.</summary>
        public static VinculumStandIn.Account Vinculum(CompanyFixture company, StandInRouter router, string tag)
        {
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=Vinculum",
                Newtonsoft.Json.Linq.JToken.FromObject(Newtonsoft.Json.JsonConvert.SerializeObject(new { api_url = Setting(company, "gsp_url"), api_owner = "owner" + tag, api_key = "key" + tag })));
            return router.Vinculum.Accounts["owner" + tag] = new VinculumStandIn.Account { Key = "key" + tag };
        }

        /// <summary>A GSTIN of its own for each run (the server keeps portal sessions by GSTIN in Redis).</summary>
        public static string NewGstin(string state)
        {
            string tag = Guid.NewGuid().ToString("N").ToUpperInvariant();
            string pan = "AA" + new string(tag.Take(3).Select(c => (char)('A' + c % 26)).ToArray()) + (1000 + Math.Abs(tag.GetHashCode()) % 9000) + "F";
            return state + pan + "1Z" + GspStandIn.CheckChar(state + pan + "1Z");
        }
    }
}
