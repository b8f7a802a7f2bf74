// Stand-in for Microsoft.Graph.Core 2.x (see Requests.cs): JSON through System.Text.Json as the Graph models ask
// for it by their attributes (JsonPropertyName, JsonExtensionData, and the converters below named on the types).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Microsoft.Graph
{
    public interface ISerializer
    {
        T DeserializeObject<T>(Stream stream);
        T DeserializeObject<T>(string inputString);
        string SerializeObject(object serializeableObject);
    }

    public class Serializer : ISerializer
    {
        private readonly JsonSerializerOptions m_options;

        public Serializer() : this(new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, PropertyNameCaseInsensitive = true }) { }

        public Serializer(JsonSerializerOptions jsonSerializerOptions) { m_options = jsonSerializerOptions; }

        public T DeserializeObject<T>(Stream stream)
        {
            if (stream == null) return default(T);
            using (var reader = new StreamReader(stream)) return DeserializeObject<T>(reader.ReadToEnd());
        }

        public T DeserializeObject<T>(string inputString)
        {
            if (string.IsNullOrEmpty(inputString)) return default(T);
            return JsonSerializer.Deserialize<T>(inputString, m_options);
        }

        public string SerializeObject(object serializeableObject)
        {
            if (serializeableObject == null) return null;
            // A Stream gives null in this stub, unlike the library, which reads the stream to its
            // end and returns that text; a string is returned as it stands in both.
            if (serializeableObject is Stream || serializeableObject is string) return serializeableObject as string;
            return JsonSerializer.Serialize(serializeableObject, serializeableObject.GetType(), m_options);
        }
    }

    /// <summary>
    /// Reads an object of <typeparamref name="T"/> or of the derived type that its "@odata.type" names
    /// ("#microsoft.graph.eventMessage" -> Microsoft.Graph.EventMessage); properties are matched by their
    /// JsonPropertyName, the rest goes into the [JsonExtensionData] dictionary. Writes the runtime type's properties.
    /// </summary>
    public class DerivedTypeConverter<T> : JsonConverter<T> where T : class
    {
        private static readonly ConcurrentDictionary<Type, PropertyMap> s_maps = new ConcurrentDictionary<Type, PropertyMap>();

        public override bool CanConvert(Type typeToConvert) { return typeof(T).IsAssignableFrom(typeToConvert); }

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null) return null;
            using (var document = JsonDocument.ParseValue(ref reader))
            {
                var root = document.RootElement;
                Type type = typeToConvert;
                if (root.TryGetProperty("@odata.type", out var odataType) && odataType.ValueKind == JsonValueKind.String)
                    type = ResolveType(odataType.GetString(), typeToConvert) ?? typeToConvert;
                if (type.IsAbstract || type.IsInterface) return null;

                var instance = (T)Activator.CreateInstance(type, true);
                var map = s_maps.GetOrAdd(type, t => new PropertyMap(t));
                foreach (var property in root.EnumerateObject())
                {
                    if (map.ByName.TryGetValue(property.Name, out var info) && info.CanWrite)
                    {
                        info.SetValue(instance, property.Value.ValueKind == JsonValueKind.Null
                            ? null
                            : JsonSerializer.Deserialize(property.Value.GetRawText(), info.PropertyType, map.OptionsFor(info, options)));
                    }
                    else if (map.ExtensionData != null)
                    {
                        var data = (IDictionary<string, object>)map.ExtensionData.GetValue(instance);
                        if (data == null)
                        {
                            data = new Dictionary<string, object>();
                            map.ExtensionData.SetValue(instance, data);
                        }
                        data[property.Name] = property.Value.Clone();
                    }
                }
                return instance;
            }
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            var map = s_maps.GetOrAdd(value.GetType(), t => new PropertyMap(t));
            writer.WriteStartObject();
            foreach (var pair in map.ByName.Where(p => p.Value.CanRead))
            {
                object propertyValue = pair.Value.GetValue(value);
                if (propertyValue == null) continue;
                writer.WritePropertyName(pair.Key);
                JsonSerializer.Serialize(writer, propertyValue, pair.Value.PropertyType, map.OptionsFor(pair.Value, options));
            }
            var data = map.ExtensionData?.GetValue(value) as IDictionary<string, object>;
            if (data != null)
            {
                foreach (var entry in data.Where(e => !map.ByName.ContainsKey(e.Key)))
                {
                    writer.WritePropertyName(entry.Key);
                    JsonSerializer.Serialize(writer, entry.Value, entry.Value?.GetType() ?? typeof(object), options);
                }
            }
            writer.WriteEndObject();
        }

        private static Type ResolveType(string a_odataType, Type a_baseType)
        {
            string name = a_odataType.TrimStart('#');
            int dot = name.LastIndexOf('.');
            string ns = dot < 0 ? "" : name.Substring(0, dot);
            string typeName = name.Substring(dot + 1);
            if (typeName.Length == 0) return null;
            typeName = char.ToUpperInvariant(typeName[0]) + typeName.Substring(1);
            string clrNamespace = ns.Length == 0 || ns.Equals("microsoft.graph", StringComparison.OrdinalIgnoreCase)
                ? a_baseType.Namespace
                : string.Join(".", ns.Split('.').Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)));
            var type = a_baseType.Assembly.GetType(clrNamespace + "." + typeName, false, true);
            return type != null && a_baseType.IsAssignableFrom(type) ? type : null;
        }

        private sealed class PropertyMap
        {
            public readonly Dictionary<string, PropertyInfo> ByName = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            public readonly PropertyInfo ExtensionData;
            private readonly ConcurrentDictionary<PropertyInfo, JsonSerializerOptions> m_options = new ConcurrentDictionary<PropertyInfo, JsonSerializerOptions>();

            public PropertyMap(Type a_type)
            {
                foreach (var info in a_type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (info.GetIndexParameters().Length > 0 || info.IsDefined(typeof(JsonIgnoreAttribute), true)) continue;
                    if (info.IsDefined(typeof(JsonExtensionDataAttribute), true)) { ExtensionData = info; continue; }
                    string name = info.GetCustomAttribute<JsonPropertyNameAttribute>(true)?.Name
                                  ?? char.ToLowerInvariant(info.Name[0]) + info.Name.Substring(1);
                    if (!ByName.ContainsKey(name) || info.DeclaringType == a_type) ByName[name] = info;
                }
            }

            /// <summary>Options with the converter that a property names by its own [JsonConverter].</summary>
            public JsonSerializerOptions OptionsFor(PropertyInfo a_info, JsonSerializerOptions a_options)
            {
                var attribute = a_info.GetCustomAttribute<JsonConverterAttribute>(true);
                if (attribute?.ConverterType == null) return a_options;
                return m_options.GetOrAdd(a_info, i =>
                {
                    var copy = new JsonSerializerOptions(a_options);
                    copy.Converters.Add((JsonConverter)Activator.CreateInstance(attribute.ConverterType));
                    return copy;
                });
            }
        }
    }

    /// <summary>Named on the collection-page interfaces: reads the JSON array into the page class <typeparamref name="T"/>.</summary>
    public class InterfaceConverter<T> : JsonConverterFactory where T : class
    {
        public override bool CanConvert(Type typeToConvert) { return typeToConvert.IsAssignableFrom(typeof(T)); }

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        {
            return (JsonConverter)Activator.CreateInstance(typeof(ToInterface<>).MakeGenericType(typeof(T), typeToConvert));
        }

        private sealed class ToInterface<TInterface> : JsonConverter<TInterface>
        {
            public override TInterface Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return (TInterface)(object)JsonSerializer.Deserialize<T>(ref reader, options);
            }

            public override void Write(Utf8JsonWriter writer, TInterface value, JsonSerializerOptions options)
            {
                JsonSerializer.Serialize(writer, (T)(object)value, options);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public class InterfaceConverterAttribute : JsonConverterAttribute
    {
        public InterfaceConverterAttribute(Type converterType) : base(converterType) { }
    }

    /// <summary>"@odata.nextLink" / "@odata.deltaLink": the link as it stands.</summary>
    public class NextLinkConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String) return reader.GetString();
            using (var document = JsonDocument.ParseValue(ref reader)) return document.RootElement.GetRawText();
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) { writer.WriteStringValue(value); }
    }
}
