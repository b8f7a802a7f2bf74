/*
 * A server-side context built on the base SSPI context from the server's credential. It adds only
 * its own disposed flag, and its Dispose sets that flag and then runs the base disposal, which
 * releases the handle and buffers.
 */
using System;

namespace CALBEREL.Atlas.Remoting.SSPI
{

    /// <summary>ATSSPIServerSecurityContext</summary>
    public class ATSSPIServerSecurityContext : ATSSPISecurityContext, IDisposable
    {
        #region definitions

        private bool m_disposed;

        #endregion

        #region construct / destruct

        /// <param name="a_serverCredential"></param>
        public ATSSPIServerSecurityContext(ATSSPICredentialsHandle a_serverCredential)
            : base(a_serverCredential)
        {
        }


        /// <summary>
        /// Empty, but the base finalizer still runs after it and deletes the handle.
        /// </summary>
        ~ATSSPIServerSecurityContext()
        {
        }

        public override void Dispose()
        {
            Dispose(true);
            base.Dispose();
        }


        private void Dispose(bool a_disposing)
        {
            // Do not re-dispose cleanup resources
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
        }
        #endregion

    }
}
