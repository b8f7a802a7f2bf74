/*
 * Carries the allowed-connection mode that a user change produced, for event subscribers.
 */
using System;

namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
    internal class ATIsConnectionAllowedByUserChangedEventArgs : EventArgs
    {
        #region Public Properties

        public ATAllowedConnectionMode ConnectionAllowedStateNew { get; set; }

        #endregion
    }
}
