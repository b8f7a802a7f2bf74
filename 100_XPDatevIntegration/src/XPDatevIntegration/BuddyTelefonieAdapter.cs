/*
 * COM-visible object that receives dial and drop requests through the IDatevCtiControl interface
 * and forwards each call-data object to the BuddyController that created it. Its Guid attribute
 * supplies the class ID under which BuddyController registers it in the running object table.
 */
using Datev.Cti.Buddylib;
using System;
using System.Runtime.InteropServices;

namespace XPDatevIntegration
{
    #region CTI Version 1.1 Handling incoming calls (the recommended interface!)

    [Guid("D8CA0C15-8585-494A-93DF-07D706629793")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DatevCTIBuddy.BuddyTelefonie")]

    [ComVisible(true)]
    internal class BuddyTelefonieAdapter : IDatevCtiControl, IDatevCtiHistory, IDisposable
    {
        private BuddyController _buddyController;

        public BuddyTelefonieAdapter(BuddyController bc)
        {
            _buddyController = bc;
        }

        public void Dial(object pCallData)
        {
            // An argument that does not implement IDatevCtiData becomes null here, so
            // CallControlImpl fails on first use and logs the exception instead of throwing it
            // back to the COM caller.
            IDatevCtiData incomingData = pCallData as IDatevCtiData;
            _buddyController.OnDial(incomingData);
        }

        public void Drop(object pCallData)
        {
            IDatevCtiData incomingData = pCallData as IDatevCtiData;
            _buddyController.OnDrop(incomingData);
        }

        public void GetCallData(object pCallData)
        {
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

    #endregion
}
