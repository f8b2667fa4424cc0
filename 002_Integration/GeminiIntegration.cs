/*
 * Sends a bank statement file to a Gemini generateContent endpoint with a fixed prompt and turns
 * the JSON array the model returns into statement lines. GetBankStatement checks the key and the
 * file, then builds one request that holds the prompt and the file as Base64. It reads the first
 * candidate's text, strips a code fence if there is one, and maps each element to a line with a
 * new id. Lines with a zero amount are dropped, and failures come back as Error results rather
 * than exceptions.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Integration
{
    /// <summary>
    /// Reads a bank statement file (PDF or image) with Google's Gemini model into statement
    /// lines. The address is the setting "gemini_url", the model "gemini_model".
    /// </summary>
    public static class GeminiIntegration
    {
        /// <summary>
        /// Read once, when the class is first used, so a change to the setting takes effect only
        /// after a restart; the trailing slash is trimmed because the request path begins with one.
        /// </summary>
        public static string BaseURL = IntegrationBaseURL.Setting("gemini_url", "http://127.0.0.1:8100").TrimEnd('/');
        public static string Model = IntegrationBaseURL.Setting("gemini_model", "gemini-1.5-flash");

        public class Setup
        {
            public string api_key;
        }

        /// <summary>
        /// The key names asked for here are the ones the mapping loop reads, so renaming one means
        /// changing both places.
        /// </summary>
        const string Prompt = "This file is a bank account statement. Return every transaction in it as a JSON array, oldest first, "
            + "each an object with: txn_date (dd/MM/yyyy), value_date (dd/MM/yyyy), type (\"CR\" for money received, \"DR\" for money paid), "
            + "amount (a positive number), cheque_no, remark (the narration), trans_id (the bank's reference). Use \"\" for what the statement does not show.";

        /// <summary>
        /// Chooses the type by extension, ignoring case, so "Scan.JPG" gives image/jpeg; any other
        /// extension, or none, is sent as text/plain.
        /// </summary>
        static string MimeType(string path)
        {
            switch (Path.GetExtension(path).ToLower())
            {
                case ".pdf": return "application/pdf";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                default: return "text/plain";
            }
        }

        /// <summary>
        /// JsonDataTable carries the statement lines (id, txn_date, value_date, type, debit_credit
        /// 1 for credit and 0 for debit, amount, cheque_no, remark, trans_id).
        /// </summary>
        public static IntegrationRetObject GetBankStatement(Setup setup, string filePath)
        {
            if (setup == null || string.IsNullOrWhiteSpace(setup.api_key))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Gemini API Key is blank");
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                return new IntegrationRetObject(IntegrationReturnCode.Error, "File not found: " + filePath);
            try
            {
                // One content with two parts, the prompt and the whole file read into memory as
                // Base64; the config asks for a JSON reply at temperature 0.
                JObject body = new JObject
                {
                    { "contents", new JArray(new JObject { { "parts", new JArray(
                        new JObject { { "text", Prompt } },
                        new JObject { { "inline_data", new JObject { { "mime_type", MimeType(filePath) }, { "data", Convert.ToBase64String(File.ReadAllBytes(filePath)) } } } }) } }) },
                    { "generationConfig", new JObject { { "response_mime_type", "application/json" }, { "temperature", 0 } } }
                };
                RestClient client = new RestClient(BaseURL);
                RestRequest request = new RestRequest("/v1beta/models/" + Model + ":generateContent", Method.POST);
                request.AddQueryParameter("key", setup.api_key);
                request.AddParameter("application/json", body.ToString(Formatting.None), ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                ABLogger.LogInfo(MethodBase.GetCurrentMethod(), Path.GetFileName(filePath) + ": " + (int)response.StatusCode, "Gemini_");

                // An empty body, or JSON whose top level is not an object, leaves reply null; text
                // that is not JSON throws and ends in the catch.
                JObject reply = string.IsNullOrWhiteSpace(response.Content) ? null : JsonConvert.DeserializeObject(response.Content) as JObject;
                string replyText = reply == null ? null : IntegrationConvert.ToString(reply.SelectToken("candidates[0].content.parts[0].text"));
                if (string.IsNullOrWhiteSpace(replyText))
                {
                    // With no parsed reply the transport error is reported, otherwise the
                    // service's error.message; if that is blank, the raw content is shown instead.
                    string error = reply == null ? response.ErrorMessage : IntegrationConvert.ToString(reply.SelectToken("error.message"));
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Gemini: no statement read: " + (string.IsNullOrWhiteSpace(error) ? response.Content : error));
                }
                // The model may wrap its JSON in a fenced block.
                replyText = replyText.Trim();
                // Drops the fence's first line and any trailing backticks, newlines and spaces,
                // e.g. "```json\n[...]\n```" becomes "[...]".
                if (replyText.StartsWith("```"))
                    replyText = replyText.Substring(replyText.IndexOf('\n') + 1).TrimEnd('`', '\n', ' ');

                // A single object instead of an array gives null here and is reported as an error.
                JArray lines = JsonConvert.DeserializeObject(replyText) as JArray;
                if (lines == null)
                    return new IntegrationRetObject(IntegrationReturnCode.Error, "Gemini: the statement is not a list: " + replyText);
                JArray statement = new JArray();
                foreach (JToken l in lines)
                {
                    // The sign is dropped, so -250.5 and 250.5 both give 250.5; lines whose amount
                    // is zero are skipped.
                    double amount = Math.Abs(IntegrationConvert.ToDouble(IntegrationConvert.ToString(l["amount"])));
                    if (amount == 0)
                        continue;
                    // Anything but CR after trimming and upper-casing, including a blank or
                    // "Debit", counts as DR.
                    string type = IntegrationConvert.ToString(l["type"]).Trim().ToUpper() == "CR" ? "CR" : "DR";
                    // Each line gets a fresh GUID, so reading the same file twice gives different
                    // ids; amount is rounded to two places, e.g. 1250.456 becomes 1250.46.
                    statement.Add(new JObject
                    {
                        { "id", Guid.NewGuid().ToString() }, { "txn_date", IntegrationConvert.ToString(l["txn_date"]) },
                        { "value_date", IntegrationConvert.ToString(l["value_date"]) }, { "type", type }, { "debit_credit", type == "CR" ? 1 : 0 },
                        { "amount", Math.Round(amount, 2) }, { "cheque_no", IntegrationConvert.ToString(l["cheque_no"]) },
                        { "remark", IntegrationConvert.ToString(l["remark"]) }, { "trans_id", IntegrationConvert.ToString(l["trans_id"]) }
                    });
                }
                return new IntegrationRetObject(IntegrationReturnCode.Ok, statement.Count + " statement lines read") { JsonDataTable = statement.ToString(Formatting.None) };
            }
            catch (Exception ex)
            {
                // File, network and JSON errors all end here and are returned as an Error result
                // with the exception message.
                ABLogger.LogException(MethodBase.GetCurrentMethod(), ex, ex.Message, "Gemini_");
                return new IntegrationRetObject(IntegrationReturnCode.Error, "Gemini: " + ex.Message);
            }
        }
    }
}
