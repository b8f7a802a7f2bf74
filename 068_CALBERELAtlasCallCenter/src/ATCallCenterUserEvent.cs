using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Event arguments for user (changed) events from the back-end.
    /// </summary>
    [DataContract]
    public class ATCallCenterUserEventArgs : EventArgs
    {
        /// <summary>
        /// Xmpp address of user
        /// </summary>
        [DataMember]
        public ATUri XmppAddress { get; private set; }

        /// <summary>
        /// Type of event
        /// </summary>
        [DataMember]
        public ATCallCenterUserEventType Type { get; private set; }

        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        protected ATCallCenterUserEventArgs()
        {

        }

        /// <summary>
        /// Address and type are stored unchecked; only the licence event validates its address.
        /// </summary>
        protected ATCallCenterUserEventArgs(ATUri a_xmppAddress, ATCallCenterUserEventType a_type)
        {
            XmppAddress = a_xmppAddress;
            Type = a_type;
        }

        public override string ToString()
        {
            // Reads XmppAddress.Value, so formatting throws if the address is null.
            return string.Format("{0} User:{1} Type:{2}", GetType().Name, XmppAddress.Value, Type);
        }
    }

    /// <summary>
    /// Event arguments for user-add or user-remove events for a container
    /// </summary>
    [DataContract]
    public class ATCallCenterContainerUserEventArgs : ATCallCenterUserEventArgs
    {
        /// <summary>
        /// Key for call center container
        /// </summary>
        [DataMember]
        public Guid ContainerID { get; private set; }

        /// <summary>
        /// Empty constructor for serialization
        /// </summary>
        protected ATCallCenterContainerUserEventArgs()
        {
        }

        /// <summary>
        /// Ties the user event to one container by its key.
        /// </summary>
        protected ATCallCenterContainerUserEventArgs(ATUri a_xmppAddress, Guid a_containerID, ATCallCenterUserEventType a_type)
            :
            base(a_xmppAddress, a_type)
        {
            ContainerID = a_containerID;
        }

        public override string ToString()
        {
            // The type name appears twice, because the base text already starts with it.
            return string.Format("{0} {1} ContainerID:{2}", GetType().Name, base.ToString(), ContainerID);
        }
    }

    /// <summary>
    /// Full info of a add user event, from a different user 
    /// </summary>
    [DataContract]
    public class ATCallCenterUserAddedEventArgs : ATCallCenterContainerUserEventArgs
    {
        /// <summary>
        /// True for supervisors
        /// </summary>
        [DataMember]
        public bool IsSuperVisor { get; private set; }

        /// <summary>
        /// True for prospective agents
        /// </summary>
        [DataMember]
        public bool IsProspectiveAgent { get; private set; }

        /// <summary>
        /// User name
        /// </summary>
        [DataMember]
        public string DisplayName { get; private set; }

        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        protected ATCallCenterUserAddedEventArgs()
        {
        }

        /// <summary>
        /// Shared by the add and role-change events so both carry the same user details under
        /// different types.
        /// </summary>
        protected ATCallCenterUserAddedEventArgs(ATUri a_xmppAddress, Guid a_containerID, string a_displayName, bool a_isSuperVisor, bool a_isProspectiveAgent, ATCallCenterUserEventType a_type)
            :
            base(a_xmppAddress, a_containerID, a_type)
        {
            IsSuperVisor = a_isSuperVisor;
            IsProspectiveAgent = a_isProspectiveAgent;
            DisplayName = a_displayName;
        }

        /// <summary>
        /// Add constructor
        /// </summary>
        /// <param name="a_xmppAddress"></param>
        /// <param name="a_containerID"></param>
        /// <param name="a_displayName"></param>
        /// <param name="a_isSuperVisor"></param>
        /// <param name="a_isProspectiveAgent"></param>
        public ATCallCenterUserAddedEventArgs(ATUri a_xmppAddress, Guid a_containerID, string a_displayName, bool a_isSuperVisor, bool a_isProspectiveAgent)
            :
            this(a_xmppAddress, a_containerID, a_displayName, a_isSuperVisor, a_isProspectiveAgent, ATCallCenterUserEventType.Added)
        {
        }
    }

    /// <summary>
    /// Minimal info on removed user event
    /// </summary>
    [DataContract]
    public class ATCallCenterUserRemovedEventArgs : ATCallCenterContainerUserEventArgs
    {
        /// <summary>
        /// Empty constructor for serialization
        /// </summary>
        private ATCallCenterUserRemovedEventArgs()
        {
        }
        /// <summary>
        /// Only address and container are sent for a removal; no name or role flags.
        /// </summary>
        public ATCallCenterUserRemovedEventArgs(ATUri a_xmppAddress, Guid a_containerID)
            :
            base(a_xmppAddress, a_containerID, ATCallCenterUserEventType.Removed)
        {
        }
    }

    /// <summary>
    /// Full event information of user event changed
    /// BE will signal exactly one event property
    /// </summary>
    [DataContract]
    public class ATCallCenterUserChangedRoleEventArgs : ATCallCenterUserAddedEventArgs
    {
        /// <summary>
        /// Entities that are changed
        /// </summary>
        [DataMember]
        public ATCallCenterUserChanges Changes { get; private set; }

        /// <summary>
        /// Empty constructor for cltnet.
        /// </summary>
        private ATCallCenterUserChangedRoleEventArgs()
        {
        }
        /// <summary>
        /// Reuses the added event's fields and always reports Role as the change, with Changed as
        /// the type.
        /// </summary>
        public ATCallCenterUserChangedRoleEventArgs(ATUri a_xmppAddress, Guid a_containerID, string a_displayName, bool a_isSuperVisor, bool a_isProspectiveAgent)
            :
               base(a_xmppAddress, a_containerID, a_displayName, a_isSuperVisor, a_isProspectiveAgent, ATCallCenterUserEventType.Changed)
        {
            Changes = ATCallCenterUserChanges.Role;
        }
    }

    /// <summary>
    /// Event arguments for changed license status of a user.
    /// </summary>
    [DataContract]
    public class ATCallCenterUserChangedLicenseEventArgs : ATCallCenterUserEventArgs
    {
        /// <summary>
        /// Entities that are changed
        /// </summary>
        [DataMember]
        public ATCallCenterUserChanges Changes { get; private set; }

        /// <summary>
        /// User DTO
        /// </summary>
        [DataMember]
        public ATCallCenterUserDTO UserDTO { get; private set; }

        /// <summary>
        /// Empty constructor for serialization
        /// </summary>
        protected ATCallCenterUserChangedLicenseEventArgs()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_xmppAddress">Xmpp address</param>
        /// <param name="a_haveLicense">New state for license</param>
        /// <param name="a_userDTO">Updated user DTO</param>
        public ATCallCenterUserChangedLicenseEventArgs(ATUri a_xmppAddress, bool a_haveLicense, ATCallCenterUserDTO a_userDTO)
            :
            base(a_xmppAddress, ATCallCenterUserEventType.Changed)
        {
            // Rejects both null and the empty address, so every licence event names a user.
            if (a_xmppAddress == null || a_xmppAddress == ATUri.Empty)
                throw new ApplicationException("'a_xmppAddress' may not be null or empty!");
            if (a_userDTO == null)
                throw new ArgumentNullException("a_userDTO");

            // The boolean maps to one of two change values; there is no unchanged case.
            if (a_haveLicense)
                Changes = ATCallCenterUserChanges.LicenseAdded;
            else
                Changes = ATCallCenterUserChanges.LicenseRemoved;
            // The updated user record is sent with the event so the receiver need not fetch it.
            UserDTO = a_userDTO;
        }
    }
}
