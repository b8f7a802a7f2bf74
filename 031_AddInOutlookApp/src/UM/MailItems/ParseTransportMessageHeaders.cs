using System;
using System.Collections.Generic;

namespace AddInOutlookApp.UM.MailItems
{
    /// <summary>
    /// Reads the requested "X-" lines of a transport message header block (PR_TRANSPORT_MESSAGE_HEADERS).
    /// Each header name is "X-" followed by the enum name, compared without case; only found headers are returned,
    /// in the order of the requested list.
    /// </summary>
    internal class ParseTransportMessageHeaders
    {
        public enum Headers
        {
            c4bconferenceguid,
            c4bconferenceownerguid,
            c4bconferencetextlanguage,
            c4boriginalentryid,
            c4bisconference,
            CALBERELMessageClass,
            CALBERELCallerNumber,
            CALBERELCallerName,
            CALBERELStationID,
            CALBERELPhoneSettings,
            CALBERELDate,
            CALBERELTime,
            CALBERELDocPages,
            CALBERELPeriod
        }

        public Dictionary<Headers, string> In_Execute(string a_transportMessageHeaders, List<Headers> a_headers)
        {
            var values = new Dictionary<Headers, string>();
            var lines = (a_transportMessageHeaders ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            foreach (Headers header in a_headers)
            {
                string prefix = "X-" + header + ":";
                foreach (string line in lines)
                {
                    if (!line.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        continue;
                    values[header] = line.Substring(prefix.Length).Trim();
                    break;
                }
            }
            return values;
        }
    }
}
