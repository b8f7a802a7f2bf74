/*
 * Stores one set of FMC feature settings: four call numbers, follow-me and softphone switches, SIP
 * credentials, softphone client identities, free-form extended key/value pairs, device partner
 * numbers and two integer bit sets. Values come in through the constructors, through an option
 * string read with the ATTCltRoot getters, or through the binary serialization constructor. They
 * go out through SerializeData, GetObjectData, ToString and Clone. The identities, extended pairs
 * and partner numbers are flattened to ';'-separated text by private helper pairs, and both
 * serialization paths share those helpers. Localized test call numbers are not stored separately
 * but parsed on demand from the "TestCallNumbers" extended entry.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Telephony.Fmc;
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Linq;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Supports both ISerializable binary streaming, which is versioned by m_streamVersion, and a
    /// flat option-string form, which is written by SerializeData and read by ParseFeatureFmcData.
    /// </summary>
    [Serializable]
    public class ATTFmcData : ISerializable, ICloneable
    {
        /// <summary>
        /// Feature kind, which is set to FEATURE_FMC_NUMBER by every public constructor; ParseData
        /// only parses when it has that value.
        /// </summary>
        private enumFeatures m_nType;
        private enumFeatureStates m_nState;
        /// <summary>
        /// The four call-number fields start as empty instances, so the getters never return null;
        /// the setters reset them in place rather than storing null.
        /// </summary>
        private ATTCallNumber m_fmcNumber = new ATTCallNumber();
        private ATTCallNumber m_oneNumber = new ATTCallNumber();
        private ATTCallNumber m_redirectingId = new ATTCallNumber();
        private ATTCallNumber m_fallbackNumber = new ATTCallNumber();
        private bool m_followMe;
        private bool m_softPhone;
        private string m_followMeFwdNr = "";
        private string m_tag = "";
        private string m_sipUserName = "";
        private string m_sipPassword = "";
        /// <summary>
        /// Count of registered softphone clients; when no "SoftphoneDeviceTypes" option is present,
        /// ParseFeatureFmcData also uses it to choose the default device types.
        /// </summary>
        private int m_softphoneClientCount;
        /// <summary>
        /// Client identities keyed by Guid; they are flattened as "guid=name;guid=name".
        /// </summary>
        private readonly Dictionary<Guid, string> m_softphoneClientIdentities = new Dictionary<Guid, string>();
        /// <summary>
        /// Free-form key/value pairs flattened as "key=value;key=value"; a key or value containing
        /// ';' or '=' does not survive that round trip.
        /// </summary>
        private readonly Dictionary<string, string> m_extended = new Dictionary<string, string>();
        private readonly List<string> m_devicePartnerNumbers = new List<string>();
        /// <summary>
        /// Lazily filled cache of (number, culture) pairs parsed from Extended["TestCallNumbers"];
        /// it is not part of any serialized form.
        /// </summary>
        private readonly List<Tuple<string, CultureInfo>> m_testCallNumbers = new List<Tuple<string, CultureInfo>>();
        /// <summary>
        /// Raw bit values exposed through FmcDeviceFlags and SoftphoneDeviceTypes; both are written
        /// by both serialization paths.
        /// </summary>
        private int m_fmcDeviceFlags = 0;
        private int m_softphoneDeviceTypes = 0;

        /// <summary>
        /// Yields an object in the off state with all numbers empty, follow-me and softphone off.
        /// </summary>
        public ATTFmcData()
            : this(enumFeatureStates.FEATURESTATE_OFF, null, null, false, false)
        {}
        /// <summary>
        /// m_nType has to be assigned before ParseData, because ParseData only reads the option
        /// data when the type is FEATURE_FMC_NUMBER.
        /// </summary>
        public ATTFmcData(enumFeatureStates a_nState, object a_data, CnoServiceClass a_cnoService)
        {
            m_nState = a_nState;
            m_nType = enumFeatures.FEATURE_FMC_NUMBER;            
            this.ParseData(a_data, a_cnoService);
        }

        /// <summary>
        /// A null number argument leaves the matching field as its empty instance, because the
        /// property setters clear it instead of storing null.
        /// </summary>
        public ATTFmcData(enumFeatureStates a_nState, ATTCallNumber a_fmcNumber = null, ATTCallNumber a_oneNumber = null,
            bool a_followMe = false, bool a_softPhone = false)
        {
            m_nState = a_nState;
            m_nType = enumFeatures.FEATURE_FMC_NUMBER;
            this.FmcNumber = a_fmcNumber;
            this.RedirectingId = ATTCallNumber.Empty;
            this.OneNumber = a_oneNumber;
            this.FollowMe = a_followMe;
            this.Softphone = a_softPhone;
        }

        /// <summary>
        /// Chains to the plain-number constructor, which sets the bool FollowMe, and then also
        /// records the richer follow-me state.
        /// </summary>
        public ATTFmcData(enumFeatureStates a_nState, ATTCallNumber a_fmcNumber, ATTCallNumber a_oneNumber, bool a_followMeDownInfo, ATTFollowMe a_followMeUpInfo, bool a_softPhone)
            : this(a_nState, a_fmcNumber, a_oneNumber, a_followMeDownInfo, a_softPhone)
        {
            this.FollowMeState = a_followMeUpInfo;
        }

        /// <summary>
        /// Used by Clone to carry over the client count and a copy of the identity pairs; a null
        /// dictionary leaves the identities empty.
        /// </summary>
        internal ATTFmcData(enumFeatureStates a_nState, int a_softphoneClientCount, IReadOnlyDictionary<Guid, string> a_softphoneClientIdentities)
             : this(a_nState, null, null, false, false)
        {
            m_softphoneClientCount = a_softphoneClientCount;
            if (a_softphoneClientIdentities != null)
                a_softphoneClientIdentities.ForEach(it => m_softphoneClientIdentities.Add(it.Key, it.Value));
        }
        
        public ATTCallNumber FmcNumber
        {
            get { return m_fmcNumber; }
            // Null clears the current instance in place, so any other holder of that same
            // reference also sees it emptied; a non-null value is stored by reference, not copied.
            private set { if (value == null) m_fmcNumber.Clear();  else m_fmcNumber = value; }
        }

        public ATTCallNumber OneNumber
        {
            get { return m_oneNumber; }
            internal set { if (value == null) m_oneNumber.Clear(); else m_oneNumber = value; }
        }

        public ATTCallNumber RedirectingId
        {
            get { return m_redirectingId; }
            set { if (value == null) m_redirectingId.Clear(); else m_redirectingId = value; }
        }
        
        public ATTCallNumber FallbackNumber
        {
            get { return m_fallbackNumber; }
            set { if (value == null) m_fallbackNumber.Clear(); else m_fallbackNumber = value; }
        }

        public string FollowMeFwdNr
        {
            get { return m_followMeFwdNr; }
            private set { if (value == null) m_followMeFwdNr = string.Empty; else m_followMeFwdNr = value; }
        }

        public bool FollowMe
        {
            get { return m_followMe; }
            private set { m_followMe = value; }
        }

        public ATTFollowMe FollowMeState
        {
            get; private set;
        }

        public bool Softphone
        {
            get { return m_softPhone; }
            set { m_softPhone = value; }
        }

        public string SipUserName
        {
            get { return m_sipUserName; }
            // Both null and "" are stored as string.Empty, so the getter never returns null; the
            // same holds for SipPassword below.
            set { m_sipUserName = string.IsNullOrEmpty(value) ? string.Empty : value; }
        }

        public string SipPassword
        {
            get { return m_sipPassword; }
            set { m_sipPassword = string.IsNullOrEmpty(value) ? string.Empty : value;  }
        }

        /// <summary>
        /// Defines the network name for kind of fmc intern  (linedn, standard, ...)
        /// </summary>
        public string Tag
        {
            get { return m_tag; }
            set { if (value == null) m_tag = ""; else m_tag = value; }
        }

        /// <summary>
        /// Returns the app specific count of registered softphone clients.
        /// <para>The returned value provides a live view to the underlying count.</para>
        /// <para>In case, the configuration does not provide this field, a reasonable default value is inferred from the configuration.</para>
        /// </summary>
        public int SoftphoneClientCount
        {
            get { return m_softphoneClientCount; }
        }

        /// <summary>
        /// Returns the app specific softphone client identities keyed by the respective ClientID as denoted by BCMA.
        /// <para>The returned value provides a live view to the underlying dictionary.</para>
        /// <para>In case, the configuration does not provide this field, an empty set is returned.</para>
        /// </summary>
        public IReadOnlyDictionary<Guid, string> SoftphoneClientIdentities
        {
            get { return m_softphoneClientIdentities; }
        }

        /// <summary>
        /// Returns the app specific device types supported by a Softphone.
        /// </summary>
        public ATTFmcDeviceTypes SoftphoneDeviceTypes
        {
            // Casts the raw int stored by ParseFeatureFmcData, the serialization constructor or
            // Clone; there is no public setter.
            get { return (ATTFmcDeviceTypes)m_softphoneDeviceTypes;  }
        }

        /// <summary>
        /// Returns the app specific device flags set.
        /// </summary>
        public int FmcDeviceFlags
        {
            get { return m_fmcDeviceFlags; }
            set { m_fmcDeviceFlags = value; }
        }

        public IReadOnlyDictionary<string, string> Extended
        {
            get { return m_extended; }
            // Replaces the whole content: the old pairs are dropped first, and null leaves the
            // dictionary empty. The cached TestCallNumbers list is not touched here.
            set { m_extended.Clear(); if (value != null) value.ForEach(it => m_extended.Add(it.Key, it.Value)); }
        }

        public enumFeatureStates State
        {
            get { return m_nState; }
            internal set { m_nState = value; }
        }

        public IReadOnlyList<String> DevicePartnerNumbers
        {
            get { return m_devicePartnerNumbers; }
        }

        public IReadOnlyList<Tuple<string, CultureInfo>> TestCallNumbers
        {
            // Parses only while the cache is empty, so the first non-empty result is kept for the
            // lifetime of the object; with no usable entry, parsing is retried on every call.
            get
            {
                if (m_testCallNumbers.Count == 0)
                {
                    try
                    {
                        string value;
                        // For example, "de:0800123|en:0900456" yields ("0800123", de) and
                        // ("0900456", en).
                        if (Extended.TryGetValue("TestCallNumbers", out value) && !string.IsNullOrEmpty(value))
                        {
                            // Test numbers are provided in the format "<LANG>:<NUMBER>|<LANG>:<NUMBER>|...|<LANG>:<NUMBER>"
                            var l_numbers = value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach(var numbersForLanguage in l_numbers)
                            {
                                var numberAndLanguage = numbersForLanguage.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                // An entry without exactly one ':' separator, such as "en" alone,
                                // is skipped. An unknown culture name throws inside the catch
                                // below, keeping only the entries added before it.
                                if (numberAndLanguage.Length == 2)
                                    m_testCallNumbers.Add(new Tuple<string, CultureInfo>(numberAndLanguage[1], new CultureInfo(numberAndLanguage[0])));
                            }
                        }
                    }
                    catch { }
                } 
                return m_testCallNumbers.AsReadOnly();
            }
        }

        /// <summary>
        /// Resets all stored settings to their off or empty values, clearing the number instances
        /// in place; m_nType and the TestCallNumbers cache are left as they are.
        /// </summary>
        public void Clear()
        {
            m_nState = enumFeatureStates.FEATURESTATE_OFF;
            m_fmcNumber.Clear();
            m_oneNumber.Clear();
            m_redirectingId.Clear();
            m_followMe = false;
            this.FollowMeState = ATTFollowMe.Unsupported;
            m_followMeFwdNr = "";
            m_tag = "";
            m_sipPassword = "";
            m_sipUserName = "";
            m_softPhone = false;
            m_fallbackNumber.Clear();
            m_softphoneClientCount = 0;
            m_softphoneClientIdentities.Clear();
            m_extended.Clear();
            m_devicePartnerNumbers.Clear();
            m_fmcDeviceFlags = 0;
            m_softphoneDeviceTypes = 0;
        }
        
        private void ParseData(object a_data, CnoServiceClass a_cnoService)
        {
            if (m_nType == enumFeatures.FEATURE_FMC_NUMBER)
                this.ParseFeatureFmcData(a_data, a_cnoService);
        }

        /// <summary>
        /// The four numbers are cleared first, so when a_data is null or no CnoServiceClass is
        /// given they stay empty.
        /// </summary>
        private void ParseFeatureFmcData(object a_data, CnoServiceClass a_cnoService)
        {
            m_fmcNumber.Clear();
            m_oneNumber.Clear();
            m_redirectingId.Clear();
            m_fallbackNumber.Clear();

            if (a_data != null)
            {
                String fmcNr = ATTCltRoot.GetOptionString(a_data, "FmcNumber", "");
                String oneNr = ATTCltRoot.GetOptionString(a_data, "OneNumber", "");
                String rdrctNr = ATTCltRoot.GetOptionString(a_data, "RedirectId", "");
                String fbNr = ATTCltRoot.GetOptionString(a_data, "FallbackNumber", "");

                m_followMeFwdNr = ATTCltRoot.GetOptionString(a_data, "FollowMeFwdNumber", "");
                m_followMe = ATTCltRoot.GetOptionBool(a_data, "FollowMe", false);
                this.FollowMeState = (ATTFollowMe)ATTCltRoot.GetOptionInt(a_data, "FollowMeState", 0);

                m_softPhone = ATTCltRoot.GetOptionBool(a_data, "Softphone", false);
                m_tag = ATTCltRoot.GetOptionString(a_data, "Tag", "");
                m_sipPassword = ATTCltRoot.GetOptionString(a_data, "SipPassword", "");
                m_sipUserName = ATTCltRoot.GetOptionString(a_data, "SipUsername", "");
                // Numbers are only built when a CnoServiceClass is available: each dialable string
                // is converted to display form and wrapped together with that service.
                if (a_cnoService != null)
                {
                    fmcNr = a_cnoService.DialableToDisplay(fmcNr);
                    m_fmcNumber = new ATTCallNumber(fmcNr, a_cnoService);
                    oneNr = a_cnoService.DialableToDisplay(oneNr);
                    m_oneNumber = new ATTCallNumber(oneNr, a_cnoService);
                    rdrctNr = a_cnoService.DialableToDisplay(rdrctNr);
                    m_redirectingId = new ATTCallNumber(rdrctNr, a_cnoService);
                    fbNr = a_cnoService.DialableToDisplay(fbNr);
                    m_fallbackNumber = new ATTCallNumber(fbNr, a_cnoService);
                }
                // The client count must be read before SoftphoneDeviceTypes, because that option's
                // default depends on it: a count of 2 with no SoftphoneDeviceTypes entry gives 255
                // (0xFF), a count of 0 gives 0.
                m_softphoneClientCount = ATTCltRoot.GetOptionInt(a_data, "SoftphoneClientCount", 0);
                StringToSoftphoneClientIdentities(ATTCltRoot.GetOptionString(a_data, "SoftphoneClientIdentities", ""));
                StringToExtended(ATTCltRoot.GetOptionString(a_data, "Extended", ""));
                SetStringToDevicePartnerNumbers(ATTCltRoot.GetOptionString(a_data, "DevicePartnerNumbers", ""));
                m_fmcDeviceFlags = ATTCltRoot.GetOptionInt(a_data, "FmcDeviceFlags", 0);
                m_softphoneDeviceTypes = ATTCltRoot.GetOptionInt(a_data, "SoftphoneDeviceTypes", m_softphoneClientCount > 0 ? 255 : 0);
            }
        }

        /// <summary>
        /// Appends the settings as options to a_data, treating null as ""; ParseFeatureFmcData
        /// reads the same option names back.
        /// </summary>
        public void SerializeData(ref string a_data, CnoServiceClass a_cnoService)
        {
            if (a_data == null)
                a_data = "";

            // Each number is rebuilt with a_cnoService before formatting. FmcNumber and OneNumber
            // are written in international flat form, while RedirectId and FallbackNumber are
            // written in dialable form.
            ATTCallNumber fmcNr = new ATTCallNumber(m_fmcNumber.GetCallNumber(), a_cnoService);
            ATTCltRoot.AddOptionString(ref a_data, "FmcNumber", fmcNr.GetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT));

            ATTCallNumber oneNr = new ATTCallNumber(m_oneNumber.GetCallNumber(), a_cnoService);
            ATTCltRoot.AddOptionString(ref a_data, "OneNumber", oneNr.GetCallNumber(enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT));

            ATTCallNumber rdrNr = new ATTCallNumber(m_redirectingId.GetCallNumber(), a_cnoService);
            ATTCltRoot.AddOptionString(ref a_data, "RedirectId", rdrNr.GetCallNumber(enumCallNumberFormat.CNFMT_DIALABLE));

            ATTCallNumber fbNr = new ATTCallNumber(m_fallbackNumber.GetCallNumber(), a_cnoService);
            ATTCltRoot.AddOptionString(ref a_data, "FallbackNumber", fbNr.GetCallNumber(enumCallNumberFormat.CNFMT_DIALABLE));

            ATTCltRoot.AddOptionString(ref a_data, "FollowMeFwdNumber", m_followMeFwdNr);
            ATTCltRoot.AddOptionBool(ref a_data, "FollowMe", m_followMe);
            ATTCltRoot.AddOptionInt(ref a_data, "FollowMeState", (int)this.FollowMeState);

            ATTCltRoot.AddOptionBool(ref a_data, "Softphone", m_softPhone);
            ATTCltRoot.AddOptionString(ref a_data, "Tag", m_tag);
            ATTCltRoot.AddOptionString(ref a_data, "SipPassword", m_sipPassword);
            ATTCltRoot.AddOptionString(ref a_data, "SipUsername", m_sipUserName);
            // The three collections go out in the ';'-separated forms produced by the private
            // helpers; the test-call cache is not written, because it is derived from Extended.
            ATTCltRoot.AddOptionString(ref a_data, "Extended", this.ExtendedToString());
            ATTCltRoot.AddOptionString(ref a_data, "DevicePartnerNumbers", this.DevicePartnerNumbersToString());
            ATTCltRoot.AddOptionInt(ref a_data, "SoftphoneClientCount", m_softphoneClientCount);
            ATTCltRoot.AddOptionString(ref a_data, "SoftphoneClientIdentities", this.SoftphoneClientIdentitiesToString());
            ATTCltRoot.AddOptionInt(ref a_data, "FmcDeviceFlags", m_fmcDeviceFlags);
            ATTCltRoot.AddOptionInt(ref a_data, "SoftphoneDeviceTypes", m_softphoneDeviceTypes);
        }

        /// <summary>
        /// Without a culture, the current resource culture is used. The first entry with the same
        /// two-letter language wins, so "de-AT" matches a "de" entry. If none matches, the first
        /// entry is returned; with no entries or on any exception, the result is "".
        /// </summary>
        public string GetTestCallNumber(CultureInfo a_culture = null)
        {
            var testCallNumbers = this.TestCallNumbers;
            if (testCallNumbers.Count == 0)
                return string.Empty;
            try
            {
                if (a_culture == null)
                    a_culture = ATResourceServices.CurrentResourceCultureInfo;
                var firstTestCallNumber = testCallNumbers.FirstOrDefault(x => x.Item2.TwoLetterISOLanguageName == a_culture.TwoLetterISOLanguageName);
                if (firstTestCallNumber != null)
                    return firstTestCallNumber.Item1;
                if (testCallNumbers.Count > 0)
                    return testCallNumbers[0].Item1;
            }
            catch { }
            return string.Empty;
        }

        public override string ToString()
        {
            // The SIP password is shown as "***" when set and as nothing when empty; the two bit
            // sets are printed in hexadecimal.
            return $"ATTFmcData(State={m_nState}, FmcNumber={m_fmcNumber.GetCallNumber()}, OneNumber={m_oneNumber.GetCallNumber()}, FollowMe={m_followMe}/{m_followMeFwdNr}, FollowMeState={this.FollowMeState}, Softphone={m_softPhone}, SoftphoneClientCount={m_softphoneClientCount}, Tag={m_tag}, DevicePartnerNumbers={this.DevicePartnerNumbersToString()}, SipUsername={m_sipUserName}, SipPassword={(string.IsNullOrEmpty(m_sipPassword) ? string.Empty : "***")}, FmcDeviceFlags=0x{m_fmcDeviceFlags:X}, SoftphoneDeviceTypes=0x{m_softphoneDeviceTypes:X})";
        }

        /// <summary>
        /// Field initializers still run in this constructor, so every field that an older stream
        /// lacks keeps its initial value.
        /// </summary>
        protected ATTFmcData(SerializationInfo info, StreamingContext context)
        {
            byte version = info.GetByte("ver");

            m_nState = (enumFeatureStates)info.GetUInt32("state");
            m_fmcNumber = (ATTCallNumber)info.GetValue("fmcFmc", typeof(ATTCallNumber));
            m_oneNumber = (ATTCallNumber)info.GetValue("fmcOne", typeof(ATTCallNumber));
            m_redirectingId = (ATTCallNumber)info.GetValue("fmcRedirecting", typeof(ATTCallNumber));
            m_fallbackNumber = (ATTCallNumber)info.GetValue("fmcFallback", typeof(ATTCallNumber));

            m_followMe = info.GetBoolean("fmcFollowMe");
            m_softPhone   = info.GetBoolean("fmcSoftphone");
            m_followMeFwdNr = info.GetString("fmcFollowMeFwdNumber");
            m_tag = info.GetString("fmcTag");

            m_softphoneClientCount = info.GetInt32("fmcSoftphoneClientCount");
            this.StringToSoftphoneClientIdentities(info.GetString("fmcSoftphoneClientIdentities"));
            this.StringToExtended(info.GetString("fmcExtended"));

            // Each later field is read only when the stream's version is above the one that lacks
            // it. For example, a version 3 stream supplies FollowMeState and DevicePartnerNumbers
            // but no SIP credentials, FmcDeviceFlags or SoftphoneDeviceTypes.
            if (version > 1)
            {
                FollowMeState = (ATTFollowMe)info.GetInt32("FollowMeState");
            }
            if (version > 2)
            {
                SetStringToDevicePartnerNumbers(info.GetString("DevicePartnerNumbers"));
            }
            if (version > 3)
            {
                m_sipPassword = info.GetString("SipPassword");
                m_sipUserName = info.GetString("SipUsername");
            }
            if (version > 4)
            {
                m_fmcDeviceFlags = info.GetInt32("FmcDeviceFlags");
            }
            if (version > 5)
            {
                m_softphoneDeviceTypes = info.GetInt32("SoftphoneDeviceTypes");
            }
        }

        /// <summary>
        /// Version written with every stream; adding a field needs a higher value here and a
        /// matching version check in the serialization constructor.
        /// </summary>
        private const byte m_streamVersion = 6;
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Every field is written at the current version, and the constructor reads back those
            // that its version checks allow.
            info.AddValue("ver", m_streamVersion);

            info.AddValue("state", (UInt32)m_nState);
            info.AddValue("fmcFmc", m_fmcNumber, m_fmcNumber.GetType());
            info.AddValue("fmcOne", m_oneNumber, m_oneNumber.GetType());
            info.AddValue("fmcRedirecting", m_redirectingId, m_redirectingId.GetType());
            info.AddValue("fmcFallback", m_fallbackNumber, m_fallbackNumber.GetType());

            info.AddValue("fmcFollowMe", m_followMe);
            info.AddValue("fmcSoftphone", m_softPhone);
            info.AddValue("fmcFollowMeFwdNumber", m_followMeFwdNr);
            info.AddValue("fmcTag", m_tag);
            info.AddValue("SipPassword", m_sipPassword);
            info.AddValue("SipUsername", m_sipUserName);
            
            info.AddValue("fmcSoftphoneClientCount", m_softphoneClientCount);
            info.AddValue("fmcSoftphoneClientIdentities", this.SoftphoneClientIdentitiesToString());
            info.AddValue("fmcExtended", this.ExtendedToString());

            info.AddValue("FollowMeState", (int)this.FollowMeState);
            info.AddValue("DevicePartnerNumbers", this.DevicePartnerNumbersToString());
            info.AddValue("FmcDeviceFlags", m_fmcDeviceFlags);
            info.AddValue("SoftphoneDeviceTypes", m_softphoneDeviceTypes);                
        }

        /// <summary>
        /// The internal constructor copies the client count and identities. The four numbers go
        /// through ATTCallNumber.Clone(false), while the strings and value fields are assigned
        /// directly.
        /// </summary>
        object ICloneable.Clone()
        {
            ATTFmcData l_data = new ATTFmcData(m_nState, m_softphoneClientCount, m_softphoneClientIdentities)
            {
                FmcNumber = m_fmcNumber.Clone(false),
                OneNumber = m_oneNumber.Clone(false),
                RedirectingId = m_redirectingId.Clone(false),
                FallbackNumber = m_fallbackNumber.Clone(false),
                FollowMe = m_followMe,
                FollowMeState = FollowMeState,
                Softphone = m_softPhone,
                FollowMeFwdNr = m_followMeFwdNr,
                Tag = m_tag,
                SipPassword = m_sipPassword,
                SipUserName = m_sipUserName
            };
            // The extended pairs and partner numbers go into the copy's own collections, so later
            // changes to either object do not affect the other. The test-call cache starts empty
            // and is re-derived from Extended on demand.
            m_extended.ForEach(it => l_data.m_extended.Add(it.Key, it.Value));
            l_data.m_devicePartnerNumbers.AddRange(m_devicePartnerNumbers);
            l_data.FmcDeviceFlags = m_fmcDeviceFlags;
            l_data.m_softphoneDeviceTypes = m_softphoneDeviceTypes;

            return l_data;
        }

        public ATTFmcData Clone()
        {
            // Typed wrapper around the explicit ICloneable implementation.
            return (this as ICloneable).Clone() as ATTFmcData;
        }

        private string SoftphoneClientIdentitiesToString()
        {
            // Aggregate without a seed throws on an empty sequence, so the empty case returns ""
            // before it is reached.
            if (m_softphoneClientIdentities.Count == 0)
                return string.Empty;
            // For example, two clients give "guid1=name1;guid2=name2".
            return m_softphoneClientIdentities.Select(x => x.Key.ToString() + "=" + x.Value).Aggregate((s1, s2) => s1 + ";" + s2);
        }

        /// <summary>
        /// Rebuilds the identities from "guid=name;..." text. An entry whose name contains '='
        /// splits into more than two parts and is dropped, as is an entry with an unparsable Guid;
        /// for a repeated Guid, the first name is kept.
        /// </summary>
        private void StringToSoftphoneClientIdentities(string a_identities)
        {
            m_softphoneClientIdentities.Clear();
            if (string.IsNullOrEmpty(a_identities))
                return;
            try
            {
                var l_identities = a_identities.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var l_identity in l_identities)
                {
                    var l_pair = l_identity.Split(new char[] { '=' }, StringSplitOptions.None);
                    Guid l_clientId;
                    if (l_pair.Count() == 2 && Guid.TryParse(l_pair[0], out l_clientId) && !m_softphoneClientIdentities.ContainsKey(l_clientId))
                        m_softphoneClientIdentities.Add(l_clientId, l_pair[1]);
                }
            }
            catch {}
        }

        private string ExtendedToString()
        {
            // Same empty guard as for the identities, because Aggregate needs at least one
            // element.
            if (m_extended.Count == 0)
                return string.Empty;
            return m_extended.Select(x => x.Key + "=" + x.Value).Aggregate((s1, s2) => s1 + ";" + s2);
        }

        /// <summary>
        /// Entries with an empty key, or with not exactly one '=', are skipped. A repeated key
        /// makes ToDictionary throw before anything is added, so such input leaves Extended empty:
        /// "a=1;a=2" yields no pairs at all.
        /// </summary>
        private void StringToExtended(string a_extended)
        {
            m_extended.Clear();
            if (string.IsNullOrEmpty(a_extended))
                return;
            try
            {
                var l_ext = a_extended.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                .Select(item => item.Split(new char[] { '=' }, StringSplitOptions.None))
                                .Where(pair => pair.Length == 2 && !string.IsNullOrEmpty(pair[0]))
                                .ToDictionary(s => s[0], s => s[1] == null ? string.Empty : s[1]);
                l_ext.ForEach(it => m_extended.Add(it.Key, it.Value));
            }
            catch { }
        }

        /// <summary>
        /// For example, the numbers ["100", "200"] give "100;200"; an empty list gives "", since
        /// the unseeded Aggregate would throw on it.
        /// </summary>
        private string DevicePartnerNumbersToString()
        {
            if (m_devicePartnerNumbers == null)
            {
                return string.Empty;
            }
            if (m_devicePartnerNumbers.Count == 0)
            {
                return string.Empty;
            }
            //Bei example: 2342342342;2342342343
            return m_devicePartnerNumbers.Aggregate((s1, s2) => s1 + ";" + s2);
        }

        /// <summary>
        /// Empty segments are dropped, so "100;;200" yields ["100", "200"]; entries are stored as
        /// given, without trimming or validation.
        /// </summary>
        private void SetStringToDevicePartnerNumbers(string a_devicePartnerNumbers)
        {
            m_devicePartnerNumbers.Clear();
            if (string.IsNullOrEmpty(a_devicePartnerNumbers))
            {
                return;
            }
            try
            {
                //Bespiel input: 2342342342;2342342343
                var l_numbers = a_devicePartnerNumbers.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var l_number in l_numbers)
                {
                    m_devicePartnerNumbers.Add(l_number);
                }
            }
            catch { }
        }
    }
}
