using System;
using System.Linq;
using System.Runtime.InteropServices;
using Datev.Cti.Buddylib;
using XPDatevIntegrationInterface;

namespace XPDatevIntegration
{
    public class BuddyController : IDisposable
    {
        private XPDatevIntegrationInterface.IDatevIntegrationCTIClient _ctiClient;

        private BuddyTelefonieAdapter _buddyTelefonieAdapter;

        // Registration ID for the ROT registration of _buddyTelefonieAdapter
        private UInt32 regIDAdapter;
        // Class ID of the Buddy (taken from the [Guid] attribute
        // of the class BuddyTelefonieAdapter)
        Guid uidAdapter;

        internal CallControlImpl callControlImpl;
        /// <summary>
        /// Overwritten from the suite's data on every dial.
        /// </summary>
        internal string dataSource;
        /// <summary>
        /// Replaced by each dial request; drop requests build their own object that carries only
        /// the call ID.
        /// </summary>
        public XPCallData callData;

        public BuddyController(IDatevIntegrationCTIClient a_ctiClient)
        {
            _ctiClient = a_ctiClient;
            // Create an instance of the class, which implements the IDatvCTIBuddy interface
            _buddyTelefonieAdapter = new BuddyTelefonieAdapter(this);

            // Passed as the flags argument below; zero requests a strong registration, so the ROT
            // keeps the adapter alive until it is revoked.
            UInt32 processID = 0;

            // The adapter is registered in the ROT with the Class ID of the
            // "DatevCTIBuddy.BuddyTelefonie" class
            uidAdapter = _buddyTelefonieAdapter.GetType().GUID;
            ROT.RegisterActiveObject(_buddyTelefonieAdapter, ref uidAdapter, processID, out regIDAdapter);

            // OnDial and OnDrop go through this field, so it must be set before any request from
            // the suite is handled.
            callControlImpl = new CallControlImpl(this);
        }

        internal void OnDial(IDatevCtiData objCallData)
        {
            callControlImpl.OnDial(objCallData);
        }

        internal void OnDrop(IDatevCtiData objCallData)
        {
            callControlImpl.OnDrop(objCallData);
        }

        internal void DialInCTIClient(XPCallData callData)
        {
            _ctiClient.Dial(callData);
        }
        internal void DropCallInCTIClient(XPCallData callData)
        {
            _ctiClient.Drop(callData);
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
                // The field is null after the first call, so repeated Dispose calls revoke the ROT
                // entry only once.
                if (_buddyTelefonieAdapter != null)
                {
                    _buddyTelefonieAdapter.Dispose();
                    _buddyTelefonieAdapter = null;

                    // revoke the Registration for our C# Instance in the ROT
                    ROT.RevokeActiveObject(regIDAdapter, IntPtr.Zero);
                }
            }
        }

        #endregion
    }
}
