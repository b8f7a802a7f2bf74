/*
 * Base for call-center users: it stores an XMPP address that the constructor checks, passing the
 * state, log and read-only flag to the observable base.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.CallCenter.API
{
    public class ATCallCenterBaseUser : ATCallCenterObservableBase
    {
        public ATUri XmppAddress { get; private set; }

        protected ATCallCenterBaseUser(ATUri a_xmppAddress, string a_displayName = "", ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown, IATLog a_log = null, bool a_readonly = false)
            : base(a_objectState, a_log, a_readonly)
        {
            // The check is made before the address is stored, so an invalid address leaves no
            // object behind.
            if (!ATUri.IsUriValidAndNotEmpty(a_xmppAddress, ATUri.UriKind.XMPP, true))
                throw new ArgumentException("'a_xmppAddress' is invalid or empty!");

            this.XmppAddress = a_xmppAddress;
        }
    }
}
