using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CALBEREL.Dashboard.Actions.Outlook
{
    /// <summary>
    /// The JSON data passed with an action, flattened to path and value. A path loses its quotes
    /// and brackets, so {"XP.Data":{"Subject":"x"}} and {"XP.Data.Subject":"x"} both give the key
    /// "XP.Data.Subject".
    /// </summary>
    internal class ActionData
    {
        public Dictionary<string, string> Dict { get; } = new Dictionary<string, string>();

        public ActionData(string a_data)
        {
            if (string.IsNullOrEmpty(a_data))
                return;

            var root = JToken.Parse(a_data) as JContainer;
            if (root == null)
                return;

            foreach (JValue value in root.Descendants().OfType<JValue>())
            {
                Dict[value.Path.Replace("'", "").Replace("[", "").Replace("]", "")] = value.ToString();
            }
        }
    }
}
