using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.UserService
{
    /// <summary>
    /// Wraps detail telephone data.
    /// This type is immutable.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Line))]
    public class USMDataTelephoneDetail : IEquatable<USMDataTelephoneDetail>, IExtensibleDataObject, ICloneable
    {
        /// <summary>
        /// Call state of a single line; Free means no call, NoLine that there is no line to report
        /// on.
        /// </summary>
        public enum CallStates
        {
            Free,
            Internal,
            External,
            NoLine,
            Unknown,
            /// <summary>
            /// This line is not yet initialized
            /// </summary>
            NotInitialized,
            /// <summary>
            /// This line is ringing on an internal call
            /// </summary>
            RingingInternal,
            /// <summary>
            /// This line is ringing on an external call
            /// </summary>
            RingingExternal,
            /// <summary>
            /// This line holds a call for a consultation or for a conference (named by other
            /// client versions; added at the end)
            /// </summary>
            ConsultedOnHold,
            ConferenceOnHold,
        }

        /// <summary>
        /// Bit flags, so one line can carry a service state, a device kind and UserMainLine at the
        /// same time; test them with a mask, not with ==.
        /// </summary>
        [Flags]
        public enum LineFlags
        {
            Unknown = 0x0,
            OutOfService = 0x1,
            InService = 0x2,
            /// <summary>
            /// This line is a dynamic xphone client, it can be assigned to every xphone client
            /// </summary>
            Dynamic = 0x4,
            /// <summary>
            /// This line is a xphone client or a NativeClient 
            /// </summary>
            AnyDevice = 0x10,
            /// <summary>
            /// This device is a standalone NativeClient 
            /// </summary>
            AnyDeviceStandalone = 0x20,
            /// <summary>
            /// The line is the user's main line, meaning it is the assigned office line of that user.
            /// Warning: This flag may be present for more than one line, in which case the user ought to choose one of the lines
            /// if he's to make a call!
            /// </summary>
            UserMainLine = 0x100
        }

        /// <summary>
        /// Detailed information about a telephone line.
        /// This type is immutable.
        /// </summary>
        [DataContract]
        public class Line : IEquatable<Line>, IExtensibleDataObject, ICloneable
        {
            /// <summary>
            /// The public telephone number of the line
            /// </summary>
            [DataMember]
            public string Address { get; private set; }

            /// <summary>
            /// The state of the call on this line
            /// </summary>
            [DataMember]
            public CallStates CallState { get; internal set; }

            /// <summary>
            /// Flags contain information such as the service state and the device kind of the line
            /// </summary>
            [DataMember]
            public LineFlags Flags { get; private set; }

            /// <summary>
            /// True, if call forwarding is enabled for this line
            /// </summary>
            [DataMember]
            public bool CallForwardingEnabled { get; private set; }

            /// <summary>
            /// If call forwarding number is a regular number, this contains the forwarding number.
            /// Otherwise, this field is empty.
            /// </summary>
            [DataMember]
            public string CallForwardingNumber { get; private set; }

            /// <summary>
            /// URI form of the forwarding target, kept next to the string form; either one may be
            /// set on its own.
            /// </summary>
            [DataMember]
            public ATUri CallForwardingNumberUri { get; private set; }

            /// <summary>
            /// Current call forwarding mode
            /// </summary>
            [DataMember]
            public ATTSimpleForwardMode CallForwardingMode { get; private set; }

            /// <summary>
            /// ACD state of this line (only meaningful for ACD lines)
            /// </summary>
            [DataMember]
            public USMTelephoneAgentState ACDState { get; internal set; }

            /// <summary>
            /// True, if follow me is enabled for this line
            /// </summary>
            [DataMember]
            public bool FollowMe { get; private set; }

            /// <summary>
            /// True if the line is talked into a conference
            /// </summary>
            [DataMember]
            public bool IsConference { get; internal set; }

            /// <summary>
            /// If an internal call is made or received, this is the number of the other internal user.
            /// This field is empty if both users are using the dynamic virtual line.
            /// </summary>
            [DataMember]
            public string PartnerNumber { get; internal set; }

            /// <summary>
            /// In addition to <see cref="CallForwardingNumber"/>,
            /// Telephonyservice also sends NextHopNumberUri (ATUri),
            /// which we should prefer in the UCLient GUI instead of the string.
            /// For internal calls, this field contains the call target.
            /// </summary>
            [DataMember]
            public ATUri PartnerNumberUri { get; internal set; }

            /// <summary>
            /// If an internal call is made or received, this is the UserName of the other internal user.
            /// </summary>
            [DataMember]
            public string PartnerName { get; internal set; }

            /// <summary>
            /// This is the HardwareID of the endpoint XpTel assigned to the line. 0 if the line is free.
            /// </summary>
            [DataMember]
            public ATGuid LineGuid { get; private set; }

            /// <summary>
            /// The VirtualLineGuid is the key to the Lines-Dictionary of USMDataTelephoneDetail.
            /// Other elements refer to specific lines by their VirtualLineGuid.
            /// </summary>
            [DataMember]
            public ATGuid VirtualLineGuid { get; private set; }

            /// <summary>
            /// True only when both the string and the URI form are empty, so a line forwarded only
            /// by URI does not count as empty.
            /// </summary>
            public bool IsCallForwardingNumberEmpty
            {
                get
                {
                    return string.IsNullOrEmpty(CallForwardingNumber)
                        && ATUri.IsUriNullOrEmpty(CallForwardingNumberUri);
                }
            }

            /// <summary>
            /// True only when both PartnerNumber and PartnerNumberUri are empty, so a partner known
            /// only by URI still counts as present.
            /// </summary>
            public bool IsPartnerNumberEmpty
            {
                get
                {
                    return string.IsNullOrEmpty(PartnerNumber)
                        && ATUri.IsUriNullOrEmpty(PartnerNumberUri);
                }
            }

            /// <summary>
            /// Partner data and the conference state are optional because line updates without call
            /// data leave them out; AddOrUpdateLine fills them in from the stored line.
            /// </summary>
            public Line(string a_address, CallStates a_callState, LineFlags a_flags, bool a_callForwardingEnabled, ATTSimpleForwardMode a_callForwardingMode, string a_callForwardingNumber,
                ATUri a_callForwardingNumberUri, USMTelephoneAgentState a_acdState, bool a_followMe,
                ATGuid a_lineGuid, ATGuid a_virtualLineGuid, string a_partnerName = null, string a_partnerNumber = null, ATUri a_partnerNumberUri = null, bool a_isConference = false)
            {
                Address = a_address;
                CallState = a_callState;
                Flags = a_flags;
                CallForwardingEnabled = a_callForwardingEnabled;
                CallForwardingNumber = a_callForwardingNumber;
                CallForwardingNumberUri = a_callForwardingNumberUri;
                CallForwardingMode = a_callForwardingMode;
                ACDState = a_acdState;
                FollowMe = a_followMe;
                PartnerName = a_partnerName;
                PartnerNumber = a_partnerNumber;
                PartnerNumberUri = a_partnerNumberUri;
                IsConference = a_isConference;
                LineGuid = a_lineGuid;
                VirtualLineGuid = a_virtualLineGuid;
            }

            public Line Clone()
            {
                // A shallow copy is enough here because the members are strings, enums, bools and
                // ATUri/ATGuid references that this class never changes in place.
                return (Line)MemberwiseClone();
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            /// <summary>
            /// Compares every stored field, so any change, including partner data, counts as a
            /// modification in AddOrUpdateLine and the Set* extensions.
            /// </summary>
            public bool Equals(Line a_other)
            {
                if (a_other == null)
                {
                    return false;
                }
                if (ReferenceEquals(a_other, this))
                {
                    return true;
                }
                return LineGuid == a_other.LineGuid
                    && VirtualLineGuid == a_other.VirtualLineGuid
                    && string.Equals(Address, a_other.Address)
                    && CallState == a_other.CallState
                    && Flags == a_other.Flags
                    && CallForwardingEnabled == a_other.CallForwardingEnabled
                    && string.Equals(CallForwardingNumber, a_other.CallForwardingNumber)
                    && Equals(CallForwardingNumberUri, a_other.CallForwardingNumberUri)
                    && CallForwardingMode == a_other.CallForwardingMode
                    && ACDState == a_other.ACDState
                    && FollowMe == a_other.FollowMe
                    && string.Equals(PartnerName, a_other.PartnerName)
                    && string.Equals(PartnerNumber, a_other.PartnerNumber)
                    && Equals(PartnerNumberUri, a_other.PartnerNumberUri)
                    && IsConference == a_other.IsConference;
            }

            /// <summary>
            /// Keeps unknown data members across a round trip so that newer peers do not lose
            /// fields.
            /// </summary>
            public ExtensionDataObject ExtensionData { get; set; }


            public override string ToString()
            {
                // The format indices do not follow the argument order: {10} is Flags, which is
                // passed last.
                return
                    string.Format(
                        "Line({0}): Address: {1} CallState: {2} Flags: {10} FwdEn: {3}  FwdMode: {4} FwdNumber: {5}, AgentState: {6} PartnerName: {7}, PartnerNumber: {8}, IsConference: {9}",
                        LineGuid, Address,
                        CallState,
                        CallForwardingEnabled,
                        CallForwardingMode,
                        CallForwardingNumber,
                        ACDState,
                        PartnerName,
                        PartnerNumber,
                        IsConference,
                        Flags);
            }
        }

        /// <summary>
        /// Keyed by VirtualLineGuid; AddOrUpdateLine keeps each key equal to its line's
        /// VirtualLineGuid.
        /// </summary>
        [DataMember]
        private Dictionary<ATGuid, Line> m_lines = new Dictionary<ATGuid, Line>();

        /// <summary>
        /// Read-only view of the live dictionary, not a copy, so it shows later adds and removes.
        /// </summary>
        public IReadOnlyDictionary<ATGuid, Line> Lines
        {
            get
            {
                return m_lines;
            }
        }

        /// <summary>
        /// This is the VirtualLineGuid of this users' main line (also known as office line).
        /// WARNING: it is possible that the main line is null, if XpTel is not running and registered on the same machine.
        /// </summary>
        [DataMember]
        public ATGuid MainLineVirtualLineGuid { get; internal set; }

        /// <summary>
        /// Returns null when MainLineVirtualLineGuid is not in the dictionary and there is not
        /// exactly one line, so callers must check for null.
        /// </summary>
        public Line MainLine
        {
            get
            {
                Line mainLine;
                if (m_lines.TryGetValue(MainLineVirtualLineGuid, out mainLine))
                {
                    return mainLine;
                }

                // Backup solution for days when there is only one line.
                // Mainly used for testing purposes, where USMValueProvider only fills Devices resource
                // and not UserData
                if (m_lines.Count == 1)
                {
                    return m_lines.Values.First();
                }

                return null;
            }
        }

        /// <summary>
        /// Picks the first line that has the UserMainLine flag. Dictionary order is not defined, so
        /// the choice among several flagged lines is arbitrary, and the result is null if none is
        /// flagged.
        /// </summary>
        public Line UserMainLine
        {
            get
            {
                // A mask test, because Flags usually carries other bits as well.
                return m_lines.Values.FirstOrDefault(x => (x.Flags & LineFlags.UserMainLine) != 0);
            }
        }

        /// <summary>
        /// Adds the specified line or updates the existing one with the same VirtualLineGuid.
        /// </summary>
        /// <param name="a_line">The line to add to the list of lines.</param>
        /// <returns>True, when this USMDataTelephoneDetail does not contain a line with the same VirtualLineGuid 
        /// or contains one with different details. 
        /// False, when a line with the same VirtualLineGuid and same content
        /// is already contained.
        /// </returns>
        internal bool AddOrUpdateLine(Line a_line)
        {
            // A null line is ignored and reported as unchanged.
            if (a_line == null)
            {
                return false;
            }

            bool wasModified = false;

            Line knownLine;

            // Equal content returns false, so callers can skip notifying anyone when nothing
            // changed.
            if (m_lines.TryGetValue(a_line.VirtualLineGuid, out knownLine))
            {
                // A line exists
                if (!knownLine.Equals(a_line))
                {
                    // ... and is different.
                    wasModified = true;

                    // Replace the GUI line
                    m_lines[a_line.VirtualLineGuid] = a_line;
                    // GUI line doesn't know about conference and internal partner number, take that from the known line
                    a_line.PartnerName = knownLine.PartnerName;
                    // This writes to the new line after it has been stored. Partner and conference
                    // data therefore survive an update, and the caller's object is changed as a
                    // side effect.
                    a_line.PartnerNumber = knownLine.PartnerNumber;
                    a_line.PartnerNumberUri = knownLine.PartnerNumberUri;
                    a_line.IsConference = knownLine.IsConference;
                }
            }
            else
            {
                // Line doesn't exist in our list. 
                wasModified = true;
                // Add it.
                m_lines[a_line.VirtualLineGuid] = a_line;
            }

            return wasModified;
        }

        /// <summary>
        /// Remove the specified line, if it exists.
        /// </summary>
        /// <param name="a_virtualLineGuid">VirtualLineGuid of the line to be removed.</param>
        /// <returns>True, if any remove action was performed. False, otherwise.</returns>
        internal bool RemoveLine(ATGuid a_virtualLineGuid)
        {
            // Returns false for an unknown GUID and leaves MainLineVirtualLineGuid as it is.
            if (m_lines.Remove(a_virtualLineGuid))
            {
                // Additionally, reset MainLineVirtualGuid if the MainLine is the removed line
                if (a_virtualLineGuid == MainLineVirtualLineGuid)
                {
                    // Clearing the main line GUID keeps it from pointing at a line that is gone;
                    // MainLine then only falls back when exactly one line is left.
                    MainLineVirtualLineGuid = ATGuid.Empty;
                }
                return true;
            }
            return false;
        }

        public bool Equals(USMDataTelephoneDetail a_other)
        {
            if (a_other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, a_other))
            {
                return true;
            }
            // The main line has to match as well; after that the comparison goes by key, so
            // dictionary order does not matter.
            if (MainLineVirtualLineGuid == a_other.MainLineVirtualLineGuid
                && m_lines.Count == a_other.m_lines.Count)
            {
                foreach (KeyValuePair<ATGuid, Line> pair in m_lines)
                {
                    Line otherLine;
                    if (!a_other.m_lines.TryGetValue(pair.Key, out otherLine)
                        || !pair.Value.Equals(otherLine))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public USMDataTelephoneDetail Clone()
        {
            var ret = (USMDataTelephoneDetail)MemberwiseClone();
            // The dictionary and every line are rebuilt, so changing a line in the clone through
            // the internal setters leaves the original untouched.
            ret.m_lines = new Dictionary<ATGuid, Line>();
            m_lines.ForEach(it =>
                {
                    ret.m_lines.Add(it.Key, it.Value.Clone());
                });
            return ret;
        }

        #region Implementation of ICloneable
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion



        public ExtensionDataObject ExtensionData { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("USMDataTelephoneDetail: ");
            // Exceptions are caught so that ToString never throws from logging code; the message
            // and stack trace end up in the text instead.
            try
            {
                bool first = true;
                m_lines.ForEach(line =>
                    {
                        if (first)
                            first = false;
                        else
                            sb.AppendLine();

                        // Marks the configured main line; a MainLine found through the single-line
                        // fallback is not marked.
                        if (line.Value.VirtualLineGuid == MainLineVirtualLineGuid)
                            sb.Append("MAINLINE-");

                        sb.Append(line);
                    });
            }
            catch (Exception e)
            {
                sb.Append(e.Message);
                sb.Append(e.StackTrace);
            }
            return sb.ToString();
        }
    }
}
