using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using Integration;
using Newtonsoft.Json.Linq;
using StandIns;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// Public calls of the Integration library that no operation of the server makes, called as a program using the
    /// library calls them (the test process reads the host's addresses of the outside services from its own config)
    /// against the stand-ins of their services, started in the test's process at those addresses.
    /// </summary>
    public class LibraryJob10Tests : IDisposable
    {
        private readonly StandInRouter router = new StandInRouter(TextWriter.Null);
        private readonly StandInServer server;
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8), folder = Directory.GetCurrentDirectory();

        public LibraryJob10Tests()
        {
            // Bajaj's token is asked with Host: login.microsoftonline.com, which the stand-ins' address answers (as StandIns.exe's).
            for (int tries = 0; server == null; tries++)
            {
                // Opening the listener is retried every five seconds while it throws, for up to 60
                // retries; once tries reaches 60 the filter no longer matches, so the 61st failure
                // propagates and the test fails instead of looping.
                try { server = new StandInServer(router.Handle, "http://+:" + new Uri(ConfigurationManager.AppSettings["bajaj_auth_url"]).Port); }
                catch (Exception) when (tries < 60) { Thread.Sleep(5000); }
            }
            // The library reads its key files under ServiceSupport/Configuration beside the folder it runs in.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(LibraryJob10Tests).Assembly.Location));
        }

        /// <summary>
        /// Closes the listener, then restores the working directory, which is process-wide and
        /// would otherwise stay on the assembly folder for whatever runs next.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
            Directory.SetCurrentDirectory(folder);
        }

        private static string Configuration(string file)
        {
            // Only correct after the constructor has set the working directory, since the parent
            // of the current directory is taken as the base.
            return Path.Combine(Directory.GetParent(Directory.GetCurrentDirectory()).FullName, "ServiceSupport", "Configuration", file);
        }

        [Fact]
        public void Axis_transfer_is_paid_and_its_status_gives_the_UTR_and_the_balance_is_less_by_it()
        {
            string key = string.Concat(Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));
            // Secret, CorpCode and ChannelId here match the setup values below; the debit account
            // is then given an opening balance of 50000.
            router.Axis.Corporates["cid" + tag] = new AxisStandIn.Corporate { Secret = "sec", CorpCode = "CORP" + tag, ChannelId = "ABERP", Key = key };
            router.Axis.Corporates["cid" + tag].Accounts["9170200001"] = 50000;
            // The certificate is written into the configuration folder, while the setup names only
            // the file, which the library resolves there.
            AxisStandIn.WriteCertificate(Configuration("axis.p12"), "p12pass");
            AxisPayment.Setup setup = new AxisPayment.Setup { corp_code = "CORP" + tag, client_id = "cid" + tag, client_secret = "sec", ChannelID = "ABERP", P12FilePath = "axis.p12", P12FilePassword = "p12pass", EncryptionKey = key };
            AxisPayment.PaymentTransactionRequestInput transfer = new AxisPayment.PaymentTransactionRequestInput { trans_id = "T" + tag };
            transfer.TransferPaymentRequestBody.paymentDetails.Add(new AxisPayment.PaymentTransactionRequest_BodyPayentDetail
            {
                txnPaymode = "NE", custUniqRef = "CRN" + tag, corpAccNum = "9170200001", valueDate = DateTime.Today.ToString("yyyy-MM-dd"), txnAmount = "12500.75",
                beneName = "Dye Works", beneCode = "V1", beneAccNum = "32145698701", beneIfscCode = "SBIN0004567",
            });
            // A single NEFT-mode payment of 12500.75 from the seeded account; the answer's status
            // field "S" is checked.
            IntegrationRetObject paid = AxisPayment.Transaction(transfer, setup);
            Assert.Equal(IntegrationReturnCode.Ok, paid.ReturnCode);
            Assert.Equal("S", (string)JObject.Parse(paid.JsonDataTable)["status"]);

            // The status request has its own transaction id and finds the payment by its customer
            // reference alone.
            AxisPayment.PaymentTransactionStatusInput ask = new AxisPayment.PaymentTransactionStatusInput { trans_id = "S" + tag };
            ask.TransferPaymentRequestBody.crn.Add("CRN" + tag);
            IntegrationRetObject status = AxisPayment.Status(ask, setup);
            Assert.Equal(IntegrationReturnCode.Ok, status.ReturnCode);
            Assert.Equal((string)router.Axis.Payments["CRN" + tag]["utrNo"], status.JsonDataTable);
            Assert.StartsWith("UTIB", status.JsonDataTable);

            AxisPayment.PaymentTransactionGetBalanceInput balance = new AxisPayment.PaymentTransactionGetBalanceInput { trans_id = "B" + tag };
            balance.TransferPaymentRequestBody = new AxisPayment.PaymentTransactionGetBalance_Body { channelId = "ABERP", corpCode = "CORP" + tag, corpAccNum = "9170200001" };
            IntegrationRetObject left = AxisPayment.GetBalance(balance, setup);
            Assert.Equal(IntegrationReturnCode.Ok, left.ReturnCode);
            Assert.Equal("37499.25", (string)JObject.Parse(left.JsonDataTable)["data"]["Balance"]);
        }

        [Fact]
        public void Bajaj_takes_the_invoice_of_its_deal_and_refuses_one_of_another_serial_number()
        {
            // The client's array holds the secret and subscription key that the setup below sends.
            router.ConsumerFinance.BajajClients["BF" + tag] = new[] { "sec", "sub" };
            router.ConsumerFinance.BajajDeals["D" + tag] = new ConsumerFinanceStandIn.Deal { Customer = "Meena Rao", Model = "TV55", Serial = "SN55", Partner = "P1", Price = 60000, DownPayment = 12000, Tenure = 12 };
            BajajFinanceIntegration.IntegrationSetup setup = new BajajFinanceIntegration.IntegrationSetup { client_id = "BF" + tag, client_secret = "sec", ocp_apim_subs_key = "sub", partner_code = "P1" };
            BajajFinanceIntegration.FCAPOSBajajDocUploadInfo invoice = new BajajFinanceIntegration.FCAPOSBajajDocUploadInfo
            {
                id = "D" + tag, opportunityName = "D" + tag, invoiceNumber = "INV-7", invoiceDate = DateTime.Today.ToString("yyyy-MM-dd"), product_Invoice_Amount = 60000, imei_Serial_No = "SN56", customer_Name = "Meena Rao",
            };
            invoice.files.Add(new BajajFinanceIntegration.FCAPOSBajajDocUploadFileInfo { name = "INV-7.pdf", fileType = "pdf", docType = "Invoice", body = Convert.ToBase64String(new byte[] { 37, 80, 68, 70 }) });

            // The invoice names serial SN56 while the deal holds SN55, so the upload is refused
            // with that message.
            IntegrationRetObject refused = BajajFinanceIntegration.UploadInvoice(setup, invoice);
            Assert.Equal(IntegrationReturnCode.Error, refused.ReturnCode);
            Assert.Equal("imei_Serial_No SN56 is not the DO's serial number", refused.Message);

            // The same invoice object is sent again with the deal's serial number, and only this
            // upload is accepted.
            invoice.imei_Serial_No = "SN55";
            Assert.Equal(IntegrationReturnCode.Ok, BajajFinanceIntegration.UploadInvoice(setup, invoice).ReturnCode);
            Assert.Equal("INV-7", router.ConsumerFinance.BajajDeals["D" + tag].InvoiceNumber);
        }

        [Fact]
        public void HDB_gives_the_deals_DO_and_takes_its_invoice_image_and_invoice()
        {
            // The client's institution matches the setup's institutaion_name; the file service
            // user is what the image upload checks its stored files against.
            router.HdbFinance.Clients["HC" + tag] = new HdbFinanceStandIn.Client { Secret = "sec", Institution = "DEALER1" };
            router.HdbFinance.FileServiceUsers["HDBFS_SSL_USER"] = "YOUR_SERVICE_PASSWORD";
            router.HdbFinance.Deals["7" + tag] = new HdbFinanceStandIn.Deal { Client = "HC" + tag, Customer = "Ravi K", Brand = "Acme", Model = "A15", Serial = "IMEI15", Price = 18000, DownPayment = 3000, ProcessingFee = 500, Tenure = 6 };
            HDBFinanceIntegration.IntegrationSetup setup = new HDBFinanceIntegration.IntegrationSetup { client_identifier = "HC" + tag, client_secret = "sec", institutaion_name = "DEALER1" };

            IntegrationRetObject order = HDBFinanceIntegration.GetDORequest(setup, "7" + tag);
            Assert.Equal(IntegrationReturnCode.Ok, order.ReturnCode);
            JObject details = JObject.Parse(order.JsonDataTable);
            Assert.Equal("DO7" + tag, (string)details["sDoNumber"]);
            // Net loan is price less down payment: 18000 − 3000 = 15000.
            Assert.Equal(15000, (double)details["sNetLoanAmount"]);
            // Net disbursement further takes off the processing fee: 15000 − 500 = 14500.
            Assert.Equal(14500, (double)details["sNetDisbursement"]);

            IntegrationRetObject pushed = HDBFinanceIntegration.UploadInvoiceImage(setup, new HDBFinanceIntegration.UploadInvoiceImageInfo
            {
                do_no = "DO7" + tag, product = "DPL", file_name = "inv.pdf", file_data = Convert.ToBase64String(new byte[] { 37, 80, 68, 70 }), dealer_name = "Dealer One",
                invoice_no = "INV-15", invoice_date = "2026-12-10 00:00:00", dealer_id = "HC" + tag, serial_imei_no = "IMEI15", barcode_no = "B15",
            });
            Assert.Equal(IntegrationReturnCode.Ok, pushed.ReturnCode);
            // The acknowledgement is "ACK", the DO number and the invoice date written as year,
            // month and day without separators.
            Assert.Equal("ACKDO7" + tag + "20261210", pushed.JsonDataTable);
            // The image is saved under the DO's folder as the first file, 1.pdf, and its link is
            // put into the deal's invoice data.
            Assert.Equal("http://127.0.0.1/smart-interface/files/DO7" + tag + "/1.pdf", (string)router.HdbFinance.Deals["7" + tag].Invoice["oAdditionalData"]["aInvoiceImages"][0]);
        }

        [Fact]
        public void ICICI_InstaOD_guest_signs_in_with_the_users_password()
        {
            // Configuration("x") is used only for its directory, the configuration folder where
            // the ICICI keys are written.
            IciciKeys.Give(router.Icici, Path.GetDirectoryName(Configuration("x")));
            // The guest's array holds the password, customer id and the fourth login value, in the
            // order GuestLogin is called with them.
            router.Icici.Guests["G" + tag] = new[] { "pw", "C" + tag, "CC1" };
            IntegrationRetObject ret = BankIntegration.ICICI.InstaOD.GuestLogin("G" + tag, "pw", "C" + tag, "CC1");
            JObject answer = JObject.Parse(ret.JsonDataTable);
            Assert.True((bool)answer["success"]);
            Assert.Equal("C" + tag, (string)answer["CustomerId"]);
        }

        [Fact]
        public void SBI_payment_and_payment_with_OTP_are_taken_for_the_corporates_approval()
        {
            // The aggregator may debit only the listed account, which the payment below uses.
            router.Sbi.Aggregators["AGG" + tag] = new System.Collections.Generic.HashSet<string> { "3000111" };
            BankIntegration.SBI.PaymentTransactionRequest payment = new BankIntegration.SBI.PaymentTransactionRequest
            {
                aggregator_id = "AGG" + tag, debit_Account_Number = "3000111", credit_Amount = "100.50", req_Refno = "R1" + tag, credit_Account_Number = "2222", IFSC = "SBIN0000001", beneficiary_Name = "A Supplier",
            };
            IntegrationRetObject single = BankIntegration.SBI.MakeSinglePayment(payment);
            // Giving the second request a new reference keeps it from being the same payment as
            // the first; both results are checked only after both calls.
            payment.req_Refno = "R2" + tag;
            IntegrationRetObject otp = BankIntegration.SBI.OtpRequest(payment);

            Assert.Equal(IntegrationReturnCode.Ok, single.ReturnCode);
            Assert.Equal(IntegrationReturnCode.Ok, otp.ReturnCode);
            Assert.Equal("R1" + tag, (string)router.Sbi.Payments[single.JsonDataTable]["reqRefNumber"]);
            Assert.Equal("R2" + tag, (string)router.Sbi.Payments[otp.JsonDataTable]["reqRefNumber"]);
        }

        [Fact]
        public void Mobikwik_QR_of_an_order_is_made_and_its_status_request_refused_as_unreadable()
        {
            // ClientId and store S1 match the setup's client_id and smid.
            router.Mobikwik.Merchants["MBK" + tag] = new MobikwikStandIn.Merchant { ClientId = "cl", Name = "Shop", Vpa = "shop@mbk" };
            router.Mobikwik.Merchants["MBK" + tag].Stores.Add("S1");
            MobikwikIntegration.IntegrationSetup setup = new MobikwikIntegration.IntegrationSetup { merchant_id = "MBK" + tag, client_id = "cl", smid = "S1" };

            IntegrationRetObject qr = MobikwikIntegration.GenerateQRCode(setup, new MobikwikIntegration.QRCodeGenerationInput { orderId = "O" + tag, amount = 250.5 });
            Assert.Equal(IntegrationReturnCode.Ok, qr.ReturnCode);
            // In the QR data the "@" of the VPA is percent-encoded, the amount 250.5 is written
            // with two decimals as 250.50, tr is the order id and tn the store.
            Assert.Equal("upi://pay?pa=shop%40mbk&pn=Shop&tr=O" + tag + "&am=250.50&cu=INR&tn=S1", (string)JObject.Parse(qr.Message)["qrData"]);

            IntegrationRetObject status = MobikwikIntegration.VerifyQRCode(setup, "O" + tag);
            Assert.Equal(IntegrationReturnCode.Error, status.ReturnCode);
            Assert.Contains("(400)", status.Message);
            // The test server's status request is encrypted as in production, so it carries the RSA-encrypted AES key too.
            Assert.NotNull(server.Requests.Last().Headers["key"]);
            // An encrypted request reads back whole under its session key, as the answers are read.
            string key = MobikwikIntegration.EncryptDecrypt256.RandomString(32), request = "{\"orderId\":\"O" + tag + "\",\"mid\":\"MBK" + tag + "\",\"smid\":\"S1\"}";
            Assert.Equal(request, MobikwikIntegration.EncryptDecrypt256.DecryptStringAES(MobikwikIntegration.EncryptDecrypt256.EncryptStringAES(request, key), key));
        }

        [Fact]
        public void OneAssist_enrols_the_device_in_the_plan_from_its_day_of_purchase()
        {
            router.OneAssist.Partners["PC" + tag] = new OneAssistStandIn.Partner { Key = "auth" + tag };
            // A 12-month plan for product code MP, which the asset below uses, with an invoice
            // value under its maximum.
            router.OneAssist.Partners["PC" + tag].Plans["MP1"] = new OneAssistStandIn.Plan { Name = "Mobile Protect 1Y", ProductCode = "MP", ProductName = "Mobile Phone", Price = 999, Months = 12, MaxInvoiceValue = 50000 };
            OneAssistIntegration.UploadRequestInfo info = new OneAssistIntegration.UploadRequestInfo
            {
                initiatingSystem = 1,
                customerInfo = new[] { new OneAssistIntegration.CustomerInfo { firstName = "Asha", mobileNumber = "9800000001", assetInfo = new[] { new OneAssistIntegration.AssetInfo { productCode = "MP", assetMake = "Acme", serialNo1 = "IMEI9", invoiceDate = "2026-03-15", invoiceValue = 18000 } } } },
                orderInfo = new OneAssistIntegration.OrderInfo { planCode = "MP1", partnerCode = "PC" + tag, applicationNo = "APP" + tag },
                paymentInfo = new OneAssistIntegration.PaymentInfo { paymentMode = "CASH" },
            };
            IntegrationRetObject ret = OneAssistIntegration.UploadRequest("auth" + tag, info);

            Assert.Equal(IntegrationReturnCode.Ok, ret.ReturnCode);
            JObject member = JObject.Parse(ret.JsonDataTable);
            // The membership starts on the invoice date and ends the day before the same date
            // twelve months later.
            Assert.Equal("2026-03-15", (string)member["membershipInfo"]["startDate"]);
            Assert.Equal("2027-03-14", (string)member["membershipInfo"]["endDate"]);
            Assert.Equal("Mobile Protect 1Y", (string)member["customerOrderInfo"]["planName"]);
        }

        [Fact]
        public void OneAssist_refusing_an_enrolment_gives_its_reason_not_a_blank_response()
        {
            router.OneAssist.Partners["PC" + tag] = new OneAssistStandIn.Partner { Key = "auth" + tag };
            OneAssistIntegration.UploadRequestInfo info = new OneAssistIntegration.UploadRequestInfo
            {
                customerInfo = new[] { new OneAssistIntegration.CustomerInfo { firstName = "Asha", mobileNumber = "9800000001" } },
                orderInfo = new OneAssistIntegration.OrderInfo { planCode = "MP1", partnerCode = "PC" + tag, applicationNo = "APP" + tag },
            };
            // The partner's key is "auth" plus the tag, so calling with "old" plus the tag is
            // refused and the reason reaches the message.
            IntegrationRetObject ret = OneAssistIntegration.UploadRequest("old" + tag, info);
            Assert.Equal(IntegrationReturnCode.Error, ret.ReturnCode);
            Assert.Contains("Unauthorized", ret.Message);
        }

        [Fact]
        public void TradeIndia_inquiry_whose_message_speaks_of_an_error_message_is_given_as_a_lead()
        {
            router.TradeIndia.Sellers["u" + tag] = new TradeIndiaStandIn.Seller { ProfileId = "p" + tag, Key = "k" + tag };
            router.TradeIndia.Sellers["u" + tag].Inquiries.Add(JObject.FromObject(new { rfi_id = "RFI-" + tag, sender_name = "Kiran Shah", product_name = "UPS 1 kVA",
                message = "Our old UPS shows Error Message E04, need 2 new ones", generated_date = "2053-06-02", generated_time = "11:00:00" }));
            // The dates are day first and the window spans the days on both sides of the inquiry's
            // generated date.
            IntegrationRetObject leads = TradeIndiaIntegration.SaveLead(new TradeIndiaIntegration.IntegrationSetup { user_id = "u" + tag, profile_id = "p" + tag, key = "k" + tag }, "01/06/2053", "03/06/2053");
            Assert.Equal(IntegrationReturnCode.Ok, leads.ReturnCode);
            // Single() also asserts that exactly one lead comes back for the seeded inquiry,
            // though its text contains "Error Message".
            Assert.Equal("RFI-" + tag, (string)JArray.Parse(leads.Message).Single()["rfi_id"]);
        }

        [Fact]
        public void PayTM_EDC_sale_is_pushed_to_the_terminal_and_its_status_gives_the_card_payment()
        {
            router.PaytmEdc.Merchants["M" + tag] = new PaytmEdcStandIn.Merchant { Key = "k3y" + tag };
            router.PaytmEdc.Merchants["M" + tag].Terminals["T1"] = new PaytmEdcStandIn.Card { MaskedNumber = "4111 XXXX XXXX 1111", Bank = "HDFC Bank", Scheme = "VISA", Type = "DEBIT" };
            PayTMIntegration.IntegrationSetup setup = new PayTMIntegration.IntegrationSetup { merchant_id = "M" + tag, merchant_key = "k3y" + tag, terminal_id = "T1" };

            PayTM_EDC_Integration.SalesRequestInfo info = new PayTM_EDC_Integration.SalesRequestInfo { transactionDateTime = "2026-12-14 10:00:00", merchantTransactionId = "B" + tag, transactionAmount = "1299.50" };
            // A terminal not mapped refuses the sale; the counter sends the same sale again to the right one.
            Assert.Equal(IntegrationReturnCode.Error, PayTM_EDC_Integration.SendSalesInfo(info, new PayTMIntegration.IntegrationSetup { merchant_id = "M" + tag, merchant_key = "k3y" + tag, terminal_id = "T9" }).ReturnCode);
            // The same sale sent to the mapped terminal T1 is accepted with result code "A".
            IntegrationRetObject sale = PayTM_EDC_Integration.SendSalesInfo(info, setup);
            Assert.Equal(IntegrationReturnCode.Ok, sale.ReturnCode);
            Assert.Equal("A", (string)JObject.Parse(sale.JsonDataTable)["resultInfo"]["resultCode"]);

            IntegrationRetObject status = PayTM_EDC_Integration.GetStatus(new PayTM_EDC_Integration.StatusInfo { merchantTransactionId = "B" + tag }, setup);
            Assert.Equal(IntegrationReturnCode.Ok, status.ReturnCode);
            JObject paid = JObject.Parse(status.JsonDataTable);
            // The status gives the amount in hundredths without a decimal point: 1299.50 becomes
            // 129950.
            Assert.Equal("129950", (string)paid["transactionAmount"]);
            Assert.Equal("4111 XXXX XXXX 1111", (string)paid["issuerMaskCardNo"]);
        }
    }
}
