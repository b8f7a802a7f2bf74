/*
 * Holds one pending calendar-change notice for a Graph subscription: when it was created, a
 * last-modified time that can be offset by a delay, why it was issued, and the raw notification
 * values collected for it. Callers compare the two timestamps against thresholds to decide whether
 * the notice is old enough to act on. ToDisplayString builds multi-line diagnostic text through
 * the addDisplay overloads, writing one "name(value)" line per field between a header line and a
 * trailer line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Tasks;
using CALBEREL.Office365.CalendarSync.Notifications;

namespace CALBEREL.Office365.CalendarSync
{
    public class CalendarModifiedNotification
    {
        #region data
        /// <summary>
        /// Stays null until the first non-null Add, so GraphNotifications returns null rather than
        /// an empty list for a notice that never received values.
        /// </summary>
        private List<NotificationValue> m_notificationValues;
        #endregion data

        #region constructor, destructor and initialization
        /// <summary>
        /// Both timestamps get the same UTC instant; SubscriptionId stays null and ReasonForIssuing
        /// keeps the enum's default value.
        /// </summary>
        public CalendarModifiedNotification()
        {
            Created = DateTime.UtcNow;
            LastModified = Created;
        }

        public CalendarModifiedNotification(
                TimeSpan a_delay,
                string a_subscriptionId,
                GraphTaskReasonForIssuing a_reason = GraphTaskReasonForIssuing.Udef)
        {
            Created = DateTime.UtcNow; // + a_delay: we want to wait after its creation before the notification gets executed!
            // A delay of 10 s created at 12:00:00 gives LastModified 12:00:10, so
            // IsLastModifiedBefore(12:00:05) stays false until the threshold passes 12:00:10.
            LastModified = Created + a_delay;
            SubscriptionId = a_subscriptionId;
            ReasonForIssuing = a_reason;
        }

        /// <summary>
        /// No delay applies here: both timestamps take a_created exactly as passed, and its
        /// DateTime Kind is not converted to UTC.
        /// </summary>
        public CalendarModifiedNotification(
                DateTime a_created,
                string a_subscriptionId,
                GraphTaskReasonForIssuing a_reason = GraphTaskReasonForIssuing.Udef)
        {
            Created = a_created;
            LastModified = a_created;
            SubscriptionId = a_subscriptionId;
            ReasonForIssuing = a_reason;
        }
        #endregion constructor, destructor and initialization

        #region properties
        public GraphTaskReasonForIssuing ReasonForIssuing { get; set; }
        public string SubscriptionId { get; set; }
        /// <summary>
        /// Only the constructors write Created; LastModified stays publicly settable so callers can
        /// move it later.
        /// </summary>
        public DateTime Created { get; private set; }
        public DateTime LastModified { get; set; }
        public List<NotificationValue> GraphNotifications { get { return m_notificationValues; } }
        #endregion properties

        #region public methods
        /// <summary>
        /// Null values are ignored, and duplicates are appended again because List does not check
        /// for them.
        /// </summary>
        public void Add(NotificationValue a_val)
        {
            if (a_val == null)
                return;
            if (m_notificationValues == null)
                m_notificationValues = new List<NotificationValue>();
            m_notificationValues.Add(a_val);
        }

        /// <summary>
        /// The comparison is strict, so a Created equal to a_cmp returns false.
        /// </summary>
        public bool IsCreatedBefore(DateTime a_cmp)
        {
            if (Created < a_cmp)
                return true;
            return false;
        }

        public bool IsLastModifiedBefore(DateTime a_cmp)
        {
            if (LastModified < a_cmp)
                return true;
            return false;
        }

        /// <summary>
        /// Either timestamp alone is enough, and each is checked against its own threshold: Created
        /// 12:00, LastModified 12:05 with thresholds 11:59 and 12:10 returns true because of
        /// LastModified alone.
        /// </summary>
        public bool IsCreatedOrLastModifiedBefore(DateTime a_compareCreated, DateTime a_compareLastModified)
        {
            if (Created < a_compareCreated)
                return true;
            if (LastModified < a_compareLastModified)
                return true;
            return false;
        }
        #endregion public methods

        #region diagnostic
        /// <summary>
        /// The collected GraphNotifications are not part of the output, and DateTime values appear
        /// as raw ticks instead of formatted dates.
        /// </summary>
        public string ToDisplayString()
        {
            StringBuilder sb = new StringBuilder();
            addDisplay(sb, "CalendarModifiedNotification:");
            addDisplay(sb, "SubscriptionId", SubscriptionId);
            addDisplay(sb, "Created", Created);
            addDisplay(sb, "LastModified", LastModified);
            addDisplay(sb, "ReasonForIssuing", ReasonForIssuing.ToString());
            addDisplay(sb, "CalendarModifiedNotification.");
            return sb.ToString();
        }

        /// <summary>
        /// Writes a bare line with no parentheses, and a null text becomes "n.a.".
        /// </summary>
        protected static void addDisplay(StringBuilder sb, string a_name)
        {
            string a_val = (a_name == null) ? "n.a." : a_name;
            sb.AppendLine(a_val);
        }

        /// <summary>
        /// A null value yields empty parentheses, for example "SubscriptionId()" on a notice built
        /// by the parameterless constructor.
        /// </summary>
        protected static void addDisplay(StringBuilder sb, string a_name, string a_value)
        {
            string a_val = (a_value == null) ? "" : a_value;
            var item = string.Format("{0}({1})", a_name, a_val);
            sb.AppendLine(item);
        }

        protected static void addDisplay(StringBuilder sb, string a_name, ATGuid a_value)
        {
            string a_val = a_value.ToString();
            var item = string.Format("{0}({1})", a_name, a_val);
            sb.AppendLine(item);
        }

        protected static void addDisplay(StringBuilder sb, string a_name, int a_value)
        {
            int a_val = a_value;
            var item = string.Format("{0}({1})", a_name, a_val);
            sb.AppendLine(item);
        }

        /// <summary>
        /// Ticks are the count of 100-nanosecond intervals since 0001-01-01, so two entries written
        /// this way can be compared as plain numbers.
        /// </summary>
        protected static void addDisplay(StringBuilder sb, string a_name, DateTime a_value)
        {
            long a_val = a_value.Ticks;
            var item = string.Format("{0}({1})", a_name, a_val);
            sb.AppendLine(item);
        }

        /// <summary>
        /// Writes lowercase "true"/"false" rather than bool.ToString's "True"/"False".
        /// </summary>
        protected static void addDisplay(StringBuilder sb, string a_name, bool a_value)
        {
            string a_val = a_value ? "true" : "false";
            var item = string.Format("{0}({1})", a_name, a_val);
            sb.AppendLine(item);
        }
        #endregion diagnostic
    } // CalendarModifiedNotification
} // CALBEREL.Office365.CalendarSync Namespace
