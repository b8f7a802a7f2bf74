/*
 * Data contract that describes one server: its service identity, internal and external address,
 * state flags and a license date. Through IExtensibleDataObject, ExtensionData keeps members this
 * type does not know, so they survive deserialization followed by serialization.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection
{
    [DataContract]
    public class ATServerInfo : IExtensibleDataObject
    {
        [DataMember]
        public string ServiceIdentity { get; set; }

        [DataMember]
        public string InternalAddress { get; set; }

        [DataMember]
        public string ExternalAddress { get; set; }

        [DataMember]
        public ATServerInfoStateFlags ServerInfoState { get; set; }

        [DataMember]
        public DateTime SasLicenseDate { get; set; }

        #region Implement 'IExtensibleDataObject'

        public ExtensionDataObject ExtensionData { get; set; }

        #endregion Implement 'IExtensibleDataObject'

        #region Public methods

        /// <summary>
        /// Lists all five data members on one line, for logging.
        /// </summary>
        public override string ToString()
        {
            return String.Format("ServiceIdentity: {0}, InternalAddress: {1}, ExternalAddress: {2}, ServerInfoState: {3}, SasLicenseDate: {4}", ServiceIdentity, InternalAddress, ExternalAddress, ServerInfoState, SasLicenseDate);
        }

        #endregion Public methods
    }
}
