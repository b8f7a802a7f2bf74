/*
 * Holds one calendar user's sign-in settings and converts them to and from a small XML form with
 * root cud and child elements ug, aid, tid, em and ra. ToXml writes each value through AddNode,
 * which escapes it. FromXml finds each element with an XPath lookup and reads it with a typed
 * GetValue, which turns a missing, empty or unparsable value into a default instead of failing.
 * PermissionsScope is not in that XML, so an object from FromXml always carries the constructor's
 * default scope list.
 */
using CALBEREL.Atlas;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace CALBEREL.XPhone.ClientSync.Calendar
{
    [Serializable]
    [DataContract]
    public class ClientSyncCalendarUserData
    {
        #region DataMembers

        [DataMember]
        public ATGuid UserGuid
        {
            get;
            set;
        }

        [DataMember]
        public ATGuid AppId
        {
            get;
            set;
        }

        [DataMember]
        public String TenantId
        {
            get;
            set;
        }

        [DataMember]
        public string Email
        {
            get;
            set;
        }

        [DataMember]
        public bool RememberAccount
        {
            get;
            set;
        }

        /// <summary>
        /// The setter is private, so only the constructor or DataContract deserialization sets
        /// this; DataContractSerializer does not run the constructor, so a deserialized object gets
        /// the stored scope list, not the default.
        /// </summary>
        [DataMember]
        public string[] PermissionsScope
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the scope list is set; every other property keeps its type default until assigned.
        /// </summary>
        public ClientSyncCalendarUserData()
        {
            PermissionsScope = new[] { "user.read", "User.ReadBasic.All", "Calendars.ReadWrite", "MailboxSettings.ReadWrite", "Mail.ReadWrite" };
        }



        #endregion

        #region Methods

        public override String ToString()
        {
            StringBuilder t_strb = new StringBuilder();
            t_strb.Append("UserGuid: ");
            t_strb.Append((UserGuid).ToString());
            t_strb.AppendLine();

            t_strb.Append("AppId: ");
            t_strb.Append(AppId);
            t_strb.AppendLine();

            t_strb.Append("TenantId: ");
            t_strb.Append(TenantId);
            t_strb.AppendLine();

            t_strb.Append("Email: ");
            t_strb.Append(Email);
            t_strb.AppendLine();

            t_strb.Append("RememberAccount: ");
            t_strb.Append(RememberAccount);
            t_strb.AppendLine();

            t_strb.Append("PermissionsScope: ");
            t_strb.Append(PermissionsScope);
            t_strb.AppendLine();

            return t_strb.ToString();
        }

        /// <summary>
        /// Builds a single line for logs, e.g. "UserGuid: g (Email: x RememberAccount: True)"; the
        /// bool prints as True/False, unlike ToXml's lowercase form.
        /// </summary>
        public String ToShortString()
        {
            var sb = new StringBuilder();

            sb.Append("UserGuid: ");
            sb.Append(UserGuid);
            sb.Append(" (");
            sb.Append("Email: ");
            sb.Append(Email);
            sb.Append(" RememberAccount: ");
            sb.Append(RememberAccount);
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// Returns null for null input or for any exception while parsing, such as malformed XML. A
        /// well-formed document that lacks some element still succeeds, with that property left at
        /// the GetValue default.
        /// </summary>
        public static ClientSyncCalendarUserData FromXml(string a_xml)
        {
            if (a_xml == null)
            {
                return null;
            }
            var t_userData = new ClientSyncCalendarUserData();

            try
            {
                {
                    // With DtdProcessing.Prohibit the reader throws on a DOCTYPE, and the catch
                    // below turns that into a null result; the null XmlResolver means no external
                    // resources are loaded.
                    XmlReaderSettings t_settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    XPathDocument document = new XPathDocument(XmlReader.Create(new StringReader(a_xml), t_settings));
                    XPathNavigator rootNavigator = document.CreateNavigator();
                    String sValue;
                    Boolean bValue;
                    ATGuid guidValue;


                    // These element names must match the ones ToXml writes. A missing element
                    // gives a null navigator, which GetValue turns into the default.
                    ClientSyncCalendarUserData.GetValue(ClientSyncCalendarUserData.SelectSingleNode(rootNavigator, "ug"), out guidValue);
                    t_userData.UserGuid = guidValue;

                    ClientSyncCalendarUserData.GetValue(ClientSyncCalendarUserData.SelectSingleNode(rootNavigator, "aid"), out guidValue);
                    t_userData.AppId = guidValue;

                    // An empty element such as <tid></tid> yields "" here, not null, because
                    // GetValue assigns the node text before it checks it. ToXml writes a null
                    // TenantId as an empty element, so a null value comes back as "".
                    ClientSyncCalendarUserData.GetValue(ClientSyncCalendarUserData.SelectSingleNode(rootNavigator, "tid"), out sValue);
                    t_userData.TenantId = sValue;

                    ClientSyncCalendarUserData.GetValue(ClientSyncCalendarUserData.SelectSingleNode(rootNavigator, "em"), out sValue);
                    t_userData.Email = sValue;

                    // Only "true" or "yes", in any case, give true; "1", "false" or a missing
                    // element all give false.
                    ClientSyncCalendarUserData.GetValue(ClientSyncCalendarUserData.SelectSingleNode(rootNavigator, "ra"), out bValue);
                    t_userData.RememberAccount = bValue;


                    return t_userData;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }


        /// <summary>
        /// Values are XML-escaped, so a TenantId or Email that contains markup characters reads
        /// back unchanged through FromXml.
        /// </summary>
        public String ToXml()
        {
            StringBuilder strb = new StringBuilder();

            ClientSyncCalendarUserData.AddStartNode(strb, "cud");

            ClientSyncCalendarUserData.AddNode(strb, "ug", (UserGuid).ToString());
            ClientSyncCalendarUserData.AddNode(strb, "aid", (AppId).ToString());
            ClientSyncCalendarUserData.AddNode(strb, "tid", (TenantId));
            ClientSyncCalendarUserData.AddNode(strb, "em", (Email));
            ClientSyncCalendarUserData.AddNode(strb, "ra", (RememberAccount));

            ClientSyncCalendarUserData.AddEndNode(strb, "cud");

            return strb.ToString();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The path starts with //, so the search runs from the document root wherever the passed
        /// navigator is positioned. A null or empty name, or any XPath error, returns null instead
        /// of throwing.
        /// </summary>
        protected static XPathNavigator SelectSingleNode(XPathNavigator a_parent, string a_nodeName)
        {
            if (String.IsNullOrEmpty(a_nodeName))
            {
                return null;
            }

            XPathNavigator t_xPathNavigator;
            try
            {
                string t_strXPath = String.Format("//cud/{0}", a_nodeName);
                t_xPathNavigator = a_parent.SelectSingleNode(t_strXPath);
            }
            catch
            {
                t_xPathNavigator = null;
            }
            return t_xPathNavigator;
        }

        /// <summary>
        /// Returns true only when the node exists and its text is non-empty. For a null node sValue
        /// stays null; for an empty node it becomes "" with a false result, which the typed
        /// overloads treat as "use the default".
        /// </summary>
        protected static Boolean GetValue(XPathNavigator xNode, out String sValue)
        {
            sValue = null;

            if (xNode == null)
            {
                return false;
            }

            bool retVal = false;
            try
            {
                sValue = xNode.Value;

                if (!String.IsNullOrEmpty(sValue))
                {
                    retVal = true;
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        protected static Boolean GetValue(XPathNavigator xNode, out ATGuid guidValue)
        {
            guidValue = new ATGuid();

            String sValue = null;
            if (!GetValue(xNode, out sValue))
            {
                return false;
            }

            return Convert(sValue, out guidValue);
        }

        protected static Boolean GetValue(XPathNavigator xNode, out Boolean bValue)
        {
            bValue = false;

            String sValue = null;
            if (!GetValue(xNode, out sValue))
            {
                return false;
            }

            return Convert(sValue, out bValue);
        }

        /// <summary>
        /// Any exception from the ATGuid string constructor is swallowed and reported as false with
        /// guidValue left as new ATGuid().
        /// </summary>
        protected static Boolean Convert(String sValue, out ATGuid guidValue)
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
        /// A case-insensitive match on "true" or "yes" sets bValue to true. Any other non-empty
        /// text still returns true with bValue false, e.g. "No" gives (false, true). Only null or
        /// empty text returns false.
        /// </summary>
        protected static Boolean Convert(String sValue, out Boolean bValue)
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
                return true;
            }

            return true;
        }

        /// <summary>
        /// The name is not escaped, so it must already be a valid XML name.
        /// </summary>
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
            // SecurityElement.Escape turns <, >, &, " and ' into entities, e.g. "a&b" becomes
            // "a&amp;b"; a null value is written as an empty element.
            string t_strValue = System.Security.SecurityElement.Escape(a_value ?? "");
            sb.AppendLine("<" + a_name + ">" + t_strValue + "</" + a_name + ">");
        }

        /// <summary>
        /// Writes lowercase "true"/"false", which Convert reads back with its case-insensitive
        /// compare.
        /// </summary>
        protected static void AddNode(StringBuilder sb, string a_name, bool a_value)
        {
            string t_strValue = (a_value == true) ? "true" : "false";
            ClientSyncCalendarUserData.AddNode(sb, a_name, t_strValue);
        }
        #endregion
    }
}
