/*
 * Adapts the base process-host state machine to use the log given at construction; SetLog ignores
 * its argument, so that log cannot be replaced later.
 */
using CALBEREL.Atlas.ExternalProcess.Process;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.ClientSync.ExternalProcess.Process
{
    public class XpAdapterProcessHostStateMachine : ATAdapterProcessHostStateMachineBase
    {
        #region Members

        protected readonly IATLog m_log;

        #endregion

        #region Contructor

        public XpAdapterProcessHostStateMachine(IATLog a_log)
        {
            m_log = ATLogVerifier.Verify(a_log);
        }
        #endregion

        #region Protected Methods

        protected override IATLog GetLog()
        {
            return m_log;
        }

        protected override void SetLog(IATLog a_log)
        {
        }

        #endregion
    }
}
