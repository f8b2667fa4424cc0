/*
 * Fetches shipped invoices for a date range from a remote order service over HTTPS and returns
 * them as one JSON list. FetchInvoice builds a filter, sends it through GetData, and checks the
 * reply in stages: blank body, an "Error" prefix, a non-zero responseCode, and an empty order
 * list. It then requests the remaining pages with the same filter, changing only the page number.
 * The reply classes mirror the service's JSON so Newtonsoft can fill them. Two AES-GCM helpers
 * encrypt and decrypt strings with BouncyCastle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Runtime.Serialization;
using System.Net.Mail;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace Integration
{
    /// <summary>
    /// Has no state of its own apart from the global TLS setting that GetData changes, so calls
    /// depend only on the setup and dates passed in.
    /// </summary>
    public static class VinculumIntegration
    {
        /// <summary>
        /// GetURL maps each member to a path on the service; SaveInvoice is the only member.
        /// </summary>
        private enum url_type { SaveInvoice }

        /// <summary>
        /// Connection settings taken from the caller. GetData puts api_url at the front of every
        /// request path and sends api_owner and api_key as request headers.
        /// </summary>
        [DataContract]
        public class IntegrationSetup
        {
            [DataMember]
            public string api_url;
            [DataMember]
            public string api_owner;
            [DataMember]
            public string api_key;
            [DataMember]
            public bool is_production;
        }

        /// <summary>
        /// Request body for the invoice query. FetchInvoice sets fromDate, toDate, statuses,
        /// pageNumber and filterBy. The other fields stay null.
        /// </summary>
        [DataContract]
        public class FilterInfo
        {
            [DataMember]
            public string orderNo;
            [DataMember]
            public string fromDate;
            [DataMember]
            public string toDate;
            [DataMember]
            public List<string> statuses;
            [DataMember]
            public string order_location;
            [DataMember]
            public string fulfillmentLocation;
            /// <summary>
            /// Kept as a string. The paging loop writes page.ToString() here before each later
            /// request.
            /// </summary>
            [DataMember]
            public string pageNumber;
            [DataMember]
            public string filterBy;
        }

        /// <summary>
        /// One line of an invoice. Newtonsoft reads DataContract and DataMember, so only the marked
        /// fields are filled from the JSON. Missing numeric keys stay 0.
        /// </summary>
        [DataContract]
        public class ResponseInvoiceItemDetail
        {
            [DataMember]
            public string lineno;
            [DataMember]
            public string sku;
            [DataMember]
            public string status;
            [DataMember]
            public string brand;
            [DataMember]
            public double orderQty;
            [DataMember]
            public double cancelledQty;
            [DataMember]
            public double shippedQty;
            [DataMember]
            public double returnQty;
            [DataMember]
            public double unitPrice;
            [DataMember]
            public double discountAmt;
            [DataMember]
            public double taxAmount;
            [DataMember]
            public double gstRt;
            [DataMember]
            public double igstAmt;
            [DataMember]
            public double cgstAmt;
            [DataMember]
            public double sgstAmt;
            [DataMember]
            public double cesRt;
            [DataMember]
            public double cesAmt;
            [DataMember]
            public double cesNonAdvlAmt;
            [DataMember]
            public double stateCesRt;
            [DataMember]
            public double stateCesAmt;
            [DataMember]
            public double stateCesNonAdvlAmt;
            [DataMember]
            public string hsnCode;
            [DataMember]
            public double igstRt;
            [DataMember]
            public double cgstRt;
            [DataMember]
            public double sgstRt;
            [DataMember]
            public double ugstRt;
            [DataMember]
            public double ugstAmt;
        }

        /// <summary>
        /// Tax totals, used for the whole invoice, for shipping and for the COD charge. IsRequired
        /// = false only says what DataMember already does by default: a missing key leaves the
        /// value at 0.
        /// </summary>
        [DataContract]
        public class ResponseInvoiceTaxDetail
        {
            [DataMember(IsRequired = false)]
            public double cgstVal;
            [DataMember(IsRequired = false)]
            public double sgstVal;
            [DataMember(IsRequired = false)]
            public double igstVal;
            [DataMember(IsRequired = false)]
            public double cesVal;
            [DataMember(IsRequired = false)]
            public double stCesVal;
            [DataMember(IsRequired = false)]
            public double ugstVal;
        }

        /// <summary>
        /// One invoice in the reply, with its nested tax details and its item lines.
        /// </summary>
        [DataContract]
        public class ResponseInvoice
        {
            [DataMember]
            public string orderLocation;
            [DataMember]
            public string orderLocationName;
            [DataMember]
            public string channelName;
            [DataMember]
            public string orderId;
            [DataMember]
            public string orderNo;
            [DataMember]
            public string paymentMethod;
            [DataMember]
            public string status;
            [DataMember]
            public string orderDate;
            [DataMember]
            public double orderAmount;
            [DataMember]
            public string orderCurrency;
            [DataMember]
            public double conversionRate;
            [DataMember]
            public string customerName;
            [DataMember]
            public string customerCode;
            [DataMember]
            public string shipAddress1;
            [DataMember]
            public string shipAddress2;
            [DataMember]
            public string shipAddress3;
            [DataMember]
            public string shipCity;
            [DataMember]
            public string shipState;
            [DataMember]
            public string shipCountry;
            [DataMember]
            public string shipPincode;
            [DataMember]
            public string shipPhone1;
            [DataMember]
            public string shipPhone2;
            [DataMember]
            public string shipEmail1;
            [DataMember]
            public string shipEmail2;
            [DataMember]
            public string billName;
            [DataMember]
            public string billAddress1;
            [DataMember]
            public string billAddress2;
            [DataMember]
            public string billAddress3;
            [DataMember]
            public string billCity;
            [DataMember]
            public string billState;
            [DataMember]
            public string billCountry;
            [DataMember]
            public string billPincode;
            [DataMember]
            public string billPhone1;
            [DataMember]
            public string billPhone2;
            [DataMember]
            public string billEmail1;
            [DataMember]
            public string billEmail2;
            [DataMember]
            public string orderRemarks;
            [DataMember]
            public double shippingCharges;
            [DataMember]
            public double cODCharge;
            [DataMember]
            public double handlingCharge2;
            [DataMember]
            public double storeCredit;
            [DataMember]
            public int isVerifiedOrder;
            [DataMember]
            public int isOnHold;
            [DataMember]
            public double giftvoucher;
            [DataMember]
            public double otherDiscount;
            [DataMember]
            public string discountCode;
            [DataMember]
            public string cancelRemark;
            [DataMember]
            public int isGiftwrap;
            [DataMember]
            public string giftwrapMsg;
            [DataMember]
            public string deliverySlot;
            [DataMember]
            public string customDataFeld1;
            [DataMember]
            public string customDataFeld2;
            [DataMember]
            public string customDataFeld3;
            [DataMember]
            public string customDataFeld4;
            [DataMember]
            public string customDataFeld5;
            [DataMember]
            public double discountAmount;
            [DataMember]
            public double taxAmount;
            [DataMember]
            public string updatedDate;
            [DataMember]
            public string delivery_no;
            [DataMember]
            public string invoice_no;
            [DataMember]
            public string extInvoice_no;
            [DataMember]
            public string geoType;
            [DataMember]
            public string geoAddress;
            [DataMember]
            public string geoLatitude;
            [DataMember]
            public string geoLongitude;
            [DataMember]
            public string fulFillmentLocation;
            [DataMember]
            public string invoiceDate;
            [DataMember]
            public double invoiceAmount;
            [DataMember]
            public ResponseInvoiceTaxDetail taxDtls;
            [DataMember]
            public string irn;
            [DataMember]
            public string qrCode;
            [DataMember]
            public string ewbNo;
            [DataMember]
            public string ewbValidUpto;
            [DataMember]
            public string customerGSTIN;
            [DataMember]
            public ResponseInvoiceTaxDetail shippingTaxDtls;
            [DataMember]
            public ResponseInvoiceTaxDetail codChargeTaxDtls;
            [DataMember]
            public List<ResponseInvoiceItemDetail> items;
            /// <summary>
            /// Creates the nested objects up front. If the JSON leaves out taxDtls,
            /// shippingTaxDtls, codChargeTaxDtls or items, callers still get empty objects rather
            /// than null.
            /// </summary>
            public ResponseInvoice()
            {
                items = new List<ResponseInvoiceItemDetail>();
                codChargeTaxDtls = new ResponseInvoiceTaxDetail();
                shippingTaxDtls = new ResponseInvoiceTaxDetail();
                taxDtls = new ResponseInvoiceTaxDetail();
            }
        }

        /// <summary>
        /// Outer reply envelope. It has no DataContract attribute, so Newtonsoft maps all its
        /// public fields and the property by name.
        /// </summary>
        public class ApiResponse
        {
            public int responseCode;
            public string responseMessage;
            public int totalOrders;
            public int totalPages;
            public int currentPage;
            /// <summary>
            /// Invoices keyed by string. Only the values are collected; FetchInvoice drops the
            /// keys.
            /// </summary>
            public Dictionary<string, ResponseInvoice> orderInvoiceList { get; set; }
        }

        #region Fetch Invoice
        /// <summary>
        /// Returns Ok with JsonDataTable set, or Error with a message. Nothing is returned partly:
        /// if any page fails, the invoices already gathered are thrown away. If setup is null, the
        /// log call still works, but GetURL throws before GetData's try block.
        /// </summary>
        public static IntegrationRetObject FetchInvoice(IntegrationSetup setup, string from_date, string to_date)
        {
            #region Prepare FilterInfo
            // The first page is requested here, and only orders with the fixed status "Shipped
            // complete". Further pages are fetched below, up to totalPages from the first reply.
            FilterInfo filterInfo = new FilterInfo
            {
                fromDate = from_date,
                toDate = to_date,
                statuses = new List<string> { "Shipped complete" },
                pageNumber = "1",
                filterBy = "1"
            };
            #endregion
            // Writes the URL and owner only, not api_key. The setup part is left blank when setup
            // is null.
            log("setup: " + (setup == null ? "" : "api_url: " + setup.api_url + ", api_owner: " + setup.api_owner) + ", from_date: " + from_date + ", to_date: " + to_date);
            // The reply is the raw response body, or a text that starts with "Error: " if the
            // request threw.
            var data_string = GetData(url_type.SaveInvoice, setup, IntegrationConvert.ClassToJson(filterInfo));
            log("resp: " + data_string);
            #region Parse and Check exception
            if (data_string == "")
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
            if (data_string.StartsWith("Error"))
                return new IntegrationRetObject(IntegrationReturnCode.Error, data_string);
            // The first reply is read loosely as a dynamic object, so responseCode can be checked
            // before it is bound to ApiResponse.
            dynamic dynObj = IntegrationConvert.JsonToDynamicObject(data_string);
            if (dynObj == null)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to cast in dynamic object");
            log("Cast in Object");
            // Any code other than 0 counts as failure, and the service's own responseMessage is
            // passed back as the error text.
            if (IntegrationConvert.ToInt32(dynObj.responseCode) != 0)
            {
                return new IntegrationRetObject(IntegrationReturnCode.Error, dynObj.responseMessage);
            }
            #endregion
            log("Response is OK");
            #region Parse data
            // The same text is parsed a second time, now into the typed envelope, to read the
            // totals and the invoice dictionary.
            ApiResponse apiResponse = JsonConvert.DeserializeObject<ApiResponse>(data_string);
            // An empty first page is reported as an Error with "0 Orders", not as an Ok with an
            // empty list.
            if (apiResponse == null || apiResponse.orderInvoiceList == null || apiResponse.orderInvoiceList.Count <= 0)
                return new IntegrationRetObject(IntegrationReturnCode.Error, "0 Orders");
            log("apiResponse.orderInvoiceList.Count: " + apiResponse.orderInvoiceList.Count);
            List<ResponseInvoice> lstInvoice = new List<ResponseInvoice>();
            foreach (string order_id in apiResponse.orderInvoiceList.Keys)
            {
                lstInvoice.Add(apiResponse.orderInvoiceList[order_id]);
            }
            // Pages start at 2 because page 1 is already in lstInvoice. If totalPages is 0 or 1,
            // the loop does not run. For example, totalPages = 3 sends two more requests, with
            // pageNumber "2" and then "3".
            for (int page = 2; page <= apiResponse.totalPages; page++)
            {
                filterInfo.pageNumber = page.ToString();
                string page_string = GetData(url_type.SaveInvoice, setup, IntegrationConvert.ClassToJson(filterInfo));
                log("resp: " + page_string);
                if (page_string == "")
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Blank Response");
                if (page_string.StartsWith("Error"))
                    return new IntegrationRetObject(IntegrationReturnCode.Error, page_string);
                // Later pages go straight to the typed parse. Their responseCode is checked on the
                // envelope, not through the dynamic object as on page 1.
                ApiResponse pageResponse = JsonConvert.DeserializeObject<ApiResponse>(page_string);
                if (pageResponse == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Unable to parse page " + page);
                if (pageResponse.responseCode != 0)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, pageResponse.responseMessage);
                // A page with no orderInvoiceList adds nothing and does not stop the loop.
                if (pageResponse.orderInvoiceList != null)
                {
                    foreach (ResponseInvoice invoice in pageResponse.orderInvoiceList.Values)
                    {
                        lstInvoice.Add(invoice);
                    }
                }
            }
            #endregion
            #region Return Result
            IntegrationRetObject ret_value = new IntegrationRetObject(IntegrationReturnCode.Ok, "");
            #region Set Return Data
            // The combined list from all pages is serialized once and returned through the
            // JsonDataTable field.
            ret_value.JsonDataTable = IntegrationConvert.ClassToJson(lstInvoice);
            log("lstInvoice: " + lstInvoice.Count);
            #endregion
            #endregion
            return ret_value;
        }
        #endregion Fetch Invoice

        #region ==================  Utility ==================
        /// <summary>
        /// Joins the setup's base URL with the fixed path for the given type. Any type without a
        /// path gives an empty string, which would then make WebRequest.Create throw inside
        /// GetData's try block.
        /// </summary>
        private static string GetURL(url_type urltype, IntegrationSetup setup)
        {
            String baseURL = setup.api_url;
            if (urltype == url_type.SaveInvoice)
            {
                return baseURL + "/RestWS/api/eretail/v3/order/orderInvoice";
            }
            return "";
        }

        /// <summary>
        /// POSTs dataString as JSON and returns the response body. Any exception is turned into an
        /// "Error: ..." string with the message, the URL, the request body and the inner
        /// exception's message. FetchInvoice relies on that prefix to spot failures.
        /// </summary>
        private static string GetData(url_type urltype, IntegrationSetup setup, string dataString)
        {
            String action_url = GetURL(urltype, setup);
            var responseData = "";
            try
            {
                // ServicePointManager.SecurityProtocol is process-wide, so this sets TLS 1.2 for
                // every later request in the process, not just this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                WebRequest request = WebRequest.Create(action_url);
                // WebRequest.Timeout is in milliseconds, so 12000000 allows up to 200 minutes for
                // the response.
                request.Timeout = 12000000;
                request.ContentType = "application/json";
                request.Method = "POST";
                // The credentials go in custom headers on every call. No other authentication is
                // added.
                request.Headers.Add("ApiOwner", setup.api_owner);
                request.Headers.Add("ApiKey", setup.api_key);
                request.ContentLength = dataString.Length;
                // The request body is written, and the writer closed, before GetResponse is
                // called.
                using (var writer = new StreamWriter(request.GetRequestStream()))
                {
                    writer.Write(dataString);
                }
                using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    responseData = reader.ReadToEnd();
                }
                return responseData;
            }
            catch (Exception ex)
            {
                string ret = "Error: " + ex.Message + ", url: " + action_url + ", dataString: " + dataString;
                if (ex.InnerException != null)
                    ret += " Inner Ex: " + ex.InnerException.Message;
                return ret;
            }
        }

        /// <summary>
        /// Appends the message after two blank lines, but only if the file at path already exists.
        /// If it is missing, logging does nothing and the file is never created.
        /// </summary>
        private static void log(string message)
        {
            string path = "E:\\ABC.txt";
            if (!File.Exists(path))
                return;
            File.AppendAllText(path, Environment.NewLine + Environment.NewLine + message);
        }

        /// <summary>
        /// AES-GCM encryption with a 128-bit tag and no associated data, returned as Base64. The
        /// key must be 16, 24 or 32 bytes for AES. Any exception gives an empty string.
        /// </summary>
        private static string EncryptWithNet(byte[] plaintext, byte[] key, byte[] iv_bytes)
        {
            try
            {
                GcmBlockCipher gcmEncryptionCipher = new GcmBlockCipher(new AesEngine());
                AeadParameters encParam = new AeadParameters(new KeyParameter(key), 128, iv_bytes, null);

                gcmEncryptionCipher.Init(true, encParam);
                // In GCM, GetOutputSize adds the 16-byte tag to the plaintext length. A 20-byte
                // plaintext gives 36 bytes, which become 48 Base64 characters.
                byte[] encOut = new byte[gcmEncryptionCipher.GetOutputSize(plaintext.Length)];

                int encLen = gcmEncryptionCipher.ProcessBytes(plaintext, 0, plaintext.Length, encOut, 0);
                // DoFinal adds the authentication tag after the bytes that ProcessBytes wrote,
                // starting at offset encLen.
                gcmEncryptionCipher.DoFinal(encOut, encLen);

                var encryptedReq = Convert.ToBase64String(encOut, Base64FormattingOptions.None);
                Console.WriteLine("encryptedReq: " + encryptedReq);
                return encryptedReq;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Undoes EncryptWithNet, but the inputs are shaped differently. The key and the ciphertext
        /// are Base64 text, while the IV is the UTF-8 bytes of iv_key. To round-trip, encrypt with
        /// Encoding.UTF8.GetBytes(iv_key) as the IV and the Base64-decoded key.
        /// </summary>
        private static string DecryptWithNet(string EncryptedText, string key, string iv_key)
        {
            try
            {
                var bIV = Encoding.UTF8.GetBytes(iv_key);
                var bKEY = Convert.FromBase64String(key);
                var bEncryptedText = Convert.FromBase64String(EncryptedText);

                GcmBlockCipher gcmDecryptionCipher = new GcmBlockCipher(new AesEngine());
                AeadParameters parameters = new AeadParameters(new KeyParameter(bKEY), 128, bIV);
                gcmDecryptionCipher.Init(false, parameters);

                // When decrypting, GetOutputSize subtracts the 16-byte tag. A 36-byte input gives
                // a 20-byte buffer.
                byte[] decOut = new byte[gcmDecryptionCipher.GetOutputSize(bEncryptedText.Length)];

                int decLen = gcmDecryptionCipher.ProcessBytes(bEncryptedText, 0, bEncryptedText.Length, decOut, 0);
                // DoFinal checks the tag. A wrong key, wrong IV or changed ciphertext throws here,
                // and the catch block returns an empty string.
                gcmDecryptionCipher.DoFinal(decOut, decLen);

                // Strips any trailing carriage returns, line feeds and NUL characters from the
                // decoded text before it is returned.
                var decryptedReq = Encoding.UTF8.GetString(decOut).TrimEnd("\r\n\0".ToCharArray());

                Console.WriteLine("decryptedReq: " + decryptedReq);

                return decryptedReq;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
