// Stand-in for the IceLink core library (media engine, not served): JSON by callbacks, handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VALMEBEX.IceLink
{
    public static class JsonSerializer
    {
        public static string SerializeString(string value)
        {
            return value == null ? "null" : JsonConvert.ToString(value);
        }

        public static string SerializeInteger(int? value)
        {
            return value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : "null";
        }

        public static string SerializeRaw(string json)
        {
            return json;
        }

        public static string SerializeObject<T>(T value, Action2<T, Dictionary<string, string>> serializeCallback)
        {
            if (value == null)
            {
                return "null";
            }
            var jsonObject = new Dictionary<string, string>();
            serializeCallback(value, jsonObject);
            return "{" + string.Join(",", jsonObject.Select(p => SerializeString(p.Key) + ":" + p.Value)) + "}";
        }

        public static string SerializeObjectFast<T>(T value, Action2<T, Dictionary<string, string>> serializeCallback)
        {
            return SerializeObject(value, serializeCallback);
        }

        public static string SerializeObjectArray<T>(T[] values, Function1<T, string> serializeCallback)
        {
            return values == null ? "null" : "[" + string.Join(",", values.Select(v => serializeCallback(v))) + "]";
        }

        /// <summary>
        /// Creates the object and hands each property's name and raw JSON value to the callback; null when the text is no JSON object.
        /// </summary>
        public static T DeserializeObject<T>(string json, Function0<T> creator, Action3<T, string, string> callback)
        {
            var jsonObject = Parse(json) as JObject;
            if (jsonObject == null)
            {
                return default(T);
            }
            var value = creator();
            foreach (var property in jsonObject.Properties())
            {
                callback(value, property.Name, property.Value.ToString(Formatting.None));
            }
            return value;
        }

        public static T DeserializeObjectFast<T>(string json, Function0<T> creator, Action3<T, string, string> callback)
        {
            return DeserializeObject(json, creator, callback);
        }

        public static List<T> DeserializeObjectArray<T>(string json, Function1<string, T> deserializeCallback)
        {
            var jsonArray = Parse(json) as JArray;
            return jsonArray?.Select(t => deserializeCallback(t.ToString(Formatting.None))).ToList();
        }

        public static string DeserializeString(string json)
        {
            var token = Parse(json);
            return token != null && token.Type == JTokenType.String ? (string)token : null;
        }

        public static string DeserializeRaw(string json)
        {
            return json;
        }

        public static int? DeserializeInteger(string json)
        {
            var token = Parse(json);
            return token != null && token.Type == JTokenType.Integer ? (int?)(long)token : null;
        }

        private static JToken Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    return JToken.ReadFrom(reader);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
