/*
 * Holds one appointment status that announcement rules can offer: an icon id, a display name, a
 * status GUID and flags for default signed-off and signed-on use. It serializes as a data
 * contract. The constructor assigns through the properties, so Name and StatusGuid go through
 * their null handling.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    [DataContractAttribute]
    public class CFGTemplateAnnouncementRuleAppointmentStatus : IExtensibleDataObject
    {
        [DataMemberAttribute]
        private string name;

        [DataMemberAttribute]
        private string statusGuid;

        public CFGTemplateAnnouncementRuleAppointmentStatus(bool isDefaultSignedOff, bool isDefaultSignedOn, byte iconId, string name, string statusGuid)
        {
            this.IsDefaultSignedOff = isDefaultSignedOff;
            this.IsDefaultSignedOn = isDefaultSignedOn;
            this.IconId = iconId;
            this.Name = name;
            this.StatusGuid = statusGuid;
        }

        /// <summary>
        /// Holds members the serializer does not recognise, so they survive a read-write round
        /// trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMemberAttribute]
        public byte IconId { get; set; }

        [DataMemberAttribute]
        public bool IsDefaultSignedOff { get; set; }

        [DataMemberAttribute]
        public bool IsDefaultSignedOn { get; set; }

        /// <summary>
        /// Null becomes an empty string and other values are trimmed, so " Busy " is stored as
        /// "Busy". The serializer writes the private field directly and does not go through this
        /// property.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (value == null)
                {
                    name = "";
                }
                else
                {
                    name = value.Trim();
                }
            }
        }

        /// <summary>
        /// Null is replaced by the string form of the empty ATGuid. Other values, including blank
        /// strings, are stored as given and are not trimmed.
        /// </summary>
        public string StatusGuid
        {
            get
            {
                return statusGuid;
            }
            set
            {
                if (value == null)
                {
                    statusGuid = ATGuid.EmptyGuid().ToString();
                }
                else
                {
                    statusGuid = value;
                }
            }
        }
    }
}
