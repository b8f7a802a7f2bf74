/*
 * Conference settings parameter object with defaults set in its constructor. Three close-mode
 * flags behave as mutually exclusive options when one of them is set to true. AddChangeListener
 * registers the property names to watch. ExtendedSettings is never null after being assigned,
 * because a null value is replaced by a default DataSet from ATExtendedSettingsFactory.
 * ModifyTimeStamp starts at DateTime.MinValue.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System;
using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGConferencingSettings : ATVisualParamObject, IATVisualParamObjectExtendedSettings
    {
        public CFGConferencingSettings() : base()
        {
            // Defaults: auto-auth on, close on timeout after 2, activation delta 5, comfort noise
            // on, 4-digit PIN, conferencing and meeting video on. No units are given for the
            // timeout or the delta.
            this.ConferenceAutoAuthEnabled = true;
            // Going through the property setter clears the Off and Immediately flags, so the
            // object starts with only the timeout mode set.
            this.ConferenceCloseModOnTimeout = true;
            this.ConferenceCloseModTimeout = 2;
            this.ConferenceActivationDeltaPre = 5;
            this.ConferenceComfortNoise = true;
            this.ConferencePinLength = 4;
            this.ConferencingEnabled = true;
            this.MeetingVideoEnabled = true;
            // Assigning null does not leave the property null: the setter substitutes the
            // factory's default DataSet.
            this.ExtendedSettings = null;
            this.ModifyTimeStamp = DateTime.MinValue;
        }

        #region Methods

        /// <summary>
        /// Each string must match a property name. ConferenceCloseModOff and
        /// ConferenceCloseModOnImmediatly are listed although the constructor never sets them
        /// directly, so changes to every close mode are tracked.
        /// </summary>
        public void AddChangeListener()
        {
            base.AddChangeListener(new ATVisualParamChangeListener("CFGConferencingSettings", new string[] {
                "ConferenceAutoAuthEnabled",
                "ConferenceCloseModOff",
                "ConferenceCloseModOnImmediatly",
                "ConferenceCloseModOnTimeout",
                "ConferenceCloseModTimeout",
                "ConferenceActivationDeltaPre",
                "ConferenceComfortNoise",
                "ConferencePinLength",
                "ConferencingEnabled",
                "MeetingVideoEnabled",
                "ExtendedSettings" }));
        }
        public override string ToString()
        {
            return CALBEREL.Atlas.Config.ResX.Ids_Settings;
        }

        #endregion

        #region Properties

        [DataMember]
        public bool ConferenceAutoAuthEnabled { get; set; }

        /// <summary>
        /// The backing fields let each close-mode setter clear the other two without running their
        /// setters again, so there is no recursion between them.
        /// </summary>
        private bool _conferenceCloseModOff;
        [DataMember]
        public bool ConferenceCloseModOff
        {
            get
            {
                return _conferenceCloseModOff;
            }
            set
            {
                _conferenceCloseModOff = value;
                // Setting false only clears this flag. For example, setting OnTimeout to false
                // while the other two are already false leaves all three false, so "exactly one"
                // is not guaranteed.
                if (!value)
                    return;

                // Setting Off to true clears both other modes, so afterwards only Off reads true.
                _conferenceCloseModOnImmediatly = false;
                _conferenceCloseModOnTimeout = false;
            }
        }

        private bool _conferenceCloseModOnImmediatly;
        [DataMember]
        public bool ConferenceCloseModOnImmediatly
        {
            get
            {
                return _conferenceCloseModOnImmediatly;
            }
            set
            {
                // Same rule as Off: true here clears Off and OnTimeout, while false changes
                // nothing else.
                _conferenceCloseModOnImmediatly = value;
                if (!value)
                    return;

                _conferenceCloseModOff = false;
                _conferenceCloseModOnTimeout = false;
            }
        }

        private bool _conferenceCloseModOnTimeout;
        [DataMember]
        public bool ConferenceCloseModOnTimeout
        {
            get
            {
                return _conferenceCloseModOnTimeout;
            }
            set
            {
                // True here clears Off and OnImmediatly. The deserializer also calls these
                // setters, so the last true flag that is read wins.
                _conferenceCloseModOnTimeout = value;
                if (!value)
                    return;

                _conferenceCloseModOff = false;
                _conferenceCloseModOnImmediatly = false;
            }
        }

        [DataMember]
        public int ConferenceActivationDeltaPre { get; set; }

        [DataMember]
        public int ConferenceCloseModTimeout { get; set; }

        [DataMember]
        public bool ConferenceComfortNoise { get; set; }

        [DataMember]
        public int ConferencePinLength { get; set; }

        [DataMember]
        public bool ConferencingEnabled { get; set; }

        [DataMember]
        public bool MeetingVideoEnabled { get; set; }

        [DataMember]
        public DateTime ModifyTimeStamp { get; set; }

        #region IATVisualParamObjectExtendedSettings

        private System.Data.DataSet _extendedSettings;

        /// <summary>
        /// Changes to this DataSet are formatted as extended settings.
        /// </summary>
        [ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.ExtendedSettings)]
        [DataMember]
        public DataSet ExtendedSettings
        {
            get
            {
                return _extendedSettings;
            }
            set
            {
                // The same null substitution applies when a deserializer assigns this property,
                // since DataMember on a property goes through the setter.
                _extendedSettings = value ?? ATExtendedSettingsFactory.CreateDefaultExtendedSettings(null);
            }
        }

        /// <summary>
        /// This flag is a separate data member and is not set by the setter above, so callers must
        /// maintain it themselves.
        /// </summary>
        [DataMember]
        public bool ExtendedSettingsModified { get; set; }
        #endregion

        #endregion
    }
}
