/*
 * Supplies the dial-in numbers of audio conferences and signals changes through an event.
 */
using System;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
    /// <summary>
    /// Dial-in numbers of the audio conferences.
    /// </summary>
    public interface IATCConferenceDialInDataProvider
    {
        event EventHandler OnDialInDataChanged;
        void Init();
        void DeInit();
        ATTConferenceDialInData GetDialInData();
        /// <summary>
        /// Overload that takes an organizer's user id.
        /// </summary>
        ATTConferenceDialInData GetDialInData(ATUri organizerUserId);
    }
}
