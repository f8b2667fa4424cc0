// A short example of the Integration library as a caller uses it: TradeIndia's inquiries of a period for a seller's
// profile (TradeIndiaIntegration.SaveLead), from the service at tradeindia_url of App.config (StandIns.exe's stand-in,
// whose data file holds the seller TI_DEMO_USER). Run StandIns.exe first; the period is dd/MM/yyyy dd/MM/yyyy.
using System;
using Integration;

namespace IntegrationExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            TradeIndiaIntegration.IntegrationSetup seller = new TradeIndiaIntegration.IntegrationSetup { user_id = "TI_DEMO_USER", profile_id = "TI_DEMO_PROFILE", key = "ti-demo-key" };
            string from = args.Length > 0 ? args[0] : "01/12/2026", to = args.Length > 1 ? args[1] : "31/12/2026";
            IntegrationRetObject leads = TradeIndiaIntegration.SaveLead(seller, from, to);
            Console.WriteLine("TradeIndia inquiries " + from + " to " + to + ": " + leads.ReturnCode);
            Console.WriteLine(leads.Message);
            return leads.ReturnCode == IntegrationReturnCode.Ok ? 0 : 1;
        }
    }
}
