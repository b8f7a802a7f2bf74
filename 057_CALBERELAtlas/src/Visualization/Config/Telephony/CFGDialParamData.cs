/*
 * Carries a read-only set of dial data: country and city pre-dial digits, main number, internal
 * number length and a trunk access code string. All of it is fixed in the constructor and exposed
 * only through getters. IExtensibleDataObject keeps members unknown to this contract in
 * ExtensionData, so they survive a deserialize-serialize round trip.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGDialParamData : IExtensibleDataObject
    {
        [DataMember] private string m_countryPreDialNumber;
        [DataMember] private string m_cityPreDialNumber;
        [DataMember] private string m_mainNumber;
        [DataMember] private int m_internalCnoLength;
        [DataMember] private string m_stripTrkAccessCodeIncAndOut;

        /// <summary>
        /// Stores every argument as given, with no checks.
        /// </summary>
        public CFGDialParamData(string a_countryPreDialNumber, string a_cityPreDialNumber, string a_mainNumber, int a_internalCnoLength, string a_stripTrkAccessCodeIncAndOut)
        {
            m_countryPreDialNumber = a_countryPreDialNumber;
            m_cityPreDialNumber = a_cityPreDialNumber;
            m_mainNumber = a_mainNumber;
            m_internalCnoLength = a_internalCnoLength;
            m_stripTrkAccessCodeIncAndOut = a_stripTrkAccessCodeIncAndOut;
        }

        public string CityPreDialNumber => m_cityPreDialNumber;

        public string CountryPreDialNumber => m_countryPreDialNumber;

        public ExtensionDataObject ExtensionData { get; set; }

        public string MainNumber => m_mainNumber;

        public int InternalCnoLength => m_internalCnoLength;

        public string StripTrkAccessCodeIncAndOut => m_stripTrkAccessCodeIncAndOut;
    }
}
