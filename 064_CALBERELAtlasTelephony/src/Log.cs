/*
 * Lazily creates a single shared server log client for telephony on first access, using
 * double-checked locking so concurrent first callers receive the same instance.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Telephony {

    /// <summary>
    /// Logging interface.
    /// </summary>
    internal sealed class Log {
        #region client

        private static IATLoggingEx m_logClient = null;
        private static readonly object m_csClient = 1;

        public static IATLoggingEx Client {
            get {
                if (m_logClient == null) {
                    lock (m_csClient) {
                        // Rechecked under the lock so that a thread which waited while another
                        // created the client does not create a second one.
                        if (m_logClient == null) {
                            m_logClient = ATServerLogManagerAccess.CreateServerLog(
                                "Telephony", "Telephony.LogCategory.Client"
                            );
                        }
                    }
                }
                return m_logClient;
            }
        }

        #endregion
    } // class
} // ns
