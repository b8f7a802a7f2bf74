/*
 * Models the signed-in user as a call-center user with a change-notifying license flag that
 * changes only through the constructor or through UpdateLicense from inside the assembly.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.CallCenter.API
{
    public class ATCallCenterSelfUser : ATCallCenterUser
    {
        [ATSupportPropertyChangedAttribute(true)]
        public bool HasLicense
        {
            get { return AutoGet(false); }
            private set { AutoSet(value); }
        }

        internal ATCallCenterSelfUser(ATUri a_xmppAddress, string a_displayName, List<ATCallCenterContainer> a_containerList, ATCallCenterContainer a_container, bool a_hasLicense, ATCallCenterAgent a_agent = null, ATCallCenterSuperVisor a_superVisor = null, ATCallCenterObjectState a_objectState = ATCallCenterObjectState.Unknown, IATLog a_log = null) : base(a_xmppAddress, a_displayName, a_container, a_agent, a_superVisor, a_objectState, a_log)
        {
            HasLicense = a_hasLicense;
        }

        /// <summary>
        /// HasLicense has a private setter, so this is the only route for other assembly code to
        /// refresh the flag after construction.
        /// </summary>
        internal void UpdateLicense(bool a_hasLicense)
        {
            HasLicense = a_hasLicense;
        }
        #region ATProperty SelfContainer attached ATProperty

        /// <summary>
        /// Registers the inherited Container property for this type, passing false where
        /// HasLicenseProperty passes true.
        /// </summary>
        public static readonly ATPropertyInfo ContainerProperty = ATPropertyInfo.Create<ATCallCenterSelfUser>(cc => cc.Container, false, false);

        public static readonly ATPropertyInfo HasLicenseProperty = ATPropertyInfo.Create<ATCallCenterSelfUser>(cc => cc.HasLicense, true, false);

        #endregion
    }
}
