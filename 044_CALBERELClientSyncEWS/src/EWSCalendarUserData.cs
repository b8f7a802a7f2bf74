/*
 * Holds one calendar user's identity and sign-in settings and converts it to and from a flat XML
 * form: a cud root with one child per property under short tag names. ToXml builds the text by
 * concatenation through the AddNode overloads, which escape each value. FromXml parses the text
 * with XPath, finds each child through SelectSingleNode and turns its text into a typed value
 * through the GetValue and Convert overloads. A property whose element is missing or unparsable
 * keeps its default instead of failing the whole read.
 */
using CALBEREL.Atlas;
using System;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.XPath;

namespace CALBEREL.ClientSync.EWS
{
    /// <summary>
    /// Marked for both binary serialization and DataContractSerializer; only the DataMember
    /// properties take part in the latter, which EWSClientSyncExtensions uses.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EWSCalendarUserData
    {
        [DataMember]
        public ATGuid UserGuid { get; set; }

        [DataMember]
        public ATGuid AppId { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public int AuthType { get; set; }

        /// <summary>
        /// Multi-line form with one labelled line per property, each ended by AppendLine.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbInfo = new StringBuilder();

            sbInfo.Append("UserGuid: ");
            sbInfo.Append(UserGuid.ToString());
            sbInfo.AppendLine();

            sbInfo.Append("AppId: ");
            sbInfo.Append(AppId);
            sbInfo.AppendLine();

            sbInfo.Append("TenantId: ");
            sbInfo.Append(TenantId);
            sbInfo.AppendLine();

            sbInfo.Append("Email: ");
            sbInfo.Append(Email);
            sbInfo.AppendLine();

            sbInfo.Append("UserName: ");
            sbInfo.Append(UserName);
            sbInfo.AppendLine();

            sbInfo.Append("AuthType: ");
            sbInfo.Append(AuthType);
            sbInfo.AppendLine();

            return sbInfo.ToString();
        }

        /// <summary>
        /// Single-line form limited to UserGuid, Email and UserName.
        /// </summary>
        public string ToShortString()
        {
            StringBuilder sbInfo = new StringBuilder();

            sbInfo.Append("UserGuid: ");
            sbInfo.Append(UserGuid);
            sbInfo.Append(" (Email: ");
            sbInfo.Append(Email);
            sbInfo.Append(" UserName: ");
            sbInfo.Append(UserName);
            sbInfo.Append(")");

            return sbInfo.ToString();
        }

        /// <summary>
        /// Returns null for null input or for text that can't be parsed as XML. A well-formed
        /// document lacking elements still yields an object:
        /// &lt;cud&gt;&lt;em&gt;a@b&lt;/em&gt;&lt;/cud&gt; gives Email "a@b", AuthType 0 and the
        /// other strings null.
        /// </summary>
        public static EWSCalendarUserData FromXml(string a_xml)
        {
            if (a_xml == null)
            {
                return null;
            }

            EWSCalendarUserData ret = new EWSCalendarUserData();
            try
            {
                XPathDocument xDoc = new XPathDocument(new System.IO.StringReader(a_xml));
                XPathNavigator xNav = xDoc.CreateNavigator();

                ATGuid aGuid;

                // The boolean results of GetValue are ignored, so the default that a failed read
                // leaves in its out value is what gets stored.
                GetValue(SelectSingleNode(xNav, "ug"), out aGuid);
                ret.UserGuid = aGuid;
                GetValue(SelectSingleNode(xNav, "aid"), out aGuid);
                ret.AppId = aGuid;

                string s;
                GetValue(SelectSingleNode(xNav, "tid"), out s);
                ret.TenantId = s;

                GetValue(SelectSingleNode(xNav, "em"), out s);
                ret.Email = s;

                GetValue(SelectSingleNode(xNav, "un"), out s);
                ret.UserName = s;

                int n;
                GetValue(SelectSingleNode(xNav, "at"), out n);
                ret.AuthType = n;

                return ret;
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Values are XML-escaped, so an Email or UserName containing '&lt;' or '&amp;' reads back
        /// unchanged through FromXml.
        /// </summary>
        public string ToXml()
        {
            StringBuilder sbXml = new StringBuilder();

            AddStartNode(sbXml, "cud");

            AddNode(sbXml, "ug", UserGuid.ToString());
            AddNode(sbXml, "aid", AppId.ToString());
            AddNode(sbXml, "tid", TenantId);
            AddNode(sbXml, "em", Email);
            AddNode(sbXml, "un", UserName);
            AddNode(sbXml, "at", AuthType);

            AddEndNode(sbXml, "cud");

            return sbXml.ToString();
        }

        /// <summary>
        /// Searches for the named child under any cud element in the document, which matches the
        /// layout ToXml writes; an empty name or an XPath error gives null.
        /// </summary>
        protected static XPathNavigator SelectSingleNode(XPathNavigator a_parent, string a_nodeName)
        {
            if (String.IsNullOrEmpty(a_nodeName))
            {
                return null;
            }

            XPathNavigator nav;

            try
            {
                string xPath = string.Format("//cud/{0}", a_nodeName);
                nav = a_parent.SelectSingleNode(xPath);
            }
            catch
            {
                nav = null;
            }

            return nav;
        }

        /// <summary>
        /// Returns false for a null node or empty text, but the text is still passed out: an empty
        /// &lt;tid/&gt; stores "" in FromXml, while a missing one stores null.
        /// </summary>
        protected static bool GetValue(XPathNavigator xNode, out string sValue)
        {
            sValue = null;
            if (xNode == null)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                sValue = xNode.Value;
                if (!String.IsNullOrEmpty(sValue))
                {
                    bRet = true;
                }
            }
            catch (System.Exception)
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// The typed overloads share one pattern: read the text through the string overload, then
        /// parse it with Convert; missing or empty text leaves the default new ATGuid(), 0 or
        /// false.
        /// </summary>
        protected static bool GetValue(XPathNavigator xNode, out ATGuid guidValue)
        {
            guidValue = new ATGuid();
            string s = null;
            if (!GetValue(xNode, out s))
            {
                return false;
            }

            return Convert(s, out guidValue);
        }

        protected static bool GetValue(XPathNavigator xNode, out int nValue)
        {
            nValue = 0;
            string s = null;
            if (!GetValue(xNode, out s))
            {
                return false;
            }

            return Convert(s, out nValue);
        }

        protected static bool GetValue(XPathNavigator xNode, out bool bValue)
        {
            bValue = false;
            string s = null;
            if (!GetValue(xNode, out s))
            {
                return false;
            }

            return Convert(s, out bValue);
        }

        /// <summary>
        /// Any exception from the ATGuid string constructor counts as a failed parse and leaves the
        /// default ATGuid.
        /// </summary>
        protected static bool Convert(string sValue, out ATGuid guidValue)
        {
            guidValue = new ATGuid();
            if (String.IsNullOrEmpty(sValue))
            {
                return false;
            }

            try
            {
                guidValue = new ATGuid(sValue);
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Follows the same rules as EWSClientConfig.convert: any non-empty text succeeds, and only
        /// "true" or "yes", ignoring case, give true.
        /// </summary>
        protected static bool Convert(string sValue, out bool bValue)
        {
            bValue = false;
            if (String.IsNullOrEmpty(sValue))
            {
                return false;
            }

            if (String.Compare(sValue, "true", true) == 0)
            {
                bValue = true;
                return true;
            }

            if (String.Compare(sValue, "yes", true) == 0)
            {
                bValue = true;
            }

            return true;
        }

        /// <summary>
        /// Parses decimal by default, and hexadecimal only with a lower-case 0x prefix followed by
        /// at least one character: "0x1F" gives 31 and "42" gives 42. "0X1F" and a bare "0x" go to
        /// base 10 and fail, leaving 0 and false.
        /// </summary>
        protected static bool Convert(string sValue, out int nValue)
        {
            bool bRet = false;
            nValue = 0;
            if (String.IsNullOrEmpty(sValue))
            {
                return false;
            }

            int fromBase = 10;
            if ((sValue.Length > 2) && (sValue.StartsWith("0x")))
            {
                fromBase = 16;
            }

            try
            {
                // In base 16, Convert.ToInt32 reads the digits as a 32-bit two's-complement
                // pattern, so "0xFFFFFFFF" gives -1; in base 10 an out-of-range number throws and
                // is reported as false.
                nValue = System.Convert.ToInt32(sValue, fromBase);
                bRet = true;
            }
            catch
            {
                nValue = 0;
                bRet = false;
            }

            return bRet;
        }

        protected static void AddStartNode(StringBuilder sb, string a_name)
        {
            sb.AppendLine("<" + a_name + ">");
        }

        protected static void AddEndNode(StringBuilder sb, string a_name)
        {
            sb.AppendLine("</" + a_name + ">");
        }

        protected static void AddNode(StringBuilder sb, string a_name, string a_value)
        {
            // Null becomes an empty element, and SecurityElement.Escape replaces <, >, &, quotes
            // and apostrophes with entities, so a value can't break the surrounding markup.
            string value = System.Security.SecurityElement.Escape(a_value ?? "");
            sb.AppendLine("<" + a_name + ">" + value + "</" + a_name + ">");
        }

        protected static void AddNode(StringBuilder sb, string a_name, bool a_value)
        {
            // Writes lower-case true or false, both of which Convert(string, out bool) reads back.
            string value = (a_value == true) ? "true" : "false";
            AddNode(sb, a_name, value);
        }

        protected static void AddNode(StringBuilder sb, string a_name, int a_value)
        {
            // Writes the number in decimal, which Convert reads back through its base-10 path.
            int val32 = a_value;
            string value = string.Format("{0}", val32);
            AddNode(sb, a_name, value);
        }
    }
}
