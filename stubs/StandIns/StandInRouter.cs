// Hands each request the stand-ins' process receives to the stand-in of the outside service its path
// belongs to (all outside services share the addresses of the host's App.config), and writes a line
// for each request and for what a person would be told (an OTP sent to the taxpayer's phone).
using System;
using System.IO;
using System.Linq;

namespace StandIns
{
    public sealed class StandInRouter
    {
        public readonly GspStandIn Gsp = new GspStandIn { EnrolOnFirstLogin = true };
        public readonly MailServiceStandIn MailService = new MailServiceStandIn();
        public readonly RazorpayStandIn Razorpay = new RazorpayStandIn();
        public readonly SmsGatewayStandIn Sms = new SmsGatewayStandIn();
        public readonly WhatsAppStandIn WhatsApp = new WhatsAppStandIn();
        public readonly WhatsAppWebStandIn WhatsAppWeb = new WhatsAppWebStandIn();
        public readonly IndiamartStandIn Indiamart = new IndiamartStandIn();
        public readonly ExpressTdsStandIn ExpressTds = new ExpressTdsStandIn();
        public readonly ExpressGstStandIn ExpressGst = new ExpressGstStandIn();
        public readonly NepalCbmsStandIn NepalCbms = new NepalCbmsStandIn();
        public readonly IciciStandIn Icici = new IciciStandIn();
        public readonly CashfreeStandIn Cashfree = new CashfreeStandIn();
        public readonly WooCommerceStandIn WooCommerce = new WooCommerceStandIn();
        public readonly HdfcStandIn Hdfc = new HdfcStandIn();
        public readonly ShopifyStandIn Shopify = new ShopifyStandIn();
        public readonly HsbcStandIn Hsbc = new HsbcStandIn();
        public readonly PaytmStandIn Paytm = new PaytmStandIn();
        public readonly PhonePeStandIn PhonePe = new PhonePeStandIn();
        public readonly ConsumerFinanceStandIn ConsumerFinance = new ConsumerFinanceStandIn();
        public readonly IfscStandIn Ifsc = new IfscStandIn();
        public readonly ZohoBooksStandIn ZohoBooks = new ZohoBooksStandIn();
        public readonly VinculumStandIn Vinculum = new VinculumStandIn();
        public readonly AmazonReportsStandIn AmazonReports = new AmazonReportsStandIn();
        public readonly AmazonOrdersStandIn AmazonOrders = new AmazonOrdersStandIn();
        public readonly GeminiStandIn Gemini = new GeminiStandIn();
        public readonly LanreriaStandIn Lanreria = new LanreriaStandIn();
        public readonly CcavenueStandIn Ccavenue = new CcavenueStandIn();
        public readonly TaxpayerSearchStandIn TaxpayerSearch = new TaxpayerSearchStandIn();
        public readonly TextToSpeechStandIn TextToSpeech = new TextToSpeechStandIn();
        public readonly EasyEcomStandIn EasyEcom = new EasyEcomStandIn();
        public readonly GeocodeStandIn Geocode = new GeocodeStandIn();
        public readonly AxisStandIn Axis = new AxisStandIn();
        public readonly HdbFinanceStandIn HdbFinance = new HdbFinanceStandIn();
        public readonly SbiStandIn Sbi = new SbiStandIn();
        public readonly MobikwikStandIn Mobikwik = new MobikwikStandIn();
        public readonly OneAssistStandIn OneAssist = new OneAssistStandIn();
        public readonly PaytmEdcStandIn PaytmEdc = new PaytmEdcStandIn();
        public readonly PineLabStandIn PineLab = new PineLabStandIn();
        public readonly ShopseStandIn Shopse = new ShopseStandIn();
        public readonly TradeIndiaStandIn TradeIndia = new TradeIndiaStandIn();
        public readonly IvrStandIn Ivr = new IvrStandIn();
        public readonly AmazonMwsStandIn AmazonMws;
        private readonly TextWriter log;

        public StandInRouter(TextWriter log)
        {
            this.log = log;
            AmazonMws = new AmazonMwsStandIn(AmazonOrders.Sellers);
            Gsp.Notify = text => Write(text);
            ExpressTds.Notify = text => Write(text);
            ExpressGst.Notify = text => Write(text);
            // The service's own account the server signs in with to search a PAN's registrations (ExpressGSTIntegration.GetGSTInfo).
            ExpressGst.AddAccount("YOUR_LOGIN_ID", "YOUR_LOGIN_PASSWORD");
            Icici.Notify = text => Write(text);
        }

        public void Write(string text)
        {
            lock (log)
            {
                log.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + text);
                log.Flush();
            }
        }

        public Reply Handle(Received r)
        {
            Reply reply;
            lock (this)
            {
                reply = Route(r);
            }
            Write(r.Method + " " + r.Path + r.Query + " -> " + reply.Status
                + (string.IsNullOrEmpty(r.Body) ? "" : "\n  sent: " + Cut(r.Body)) + (reply.Status == 200 ? "" : "\n  answered: " + Cut(reply.Body)));
            return reply;
        }

        private static string Cut(string text)
        {
            return text == null || text.Length <= 2000 ? text : text.Substring(0, 2000) + "...";
        }

        private Reply Route(Received r)
        {
            // Clients that join a base address ending in '/' to a path starting with one send "//".
            r.Path = "/" + r.Path.TrimStart('/');
            if (r.Path.StartsWith("/taxpayerapi/") || r.Path.StartsWith("/ewaybillapi/") || r.Path.StartsWith("/eivital/") || r.Path.StartsWith("/eicore/"))
                return Gsp.Handle(r);
            if (RazorpayStandIn.Asks(r.Path))
                return Razorpay.Handle(r);
            if (r.Path == "/smsaspx" || r.Path == "/sms")
            {
                Reply sent = Sms.Handle(r);
                if (sent.Status == 200)
                    Write("SMS to " + Sms.Messages.Last().Number + ": " + Sms.Messages.Last().Text);
                return sent;
            }
            if (IpInfoStandIn.Asks(r.Path))
                return IpInfoStandIn.Handle(r);
            if (r.Path.StartsWith("/wservce/crm/crmListing/"))
                return Indiamart.Handle(r);
            if (r.Path == "/message/new")
            {
                Reply sent = WhatsApp.Handle(r);
                if (sent.Status == 200 && sent.Body.Contains("\"success\":true"))
                    Write("WhatsApp to " + WhatsApp.Messages.Last().Number + ": " + WhatsApp.Messages.Last().Text);
                return sent;
            }
            if (WhatsAppWebStandIn.Asks(r.Path))
                return WhatsAppWeb.Handle(r);
            if (r.Path.StartsWith("/expressgst/api/v1/"))
                return ExpressGst.Handle(r);
            if (r.Path.StartsWith("/api/v1/auth/") || r.Path.StartsWith("/api/v1/deductors"))
                return ExpressTds.Handle(r);
            if (r.Path.StartsWith("/api/Corporate/CIB/v1/"))
                return Icici.Handle(r);
            if (r.Path.StartsWith("/api/v1/AcctDiscover/") || r.Path == "/api/v1/IMSL" || r.Path.StartsWith("/api/v1/InstaOD/"))
                return Icici.HandleInstaOD(r);
            if (r.Path.StartsWith("/payout/v1/"))
                return Cashfree.Handle(r);
            if (r.Path == "/wp-json/wc/v3/orders")
                return WooCommerce.Handle(r);
            if (r.Path == "/oauth/token" || r.Path == "/api/payments/v1/transfer")
                return Hdfc.Handle(r);
            if (r.Path.StartsWith("/admin/api/") && r.Path.EndsWith("/orders.json"))
                return Shopify.Handle(r);
            if (r.Path.TrimEnd('/') == "/admin/oauth/access_token")
                return Shopify.AccessToken(r);
            if (r.Path == "/admin/oauth/authorize")
            {
                Reply asked = Shopify.Authorize(r);
                if (asked.Status == 200)
                    Write("Shopify asks the owner of " + r.Headers["Host"] + " to install the app; approving it opens " + Shopify.Approvals[r.Headers["Host"]]);
                return asked;
            }
            if (r.Path.StartsWith("/api/v3/"))
                return ZohoBooks.Handle(r);
            if (EasyEcomStandIn.Asks(r.Path))
                return EasyEcom.Handle(r);
            if (r.Path == "/RestWS/api/eretail/v3/order/orderInvoice")
                return Vinculum.Handle(r);
            if (r.Path.StartsWith("/reports/2021-06-30/reports") || r.Path.StartsWith("/reports/2021-06-30/documents/"))
                return AmazonReports.Handle(r);
            if (r.Path == "/Orders/2013-09-01")
                return AmazonOrders.Handle(r);
            if (AmazonMwsStandIn.Asks(r.Path))
                return AmazonMws.Handle(r);
            if (PineLabStandIn.Asks(r.Path))
                return PineLab.Handle(r);
            if (r.Path == "/pinelab/terminal")
                return PineLab.Terminal(r);
            if (ShopseStandIn.Asks(r.Path))
                return Shopse.Handle(r);
            if (r.Path == "/utils/my_inquiry.html")
                return TradeIndia.Handle(r);
            if (r.Path.StartsWith("/payments/v1/") || r.Path == "/accounts/v1/statement")
                return Hsbc.Handle(r);
            if (r.Path == "/link/create" || r.Path.EndsWith("/link/fetchTransaction") || r.Path == "/paymentservices/qr/create" || r.Path == "/v3/order/status")
                return Paytm.Handle(r);
            if (r.Path.StartsWith("/paytm/link/") || r.Path.StartsWith("/paytm/p/") || (r.Path == "/upi/pay" && Uri.UnescapeDataString(r.Query).Contains("@paytm&")))
                return Paytm.Page(r);
            if (r.Path == "/upi/pay" || r.Path == "/upi/collect")
                return PhonePe.Page(r);
            if (r.Path.StartsWith("/enterprise-sandbox/"))
                return PhonePe.Handle(r);
            if (r.Path == "/commonapi/v1.1/search")
                return TaxpayerSearch.Handle(r);
            if (r.Path == "/apis/servlet/DoWebTrans")
                return Ccavenue.Handle(r);
            if (NepalCbmsStandIn.Asks(r.Path))
                return NepalCbms.Handle(r);
            if (LanreriaStandIn.Asks(r.Path))
                return Lanreria.Handle(r);
            if (GeminiStandIn.Asks(r.Path))
                return Gemini.Handle(r);
            if (IfscStandIn.Asks(r.Path))
                return Ifsc.Handle(r);
            if (ConsumerFinanceStandIn.Asks(r.Path))
                return ConsumerFinance.Handle(r);
            if (r.Path == "/maps/api/geocode/json")
                return Geocode.Handle(r);
            if (r.Path.StartsWith("/ABasyncService/"))
                return MailService.Handle(r);
            if (r.Path == "/v1/text:synthesize")
                return TextToSpeech.Handle(r);
            if (AxisStandIn.Asks(r.Path))
                return Axis.Handle(r);
            if (HdbFinanceStandIn.Asks(r.Path))
                return HdbFinance.Handle(r);
            if (r.Path == "/makeFormPayment")
                return Sbi.Handle(r);
            if (MobikwikStandIn.Asks(r.Path))
                return Mobikwik.Handle(r);
            if (OneAssistStandIn.Asks(r.Path))
                return OneAssist.Handle(r);
            if (PaytmEdcStandIn.Asks(r.Path))
                return PaytmEdc.Handle(r);
            if (IvrStandIn.Asks(r.Path))
                return Ivr.Handle(r);
            return new Reply { Status = 404, ContentType = "text/plain", Body = "No stand-in for " + r.Path };
        }
    }
}
