// Stand-in for the telephony COM server's call number service (a host; on Mono there is no COM to
// create the registered class). It keeps every value given to it. Dialable and hash numbers are
// made with the match/replace rules handed over in RegExpDisplayToDialable/RegExpDisplayToHashCode
// (string arrays: pattern, replacement, ...; the first matching rule applies); all other
// conversions live in the COM server, so those numbers come back as they went in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas.Telephony
{
    public class CnoServiceClass : CnoService, ICnoService7, ICnoService6, ICnoService5, ICnoService4, ICnoService3, ICnoService2, ICnoService
    {
        readonly Dictionary<int, string> m_extDialPrefix = new Dictionary<int, string>();
        readonly Dictionary<object, string> m_pickupGroupID = new Dictionary<object, string>();
        readonly Dictionary<string, object> m_regExpReplaceTable = new Dictionary<string, object>();

        public string HomeNumber { get; set; }
        public object TieLineCodes { get; set; }
        [IndexerName("DefaultPickupGroupID")]
        public string this[object pPhoneCmd]
        {
            get { return m_pickupGroupID.TryGetValue(pPhoneCmd, out var id) ? id : null; }
            set { m_pickupGroupID[pPhoneCmd] = value; }
        }
        public enumCnoFlags Flags { get; set; }
        public short InternalCnoLength { get; set; }
        public string get_ExternalDialPrefix(int idx = 0) => m_extDialPrefix.TryGetValue(idx, out var prefix) ? prefix : null;
        public void set_ExternalDialPrefix(int idx, string pVal) => m_extDialPrefix[idx] = pVal;
        public string InternationalDialPrefix { get; set; }
        public string LongDistanceDialPrefix { get; set; }
        public string CountryCode { get; set; }
        public string AreaCode { get; set; }
        public short ShortDistanceCnoLengthMin { get; set; }
        public enumCnoProperties ReadOnlyMask { get; }
        public string RegKey { get; set; }
        public string SpecialData1 { get; set; }
        public int SpecialData2 { get; set; }
        public int ProviderPermanentID { get; set; }
        public string StringStream { get; set; }
        public string get_StringStream(object Options = null) => StringStream;
        public void set_StringStream(object Options, string pVal) => StringStream = pVal;
        public int ModifyTime { get; set; }
        public bool DisableRegistryStorage { get; set; }
        public object RegExpIntToExt { get; set; }
        public object RegExpExtToInt { get; set; }
        public object RegExpPhoneToDisplay { get; set; }
        public object RegExpDisplayToDialable { get; set; }
        public enumCallNumberFormat DefaultPhoneToDisplayFmt { get; set; }
        public bool DisableRegCfg { get; set; }
        public object RegExpLineToDisplay { get; set; }
        public enumCallNumberFormat DefaultLineToDisplayFmt { get; set; }
        public object LocalSipHost { get; set; }
        public object RegExpDisplayToDisplay { get; set; }
        public object RegExpDisplayToHashCode { get; set; }
        public object RegExpDisplayToSearch { get; set; }
        public int DataVersion { get; set; }
        public int RegExpTraceLevel { get; set; }
        public Guid Guid { get; set; }
        public object get_RegExpReplaceTable(string Name) => m_regExpReplaceTable.TryGetValue(Name, out var table) ? table : null;
        public void set_RegExpReplaceTable(string Name, object pVal) => m_regExpReplaceTable[Name] = pVal;

        /// <summary>
        /// Valid once dial parameters were handed over, as a stream or as the home number settings.
        /// </summary>
        public bool HasValidData() => !string.IsNullOrEmpty(StringStream) || !string.IsNullOrEmpty(CountryCode);

        public void ResetData(object Options = null)
        {
            m_extDialPrefix.Clear(); m_pickupGroupID.Clear(); m_regExpReplaceTable.Clear();
            HomeNumber = InternationalDialPrefix = LongDistanceDialPrefix = CountryCode = AreaCode = StringStream = SpecialData1 = null;
            TieLineCodes = null; InternalCnoLength = ShortDistanceCnoLengthMin = 0; ModifyTime = 0;
        }

        // Number conversions: the rules are the COM server's, so the number is returned unchanged.
        public string PhoneToHashCode(string inCno, bool bInCall) => inCno;
        public string PhoneToDisplay(string inCno, bool bInCall) => inCno;
        public string DisplayToDialable(string inCno, bool bTranslateDID, out string extDialPrefix, out string natCno)
        {
            extDialPrefix = string.Empty;
            natCno = ApplyRules(RegExpDisplayToDialable, inCno);
            return natCno;
        }
        public string DialableToDisplay(string inCno) => inCno;
        public string DisplayToHashCode(string inCno) => ApplyRules(RegExpDisplayToHashCode, inCno);

        static string ApplyRules(object rules, string cno)
        {
            var list = rules as string[] ?? new string[0];
            for (int i = 0; i + 1 < list.Length && cno != null; i += 2)
            {
                if (Regex.IsMatch(cno, list[i]))
                    return Regex.Replace(cno, list[i], list[i + 1]);
            }
            return cno;
        }
        public string PhoneToDisplayFmt(string inCno, bool bInCall, enumCallNumberFormat outFmt) => inCno;
        public string DisplayToDisplayFmt(string inCno, enumCallNumberFormat outFmt) => inCno;
        public string LineToDisplayFmt(string inCno, enumCallNumberFormat outFmt) => inCno;
        public string DisplayToSearch(string inCno, object Options = null) => inCno;
        public string DisplayToPhone(string inCno, object Options = null) => inCno;
        public string DialableToPhone(string inCno, object Options = null) => inCno;
        /// <summary>
        /// IsExternal and IsTie give false for any number, and the four Strip methods below leave
        /// cno unchanged, whatever prefixes have been set; the COM server's checks are not
        /// reproduced.
        /// </summary>
        public bool IsExternal(string cno) => false;
        public bool IsTie(string cno) => false;
        public void StripExtDialPrefix(ref string cno) { }
        public void StripDialPrefix(ref string cno) { }
        public void AutoStripExtDialPrefix(bool bInCall, ref string cno) { }
        public void AutoConfigStripExtDialPrefix(string cnoPartner, string cnoDialed) { }

        /// <summary>
        /// Keeps the characters of chrAllowed; with bBreakIfNotAllowed it stops at the first other one.
        /// </summary>
        public void StripNumber(string chrAllowed, bool bBreakIfNotAllowed, ref string cno)
        {
            var allowed = (cno ?? string.Empty).TakeWhile(c => !bBreakIfNotAllowed || chrAllowed.IndexOf(c) >= 0).Where(c => chrAllowed.IndexOf(c) >= 0);
            cno = new string(allowed.ToArray());
        }

        public enumURINumberFormat IsURINumber(string inURI) => enumURINumberFormat.UNFMT_UNKNOWN;
        public enumURINumberFormat SplitURINumber(string inURI, out object pParts)
        {
            pParts = null;
            return enumURINumberFormat.UNFMT_UNKNOWN;
        }
        public string JoinURINumber(enumURINumberFormat mask, object parts) => null;

        /// <summary>
        /// An empty answer means the expressions are valid; otherwise the parser's message.
        /// </summary>
        public string ValidateRegExp(string Match, string Replace)
        {
            try
            {
                // Only Match is parsed, with the .NET regular expression syntax; Replace is not
                // looked at.
                new Regex(Match ?? string.Empty);
                return string.Empty;
            }
            catch (ArgumentException ex) { return ex.Message; }
        }
        /// <summary>
        /// Always empty: no trace is recorded here, whatever RegExpTraceLevel holds.
        /// </summary>
        public string GetRegExpTrace(string traceName, string lineSeperator, object Options = null) => string.Empty;
        /// <summary>
        /// The Stream argument is ignored: the Guid property comes back, whatever stream is passed.
        /// </summary>
        public Guid StringStreamToGuid(string Stream, object Options = null) => Guid;

        // The COM server's setup dialogs: no windows here.
        public void CnoDlg(int hwndParent, object Options = null) { }
        public void SetupTapiDlg(int hwndParent, bool bReadOnly, bool bFindTapiLine, ref string pbstrLineAddress, ref string pbstrLineName, object Options = null) { }
        public void SetupDlg(object pPhoneCmd, int hwndParent, bool bReadOnly, ref string pbstrLineAddress, ref string pbstrLineName, object Options = null) { }
    }
}
