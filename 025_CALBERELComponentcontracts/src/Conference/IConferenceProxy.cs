using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas;

namespace CALBEREL.Component.contracts.Conference
{
    /// <summary>
    /// The outcome reported in ConferenceProxyResult.State. On Error, the detail is carried in
    /// StateMessage.
    /// </summary>
    public enum enConferenceState
    {
        Success,
        Error
    }

    /// <summary>
    /// Proxy Interface to handle XPhone Conference in various formats, which are sent to us by XPhone and Outlook
    /// </summary>
    public interface IConferenceProxy
    {
        /// <summary>
        /// Creates a new XPhone conference
        /// </summary>
        /// <param name="a_conferenceData">ConferenceData to be created /changed</param>
        /// <returns>always not-null ConferenceProxyResult</returns>
        Task<ConferenceProxyResult> CreateConferenceAsync(ConferenceData a_conferenceData, string a_principalModerator = null);

        /// <summary>
        /// Updates an exsting XPhone conference 
        /// </summary>
        /// <param name="a_conferenceData">ConferenceData to be created /changed</param>
        /// <returns>always not-null ConferenceProxyResult</returns>
        Task<ConferenceProxyResult> UpdateConferenceAsync(ConferenceData a_conferenceData, bool setActive = true);
        
        /// <summary>
        /// Updates the member list of an exisiting XPhone conference 
        /// </summary>
        /// <param name="a_conferenceData">ConferenceData to be changed</param>
        /// <returns>always not-null ConferenceProxyResult</returns>
        Task<ConferenceProxyResult> UpdateConferenceMembersAsync(ConferenceData a_conferenceData);

        /// <summary>
        /// Gets conference data of an existing conference
        /// </summary>
        /// <param name="a_conferenceData">Conference data containing at least the ID of the conference</param>
        /// <returns>always not-null ConferenceProxyResult</returns>
        Task<ConferenceProxyResult> GetConferenceAsync(ConferenceData a_conferenceData);
        
        /// <summary>
        /// Removes a member identified by its mail address from an existing conference
        /// </summary>
        /// <param name="a_conferenceID">ID of conference</param>
        /// <param name="memberMailAddress">mail address of member to be removed</param>
        /// <returns><see cref="ConferenceProxyResult"/></returns>
        Task<ConferenceProxyResult> RemoveMemberFromConference(ATGuid a_conferenceID, string memberMailAddress);

        /// <summary>
        /// Deletes an xphone conference
        /// </summary>
        /// <param name="a_ConferenceGuid">ID of conference</param>
        /// <param name="a_OwnerGuid">ID of owner</param>
        void DeleteConference(ATGuid a_ConferenceGuid, ATGuid a_OwnerGuid);

        #region Event handling

        /// <summary>
        /// The proxy reports through these log events. Subscribe before calling, or the messages
        /// are lost.
        /// </summary>
        event Action<string> OutLogDebug;
        event Action<string> OutLogError;

        #endregion
    }
}
