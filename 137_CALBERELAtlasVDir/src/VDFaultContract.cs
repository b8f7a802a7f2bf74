using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using CALBEREL.Atlas.ExternalProcess.Shared;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Implements a fault contract for the virtual directory. This fault is thrown 
    /// by the virtual directory instance if a exception occurs
    /// </summary>
    [Serializable, DataContract]
    public class VDFaultContract : IExtensibleDataObject
    {
        /// <summary>
        /// The serialized exception.
        /// </summary>
        [DataMember]
        public byte[] SerialException { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDFaultContract"/> class.
        /// </summary>
        /// <param name="a_exception">The exception.</param>
        public VDFaultContract(Exception a_exception)
        {
            // A fault that already carries a VDFaultContract reuses its serialized bytes. The
            // original inner exception is passed on, not the FaultException wrapper.
            if (a_exception is FaultException<VDFaultContract>)
            {
                var vdFault = a_exception as FaultException<VDFaultContract>;
                this.SerialException = vdFault.Detail.SerialException;
            }
            else
            {
                this.SerialException = ATExternalProcessHelper.SerializeToByteArray(a_exception);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDFaultContract"/> class.
        /// </summary>
        /// <param name="a_serializedException">The serialized exception.</param>
        private VDFaultContract(byte[] a_serializedException)
        {
            SerialException = a_serializedException;
        }

        /// <summary>
        /// Creates the and throws exception from the provided fault contract.
        /// </summary>
        public void CreateAndThrowException()
        {
            throw CreateException();
        }

        /// <summary>
        /// Creates the exception.
        /// </summary>
        /// <returns></returns>
        public Exception CreateException()
        {
            // Deserializes on every call, so each call yields a new exception object. The bytes
            // must come from ATExternalProcessHelper.SerializeToByteArray.
            return ATExternalProcessHelper.DeserializeFromByteArray<Exception>(this.SerialException);
        }

        //Implementation of IExtensibleDataObject for future extensions when property is added --- 
        #region [--- IExtensibleDataObject Members ---]
        public ExtensionDataObject ExtensionData
        {
            // Holds data members this type does not know, so fields added later survive a round
            // trip through this version.
            get;
            set;
        }
        #endregion
    }
}
