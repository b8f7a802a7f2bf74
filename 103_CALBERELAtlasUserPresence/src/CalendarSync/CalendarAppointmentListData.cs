/*
 * Holds one user's calendar appointment list as received from a calendar sync source, together
 * with the sync window settings, and converts it to and from a hand-built XML string. ToXml writes
 * each scalar through the addNode overloads and each appointment through
 * CalendarSourceAppointment.ToXml. FromXml parses with XPathDocument, finds each element through
 * selectSingleNode, parses its text through the getValue and convert helpers, and rebuilds both
 * appointment lists through loadAppointments and loadComplexAppointments. The writer and the
 * reader must agree on element names and on how appointments are wrapped. Clone copies the scalars
 * and clones each appointment; ToString and ToDisplayString print the complex list when it is
 * non-null and the plain list otherwise.
 */
namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml.XPath;

    /// <summary>
    /// Also a data contract type: through IExtensibleDataObject, ExtensionData keeps members this
    /// type does not know, so they survive a data contract round trip.
    /// </summary>
    [DataContract]
    public class CalendarAppointmentListData : IExtensibleDataObject
    {
        public CalendarAppointmentListData()
            : base()
        {
            // These defaults hold only for objects built directly. FromXml assigns every parsed
            // value, so a missing SyncDays element gives 0 rather than 30, and a missing
            // SyncStartTime gives DateTime's default rather than the current time.
            SyncDays = 30;
            SyncStartTime = DateTime.UtcNow;
            HasAttachment = false;
        }

        #region Properties

        [DataMember]
        public CalendarSyncSource SyncSource { get; set; }

        [DataMember]
        public CalendarSyncMethod SyncMethod { get; set; }

        [DataMember]
        public string SourceOrigin { get; set; }

        [DataMember]
        public ATGuid UserGuid { get; set; }

        [DataMember]
        public string UserMailbox { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public int SyncDays { get; set; }

        [DataMember]
        public DateTime SyncStartTime { get; set; }

        [DataMember]
        public List<CalendarSourceAppointment> Appointments { get; set; }

        [DataMember]
        public bool HasAttachment { get; set; }

        [DataMember]
        public List<CalendarSourceAppointment> ComplexAppointments { get; set; }


        #endregion Properties

        public string CreateId()
        {
            // Joins the origin and the GUID text with no separator. A null SourceOrigin formats as
            // an empty string, so the id is then just the GUID text.
            return string.Format("{0}{1}", this.SourceOrigin, this.UserGuid);
        }


        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Creates a deep clone of the object. All sub-objects and all native data will be cloned too.
        /// </summary>
        /// <returns>Clone of the object</returns>
        public CalendarAppointmentListData Clone()
        {
            CalendarAppointmentListData clone = new CalendarAppointmentListData();
            {
                clone.SyncSource = this.SyncSource;
                clone.SyncMethod = this.SyncMethod;
                clone.SourceOrigin = this.SourceOrigin;

                clone.UserGuid = this.UserGuid;
                clone.UserMailbox = this.UserMailbox;

                clone.Version = this.Version;
                clone.SyncDays = this.SyncDays;
                clone.SyncStartTime = this.SyncStartTime;
                clone.HasAttachment = this.HasAttachment;

                // The extension data object is shared by reference, not cloned, unlike the
                // appointment lists below.
                clone.ExtensionData = this.ExtensionData;
            }

            // createClone never returns null, so a clone always has both lists, and a list is
            // empty where the source list was null. Null entries are left out.
            clone.Appointments = createClone(this.Appointments);
            clone.ComplexAppointments = createClone(this.ComplexAppointments);

            return clone;
        }

        /// <summary>
        /// Formatted output string. For debugging and tracing purposes.
        /// </summary>
        /// <returns>Default display string of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UserGuid: ");
            sb.Append(this.UserGuid);
            sb.Append("UserMailbox: ");
            sb.Append(this.UserMailbox == null ? "no mailbox": this.UserMailbox);
            sb.AppendLine();

            sb.AppendLine(string.Format("SourceOrigin: {0}", this.SourceOrigin == null ? "null" : this.SourceOrigin));
            sb.AppendLine(string.Format("SyncSource: {0}", this.SyncSource.ToString()));
            sb.AppendLine(string.Format("SyncMethod: {0}", this.SyncMethod.ToString()));
            sb.AppendLine(string.Format("SyncDays: {0}", this.SyncDays.ToString()));
            sb.AppendLine(string.Format("SyncStartTime: (Utc){0}", this.SyncStartTime.ToString()));
            sb.AppendLine(string.Format("HasAttachment: {0}", this.HasAttachment.ToString()));
            sb.AppendLine();


            // The complex list wins whenever it is non-null, even if it is empty. FromXml always
            // sets both lists, so after parsing the complex list is the one printed.
            List<CalendarSourceAppointment> appointments = this.ComplexAppointments;
            if (appointments == null)
            {
                appointments = this.Appointments;
            }

            if (appointments != null)
            {
                sb.AppendLine(string.Format("Appointments: (Count={0})", appointments.Count));
                foreach (CalendarSourceAppointment app in appointments)
                {
                    sb.Append("   ");
                    sb.Append(app);
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        #region Serialization

        /// <summary>
        /// String values are XML-escaped, so a mailbox or origin that contains markup characters
        /// is read back by FromXml as written. Dates are written as tick counts
        /// and enums as their integer values.
        /// </summary>
        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();

            // Elements are written one per line with no XML declaration. Each name here must match
            // the one FromXml passes to selectSingleNode under the CalendarAppointmentListData
            // root.
            addStartNode(sb, "CalendarAppointmentListData");
            {
                // add the root elements
                addNode(sb, "UserGuid", this.UserGuid);
                addNode(sb, "UserMailbox", this.UserMailbox);

                addNode(sb, "SourceOrigin", this.SourceOrigin);
                addNode(sb, "SyncSource", (int)this.SyncSource);
                addNode(sb, "SyncMethod", (int)this.SyncMethod);

                addNode(sb, "Version", this.Version);

                addNode(sb, "SyncDays", this.SyncDays);
                // Written as a raw tick count, e.g. midnight at the start of year 1 is 0.
                // DateTimeKind is not stored, so FromXml reads it back with Kind Unspecified even
                // though the constructor sets it from UtcNow.
                addNode(sb, "SyncStartTime", this.SyncStartTime);
                // The element is named HasAttach, not after the property. The bool is formatted as
                // True or False, which the bool convert matches without regard to case.
                addNode(sb, "HasAttach", this.HasAttachment);
                addStartNode(sb, "Appointments");
                {
                    addStartNode(sb, "AppointmentList");

                    List<CalendarSourceAppointment> appointments = this.Appointments;
                    if (appointments != null)
                    {
                        foreach (CalendarSourceAppointment app in appointments)
                        {
                            if (app != null)
                            {
                                // Each plain appointment gets its own Appointment wrapper element;
                                // loadAppointments takes the inner XML of each wrapper to rebuild
                                // it.
                                addStartNode(sb, "Appointment");
                                addXml(sb, app.ToXml());
                                addEndNode(sb, "Appointment");
                            }
                        }
                    }

                    addEndNode(sb, "AppointmentList");
                }
                addEndNode(sb, "Appointments");

                addStartNode(sb, "ComplexAppointments");
                {
                    addStartNode(sb, "ComplexAppointmentList");

                    List<CalendarSourceAppointment> complexAppointments = this.ComplexAppointments;
                    if (complexAppointments != null)
                    {
                        foreach (CalendarSourceAppointment app in complexAppointments)
                        {
                            if (app != null)
                            {
                                // Complex appointments are written with no wrapper element, so
                                // loadComplexAppointments uses each child's outer XML rather than
                                // its inner XML. Changing either side means changing the other.
                                sb.AppendLine(app.ToXml());
                            }
                        }
                    }

                    addEndNode(sb, "ComplexAppointmentList");
                }
                addEndNode(sb, "ComplexAppointments");
            }
            addEndNode(sb, "CalendarAppointmentListData");

            return sb.ToString();
        }

        public static CalendarAppointmentListData FromXml(string a_xml)
        {
            // A null input gives null rather than an empty object, and any parse failure below
            // also gives null.
            if (a_xml == null)
            {
                return null;
            }

            CalendarAppointmentListData listData = new CalendarAppointmentListData();

            try
            {
                StringReader stringReader = new StringReader(a_xml);
                // XPathDocument reads the whole string at once, so malformed XML throws here and
                // ends in the catch.
                XPathDocument doc = new XPathDocument(stringReader);
                XPathNavigator xNavigator = doc.CreateNavigator();

                {
                    string s;
                    int n;
                    bool b;
                    ATGuid guid;
                    DateTime dt;

                    // get the root elements
                    XPathNavigator xn = selectSingleNode(xNavigator, "UserGuid");
                    // When an element is missing or cannot be parsed, each getValue call leaves
                    // its out value at the type's default. That default is assigned anyway,
                    // because the returned success flag is ignored.
                    getValue(xn, out guid);
                    listData.UserGuid = guid;

                    xn = selectSingleNode(xNavigator, "UserMailbox");
                    // A null mailbox is written as an empty element, and reading it yields an
                    // empty string, so it comes back as "" rather than null. Only a missing
                    // element gives null.
                    getValue(xn, out s);
                    listData.UserMailbox = s;

                    xn = selectSingleNode(xNavigator, "SourceOrigin");
                    getValue(xn, out s);
                    listData.SourceOrigin = s;


                    xn = selectSingleNode(xNavigator, "SyncSource");
                    getValue(xn, out n);
                    // The enum is assigned only when the parsed integer is a defined member;
                    // otherwise the property keeps its default.
                    if (isEnumDefined(typeof(CalendarSyncSource), n))
                    {
                        listData.SyncSource = (CalendarSyncSource)n;
                    }

                    xn = selectSingleNode(xNavigator, "SyncMethod");
                    getValue(xn, out n);
                    if (isEnumDefined(typeof(CalendarSyncMethod), n))
                    {
                        listData.SyncMethod = (CalendarSyncMethod)n;
                    }

                    xn = selectSingleNode(xNavigator, "Version");
                    getValue(xn, out n);
                    listData.Version = n;


                    xn = selectSingleNode(xNavigator, "SyncDays");
                    getValue(xn, out n);
                    listData.SyncDays = n;

                    xn = selectSingleNode(xNavigator, "SyncStartTime");
                    getValue(xn, out dt);
                    listData.SyncStartTime = dt;

                    xn = selectSingleNode(xNavigator, "HasAttach");
                    getValue(xn, out b);
                    listData.HasAttachment = b;

                    xn = selectSingleNode(xNavigator, "Appointments");
                    // Both loaders catch their own errors and always return a list, possibly
                    // empty, so the parsed object never has null lists even when an element is
                    // absent.
                    listData.Appointments = loadAppointments(xn);

                    xn = selectSingleNode(xNavigator, "ComplexAppointments");
                    listData.ComplexAppointments = loadComplexAppointments(xn);
                }

            }
            catch (Exception)
            {
                // Any exception while parsing discards the partly filled object.
                listData = null;
            }

            return listData;
        }


        #endregion Serialization

        #region Debug output as human readable string

        public string ToDisplayString(bool a_short)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UserGuid: ");
            sb.Append(this.UserGuid);
            sb.AppendLine();
            sb.Append("UserMailbox: ");
            sb.Append(UserMailbox == null ? "no mailbox" : this.UserMailbox);
            sb.AppendLine();

            sb.AppendLine(string.Format("SourceOrigin: {0}", this.SourceOrigin == null ? "null" : this.SourceOrigin));
            sb.AppendLine(string.Format("SyncSource: {0}", this.SyncSource.ToString()));
            sb.AppendLine(string.Format("SyncMethod: {0}", this.SyncMethod.ToString()));
                      sb.AppendLine(string.Format("SyncDays: {0}", this.SyncDays.ToString()));
            sb.AppendLine(string.Format("SyncStartTime: (Utc){0}", this.SyncStartTime.ToString()));
            sb.AppendLine(string.Format("HasAttachment: {0}", this.HasAttachment.ToString()));
            sb.AppendLine();
            if (a_short)
            {
                // show only the appointment count
                int appCount = 0;
                List<CalendarSourceAppointment> appointments = this.ComplexAppointments;
                if (appointments == null)
                {
                    appointments = this.Appointments;
                }

                if (appointments != null)
                {
                    // The short form counts null entries too, while the full form below skips
                    // them.
                    appCount = appointments.Count;
                }

                sb.AppendLine(string.Format("{0}. Appointments received.", appCount));
            }
            else
            {
                List<CalendarSourceAppointment> appointments = this.ComplexAppointments;
                if (appointments == null)
                {
                    appointments = this.Appointments;
                }

                if (appointments != null)
                {
                    sb.AppendLine(string.Format("Appointments: (Count={0})", appointments.Count));
                    foreach (CalendarSourceAppointment app in appointments)
                    {
                        if (app != null)
                        {
                            sb.Append("   ");
                            sb.Append(app.ToDisplayString());
                            sb.AppendLine();
                        }
                    }
                }
            }

            sb.AppendLine();
            return sb.ToString();
        }
        #endregion Debug output as human readable string
        #region internal Helper methods

        private static List<CalendarSourceAppointment> createClone(List<CalendarSourceAppointment> a_source)
        {
            List<CalendarSourceAppointment> clone = new List<CalendarSourceAppointment>();
            if (a_source == null)
            {
                return clone;
            }

            a_source.ForEach((CalendarSourceAppointment app) =>
                {
                    // The try wraps each item, so an appointment whose Clone throws is dropped and
                    // the rest are still copied.
                    try
                    {
                        if (app != null)
                        {
                            clone.Add(app.Clone(true, true));
                        }
                    }
                    catch
                    {
                    }
                }
                );

            return clone;
        }


        private static List<CalendarSourceAppointment> loadAppointments(XPathNavigator a_navigator)
        {
            List<CalendarSourceAppointment> appList = new List<CalendarSourceAppointment>();
            try
            {
                // selectSingleNode resolves the path from the document root, so the navigator
                // passed in only has to be non-null. If the Appointments element is absent, that
                // navigator is null and selectSingleNode returns null; SelectChildren on null then
                // throws, and the catch yields an empty list.
                XPathNodeIterator nodesApps = selectSingleNode(a_navigator, "Appointments/AppointmentList").SelectChildren(XPathNodeType.All);
                if (nodesApps != null)
                {
                    // An exception inside this loop ends loading, and the appointments collected
                    // so far are returned.
                    foreach (object obj in nodesApps)
                    {
                        XPathNavigator xpn = obj as XPathNavigator;
                        if (xpn != null)
                        {
                            // Inner XML strips the Appointment wrapper written by ToXml. An empty
                            // wrapper gives null and is skipped.
                            string xml = getInnerXml(xpn);
                            if ((string.IsNullOrEmpty(xml) == false))
                            {
                                CalendarSourceAppointment app = CalendarSourceAppointment.FromXml(xml);
                                if (app != null)
                                {
                                    appList.Add(app);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return appList;
        }

        private static List<CalendarSourceAppointment> loadComplexAppointments(XPathNavigator a_navigator)
        {
            List<CalendarSourceAppointment> appList = new List<CalendarSourceAppointment>();
            try
            {
                XPathNodeIterator nodesApps = selectSingleNode(a_navigator, "ComplexAppointments/ComplexAppointmentList").SelectChildren(XPathNodeType.All);
                if (nodesApps != null)
                {
                    foreach (object obj in nodesApps)
                    {
                        XPathNavigator xpn = obj as XPathNavigator;
                        if (xpn != null)
                        {
                            CalendarSourceAppointment app = CalendarSourceAppointment.FromXml(xpn.OuterXml);
                            if (app != null)
                            {
                                appList.Add(app);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return appList;
        }

        #region Process xml string

        private static void addStartNode(StringBuilder sb, string a_name)
        {
            string xml = string.Format("<{0}>", a_name);
            sb.AppendLine(xml);
        }

        private static void addEndNode(StringBuilder sb, string a_name)
        {
            string xml = string.Format("</{0}>", a_name);
            sb.AppendLine(xml);
        }


        private static void addNode(StringBuilder sb, string a_name, string a_value)
        {
            // SecurityElement.Escape turns markup characters into entity references, e.g. a&b
            // becomes a&amp;b, which the XPath reader turns back into a&b. A null value writes an
            // empty element.
            string value = a_value == null ? string.Empty : System.Security.SecurityElement.Escape(a_value);
            string xml = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(xml);
        }

        /// <summary>
        /// The ATGuid's own text form is written, and convert later passes that text to the ATGuid
        /// string constructor.
        /// </summary>
        private static void addNode(StringBuilder sb, string a_name, ATGuid a_value)
        {
            string value = a_value.ToString();
            string xml = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(xml);
        }

        private static void addNode(StringBuilder sb, string a_name, int a_value)
        {
            int value = a_value;
            string xml = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(xml);
        }

        private static void addNode(StringBuilder sb, string a_name, DateTime a_value)
        {
            long value = a_value.Ticks;
            string xml = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(xml);
        }


        private static void addNode(StringBuilder sb, string a_name, bool a_value)
        {
            bool value = a_value;
            string xml = string.Format("<{0}>{1}</{0}>", a_name, value);
            sb.AppendLine(xml);
        }

        private static void addXml(StringBuilder sb, string a_xml)
        {
            // Appends without a line break, so the closing Appointment tag follows on the same
            // line as the appointment XML.
            sb.Append(a_xml);
        }

        private static XPathNavigator selectSingleNode(XPathNavigator a_parent, string a_nodeName)
        {
            if (string.IsNullOrEmpty(a_nodeName))
            {
                return null;
            }

            XPathNavigator xNode;

            try
            {
                // The leading // searches from the document root wherever a_parent points, so
                // a_parent only has to belong to the same document. A null a_parent throws inside
                // the try and gives null.
                string s = string.Format("//CalendarAppointmentListData/{0}", a_nodeName);
                xNode = a_parent.SelectSingleNode(s);
            }
            catch
            {
                xNode = null;
            }

            return xNode;
        }

        private static string getInnerXml(XPathNavigator xNode)
        {
            if (xNode == null)
            {
                return null;
            }

            try
            {
                // Returns null both for an empty element and on failure, so callers need only one
                // null-or-empty check.
                string s = xNode.InnerXml;

                if (string.IsNullOrEmpty(s) == false)
                {
                    return s;
                }
            }
            catch
            {
            }

            return null;
        }

        // for strings
        private static bool getValue(XPathNavigator xNode, out string sValue)
        {
            sValue = null;

            if (xNode == null)
            {
                return false;
            }

            bool bResult = false;
            try
            {
                // Value is the combined text of the node and its descendants. An empty element
                // gives an empty string and a false result, but sValue keeps that empty string.
                sValue = xNode.Value;

                if (string.IsNullOrEmpty(sValue) == false)
                {
                    bResult = true;
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        // for int
        protected static bool getValue(XPathNavigator xNode, out int nValue)
        {
            nValue = 0;

            string sValue = null;

            // A missing or empty element leaves nValue at 0 and reports failure.
            if (!getValue(xNode, out sValue))
            {
                return false;
            }

            return convert(sValue, out nValue);
        }

        // for bool
        protected static bool getValue(XPathNavigator xNode, out bool bValue)
        {
            bValue = false;

            string sValue = null;

            if (!getValue(xNode, out sValue))
            {
                return false;
            }

            return convert(sValue, out bValue);
        }

        // for Guid
        protected static bool getValue(XPathNavigator xNode, out ATGuid guidValue)
        {
            guidValue = new ATGuid();
            string sValue = null;

            if (!getValue(xNode, out sValue))
            {
                return false;
            }

            return convert(sValue, out guidValue);
        }


        // for DateTime
        protected static bool getValue(XPathNavigator xNode, out DateTime dtValue)
        {
            // A missing or unparsable element leaves dtValue at DateTime's default, which is tick
            // 0.
            dtValue = new DateTime();

            string sValue = null;

            if (!getValue(xNode, out sValue))
            {
                return false;
            }

            long lValue;
            if (!convert(sValue, out lValue))
            {
                return false;
            }

            // The DateTime constructor throws on a negative or too large tick count. That
            // exception is not caught here and reaches the catch in FromXml, which then returns
            // null.
            dtValue = new DateTime(lValue);
            return true;
        }

        // for int
        protected static bool convert(string sValue, out int nValue)
        {
            bool bResult = false;
            nValue = 0;

            if (string.IsNullOrEmpty(sValue))
            {
                return false;
            }

            int iBase = 10;
            // Text longer than two characters that starts with lowercase 0x is parsed as base 16,
            // e.g. "0x1F" gives 31. Any other text, including "0X1F", is parsed as decimal, where
            // a hex form fails.
            if ((sValue.Length > 2) && (sValue.StartsWith("0x")))
            {
                iBase = 0x10;
            }

            try
            {
                // Bad digits and overflow are caught and give 0 with a false result, e.g.
                // 2147483648 overflows Int32.
                nValue = System.Convert.ToInt32(sValue, iBase);
                bResult = true;
            }
            catch
            {
                nValue = 0;
                bResult = false;
            }

            return bResult;
        }

        // for long
        protected static bool convert(string sValue, out long lValue)
        {
            bool bResult = false;
            lValue = 0;

            if (string.IsNullOrEmpty(sValue))
            {
                return false;
            }

            int iBase = 10;
            if ((sValue.Length > 2) && (sValue.StartsWith("0x")))
            {
                iBase = 0x10;
            }

            try
            {
                // Used for tick counts, which are far beyond the Int32 range.
                lValue = System.Convert.ToInt64(sValue, iBase);
                bResult = true;
            }
            catch
            {
                lValue = 0;
                bResult = false;
            }

            return bResult;
        }



        // for bool
        private static bool convert(string sValue, out bool bValue)
        {
            bValue = false;

            if (string.IsNullOrEmpty(sValue))
            {
                return false;
            }

            // The comparison ignores case, so "True" as written by addNode reads back as true. Any
            // other non-empty text leaves bValue false.
            if (0 == string.Compare(sValue, "true", true))
            {
                bValue = true;
                return true;
            }

            if (0 == string.Compare(sValue, "yes", true))
            {
                bValue = true;
                return true;
            }

            return true;
        }

        // for Guid
        protected static bool convert(string sValue, out ATGuid guidValue)
        {
            guidValue = new ATGuid();
            if (string.IsNullOrEmpty(sValue))
            {
                return false;
            }

            try
            {
                // Any exception from the ATGuid constructor is swallowed and reported as false,
                // with guidValue left at the default ATGuid.
                guidValue = new ATGuid(sValue);
                return true;
            }
            catch
            {
            }

            return false;
        }

        private static bool isEnumDefined(Type a_enumType, int a_value)
        {
            try
            {
                // Enum.IsDefined throws when the type is not an enum; the catch turns that into
                // false.
                if (Enum.IsDefined(a_enumType, a_value))
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }


        #endregion Process xml string

        #endregion intrnal Helper methods
    }
}
