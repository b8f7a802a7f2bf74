/*
 * Holds one dial-in data value that is set by hand and returned for every request. When the value
 * really changes, the change event is raised on a task queue.
 */
using System;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
    public class ATCStaticConferenceDialInDataProvider : IATCConferenceDialInDataProvider
    {
        private ATTConferenceDialInData _currentDialInData;
        public event EventHandler OnDialInDataChanged;

        private readonly ATTaskQueueEx _queue = new ATTaskQueueEx();

        public ATCStaticConferenceDialInDataProvider()
        {
        }

        public ATCStaticConferenceDialInDataProvider(ATTConferenceDialInData initialDialInData)
        {
            _currentDialInData = initialDialInData;
        }

        public void SetDialInData(ATTConferenceDialInData newDialInData)
        {
            // Setting null over null, or a value equal to the current one, returns without raising
            // the event.
            if ((newDialInData == null && _currentDialInData == null)
                || (newDialInData != null && newDialInData.Equals(_currentDialInData)))
            {
                return;
            }
            _currentDialInData = newDialInData;
            // The event is queued after the field is updated, so handlers that call GetDialInData
            // see the new value.
            _queue.EnqueueAction(() =>
                OnDialInDataChanged?.SaveInvoke(this, EventArgs.Empty));
        }

        public ATTConferenceDialInData GetDialInData()
        {
            return _currentDialInData;
        }

        public void Init() { }

        public void DeInit() { }

        /// <summary>
        /// The organizer is ignored, and every organizer gets the same data.
        /// </summary>
        public ATTConferenceDialInData GetDialInData(ATUri organizerUserId)
        {
            return _currentDialInData;
        }
    }
}
