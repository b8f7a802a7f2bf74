using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using Unity;
using System;
using System.Collections.Concurrent;

namespace CALBEREL.XPhone.Model
{
    #region CLASS XPLog
    /// <summary>
    /// Library logging.
    /// </summary>
    public static class XPLog
    {
        /// <summary>
        /// Each entry is registered by name in Init. A category used by a property below but
        /// missing here cannot be resolved from a Unity container, and GetLog then falls back to
        /// its verifier.
        /// </summary>
        private static readonly string[] LogCategories = 
        {
            "XPhone.Model.Main",
            "XPhone.Model.Configuration",
            "XPhone.Model.Telephony",
            "XPhone.Model.Contacts",
            "XPhone.Model.Journal",
            "XPhone.Model.Chat",
            "XPhone.Model.DesktopSharing",
            "XPhone.Model.Presence",
            "XPhone.Model.Command",
            "XPhone.Model.ContactList",
            "XPhone.Model.Conversation",
            "XPhone.Model.Reminder",
            "XPhone.Model.Appointment",
            "XPhone.Model.UserService",
            "XPhone.Model.Federation",
            "XPhone.Softphone",
            "XPhone.Model.Meeting"
        };


        /// <summary>
        /// Initialize for the client instance.
        /// </summary>
        /// <param name="a_unity">Unity instance</param>
        /// <param name="a_logClientInstance">Log client instance</param>
        internal static void Init(IUnityContainer a_unity, string a_logClientInstance)
        {
            // The container is required. A null a_logClientInstance is passed to the factory
            // unchecked.
            if (a_unity == null) throw new ArgumentNullException("a_unity");

            // One named IATLog is registered per category for this client instance, so several
            // clients in one process log separately.
            LogCategories.ForEach(cat => a_unity.RegisterInstance<IATLog>(cat, ATLogFactory.GetOrCreateClientLog(a_logClientInstance, cat)));
        }

        #region PROPERTIES
        /// <summary>
        /// Per-category loggers used when no Unity container is set in the call context. They are
        /// created once and shared by all threads.
        /// </summary>
        private static readonly ConcurrentDictionary<string, IATLog> m_staticLoggers = new ConcurrentDictionary<string, IATLog>();

        private static IATLog GetLog(string a_category)
        {
            IATLog log = null;
            try
            {
                // The container comes from the call context, so the same property can give
                // different loggers depending on which client's flow calls it.
                var unity = ATUnityExtensions.GetFromCallContext();
                if (unity == null)
                    log = m_staticLoggers.GetOrAdd(a_category, c => ATLogFactory.GetOrCreateClientLog(c));
                else
                    log = unity.Resolve<IATLog>(a_category);
            }
            catch
            {
            }
            // Every property goes through here, so callers always get a non-null logger to call
            // directly.
            return ATLogVerifier.Verify(log);
        }

        /// <summary>
        /// Logger for Main category - format: XPhone.Model.Main
        /// </summary>
        public static IATLog Main { get { return GetLog("XPhone.Model.Main"); } }

        /// <summary>
        /// Logger for Configuration category - format: XPhone.Model.Configuration
        /// </summary>
        public static IATLog Configuration { get { return GetLog("XPhone.Model.Configuration"); } }

        /// <summary>
        /// Logger for Telephony category - format: XPhone.Model.Telephony
        /// </summary>
        public static IATLog Telephony { get { return GetLog("XPhone.Model.Telephony"); } }

        /// <summary>
        /// Logger for Contacts category - format: XPhone.Model.Contacts
        /// </summary>
        public static IATLog Contacts { get { return GetLog("XPhone.Model.Contacts"); } }

        /// <summary>
        /// Logger for Journal category - format: XPhone.Model.Journal
        /// </summary>
        public static IATLog Journal { get { return GetLog("XPhone.Model.Journal"); } }

        /// <summary>
        /// Logger for Chat category - format: XPhone.Model.Chat
        /// </summary>
        public static IATLog Chat { get { return GetLog("XPhone.Model.Chat"); } }

        /// <summary>
        /// Logger for Desktop sharing category - format: XPhone.Model.DesktopSharing
        /// </summary>
        public static IATLog DesktopSharing { get { return GetLog("XPhone.Model.DesktopSharing"); } }

        /// <summary>
        /// Logger for Presence category - format: XPhone.Model.Presence
        /// </summary>
        public static IATLog Presence { get { return GetLog("XPhone.Model.Presence"); } }

        /// <summary>
        /// Logger for Command category - format: XPhone.Model.Command
        /// </summary>
        public static IATLog Command { get { return GetLog("XPhone.Model.Command"); } }

        /// <summary>
        /// Logger for ContactList category - format: XPhone.Model.ContactList
        /// </summary>
        public static IATLog ContactList { get { return GetLog("XPhone.Model.ContactList"); } }

        /// <summary>
        /// Logger for Conversation category - format: XPhone.Model.Conversation
        /// </summary>
        public static IATLog Conversation { get { return GetLog("XPhone.Model.Conversation"); } }

        /// <summary>
        /// Logger for Reminder category - format: XPhone.Model.Reminder
        /// </summary>
        public static IATLog Reminder { get { return GetLog("XPhone.Model.Reminder"); } }

        /// <summary>
        /// Logger for Appointment category - format: XPhone.Model.Appointment
        /// </summary>
        public static IATLog Appointment { get { return GetLog("XPhone.Model.Appointment"); } }

        /// <summary>
        /// Logger for UserService category - format: XPhone.Model.UserService
        /// </summary>
        public static IATLog UserService { get { return GetLog("XPhone.Model.UserService"); } }

        /// <summary>
        /// Logger for Softphone category - format: XPhone.Softphone
        /// </summary>
        public static IATLog Softphone { get { return GetLog("XPhone.Softphone"); } }

        /// <summary>
        /// Logger for Federation category - format: XPhone.Model.Federation
        /// </summary>
        public static IATLog Federation { get { return GetLog("XPhone.Model.Federation"); } }

        /// <summary>
        /// Logger for Meeting category - format: XPhone.Model.Meeting
        /// </summary>
        public static IATLog Meeting { get { return GetLog("XPhone.Model.Meeting"); } }
        #endregion PROPERTIES
    }
    #endregion CLASS XPLog
}
