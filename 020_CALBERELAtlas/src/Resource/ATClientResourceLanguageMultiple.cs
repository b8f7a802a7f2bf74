using System.Globalization;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Web;

namespace CALBEREL.Atlas.Resource
{
    /// <summary>
    /// Resource language implementation for multi-language applications.
    /// The language is thread specific and can be switched during runtime.
    /// </summary>
    public class ATClientResourceLanguageMultiple : IATResourceLanguage
    {
        #region private constants

        /// <summary>
        /// Key under which the language is stored in the logical call context, so it flows to child
        /// threads and async continuations started after it is set.
        /// </summary>
        private const string UserLanguageContextName = "AT_UserLanguageCallContext";

        #endregion

        #region public Methods

        /// <summary>
        /// Gibt die aktuelle Sprache der Resourcen zurück.
        /// </summary>
        public CultureInfo GetResourceLanguage()
        {
            CultureInfo threadUserLanguage = GetThreadContext();
            return threadUserLanguage;
        }

        /// <summary>
        /// Sets the thread context for this class.
        /// </summary>
        public static void SetThreadContext(CultureInfo a_ci)
        {
            try
            {
                // A null culture removes the slot, so later reads fall back to the request or
                // process UI culture.
                if (a_ci != null)
                {
                    // Set language in callcontext.
                    CallContext.LogicalSetData(UserLanguageContextName, a_ci);
                }
                else
                {
                    // Clear callcontext.
                    CallContext.FreeNamedDataSlot(UserLanguageContextName);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the thread context of this class.
        /// </summary>
        public static CultureInfo GetThreadContext()
        {
            try
            {
                // Only a CultureInfo is accepted; any other value in the slot is ignored and the
                // fallback below applies.
                if (CallContext.LogicalGetData(UserLanguageContextName) is CultureInfo)
                {
                    return (CultureInfo)CallContext.LogicalGetData(UserLanguageContextName);
                }
            }
            catch
            {
            }

            // Outside a request there is no per-request thread culture, so the process-wide
            // current UI culture is used.
            if (HttpContext.Current == null)
            {
                return CultureInfo.CurrentUICulture; // Not in a request
            }

            return Thread.CurrentThread.CurrentUICulture;
        }

        #endregion
    }
}
