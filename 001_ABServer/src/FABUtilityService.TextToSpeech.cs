/*
 * Sends text to the Google Cloud Text-to-Speech synthesize endpoint and wraps the outcome in an
 * ABServiceRetObject. TextToSpeach builds the JSON request body, posts it with an API key header
 * over TLS 1.2, and reads the whole reply body as a string. On success, that raw reply goes back
 * in JsonDataTable. A WebException becomes a Failed result, whose message comes from the service's
 * error body when that body can be parsed. Other exception types are not caught here and reach the
 * caller.
 */
using System;
using System.Data;
using ABGeneral;
using System.Net;
using System.IO;
using Newtonsoft.Json;

namespace ABServer
{
    internal static partial class FABUtilityService
    {
        internal static ABServiceRetObject TextToSpeach(string voicetext)
        {
            var  apikey = "YOUR_GOOGLE_API_KEY" ;
            var url = ServiceBaseURL.GoogleTextToSpeech + "/v1/text:synthesize";
            
            // Setting members on a dynamic JObject adds properties, so the body serialises as
            // {"input":{"text":...},"audioConfig":{"audioEncoding":"MP3"},"voice":{...}}; each
            // child object must be created before its own members are set.
            dynamic json = new Newtonsoft.Json.Linq.JObject();
            json.input = new Newtonsoft.Json.Linq.JObject();
            json.audioConfig = new Newtonsoft.Json.Linq.JObject();
            json.voice = new Newtonsoft.Json.Linq.JObject();
            json.input.text = voicetext;
            json.voice.languageCode = "en-gb";
            json.voice.name = "en-IN-Wavenet-D";
            json.voice.ssmlGender = "FEMALE";
            json.audioConfig.audioEncoding = "MP3";

            var sendstring = json.ToString(Newtonsoft.Json.Formatting.None);
            
            string json1 = String.Empty;
            WebResponse webResponse1 = null;
            Stream requestStream = null;
            try
            {
                // SecurityProtocol is a static setting, so it applies to connections made anywhere
                // in the AppDomain after this call, not only to this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // UTF-8 without a byte order mark carries every character of the text to the service.
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(false);
                byte[] databyte = encoding.GetBytes(sendstring);

                WebRequest webRequest1 = HttpWebRequest.Create(url);
                // Timeout is in milliseconds, so 12000 * 1000 gives 12,000,000 ms, about 200
                // minutes, for getting the request stream and the response.
                webRequest1.Timeout = 12000 * 1000;
                webRequest1.ContentType = "application/json";
                webRequest1.Method = "POST";
                webRequest1.Headers.Add("X-Goog-Api-Key", apikey);

                if (sendstring.Length > 0)
                {
                    // The content length is the encoded byte count, not the string length.
                    webRequest1.ContentLength = databyte.Length;
                    requestStream = webRequest1.GetRequestStream();
                    requestStream.Write(databyte, 0, databyte.Length);
                    requestStream.Close();
                }

                webResponse1 = webRequest1.GetResponse();
                if (webResponse1 != null)
                {
                    using (Stream stream = webResponse1.GetResponseStream())
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            json1 = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // If ex.Response is null, the body is not JSON, or it has no error object, a step
                // here throws. The inner catch then logs that exception and json1 stays empty, so
                // the returned message falls back to ex.Message.
                try {
                    dynamic obj;
                    using (WebResponse errorResponse = ex.Response)
                    using (var errorReader = new StreamReader(errorResponse.GetResponseStream()))
                        obj = JsonConvert.DeserializeObject(errorReader.ReadToEnd());
                    json1 = ABConvert.ToString(obj.error.message); 
                    ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ABConvert.ToString(obj.error.message));
                }
                catch (Exception ex1)
                {
                    ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex1, ex1.Message, "");
                }
                // The service's error message, or the request's own when it gave none.
                return new ABServiceRetObject(APIReturnCode.Failed, String.IsNullOrEmpty(json1) ? ex.Message : json1);
            }
            finally
            {
                if (requestStream != null)
                    requestStream.Close();
                if (webResponse1 != null)
                    webResponse1.Close();
            }
            // The service answered: JsonDataTable holds its reply.
            return new ABServiceRetObject(APIReturnCode.Success, "") { JsonDataTable = json1 };
        }
    }
    }
