/*
 * Extends the mobile control device with its own, hiding copies of the certificate, last-session,
 * statistics, TAN and user properties, each marked as a data member. The string setters turn null
 * into an empty string, or into the empty ATGuid text for the two Guid strings, and trim other
 * values. The constructor assigns null to the string properties on purpose so that these defaults
 * apply. After deserialization, the four DateTime values are re-labelled as local time.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System;
using System.Resources;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGMobileControlDeviceParam : CFGMobileControlDevice
    {
        /// <summary>
        /// Every value is assigned through the hiding properties of this class, so the base class's
        /// same-named members are not touched.
        /// </summary>
        public CFGMobileControlDeviceParam()
            : base()
        {
            CertCryptoVersion = 0;
            CertExpired = DateTime.MinValue;
            LastDeviceActive = false;
            LastDeviceEnd = DateTime.MinValue;
            // Passing null through the setter stores string.Empty, so the getter returns "" right
            // after construction and not null.
            LastDeviceEndReason = null;
            LastDeviceIMEI = null;
            LastDeviceLine = null;
            LastDeviceMXPVer = null;
            LastDeviceNetwork = null;
            LastDeviceReceived = 0;
            LastDeviceSent = 0;
            LastDeviceSIM = null;
            LastDeviceStart = DateTime.MinValue;
            StatSent = 0;
            StatSessionCount = 0;
            StatSessionDays = 0;
            StatSessionTime = new TimeSpan(0);
            StatUserChanges = 0;
            StatSent = 0;
            TANExpired = DateTime.MinValue;
            UserConfigGroup = null;
            UserFullName = null;
            // For the two Guid strings a null becomes the text of the empty ATGuid instead of
            // string.Empty.
            UserGuid = null;
            UserParentObjectGuid = null;
        }

        #region proerties

        [DataMember]
        public new int CertCryptoVersion { get; set; }

        [DataMember]
        public new DateTime CertExpired { get; set; }

        [DataMember]
        public new bool LastDeviceActive { get; set; }

        [DataMember]
        public new DateTime LastDeviceEnd { get; set; }

        /// <summary>
        /// The data member attribute is on the private field and not on the property, so the
        /// deserializer writes the field directly. A null or untrimmed value from the wire is kept
        /// as it is, without the setter's normalization.
        /// </summary>
        [DataMember]
        private string lastDeviceEndReason;
        public new string LastDeviceEndReason
        {
            get { return lastDeviceEndReason; }
            set
            {
                if (value == null)
                {
                    lastDeviceEndReason = string.Empty;
                    return;
                }
                // Trimming means that " SIM card " is stored as "SIM card".
                lastDeviceEndReason = value.Trim();
            }
        }

        [DataMember]
        private string lastDeviceIMEI;
        public new string LastDeviceIMEI
        {
            get { return lastDeviceIMEI; }
            set
            {
                if (value == null)
                {
                    lastDeviceIMEI = string.Empty;
                    return;
                }
                lastDeviceIMEI = value.Trim();
            }
        }

        [DataMember]
        private string lastDeviceLine;
        public new string LastDeviceLine
        {
            get { return lastDeviceLine; }
            set
            {
                if (value == null)
                {
                    lastDeviceLine = string.Empty;
                    return;
                }
                lastDeviceLine = value.Trim();
            }
        }

        [DataMember]
        private string lastDeviceMXPVer;
        public new string LastDeviceMXPVer
        {
            get { return lastDeviceMXPVer; }
            set
            {
                if (value == null)
                {

                    lastDeviceMXPVer = string.Empty;
                    return;
                }
                lastDeviceMXPVer = value.Trim();
            }
        }

        [DataMember]
        private string lastDeviceNetwork;
        public new string LastDeviceNetwork
        {
            get { return lastDeviceNetwork; }
            set
            {
                if (value == null)
                {
                    lastDeviceNetwork = string.Empty;
                    return;
                }
                lastDeviceNetwork = value.Trim();
            }
        }

        /// <summary>
        /// Byte or packet units are not defined here; the value is a plain 64-bit counter.
        /// </summary>
        [DataMember]
        public new long LastDeviceReceived { get; set; }


        [DataMember]
        public new long LastDeviceSent { get; set; }

        [DataMember]
        private string lastDeviceSIM;
        public new string LastDeviceSIM
        {
            get { return lastDeviceSIM; }
            set
            {
                if (value == null)
                {
                    lastDeviceSIM = string.Empty;
                    return;
                }
                lastDeviceSIM = value.Trim();
            }
        }

        [DataMember]
        public new DateTime LastDeviceStart { get; set; }


        /// <summary>
        /// The constructor does not assign this counter, so it keeps the default 0.
        /// </summary>
        [DataMember]
        public new long StatReceived { get; set; }


        [DataMember]
        public new long StatSent { get; set; }

        [DataMember]
        public new int StatSessionCount { get; set; }

        [DataMember]
        public new int StatSessionDays { get; set; }

        /// <summary>
        /// The constructor sets this to a zero TimeSpan, which equals TimeSpan.Zero.
        /// </summary>
        [DataMember]
        public new TimeSpan StatSessionTime { get; set; }

        [DataMember]
        public new int StatUserChanges { get; set; }

        [DataMember]
        public new DateTime TANExpired { get; set; }

        [DataMember]
        private string userConfigGroup;
        public new string UserConfigGroup
        {
            get { return userConfigGroup; }
            set
            {
                if (value == null)
                {
                    userConfigGroup = string.Empty;
                    return;
                }
                userConfigGroup = value.Trim();
            }
        }

        [DataMember]
        private string userFullName;
        public new string UserFullName
        {
            get { return userFullName; }
            set
            {
                if (value == null)
                {
                    userFullName = string.Empty;
                    return;
                }
                userFullName = value.Trim();
            }
        }

        [DataMember]
        private string userGuid;
        public new string UserGuid
        {
            get { return userGuid; }
            set
            {
                if (value == null)
                {
                    // Null maps to the empty ATGuid's string form, so the getter never returns
                    // null after a setter call.
                    userGuid = ATGuid.EmptyGuid().ToString();
                    return;
                }
                userGuid = value.Trim();
            }
        }

        [DataMember]
        private string userParentObjectGuid;
        public new string UserParentObjectGuid
        {
            get { return userParentObjectGuid; }
            set
            {
                if (value == null)
                {
                    userParentObjectGuid = ATGuid.EmptyGuid().ToString();
                    return;
                }
                userParentObjectGuid = value.Trim();
            }
        }

        /// <summary>
        /// The runtime calls this once the object graph has been deserialized, after all members
        /// are set.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // SpecifyKind changes only the Kind flag and not the ticks, so 10:00 with Kind Utc
            // becomes 10:00 with Kind Local, with no shift by the time-zone offset.
            CertExpired = DateTime.SpecifyKind(CertExpired, DateTimeKind.Local);
            LastDeviceEnd = DateTime.SpecifyKind(LastDeviceEnd, DateTimeKind.Local);
            LastDeviceStart = DateTime.SpecifyKind(LastDeviceStart, DateTimeKind.Local);
            TANExpired = DateTime.SpecifyKind(TANExpired, DateTimeKind.Local);
        }

        #endregion
    }
}
