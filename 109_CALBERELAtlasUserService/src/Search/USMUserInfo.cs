using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserService.Search
{
    /// <summary>
    /// Contains information about a specific user.
    /// </summary>
    [DataContract]
    public class USMUserInfo : IExtensibleDataObject
    {
        [DataMember]
        public ATGuid UserGuid { get; private set; }

        [DataMember]
        public string XmppAddress { get; private set; }

        /// <summary>
        /// The account is in its string represenation like 
        /// x-user:11111111111111111111111111111111
        /// </summary>
        [DataMember]
        public ATUri XmppAccount { get; private set; }

        /// <summary>
        /// The user Status, if user is an xPhone User. Null, if this is a NULL user, eg. external.
        /// </summary>
        [DataMember]
        public USMUserStatusFlags? UserStatus { get; private set; }

        #region Convenience read-only properties

        /// <summary>
        /// A user counts as an xPhone user exactly when the GUID is not empty; external users carry
        /// an empty GUID.
        /// </summary>
        public bool IsXPhoneUser
        {
            get
            {
                return !UserGuid.IsEmptyGuid;
            }
        }

        /// <summary>
        /// An empty address gives ATUri.Empty instead of null, so callers do not need a null check.
        /// </summary>
        public ATUri XmppAddressUri
        {
            get
            {
                if (string.IsNullOrEmpty(XmppAddress))
                {
                    return ATUri.Empty;
                }

                return new ATUri(XmppAddress, ATUri.UriKind.Sip);
            }
        }

        public ATUri UserGuidUri
        {
            get
            {
                return ATUri.FromUserGuid(UserGuid);
            }
        }

        #endregion
        public USMUserInfo(ATGuid a_userGuid,
            string a_xmppAddress,
            ATUri a_xmppAccount,
            USMUserStatusFlags? a_userStatus)
        {
            UserGuid = a_userGuid;
            XmppAddress = a_xmppAddress;
            XmppAccount = a_xmppAccount;
            UserStatus = a_userStatus;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}", 
                UserGuid, XmppAddress, XmppAccount, UserStatus);
        }


        public ExtensionDataObject ExtensionData { get; set; }
    }
}
