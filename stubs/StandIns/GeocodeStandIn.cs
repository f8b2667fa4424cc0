// Stand-in for Google's geocoding (GET google_maps_url/maps/api/geocode/json?address=...|latlng=...&key=...): the
// places it knows are those of its directory (a test puts them in, by PIN code), found by the PIN code in the
// address asked, or by the coordinates asked; a request without a key is denied, as the service does, and an
// address or coordinates of no place it knows answer ZERO_RESULTS.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class GeocodeStandIn
    {
        /// <summary>Places by PIN code: their latitude, longitude and address.</summary>
        public readonly Dictionary<string, (double lat, double lng, string address)> Places = new Dictionary<string, (double, double, string)>();

        public Reply Handle(Received r)
        {
            Dictionary<string, string> query = (r.Query ?? "").TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => System.Uri.UnescapeDataString(p[1].Replace('+', ' ')));
            string address, latlng, key;
            query.TryGetValue("address", out address);
            query.TryGetValue("latlng", out latlng);
            if (!query.TryGetValue("key", out key) || string.IsNullOrWhiteSpace(key))
                return Answer("REQUEST_DENIED", null, "You must use an API key to authenticate each request to Google Maps Platform APIs.");
            string pin = Regex.Match(address ?? "", @"\b\d{6}\b").Value;
            string[] at = (latlng ?? "").Split(',');
            double lat, lng;
            var found = Places.Where(p => address != null ? p.Key == pin
                : at.Length == 2 && double.TryParse(at[0], out lat) && double.TryParse(at[1], out lng) && System.Math.Abs(p.Value.lat - lat) < 0.01 && System.Math.Abs(p.Value.lng - lng) < 0.01).ToList();
            if (found.Count == 0)
                return Answer("ZERO_RESULTS", null, null);
            var place = found[0];
            return Answer("OK", new JObject
            {
                ["formatted_address"] = place.Value.address + " " + place.Key + ", India",
                ["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = place.Value.lat, ["lng"] = place.Value.lng } },
            }, null);
        }

        private static Reply Answer(string status, JObject result, string error)
        {
            JObject answer = new JObject { ["results"] = result == null ? new JArray() : new JArray(result), ["status"] = status };
            if (error != null) answer["error_message"] = error;
            return new Reply { Body = answer.ToString(Newtonsoft.Json.Formatting.None) };
        }
    }
}
