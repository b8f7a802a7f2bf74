using Newtonsoft.Json.Linq;

namespace CALBEREL.Dashboard.Actions.Outlook
{
    /// <summary>
    /// Reads the top-level values of the JSON action string, e.g. {"subject":"..","body":".."}.
    /// </summary>
    internal class JsonParser
    {
        private readonly JObject m_json;

        public JsonParser(string a_json)
        {
            m_json = JObject.Parse(a_json);
        }

        /// <summary>
        /// Null for a key that is not there.
        /// </summary>
        public string GetValue(string a_key)
        {
            return (string)m_json[a_key];
        }
    }
}
