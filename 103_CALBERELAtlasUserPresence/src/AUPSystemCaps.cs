namespace CALBEREL.Atlas.UserPresence
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// DTO: System caps (UserPresenceSectionSystemCaps) sent from the UPS to the clients.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AUPSystemCaps : ICloneable, IExtensibleDataObject
    {
        /// <summary>
        /// Member Variable
        /// </summary>
        [DataMember]
        private ATGuid m_StdSignedOffStatusGuid;

        /// <summary>
        /// Member Variable
        /// </summary>
        [DataMember]
        private ATGuid m_StdAwayStatusGuid;

        /// <summary>
        /// Member Variable
        /// </summary>
        [DataMember]
        private ATGuid m_StdSignedOnStatusGuid;

        /// <summary>
        /// Member Variable
        /// </summary>
        [DataMember]
        private ATGuid m_StdBookedStatusGuid;

        /// <summary>
        /// Initializes a new instance of the AUPSystemCaps class.
        /// </summary>
        /// <param name="a_statusList">List of status</param>
        /// <param name="a_StdSignedOffStatusGuid">Standard signed off status guid</param>
        /// <param name="a_StdAwayStatusGuid">Standard away status guid</param>
        /// <param name="a_StdSignedOnStatusGuid">Standard signed on status guid</param>
        /// <param name="a_StdBookedStatusGuid">Standard booked status guid</param>
        public AUPSystemCaps(AUPAppointmentStatusCollection a_statusList, ATGuid a_StdSignedOffStatusGuid, ATGuid a_StdAwayStatusGuid, ATGuid a_StdSignedOnStatusGuid, ATGuid a_StdBookedStatusGuid)
        {
            // The list is stored as given, with no copy and no null check; StatusList is the only
            // source the four standard statuses are resolved from.
            this.StatusList = a_statusList;

            this.m_StdSignedOffStatusGuid = a_StdSignedOffStatusGuid;
            this.m_StdAwayStatusGuid = a_StdAwayStatusGuid;
            this.m_StdSignedOnStatusGuid = a_StdSignedOnStatusGuid;
            this.m_StdBookedStatusGuid = a_StdBookedStatusGuid;
        }

        #region Properties
        /// <summary>
        /// Gets List of status
        /// </summary>
        [DataMember]
        public AUPAppointmentStatusCollection StatusList { get; private set; }

        /// <summary>
        /// Gets standard signed off status
        /// </summary>
        public AUPAppointmentStatus StdSignedOffStatus
        {
            get
            {
                // The indexer is given the stored guid, so what comes back for a guid missing from
                // StatusList depends on that collection.
                return this.StatusList[this.m_StdSignedOffStatusGuid];
            }
        }

        /// <summary>
        /// Gets Standard away status
        /// </summary>
        public AUPAppointmentStatus StdAwayStatus
        {
            get
            {
                return this.StatusList[this.m_StdAwayStatusGuid];
            }
        }

        /// <summary>
        /// Gets Standard signed on status
        /// </summary>
        public AUPAppointmentStatus StdSignedOnStatus
        {
            get
            {
                return this.StatusList[this.m_StdSignedOnStatusGuid];
            }
        }

        /// <summary>
        /// Gets standard booked status
        /// </summary>
        public AUPAppointmentStatus StdBookedStatus
        {
            get
            {
                return this.StatusList[this.m_StdBookedStatusGuid];
            }
        }
        #endregion

        #region Methods        
        /// <summary>
        /// Creates a copy of current member variables.
        /// </summary>
        /// <returns>Copy of the AUPSystemCaps instance</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Creates a copy of current member variables.
        /// </summary>
        /// <returns>Copy as AUPSystemCaps-object</returns>
        public AUPSystemCaps Clone()
        {
            // A shallow copy: the clone shares the same StatusList instance and ExtensionData with
            // the original.
            return (AUPSystemCaps)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns a string representation of the AUPSystemCaps.
        /// </summary>
        /// <returns>Returns a string containing the count of status.</returns>
        public override string ToString()
        {
            // Throws when StatusList is null, for example when it was passed as null to the
            // constructor.
            return string.Format("AUPSystemCaps(StatusCount:{0})", this.StatusList.Count);
        }
        #endregion

        #region IExtensibleDataObject Members

        /// <summary>
        /// Holds data members this contract does not know, so they survive a deserialize and
        /// serialize round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
