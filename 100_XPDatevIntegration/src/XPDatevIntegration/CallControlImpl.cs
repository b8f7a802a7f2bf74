/*
 * Turns DATEV dial and drop notifications into XPCallData and passes them to the CTI client
 * through BuddyController. A dial stamps the incoming object with a fresh call ID, offered state,
 * outgoing direction and start time, copies its fields into the controller's shared callData, then
 * dials. A drop sends only the call ID. Exceptions in either path are logged, not rethrown.
 */
using System;
using Datev.Cti.Buddylib;
using XPDatevIntegrationInterface;

namespace XPDatevIntegration
{
    internal class CallControlImpl: IDisposable
    {
        private BuddyController _buddyController;

        internal CallControlImpl(BuddyController bc)
        {
            _buddyController = bc;
        }
        internal void OnDial(IDatevCtiData objCallData)
        {
            try
            {
                Guid id = Guid.NewGuid();
                // The new GUID string is written back into the caller's object, so the DATEV side
                // holds the same CallID that is sent to the CTI client below.
                objCallData.CallID = id.ToString();
                objCallData.CallState = ENUM_CALLSTATE.eCSOffered;
                objCallData.Direction = ENUM_DIRECTION.eDirOutgoing;
                _buddyController.dataSource = objCallData.DataSource;
                objCallData.Begin = DateTime.Now;

                if (objCallData.Direction == ENUM_DIRECTION.eDirOutgoing)
                {
                    // The controller's public callData is replaced on each dial, so it only
                    // describes the most recent call.
                    _buddyController.callData = new XPCallData();
                    _buddyController.callData.AdressatenId = objCallData.AdressatenId;
                    _buddyController.callData.Adressatenname = objCallData.Adressatenname;
                    _buddyController.callData.CalledNumber = objCallData.CalledNumber;
                    _buddyController.callData.DataSource = objCallData.DataSource;
                    _buddyController.callData.CallID = objCallData.CallID;
                    _buddyController.callData.SyncID = objCallData.SyncID;
                }

                _buddyController.DialInCTIClient(_buddyController.callData);
            }
            catch (Exception ex)
            {
                XPDatevIntegration.Logger.ERROR(ex);
            }
        }

        internal void OnDrop(IDatevCtiData objCallData)
        {
            try
            {
                string callID = objCallData.CallID;
                // Only CallID is set and the other XPCallData fields keep their defaults, so the
                // call is identified by ID alone.
                _buddyController.DropCallInCTIClient(new XPCallData{CallID = callID});
            }
            catch (Exception ex)
            {
                XPDatevIntegration.Logger.ERROR(ex);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _buddyController = null;
            }
        }
        #endregion
    }
}
