using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// IM registration information
    /// </summary>
    [DataContractAttribute]
    public class IMRegistration : IExtensibleDataObject
    {
        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_endpoint">The own URI</param>
        /// <param name="a_nick">The nick name</param>
        /// <param name="a_channels">The supported channels</param>
        /// <param name="a_priority">The priority</param>
        /// <param name="a_computerName">The computer the client is running on</param>
        public IMRegistration(ATUri a_endpoint, string a_nick, IMChannels a_channels, int a_priority, string a_computerName = "")
        {
            Endpoint = a_endpoint;
            Nick = a_nick;
            Channels = a_channels;
            Priority = a_priority;
            ComputerName = a_computerName;
            // TimeStarted is stamped at construction. The Update methods then copy the original
            // value back, so a changed registration keeps its start time.
            TimeStarted = DateTime.UtcNow;
        }

        /// <summary>
        /// These overloads return the same instance when nothing changes. Otherwise they return a
        /// new instance, so callers must use the return value.
        /// </summary>
        public static IMRegistration Update(IMRegistration a_registration, IMChannels a_channels)
        {
            if(a_channels == a_registration.Channels)
                return a_registration;

            // The object initializer runs after the constructor and overwrites the fresh UtcNow
            // start time.
            return new IMRegistration(a_registration.Endpoint, a_registration.Nick, a_channels, a_registration.Priority, a_registration.ComputerName) { TimeStarted = a_registration.TimeStarted };
        }
        public static IMRegistration Update(IMRegistration a_registration, int a_priority)
        {
            if (a_priority == a_registration.Priority)
                return a_registration;

            return new IMRegistration(a_registration.Endpoint, a_registration.Nick, a_registration.Channels, a_priority, a_registration.ComputerName) { TimeStarted = a_registration.TimeStarted };
        }

        public static IMRegistration Update(IMRegistration a_registration, string a_nick)
        {
            // The nick is compared with string ==, which is an ordinal, case-sensitive comparison.
            if (a_nick == a_registration.Nick)
                return a_registration;

            return new IMRegistration(a_registration.Endpoint, a_nick, a_registration.Channels, a_registration.Priority, a_registration.ComputerName) { TimeStarted = a_registration.TimeStarted };
        }
        #endregion

        #region publics
        /// <summary>
		/// Get the endpoint
		/// </summary>
        [DataMember]
        public ATUri Endpoint { get; private set; }

        /// <summary>
        /// Get the nick
        /// </summary>
        [DataMember]
        public string Nick { get; private set; }

        /// <summary>
        /// Get the supported channels
        /// </summary>
        [DataMember]
        public IMChannels Channels { get; private set; }

        /// <summary>
		/// Priority
		/// </summary>
        [DataMember]
		public int Priority { get; private set; }

        /// <summary>
        /// Get the computer the client is running on
        /// </summary>
        [DataMember]
        public string ComputerName { get; private set; }

        /// <summary>
        /// Get the time the client was started
        /// </summary>
        [DataMember]
        public DateTime TimeStarted { get; private set; }
        #endregion

        #region overrides
        /// <summary>
        /// <see cref="System.Object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            return string.Format("IMRegistration (Endpoint = {0}, Nick = {1}, Channels = {2}, Priority = {3}, ComputerName = {4}, TimeStarted = {5})",
                Endpoint, Nick, Channels, Priority, ComputerName, TimeStarted);
        }
        #endregion
        #region implementation of IextensibleDataObject
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        #endregion

    }
}
