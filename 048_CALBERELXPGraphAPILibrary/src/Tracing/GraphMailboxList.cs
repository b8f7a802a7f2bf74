/*
 * Holds a versioned list of GraphMailbox entries that can be built up, copied, printed, and
 * written to or read back from XML text. Add accepts either a user GUID, from which a new
 * GraphMailbox is made, or a ready mailbox that passes IsUserValid. Both overloads create the list
 * on first use and report failure by returning false rather than throwing. ToXml wraps each
 * mailbox's own XML in Mailbox elements under a GraphMailboxList root. FromXml reverses this with
 * XPath: it reads Version, then hands each child of Mailboxes to GraphMailbox.FromXml through
 * loadMailboxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.XPath;
using System.IO;
using System.Security.Principal;

using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.XPGraphAPILibrary.Tracing
{
    [DataContract]
    public class GraphMailboxList : GraphHelperFunctions
    {
        #region Properties
        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public List<GraphMailbox> Mailboxes { get; set; }

        /// <summary>
        /// Treats a null list as empty, so callers can read Count before anything has been added
        /// without a null check.
        /// </summary>
        public int Count
        {
            get
            {
                if (Mailboxes == null)
                {
                    return 0;
                }
                return Mailboxes.Count;
            }
        }
        #endregion

        #region API Functions

        /// <summary>
        /// Rejects the empty GUID up front. Any exception from the GraphMailbox constructor is
        /// swallowed and turned into false without logging. The list is created before the try, so
        /// even a failed call can leave an empty list where there was null. Duplicates are not
        /// checked.
        /// </summary>
        public bool Add(ATGuid a_userGuid, bool a_isMeUser = false)
        {
            if (a_userGuid == ATGuid.EmptyGuid())
            {
                return false;
            }

            if (Mailboxes == null)
            {
                Mailboxes = new List<GraphMailbox>();
            }

            // just in case not valid
            try
            {
                GraphMailbox graphMailbox = new GraphMailbox(a_userGuid, a_isMeUser);
                Mailboxes.Add(graphMailbox);
                return true;
            }
            catch 
            { 
                // do nothing
            }
            return false;
        }

        /// <summary>
        /// Stores the caller's instance itself, not a copy, so later changes to a_mbox show up in
        /// the list.
        /// </summary>
        public bool Add(GraphMailbox a_mbox)
        {
            if (a_mbox == null)
            {
                return false;
            }

            if (!a_mbox.IsUserValid())
            {
                return false;
            }

            if (Mailboxes == null)
            {
                Mailboxes = new List<GraphMailbox>();
            }

            try
            {
                GraphMailbox graphMailbox = a_mbox;
                Mailboxes.Add(graphMailbox);
                return true;
            }
            catch (Exception e)
            {
                // Failures here are logged as warnings, whereas the GUID overload drops them
                // silently.
                Log.GraphAPI.WARNING(e);
            }
            return false;
        }

        /// <summary>
        /// Makes a deep copy: Version is copied and each non-null mailbox is cloned through
        /// GraphMailbox.Clone. Null entries and entries whose Clone throws are left out, so the
        /// copy can be shorter than the source. A null source list becomes an empty list, not null,
        /// in the copy.
        /// </summary>
        public GraphMailboxList Clone()
        {
            GraphMailboxList cloned = new GraphMailboxList();
            cloned.Version = this.Version;

            if (this.Mailboxes == null)
            {
                cloned.Mailboxes = new List<GraphMailbox>();
                return cloned;
            }

            List<GraphMailbox> mailboxes = new List<GraphMailbox>();
            this.Mailboxes.ForEach(mailbox =>
            {
                try
                {
                    if (mailbox != null)
                    {
                        mailboxes.Add(mailbox.Clone());
                    }
                }
                catch
                {
                }
            });

            cloned.Mailboxes = mailboxes;

            return cloned;
        }

        #endregion

        #region External String funcs
        /// <summary>
        /// A null list is printed as Count=0, the same as an empty one. Each entry goes on its own
        /// line indented by three spaces, and a null entry yields a blank indented line.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Version: ");
            sb.Append(Version);
            sb.AppendLine();

            if (Mailboxes == null)
            {
                sb.AppendLine("Mailboxes: (Count=0)");
                return sb.ToString();
            }

            sb.AppendLine("Mailboxes: (Count=" + Mailboxes.Count + ")");

            foreach (GraphMailbox graphMailbox in Mailboxes)
            {
                sb.Append("   ");
                sb.Append(graphMailbox);
                sb.AppendLine();
            }

            return sb.ToString();
        }
        #endregion

        #region Xml
        /// <summary>
        /// A null list still produces an empty Mailboxes element, and null entries are skipped.
        /// Each mailbox's XML is appended verbatim between the Mailbox tags, without any escaping.
        /// </summary>
        public String ToXml()
        {
            StringBuilder xml = new StringBuilder();

            addStartNode(xml, "GraphMailboxList"); // GraphMailboxList
            addNode(xml, "Version", Version);
            addStartNode(xml, "Mailboxes"); // Mailboxes

            foreach (GraphMailbox graphMailbox in Mailboxes ?? new List<GraphMailbox>())
            {
                if (graphMailbox == null) continue;

                addStartNode(xml, "Mailbox"); // Mailbox

                addXml(xml, graphMailbox.ToXml());

                addEndNode(xml, "Mailbox"); // Mailbox
            }

            addEndNode(xml, "Mailboxes"); // Mailboxes
            addEndNode(xml, "GraphMailboxList"); // GraphMailboxList

            return xml.ToString();
        }

        /// <summary>
        /// Returns null for null input and for any exception during parsing. On success, Mailboxes
        /// is never null, because loadMailboxes always returns a list.
        /// </summary>
        public static GraphMailboxList FromXml(string a_xml)
        {
            if (a_xml == null) return null;

            GraphMailboxList graphMailboxList = new GraphMailboxList();

            try
            {
                StringReader stringReader = new StringReader(a_xml);
                XPathDocument doc = new XPathDocument(stringReader);
                XPathNavigator navigator = doc.CreateNavigator();
                int Version;
                // selectSingleNode searches the whole document for //GraphMailboxList/Version,
                // which matches the element ToXml writes under the root.
                getValue(selectSingleNode(navigator, "Version"), out Version);
                graphMailboxList.Version = Version;

                graphMailboxList.Mailboxes = loadMailboxes(navigator);
            }
            catch (Exception)
            {
                graphMailboxList = null;
            }

            return graphMailboxList;
        }
        #endregion

        #region XML privates

        /// <summary>
        /// Each child of Mailboxes is a Mailbox wrapper, and its inner XML is what ToXml appended,
        /// so that is what goes to GraphMailbox.FromXml. Children with empty inner XML, or that
        /// FromXml rejects, are skipped. If Mailboxes is absent, selectSingleNode returns null and
        /// the call on it throws, which the catch turns into an empty list. Any other exception
        /// also stops the loop, keeping the mailboxes read so far.
        /// </summary>
        private static List<GraphMailbox> loadMailboxes(XPathNavigator a_navigator)
        {
            string xml;
            List<GraphMailbox> mailboxes = new List<GraphMailbox>();

            try
            {
                XPathNodeIterator childs = selectSingleNode(a_navigator, "Mailboxes").SelectChildren(XPathNodeType.All);

                if (childs != null)
                {
                    foreach (Object item in childs)
                    {
                        XPathNavigator xNode = item as XPathNavigator;
                        if (xNode != null)
                        {
                            xml = getInnerXml(xNode);
                            if (!string.IsNullOrEmpty(xml))
                            {
                                GraphMailbox graphMailbox = GraphMailbox.FromXml(xml);
                                if (graphMailbox != null)
                                {
                                    mailboxes.Add(graphMailbox);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return mailboxes;
        }

        private static void addXml(StringBuilder sb, String a_xml)
        {
            sb.Append(a_xml);
        }

        /// <summary>
        /// Builds //GraphMailboxList/name, so lookups only find direct children of a
        /// GraphMailboxList element. An empty name or an XPath error yields null.
        /// </summary>
        private static XPathNavigator selectSingleNode(XPathNavigator a_parent, String a_nodeName)
        {
            if (String.IsNullOrEmpty(a_nodeName))
            {
                return null;
            }

            XPathNavigator result;
            try
            {
                string searchFor = string.Format("//GraphMailboxList/{0}", a_nodeName);
                result = a_parent.SelectSingleNode(searchFor);
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Reports empty inner XML as null, which lets loadMailboxes skip wrapper elements with no
        /// content.
        /// </summary>
        private static string getInnerXml(XPathNavigator xNode)
        {
            if (xNode == null) return null;

            try
            {
                string strXml = xNode.InnerXml;
                if (!string.IsNullOrEmpty(strXml))
                {
                    return strXml;
                }
            }
            catch
            {
            }

            return null;
        }
        #endregion
    }
}
