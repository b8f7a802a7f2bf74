/*
 * Holds one named dial parameter set: country, city and office pre-dial digits, the main number,
 * the internal number length, two flags for removing the office pre-dial on incoming and outgoing
 * calls, and an extended-settings DataSet. An instance comes from one of the constructors or from
 * deserialization, after which a callback relabels the modify timestamp as UTC. The Param
 * constants hold private field names, and AddChangeListener passes them, together with the
 * ExtendedSettings property name, to the base class change listener.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGDialParam : CFGBaseDirectoryObjectWithDCObjectInfo, IATVisualParamObjectExtendedSettings
    {
        /// <summary>
        /// Each value is the name of the private field it describes, not the public property.
        /// AddChangeListener passes these strings on, so a renamed field and its constant would no
        /// longer match.
        /// </summary>
        public const string ParamName = "m_name";
        public const string ParamCountryPreDialNumber = "m_countryPreDialNumber";
        public const string ParamCityPreDialNumber = "m_cityPreDialNumber";
        public const string ParamMainNumber = "m_mainNumber";
        public const string ParamLenInternalNumber = "m_lenInternalNumber";
        public const string ParamOfficePreDialNumber = "m_officePreDialNumber";
        public const string ParamOfficePreDialNumberPrivate = "m_officePreDialNumberPrivate";
        public const string ParamIncomingEleminateOfficePreDialNumber = "m_incomingEleminateOfficePreDialNumber";
        public const string ParamPageOutcomingEleminateOfficePreDialNumber = "m_outcomingEleminateOfficePreDialNumber";

        [DataMember] private string m_name;
        [DataMember] private string m_countryPreDialNumber;
        [DataMember] private string m_cityPreDialNumber;
        [DataMember] private string m_mainNumber;
        [DataMember] private int m_lenInternalNumber;
        [DataMember] private string m_officePreDialNumber;
        [DataMember] private string m_officePreDialNumberPrivate;
        [DataMember] private bool m_incomingEleminateOfficePreDialNumber;
        [DataMember] private bool m_outcomingEleminateOfficePreDialNumber;
        [DataMember] private DateTime m_modifyTimeStamp;
        [DataMember] private ATGuid m_guid;

        /// <summary>
        /// Chains to the full constructor with ATGuid.EmptyGuid() as the identifier, for a set
        /// without an assigned guid. All other arguments pass through unchanged.
        /// </summary>
        public CFGDialParam(string a_name, DateTime a_modifyTimeStamp, string a_countryPreDialNumber, string a_cityPreDialNumber, string a_mainNumber, int a_lenInternalCallNumber, string a_officePreDialNumber, string a_officePreDialNumberPrivate, bool a_incomingEleminateOfficePreDialNumber, bool a_outcomingEleminateOfficePreDialNumber, DataSet a_parameters) : this(ATGuid.EmptyGuid(), a_name, a_modifyTimeStamp, a_countryPreDialNumber, a_cityPreDialNumber, a_mainNumber, a_lenInternalCallNumber, a_officePreDialNumber, a_officePreDialNumberPrivate, a_incomingEleminateOfficePreDialNumber, a_outcomingEleminateOfficePreDialNumber, a_parameters)
        {
        }

        /// <summary>
        /// Copies the arguments one to one: a_lenInternalCallNumber goes into m_lenInternalNumber
        /// and a_parameters becomes ExtendedSettings. Nothing is checked, so null strings and any
        /// int are stored as given.
        /// </summary>
        public CFGDialParam(ATGuid a_guid, string a_name, DateTime a_modifyTimeStamp, string a_countryPreDialNumber, string a_cityPreDialNumber, string a_mainNumber, int a_lenInternalCallNumber, string a_officePreDialNumber, string a_officePreDialNumberPrivate, bool a_incomingEleminateOfficePreDialNumber, bool a_outcomingEleminateOfficePreDialNumber, DataSet a_parameters)
        {
            m_guid = a_guid;
            m_name = a_name;
            m_modifyTimeStamp = a_modifyTimeStamp;
            m_countryPreDialNumber = a_countryPreDialNumber;
            m_cityPreDialNumber = a_cityPreDialNumber;
            m_mainNumber = a_mainNumber;
            m_lenInternalNumber = a_lenInternalCallNumber;
            m_officePreDialNumber = a_officePreDialNumber;
            m_officePreDialNumberPrivate = a_officePreDialNumberPrivate;
            m_incomingEleminateOfficePreDialNumber = a_incomingEleminateOfficePreDialNumber;
            m_outcomingEleminateOfficePreDialNumber = a_outcomingEleminateOfficePreDialNumber;
            ExtendedSettings = a_parameters;
        }

        public string Name
        {
            get => m_name;
            set => m_name = value;
        }

        public DateTime ModifyTimeStamp => m_modifyTimeStamp;

        /// <summary>
        /// DateTime.SpecifyKind only changes the Kind and leaves the clock value as it is. A
        /// deserialized 10:00 with Kind Unspecified becomes 10:00 Utc, not a converted time.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            this.m_modifyTimeStamp = DateTime.SpecifyKind(m_modifyTimeStamp, DateTimeKind.Utc);
        }

        public string CountryPreDialNumber
        {
            get => m_countryPreDialNumber;
            set => m_countryPreDialNumber = value;
        }

        public string CityPreDialNumber
        {
            get => m_cityPreDialNumber;
            set => m_cityPreDialNumber = value;
        }

        public string MainNumber
        {
            get => m_mainNumber;
            set => m_mainNumber = value;
        }

        public int LenInternalNumber
        {
            get => m_lenInternalNumber;
            set => m_lenInternalNumber = value;
        }

        public string OfficePreDialNumber
        {
            get => m_officePreDialNumber;
            set => m_officePreDialNumber = value;
        }

        public string OfficePreDialNumberPrivate
        {
            get => m_officePreDialNumberPrivate;
            set => m_officePreDialNumberPrivate = value;
        }

        public bool IncomingEleminateOfficePreDialNumber
        {
            get => m_incomingEleminateOfficePreDialNumber;
            set => m_incomingEleminateOfficePreDialNumber = value;
        }

        public bool OutcomingEleminateOfficePreDialNumber
        {
            get => m_outcomingEleminateOfficePreDialNumber;
            set => m_outcomingEleminateOfficePreDialNumber = value;
        }

        /// <summary>
        /// Has no setter; the value is fixed by the constructor or by deserialization, and it is
        /// the empty guid when the shorter constructor was used.
        /// </summary>
        public ATGuid Guid => m_guid;

        [ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.ExtendedSettings)]
        [DataMember]
        public DataSet ExtendedSettings { get; set; }

        /// <summary>
        /// A stored flag that this class never sets itself.
        /// </summary>
        [DataMember]
        public bool ExtendedSettingsModified { get; set; }

        /// <summary>
        /// Registers one listener under the type name, watching the nine field names from the Param
        /// constants plus ExtendedSettings. ModifyTimeStamp, Guid and ExtendedSettingsModified are
        /// not watched.
        /// </summary>
        public void AddChangeListener()
        {
            base.AddChangeListener(new ATVisualParamChangeListener(nameof(CFGDialParam), new string[] {
                CFGDialParam.ParamCityPreDialNumber,
                CFGDialParam.ParamCountryPreDialNumber,
                CFGDialParam.ParamIncomingEleminateOfficePreDialNumber,
                CFGDialParam.ParamLenInternalNumber,
                CFGDialParam.ParamMainNumber,
                CFGDialParam.ParamName,
                CFGDialParam.ParamOfficePreDialNumber,
                CFGDialParam.ParamOfficePreDialNumberPrivate,
                CFGDialParam.ParamPageOutcomingEleminateOfficePreDialNumber,
                "ExtendedSettings"}));
        }

        /// <summary>
        /// The text form is the name, which is null when Name is null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
