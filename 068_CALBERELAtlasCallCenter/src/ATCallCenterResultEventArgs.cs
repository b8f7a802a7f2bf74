using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Job result event arguments
    /// </summary>
    [DataContract]
    public class ATCallCenterResultEventArgs : EventArgs, IExtensibleDataObject
    {
        /// <summary>
        /// Key of the job
        /// </summary>
        [DataMember]
        public Guid JobId { get; private set; }

        /// <summary>
        /// True when the job finished without error; ErrorMsg is then expected to be empty.
        /// </summary>
        [DataMember]
        public bool Success { get; private set; }

        /// <summary>
        /// Error Description for failed Jobs
        /// </summary>
        [DataMember]
        public string ErrorMsg { get; private set; }

        /// <summary>
        /// As per serialization interface
        /// </summary>
        private ATCallCenterResultEventArgs()
        {
        }

        /// <summary>
        /// A null message is turned into an empty string, so receivers never see null here.
        /// </summary>
        public ATCallCenterResultEventArgs(Guid a_jobId, bool a_success, string a_errorMsg = "")
        {
            JobId = a_jobId;

            // errorMsg should default to empty string
            // with new error label on UI it can't be null anymore
            // but old version of the mobile app must wokr as well
            ErrorMsg = a_errorMsg ?? "";

            Success = a_success;
        }

        /// <summary>
        /// Can be used to put extra info to the object.
        /// Currently not used
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
    }
}
