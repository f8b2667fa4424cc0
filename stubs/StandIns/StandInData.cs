// The outside parties' own data the stand-ins hold from their start (accounts with their keys, a shop's orders,
// a CRM's enquiries, bank branches, places, ...), read from one JSON file (StandIns.json beside these sources):
// a top-level object keyed by the name of the stand-in's field in StandInRouter (Cashfree, Shopify, ...), each
// holding what that stand-in's public data fields hold, under the fields' own names (Accounts, Stores, ...).
// Entries are added to what the stand-in already holds; a name of no stand-in or field is refused at start.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class StandInData
    {
        /// <summary>The data file shipped beside the sources (found from the built exe's folder, bin/Debug/net48, too).</summary>
        public static string DefaultPath()
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            return new[] { here, Path.Combine(here, "..", "..", ".."), Path.Combine("stubs", "StandIns") }
                .Select(d => Path.GetFullPath(Path.Combine(d, "StandIns.json"))).FirstOrDefault(File.Exists);
        }

        /// <summary>Puts each stand-in's entries of the file into the router's stand-in of that name.</summary>
        public static void Load(StandInRouter router, string path)
        {
            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                MissingMemberHandling = MissingMemberHandling.Error,
                Converters = { new TupleConverter() },
            });
            foreach (JProperty standIn in JObject.Parse(File.ReadAllText(path)).Properties())
            {
                FieldInfo field = typeof(StandInRouter).GetField(standIn.Name);
                if (field == null)
                    throw new InvalidDataException(path + ": no stand-in named " + standIn.Name);
                using (JsonReader reader = standIn.Value.CreateReader())
                    serializer.Populate(reader, field.GetValue(router));
            }
        }

        /// <summary>A (lat, lng, address)-like tuple written as an object or array of its values in order.</summary>
        private sealed class TupleConverter : JsonConverter
        {
            public override bool CanConvert(Type type)
            {
                return type.IsGenericType && type.FullName.StartsWith("System.ValueTuple`");
            }

            public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                JToken[] values = token is JObject ? ((JObject)token).Properties().Select(p => p.Value).ToArray() : token.ToArray();
                Type[] types = type.GetGenericArguments();
                return Activator.CreateInstance(type, types.Select((t, i) => values[i].ToObject(t, serializer)).ToArray());
            }

            public override bool CanWrite { get { return false; } }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
