namespace CALBEREL.Atlas.UserPresence
{
    using System;
    using System.Runtime.Serialization;
    using CALBEREL.Atlas.Resource;

    /// <summary>
    /// Fasst die Daten einer Konferenz-AP-Konfiguration zusammen
    /// </summary>
    [Serializable]
    [DataContract]
    public class AUPConference : AUPAppointmentData, IAUPAppointmentDataConference
    {
        /// <summary>
        /// Identifier
        /// </summary>
        public const string IDENTIFIER = "SetupConference";

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="AUPConference"/>
        /// </summary>
        public AUPConference() : base()
        {
        }

        /// <summary>
        /// Identifier
        /// </summary>
        public override string Identifier
        {
            get
            {
                return IDENTIFIER;
            }
        }

        /// <summary>
        /// Konferenz-Guid
        /// </summary>
        [DataMember]
        public ATGuid Guid { get; set; }

        /// <summary>
        /// Owner-Guid
        /// </summary>
        [DataMember]
        public ATGuid OwnerGuid { get; set; }

        /// <summary>
        /// Gibt den Inhalt der AP-Konfiguration
        /// </summary>
        public override string Value
        {
            get
            {
                // Serialized as "guid;ownerGuid", the same form the setter parses back, so a Value
                // round trip keeps both guids.
                return string.Format("{0};{1}", Guid.ToString() , OwnerGuid.ToString());
            }

            set
            {
                // Both guids are reset first, so a missing or invalid part leaves that guid empty
                // instead of keeping the old value.
                this.Guid = ATGuid.EmptyGuid();
                this.OwnerGuid = ATGuid.EmptyGuid();

                // A string without ';' gives one element, which is read as the conference guid,
                // and the owner guid stays empty.
                string[] arValues = value.Split(new char[] { ';' });
                if (arValues.Length > 0)
                {
                    if (ATGuid.IsValidGuid(arValues[0]))
                    {
                        this.Guid = new ATGuid(arValues[0]);
                    }

                    // The owner guid is checked on its own, so a valid owner is kept even when the
                    // first part is invalid.
                    if (arValues.Length > 1 && ATGuid.IsValidGuid(arValues[1]))
                    {
                        this.OwnerGuid = new ATGuid(arValues[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Gibt zurück, ob der Inhalt mit <i>a_other</i> übereinstimmt
        /// </summary>
        /// <param name="a_other">Das zu vergleichende AUPAppointmentData</param>
        /// <returns>true, wenn übereinstimmend, false wenn nicht übereinstimmend</returns>
        public override bool CompareContent(object a_other)
        {
            // Only another AUPConference can match; any other type or null returns false before
            // the base comparison runs.
            AUPConference other = a_other as AUPConference;
            if (other == null)
            {
                return false;
            }

            return base.CompareContent(a_other) && this.Guid == other.Guid && this.OwnerGuid == other.OwnerGuid;
        }

        /// <summary>
        /// Gibt zurück, ob das AP aktive Daten mit <i>a_other</i> teilt
        /// </summary>
        /// <param name="a_other">Das zu vergleichende AP</param>  
        /// <returns>true, wenn aktive Daten geteilt werden, false wenn nicht geteilt wird</returns>
        public override bool CompareActiveData(object a_other)
        {
            AUPConference other = a_other as AUPConference;
            if (other == null)
            {
                return false;
            }

            // Active data counts as shared only when both guids match as well as the base data.
            return base.CompareActiveData(a_other) && this.Guid == other.Guid && this.OwnerGuid == other.OwnerGuid;
        }

        /// <summary>
        /// Gibt die Textdarstellung der AP-Konfiguration
        /// </summary>
        /// <returns>AP-Konfiguration als String</returns>
        public override string ToString()
        {
            // Value always has at least the ';' separator, so this branch is taken even when both
            // guids are empty.
            if (this.Value != string.Empty)
            {
                ATFormatString afs = new ATFormatString("{0}{1}{2}", ResX.Ids_SetupConference, "'" + this.Value + "' ", this.Enabled ? ResX.Ids_AUPDataObjectIsEnabled : ResX.Ids_AUPDataObjectIsDisabled);
                return afs.Value;
            }
            else
            {
                return ResX.Ids_SetupConferenceIsEmpty;
            }
        }
    }
}
