/*
 * Drives three payment providers end to end, each with an in-process router that listens at the
 * address configured for that provider. For Paytm and PhonePe, the host makes a link, QR or
 * collect request, and the test plays the customer with plain HTTP GETs against the listener. The
 * host's verify call must then return, as auth_code, the transaction reference the router
 * recorded. For Pine Labs, the test calls the integration library directly: it uploads a bill,
 * pays it on the router's terminal page, and reads the status back. Each test builds its own
 * router, so the router's records hold only that test's payments.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using ABGeneral;
using Integration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Paytm and PhonePe payments paid as the customer pays them, by HTTP at the stand-ins' own address (a Paytm link's
    /// page, a UPI app paying a QR's data, approving a PhonePe collect request), then verified by the server; a bill the
    /// library uploads to a Pine Labs terminal paid at that terminal, then approved.
    /// </summary>
    [Collection("Company")]
    public class PaymentPageJob10Tests
    {
        private readonly CompanyFixture company;

        public PaymentPageJob10Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Fetches a page synchronously and returns its body, with a new client for each call.
        /// GetStringAsync throws on a non-success status, so a refused page fails the test.
        /// </summary>
        private static string Get(string url)
        {
            using (HttpClient browser = new HttpClient())
                return browser.GetStringAsync(url).GetAwaiter().GetResult();
        }

        [Fact]
        public void Paytm_link_and_QR_code_are_paid_at_the_stand_in_and_verified()
        {
            // The random tag gives this run its own merchant id and key. bill and order are
            // separate ids, so the link payment and the QR payment are verified against different
            // payables.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), mid = "MID" + tag, bill = Guid.NewGuid().ToString(), order = Guid.NewGuid().ToString();
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=PayTM", JToken.FromObject(JsonConvert.SerializeObject(new { merchant_id = mid, merchant_key = "k" + tag, bank_id = "" })));
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // Registers the merchant under the id and key saved in the configuration above; the
            // payables the host creates for it are read from this entry below.
            router.Paytm.Merchants[mid] = new PaytmStandIn.Merchant { Key = "k" + tag };
            using (StandInServer paytm = OutsideServices.Start(company, router, "paytm_production_url"))
            {
                JObject link = (JObject)JObject.Parse(company.CallOk("ABDataService", "GeneratePayTMLink", new JObject
                {
                    ["bill_id"] = bill, ["customer_id"] = "", ["amount"] = 980.0, ["vtype"] = (int)AbMenuMaster.SalesInvoice,
                }))["body"];
                // Opening the short URL acts as the customer paying on the link page. The page
                // reports the amount with two decimals, so 980.0 becomes 980.00.
                Assert.Contains("Paid 980.00", Get((string)link["shortUrl"]));
                // A link's payable is keyed by its linkId, while the QR payment below is keyed by
                // the order id that was passed as bill_id.
                Assert.Equal((string)router.Paytm.Merchants[mid].Payables[(string)link["linkId"]]["txnId"],
                    (string)JObject.Parse(company.CallOk("ABDataService", "VerifyPayTMPayment?payment_link=PayTM&bill_id=" + bill + "&verify_for_link_payment=true"))["auth_code"]);

                string qr = (string)JObject.Parse(company.CallOk("ABDataService", "GeneratePayTMQRCode", new JObject { ["bill_id"] = order, ["amount"] = 640.0, ["customer_id"] = "", ["vtype"] = (int)AbMenuMaster.SalesInvoice, ["displayName"] = "Counter 1" }))["qrData"];
                Get(paytm.BaseUrl + "/upi/pay?" + qr.Substring(qr.IndexOf('?') + 1));
                Assert.Equal((string)router.Paytm.Merchants[mid].Payables[order]["txnId"],
                    (string)JObject.Parse(company.CallOk("ABDataService", "VerifyPayTMPayment?payment_link=QR_Code&bill_id=" + order + "&verify_for_link_payment=false"))["auth_code"]);
            }
        }

        [Fact]
        public void PhonePe_collect_request_and_QR_code_are_paid_from_a_UPI_app_and_verified()
        {
            // This PhonePe setup saves only store and terminal ids; the merchant id and key are
            // the integration library's fields, which are paired on the router below.
            company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=PhonePe", JToken.FromObject(JsonConvert.SerializeObject(new { store_id = "ST10", terminal_id = "T1" })));
            // A real sales invoice is made so that its party_id supplies a customer. The mobile
            // number given here is the one the collect request is looked up by later.
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"), "buyer@example.com", "9876500012");
            string customer = company.Scalar("select party_id from tr_invoice where id = '" + invoice[0] + "'"), order = Guid.NewGuid().ToString();
            StandInRouter router = new StandInRouter(TextWriter.Null);
            // Pairs the library's merchant id with the library's key on the router, the same pair
            // the integration code refers to.
            router.PhonePe.Keys[global::Integration.PhonePeIntegration.m_merchantId] = global::Integration.PhonePeIntegration.m_merchantKey;
            using (StandInServer phonepe = OutsideServices.Start(company, router, "phonepe_url"))
            {
                // The invoice id, invoice[0], is sent as the transaction id, so both the collect
                // list and Transactions on the router are keyed by it.
                company.CallOk("ABDataService", "GeneratePhonePeLink?vtype=SalesInvoice&customer_id=" + customer, new JObject { ["transaction_id"] = invoice[0], ["amount"] = 11200.0 });
                // The customer's UPI app shows the request sent to their mobile, and they approve it.
                Assert.Equal(invoice[0], (string)JArray.Parse(Get(phonepe.BaseUrl + "/upi/collect?mobile=9876500012")).Single()["transactionId"]);
                // The same page with tr set acts on that one transaction; the test does not read
                // the response body.
                Get(phonepe.BaseUrl + "/upi/collect?mobile=9876500012&tr=" + invoice[0]);
                Assert.Equal((string)router.PhonePe.Transactions[invoice[0]]["providerReferenceId"],
                    (string)JObject.Parse(company.CallOk("ABDataService", "VerifyPayTMPayment?payment_link=PhonePe&bill_id=" + invoice[0] + "&verify_for_link_payment=true"))["auth_code"]);

                // The QR's transaction is a fresh order id with no invoice behind it, and it is
                // verified with verify_for_link_payment=false, unlike the collect request.
                string qr = (string)JObject.Parse(company.CallOk("ABDataService", "GeneratePhonePeQRCode?vtype=SalesInvoice&customer_id=" + customer, new JObject { ["transaction_id"] = order, ["amount"] = 350.0 }))["qrString"];
                Get(phonepe.BaseUrl + "/upi/pay?" + qr.Substring(qr.IndexOf('?') + 1));
                Assert.Equal((string)router.PhonePe.Transactions[order]["providerReferenceId"],
                    (string)JObject.Parse(company.CallOk("ABDataService", "VerifyPayTMPayment?payment_link=PhonePe&bill_id=" + order + "&verify_for_link_payment=false"))["auth_code"]);
            }
        }

        [Fact]
        public void PineLabs_bill_is_paid_at_its_terminal_and_approved()
        {
            // The tag's hash, read as unsigned, gives exactly ten digits with D10, so the IMEI is
            // 12 characters starting with 86.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), imei = "86" + ((uint)tag.GetHashCode()).ToString("D10");
            // The merchant id falls between 5000 and 5999: 5000 plus the unsigned hash modulo
            // 1000. For example, a hash of 123456789 gives 5789.
            int merchant = 5000 + (int)((uint)tag.GetHashCode() % 1000);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            router.PineLab.Merchants[merchant] = new PineLabStandIn.Merchant { SecurityToken = "tok-" + tag };
            // The terminal is registered under the store's POS code and mapped to the IMEI; the
            // upload and status requests both repeat this pair.
            router.PineLab.Merchants[merchant].Terminals["POS-" + tag] = imei;
            using (StandInServer pinelab = OutsideServices.Start(company, router, "pinelab_uat_url"))
            {
                // The library is called in-process, not through the host. Amount is in paise:
                // 48075 appears on the terminal page as 480.75.
                IntegrationRetObject sent = PineLabIntegration.UploadBilledTransaction(PineLabIntegration.RequestMode.Normal, new PineLabIntegration.UploadBilledTransactionRequest
                {
                    TransactionNumber = "INV-" + tag, SequenceNumber = 1, AllowedPaymentMode = "1", MerchantStorePosCode = "POS-" + tag, Amount = 48075, UserID = "cashier",
                    MerchantID = merchant, SecurityToken = "tok-" + tag, IMEI = imei, AutoCancelDurationInMinutes = 5,
                }, false);
                // The reference id the router assigns is read from the returned JSON, and it ties
                // the terminal payment and the status query to this bill.
                int id = (int)JObject.Parse(sent.JsonDataTable)["PlutusTransactionReferenceID"];
                // The customer sees the bill waiting on the terminal and pays it there by UPI.
                JObject waiting = (JObject)JArray.Parse(Get(pinelab.BaseUrl + "/pinelab/terminal?imei=" + imei)).Single();
                // Exactly one bill is expected to wait on this IMEI, with the reference, the
                // transaction number and the amount in paise as uploaded.
                Assert.Equal(id + "|INV-" + tag + "|48075", waiting["PlutusTransactionReferenceID"] + "|" + waiting["TransactionNumber"] + "|" + waiting["Amount"]);
                Assert.StartsWith("Paid 480.75 by UPI", Get(pinelab.BaseUrl + "/pinelab/terminal?imei=" + imei + "&ref=" + id + "&mode=UPI"));
                IntegrationRetObject paid = PineLabIntegration.GetStatus(new PineLabIntegration.StatusInfoRequest
                {
                    MerchantID = merchant, SecurityToken = "tok-" + tag, IMEI = imei, MerchantStorePosCode = "POS-" + tag, PlutusTransactionReferenceID = id,
                }, false);
                JObject got = JObject.Parse(paid.JsonDataTable);
                // BankTID is expected to be the IMEI's last eight digits. The amount goes through
                // a double cast, so 48075 prints without decimals.
                Assert.Equal(imei.Substring(imei.Length - 8) + "|UPI|48075", got["BankTID"] + "|" + got["PaymentMode"] + "|" + (double)got["Amount"]);
            }
        }
    }
}
