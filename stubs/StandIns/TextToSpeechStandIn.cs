// Stand-in for the text-to-speech service (POST /v1/text:synthesize under google_texttospeech_url, with its key in the
// X-Goog-Api-Key header and {input: {text}, voice, audioConfig: {audioEncoding}} as the body). It speaks no words: it
// answers audioContent, an MP3 of silent frames as long as the text would take to read (about 15 characters a second),
// and refuses a request without a key or text as the service does.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class TextToSpeechStandIn
    {
        public readonly List<string> Texts = new List<string>();

        private static Reply Error(int code, string status, string message)
        {
            return new Reply { Status = code, Body = JsonConvert.SerializeObject(new { error = new { code, message, status } }) };
        }

        public Reply Handle(Received r)
        {
            if (string.IsNullOrWhiteSpace(r.Headers["X-Goog-Api-Key"]))
                return Error(403, "PERMISSION_DENIED", "The request is missing a valid API key.");
            JObject request;
            try { request = JObject.Parse(r.Body ?? ""); }
            catch (JsonException) { return Error(400, "INVALID_ARGUMENT", "Invalid JSON payload received."); }
            string text = (string)request.SelectToken("input.text");
            if (string.IsNullOrWhiteSpace(text))
                return Error(400, "INVALID_ARGUMENT", "Either `input.text` or `input.ssml` is required.");
            string encoding = (string)request.SelectToken("audioConfig.audioEncoding");
            if (encoding != "MP3")
                return Error(400, "INVALID_ARGUMENT", "Unsupported audio encoding " + encoding + ".");
            lock (Texts) Texts.Add(text);
            // MPEG-1 layer III, 128 kbit/s, 44.1 kHz: 417 bytes a frame, 38.28 frames a second.
            int frames = Math.Max(1, (int)Math.Ceiling(text.Length / 15.0 * 38.28));
            byte[] audio = new byte[frames * 417];
            for (int f = 0; f < frames; f++)
            {
                audio[f * 417] = 0xFF; audio[f * 417 + 1] = 0xFB; audio[f * 417 + 2] = 0x90; audio[f * 417 + 3] = 0x64;
            }
            return new Reply { Body = JsonConvert.SerializeObject(new { audioContent = Convert.ToBase64String(audio) }) };
        }
    }
}
