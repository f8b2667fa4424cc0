/*
 * Requests an account statement for a given account and date range, and also builds two fixed
 * callback replies. GetBankStatement selects the aggregator, converts both dates through GetDate,
 * and posts a compact JSON request under "AccountStatement". It then decrypts the reply in two
 * steps: first the returned key with a certificate, then the data with that key and the returned
 * iv. Every failure path comes back as an IntegrationRetObject carrying an error code rather than
 * as an exception. The two Deposite methods take no input and always return the same preset field
 * values.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using HttpClient = System.Net.Http.HttpClient;
using HttpRequestMessage = System.Net.Http.HttpRequestMessage;
using HttpMethod = System.Net.Http.HttpMethod;
using System.Linq;
using System.Xml;

namespace Integration
{
    public static partial class BankIntegration
    {
        
        public static partial class ICICI
        {
            private static string GetDate(string strDate) 
            {
                // Whatever the parser reads, the result is a two-digit day, two-digit month and
                // four-digit year joined by hyphens, with any time part dropped.
                return IntegrationConvert.ToDateTimeFromString(strDate).ToString("dd-MM-yyyy");
            }

            public static IntegrationRetObject GetBankStatement(PaymentGetStatement info)
            {
                // Runs before any request field is filled, and AggrID is read just after it.
                setAggregator(info.Agregator);

                // Each property assigned on this dynamic JObject becomes a JSON key spelled
                // exactly as written, in upper case.
                dynamic request = new Newtonsoft.Json.Linq.JObject();
                request.AGGRID = AggrID;
                request.CORPID = info.corp_id;
                request.USERID = info.user_id;
                request.ACCOUNTNO = info.bank_acct_no;
                request.FROMDATE = GetDate(info.from_date);
                request.TODATE = GetDate(info.to_date);
                request.URN = info.urn;
                // The JSON is sent unindented; a failed post is detected by the "POSTERROR:"
                // marker appearing anywhere in the returned text.
                string str = postData((string)request.ToString(Newtonsoft.Json.Formatting.None), "AccountStatement");
                if (str.Contains("POSTERROR:"))
                {
                    // The whole returned text, marker included, becomes the error message.
                    return new IntegrationRetObject(IntegrationReturnCode.Error, str);
                }
                // Parse errors, missing fields and decryption failures all fall into the catch
                // below and return only the exception message.
                try
                {
                    dynamic response = Newtonsoft.Json.JsonConvert.DeserializeObject(str);
                    string encryptKey = response.encryptedKey;
                    // An empty or whitespace-only key is treated as a bad reply, and no decryption
                    // is attempted.
                    if (!string.IsNullOrWhiteSpace(encryptKey))
                    {
                        // Only the key goes through the certificate; the data is then decrypted
                        // with the key from this step and the iv from the reply, and that result
                        // is returned unchanged.
                        string getEncryptKey = DecryptUsingCertificate(encryptKey, EncryptionMode.Other);
                        string encryptData = response.encryptedData;
                        string ivData = response.iv;
                        return AESDecrypt(encryptData, getEncryptKey, ivData);
                    }
                    else
                    {
                        return new IntegrationRetObject(IntegrationReturnCode.Error, "Invalid Encrypt Key returned from Bank");
                    }
                }
                catch (Exception e)
                {
                    return new IntegrationRetObject(IntegrationReturnCode.Error, e.Message);
                }
                
            }
            /// <summary>
            /// Builds a new object on each call from literal values: empty requestId, service,
            /// clientInfo and optionalParam, and "NONE" as oaepHashingAlgorithm.
            /// </summary>
            public static ICICI.Deposite_Callback_output_main Deposite_ReturnDuplicate()
            {
                 ICICI.Deposite_Callback_output_main main = new Deposite_Callback_output_main();
                 main.requestId = "";
                 main.encryptedKey = "gyu3WSst47T7u6gCb17X1/p6EQGzzUqNpAzDqTfxxoEfkTV4zE2h6VcWvVN6cLyvwaFNBjGoEawwxTKastMWptlj1mcfop74eOfzqH3ktbhdRloa88NgpTv5j6nwRF8fdP+KHZBUh9SR0czhSE4yBM4JhQx8rtAY9uuRrikwsWN4Qz5wxt2M1Ldy0q/WVfRTCwNaQSWH7HFFYHqS1FZHQvSkqguq8M2hzH46QtPSariB5XdgdUbNTzqBgNZB3hlj94mtzE/hkjSPrIgRp+9jczswBnNBvJHFZBa8ttlfc2oUngyiGSBpoadoWYZGMWPX3gS8hwm+tote9z17NksltIukNilWE/3PedxTRsT9Dt25RKnKC9vNMSGJSaI1pyYfhMJkyFR6EkEb+IivndAvsA1DLd3YSm9hbpgDtpdxPxIPiTf+HvejjmGaZTOzoXvCSZsN2kAT+geq/zHLwl4sPtVt6KQgJ6XNcE07ktEbJ2ZIeh7+b9DrWbKTqCHrTFCE9gYPt5E3DYVzoBm+ncgRZ4DiU8mDmuMBcQMKsJMXuD09OPPGvIr7XnQ4nbhEriYlA3JlQmEOPWAh5U0hq03NMOamf+7oa/iYG/FF7KyQm3wPAqiHxZO3isJZM03yXFHKB2drSLXHzim8szkZ8NNombX9mvk1T50kh8kDB89dIbM=";
                 main.encryptedData = "VbW5DDg1b9PgP7q5p44CZu0MWu97NGJ9sVaGiX8LjTsJ3qeEaMZIv5aDUG2js34s";
                 main.iv = "ODcyMjQ2NDEyMjcxNjg2MA==";
                 main.oaepHashingAlgorithm = "NONE";
                 main.service = "";
                 main.clientInfo = "";
                 main.optionalParam = "";
                 return main;

            }
            /// <summary>
            /// Same shape as Deposite_ReturnDuplicate; only encryptedKey, encryptedData and iv
            /// differ.
            /// </summary>
            public static ICICI.Deposite_Callback_output_main Deposite_ReturnOK()
            {
                 ICICI.Deposite_Callback_output_main main = new Deposite_Callback_output_main();
                 main.requestId = "";
                 main.encryptedKey = "V8d8LuzXP9PxDRZtJdmoUwG6snMDibctuLSFxHvlr+X9oP4tt35fuCXZYRXPUE1BsaWFMn9lGTHMD73KTGCLhaMGdY8hY6aTMnSGzMT9AV2TH5ShySR0lxUKyhhHdv88HHZPcBuqY+xIl1f+dbzQEtCloF/bNk57xEAZ7yEu6NpPGIvTs1LbY+rmHMQHq5iq+exRSmMX+4qPCWQUHWuf9MQazYDbOnVb54dCBapbp6UQmrfGSu7GMnqCDvCBk+q5cSKqh4qA8XcLoFDoUZ/cJZZGPyZS9iQToupcc8GAs3kAzu4BPn5jrmss0g29Oi8Vx72AkNrx9U/yZgO7ZSJvQ5bG2wkCviMiCzpTwpVko/VrNz0x55N0f9QP+7jRjMVXwYVYGAfHgnuXiDgO0hN0tos89TmH0Q+Grdn0t6QyGGrfhKTn9QdQLdwOb/q6UO8ydWMZpBslY9ClVGIclrEEHEmxeQVkOQOKct0bB3vMLfM30cRWMWKeOeQys+NzK+Awfa8Yyic0d0W27VI2ip5fd/rvKsLc2AHh5/AIbzrKq9r9J64YYX8RsmmHjImc8SZZqrL2tdHzXXHO6giI0MCIHz48IhcVyB3N43a8xUDv1vUwfOGACIDGUWrXEpUu5C+dLNolM8RCQEItSUbIo7jSbXn3XVNlOTlyIbyRWvtIwqg=";
                 main.encryptedData = "YoeQHdZ9/pKylbG+3oDGA7a2GKdH5r2xTQBn68eXSkFjzbnYYBGoo/F504+Jk0DR";
                 main.iv = "MjkxNjY0OTk2Njc0MjE5MQ==";
                 main.oaepHashingAlgorithm = "NONE";
                 main.service = "";
                 main.clientInfo = "";
                 main.optionalParam = "";
                 return main;

            }

        }

    }
}
