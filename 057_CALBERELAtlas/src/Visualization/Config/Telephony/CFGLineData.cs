/*
 * Holds runtime data for one telephone line: call number, PBX, dial parameter name, console
 * identification, TAPI flag and state info. Clone builds a new instance through the private
 * parameterless constructor, copies the fields and clones StateInfo when present. Compare orders
 * two lines by the first entry of the given sort info. It uses string keys for most columns and a
 * chained comparison for the state column.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGLineData : IATVisualResourceExtDatas, IExtensibleDataObject
    {
        /// <summary>
        /// Column names that Compare matches against ColumnName in the sort info.
        /// </summary>
        public const string Column_NAME = "m_name";
        public const string Column_CALLNUMBER = "m_callNumber";
        public const string Column_PBX = "m_pbx";
        public const string Column_DIALPARAM = "m_dialParam";
        public const string Column_STATE = "m_orderByState";

        [DataMember] private string m_callNumber;
        [DataMember] private string m_pbx;
        [DataMember] private string m_dialParam;
        [DataMember] private string m_consoleIdentification;
        [DataMember] private bool m_tapi;

        /// <summary>
        /// Used by Clone, which fills the fields directly afterwards.
        /// </summary>
        private CFGLineData()
        {
        }

        public CFGLineData(string a_callNumber, string a_pbx, bool a_tapi, string a_dialParam, string a_consoleIdentification)
        {
            m_callNumber = a_callNumber;
            m_pbx = a_pbx;
            m_dialParam = a_dialParam;
            m_consoleIdentification = a_consoleIdentification;
            m_tapi = a_tapi;
        }

        public ExtensionDataObject ExtensionData { get; set; }

        public string CallNumber => m_callNumber;

        public string ConsoleIdentification => m_consoleIdentification;

        public string DialParam => m_dialParam;

        public bool IsTapi => m_tapi;

        public string PBX => m_pbx;

        [DataMember]
        public CFGTelLineStateInfo StateInfo { get; set; }

        public object Clone()
        {
            CFGLineData l_cfgLineData = new CFGLineData();
            l_cfgLineData.m_callNumber = CallNumber;
            l_cfgLineData.m_consoleIdentification = ConsoleIdentification;
            l_cfgLineData.m_dialParam = DialParam;
            l_cfgLineData.m_pbx = PBX;
            l_cfgLineData.m_tapi = m_tapi;

            // The copy gets the instance returned by StateInfo.Clone; a null StateInfo stays null
            // on the copy.
            if (StateInfo != null)
            {
                l_cfgLineData.StateInfo = (CFGTelLineStateInfo)StateInfo.Clone();
            }

            return l_cfgLineData;
        }

        /// <summary>
        /// Only a_sortInfo[0] is read, so the sort info needs at least one entry. Returns -1 when x
        /// is not a CFGLineData and 0 for an unrecognized column.
        /// </summary>
        public int Compare(object x, ATVisualPagingColumnSortingInfos a_sortInfo, string a_xUniqueStr, string a_yUniqueStr)
        {
            CFGLineData compX = x as CFGLineData;
            string l_yUniqueStr = string.Empty;
            string l_xUniqueStr = string.Empty;

            if (compX != null)
            {
                CFGLineData objA;
                CFGLineData objB;

                int res = 0;

                // For descending order objA and objB are swapped. Only the state branch uses them;
                // the string branches reverse their comparison at the end instead.
                if (a_sortInfo[0].OrderDirection == ATVisualPagingColumnSortingInfo.EnumOrderDirection.Ascending)
                {
                    objA = this;
                    objB = compX;
                }
                else
                {
                    objA = compX;
                    objB = this;
                }

                // Name and call number both sort by call number. Dial parameter and PBX append the
                // call number to the column value, so equal values fall back to call-number order.
                // For example, "A" with "200" and "B" with "100" give the keys "A200" and "B100",
                // which compare as "A" against "B".
                switch (a_sortInfo[0].ColumnName)
                {
                    case CFGLineData.Column_NAME:
                    case CFGLineData.Column_CALLNUMBER:
                        l_yUniqueStr = compX.m_callNumber;
                        l_xUniqueStr = m_callNumber;
                        break;
                    
                    case CFGLineData.Column_DIALPARAM:
                        l_yUniqueStr = compX.m_dialParam + compX.m_callNumber;
                        l_xUniqueStr = m_dialParam + m_callNumber;
                        break;

                    case CFGLineData.Column_PBX:
                            l_yUniqueStr = compX.m_pbx + compX.m_callNumber;
                            l_xUniqueStr = m_pbx + m_callNumber;
                        break;

                    // Tie-breaks run in this order: state ID, then console identification, then
                    // call number, then the TAPI flag, where false sorts before true when
                    // ascending. Both lines need a non-null StateInfo, console identification and
                    // call number here.
                    case CFGLineData.Column_STATE:

                        res = objA.StateInfo.StateID.CompareTo(objB.StateInfo.StateID);

                        if (res == 0)
                        {
                            res = objA.m_consoleIdentification.CompareTo(objB.m_consoleIdentification);
                        }

                        if (res == 0)
                        {
                            res = objA.m_callNumber.CompareTo(objB.m_callNumber);
                        }

                        if (res == 0)
                        {
                            res = objA.m_tapi.CompareTo(objB.m_tapi);
                        }

                        return res;

                    default:
                        return 0;
                }

                // Swapping the operands turns the ascending string comparison into a descending
                // one.
                if (a_sortInfo[0].OrderDirection != ATVisualPagingColumnSortingInfo.EnumOrderDirection.Ascending)
                {
                    return l_yUniqueStr.CompareTo(l_xUniqueStr);
                }

                return l_xUniqueStr.CompareTo(l_yUniqueStr);
            }

            return -1;
        }
    }
}
