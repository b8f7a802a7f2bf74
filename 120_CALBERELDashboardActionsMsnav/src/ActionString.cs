/*
 * Turns an MSNAV action string into typed fields. Parse splits the string on '|' and looks up each
 * KEY= part with GetValue. It returns a failed ATOperationResult unless SERVER, INSTANCE, COMPANY
 * and ID have values and PAGE and TABLE parse as integers. A parsed string tells whether a
 * WEBSERVICE URL was given and builds the argument for the bookmark service call.
 */
namespace CALBEREL.Dashboard.Actions.Msnav
{
    using System;
    using System.Linq;
    using CALBEREL.Atlas;

    /// <summary>
    /// The MSNAV action string: '|'-separated KEY=value parts, e.g.
    /// "SERVER=nav01:7046|INSTANCE=DynamicsNAV|COMPANY=CRONUS|PAGE=5050|TABLE=5050|ID=CT000001".
    /// With WEBSERVICE=&lt;url of the GetBookmarkSvc codeunit&gt; the bookmark is asked from NAV
    /// instead of being calculated.
    /// </summary>
    internal class ActionString
    {
        public string Server { get; private set; }
        public string Instance { get; private set; }
        public string Company { get; private set; }
        public int PageNo { get; private set; }
        public int TableNo { get; private set; }
        public string ContactId { get; private set; }
        public string WebServiceUrl { get; private set; }

        public bool UseWebserviceToGetBookmark
        {
            // This is true only when a WEBSERVICE part has a non-empty value, so "WEBSERVICE="
            // alone counts as no web service.
            get { return !string.IsNullOrEmpty(WebServiceUrl); }
        }

        /// <summary>
        /// "&lt;table no&gt;|&lt;contact id&gt;"; the service answers "&lt;...&gt;|&lt;bookmark&gt;".
        /// </summary>
        public string GetArgumentToInvokeGetBookmarcSvc()
        {
            // TableNo 5050 with ContactId "CT000001" gives "5050|CT000001".
            return TableNo + "|" + ContactId;
        }

        public static ATOperationResult<ActionString> Parse(string actionString)
        {
            if (string.IsNullOrEmpty(actionString))
            {
                return ATOperationResult<ActionString>.CreateFailed("Argument 'actionString' is null or empty");
            }

            // A value cannot contain '|', since the split would cut it into a further part.
            string[] splitted = actionString.Split('|');
            var result = new ActionString
            {
                Server = GetValue(splitted, "SERVER"),
                Instance = GetValue(splitted, "INSTANCE"),
                Company = GetValue(splitted, "COMPANY"),
                ContactId = GetValue(splitted, "ID"),
                WebServiceUrl = GetValue(splitted, "WEBSERVICE")
            };

            int pageNo;
            int tableNo;
            // WEBSERVICE is the only optional key. A missing PAGE or TABLE gives null, and
            // int.TryParse fails on it just as it does on "abc".
            if (string.IsNullOrEmpty(result.Server) || string.IsNullOrEmpty(result.Instance) || string.IsNullOrEmpty(result.Company)
                || string.IsNullOrEmpty(result.ContactId) || !int.TryParse(GetValue(splitted, "PAGE"), out pageNo)
                || !int.TryParse(GetValue(splitted, "TABLE"), out tableNo))
            {
                return ATOperationResult<ActionString>.CreateFailed(string.Format("SERVER, INSTANCE, COMPANY, ID and numeric PAGE and TABLE are required. ActionString: '{0}'", actionString));
            }

            // The parsed numbers are assigned only here, because both TryParse calls have run once
            // the check has passed.
            result.PageNo = pageNo;
            result.TableNo = tableNo;
            return ATOperationResult<ActionString>.CreateSucceeded(result);
        }

        private static string GetValue(string[] splitted, string attribute)
        {
            string prefix = attribute + "=";
            // Keys match case-insensitively and the first matching part wins, so
            // "server=a|SERVER=b" yields "a". Everything after the first "=" is the value, so
            // "ID=a=b" yields "a=b", and the value is not trimmed.
            string part = splitted.FirstOrDefault(s => s.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            return part == null ? null : part.Substring(prefix.Length);
        }
    }
}
