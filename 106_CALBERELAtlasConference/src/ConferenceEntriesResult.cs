using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    // Another copy of ConferenceEntriesResultActions: the data contract one in AudioConferenceImplementations.cs
    // (GetAll, Add, Delete, Change, Unknown) is built; these members are used nowhere.
#if false
    /// <summary>
    /// enum of actions that happend to this conference resource.
    /// Informs a client what needs additionally to happen with this resource.
    /// </summary>
    public enum ConferenceEntriesResultActions
    {
        /// <summary>
        /// Unknown setting, not initialized
        /// </summary>
        Unknown,

        /// <summary>
        /// No further action required.
        /// </summary>
        NoAction,

        /// <summary>
        /// Client should redial with same parameter (password, pin, dial-in, number).
        /// </summary>
        RedialWithPassword,

        /// <summary>
        /// Client must dial in with updated dial-in URL.
        /// </summary>
        RedialWithDialInUrl,

        /// <summary>
        /// Client must dial in with a changed phone number.
        /// </summary>
        RedialWithChangedNumber
    }
#endif

    /// <summary>
    /// the results of 'loadConferenceEntries' request which are used to restore an ongoing conference session
    /// the very important argument are the conference entries for the audio conference
    /// which are used to rejoin the conference call
    /// the conference web data mainly holds informations for the conference web page
    /// </summary>
    [DataContract]
    public class ConferenceEntriesResult : IExtensibleDataObject
    {
        #region properties

        /// <summary>
        /// the user conference entries, the conferee entries describing the users participation info
        /// if the result was 'TSTATUS_OK', null if nothing was found
        /// </summary>
        [DataMember]
        public List<ATTSetupConference> ConferenceEntries { get; set; }
            
        /// <summary>
        /// Flags an action defined in enum 'ConferenceEntriesResultActions'.
        /// Default value is 'Unknown'.
        /// </summary>
        [DataMember]
        public ConferenceEntriesResultActions Action { get; set; }

        /// <summary>
        /// The serialization holder.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
        #endregion

        #region constructor and operators

        /// <summary>
        /// Creates "empty" conference result
        /// </summary>
        public ConferenceEntriesResult()
        {
            // Starts with an empty list, not null, so callers can enumerate a new result without a
            // null check. A deserialized result can still arrive with null, because the data
            // contract serializer does not run this constructor.
            ConferenceEntries = new List<ATTSetupConference>();
            // Unknown marks a result whose action was never set.
            Action = ConferenceEntriesResultActions.Unknown;
        }

        #endregion
    }
}
