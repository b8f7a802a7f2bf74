/*
 * Hosts the service for TContract inside the child process, on top of ATProcessHostBase. The
 * binding and address come from ATExternalProcessHelper, the same helper XpProcessConnector uses,
 * so host and client agree on the pipe address. The base receives null for its log; GetLog returns
 * the log given here instead.
 */
using CALBEREL.Atlas.ExternalProcess.Process;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;
using System;
using System.ServiceModel.Channels;

namespace CALBEREL.XPhone.ClientSync.ExternalProcess.Process
{
    public class XpProcessHost<TContract> : ATProcessHostBase<TContract>
    {
        #region Members
        protected readonly IATLog m_log;
        #endregion

        #region Constructor

        public XpProcessHost(IATLog a_log, string[] a_args, Type a_serviceType)
            : base(null, a_args, a_serviceType)
        {
            m_log = ATLogVerifier.Verify(a_log);
        }

        #endregion

        #region Protected Methods

        protected override ATAdapterProcessHostStateMachineBase CreateStateMachine()
        {
            return new XpAdapterProcessHostStateMachine(Logger);
        }

        protected override Binding CreateBinding()
        {
            return ATExternalProcessHelper.CreateBinding();
        }

        protected override string CreateAddress(string a_baseName, string a_addressExtension)
        {
            return ATExternalProcessHelper.CreateAddress(a_baseName, a_addressExtension);
        }


        protected override IATLog GetLog()
        {
            return m_log;
        }

        /// <summary>
        /// Ignores its argument, so the log set in the constructor stays in use.
        /// </summary>
        protected override void SetLog(IATLog a_log)
        {
        }
        #endregion
    }
}
