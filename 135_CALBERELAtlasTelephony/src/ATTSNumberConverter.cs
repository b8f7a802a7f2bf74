/*
 * Converts and classifies phone numbers by handing each request to one CnoServiceClass instance.
 * That instance is either passed in already configured or created on a multi-threaded apartment
 * thread and loaded from a serialized string. Both constructors refuse a service without valid
 * data. Each number-taking method first rejects null, empty or whitespace-only input and then
 * calls the service. IsLocal, IsNational and IsInternational share one pattern: they exclude
 * internal and tie numbers, then test prefixes of the dialable form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.Telephony
    {
    /// <summary>
    /// This class wraps the number conversion of the "CnoService".
    /// The "CnoService" is created on a thread in multi-threaded apartment state.
    /// </summary>
    public class ATTSNumberConverter
        {
        /// <summary>
        /// The one service behind every property and method; it is set only by a constructor and
        /// never reassigned.
        /// </summary>
        private CnoServiceClass m_cnoSrv;
        /// <summary>
        /// Caller-owned data exposed through Tag; none of the conversions read it.
        /// </summary>
        private object m_tag;

        /// <summary>
        /// Uses the given service as is and throws ApplicationException when it reports no valid
        /// data, so no instance is built around an unusable service.
        /// </summary>
        internal ATTSNumberConverter(CnoServiceClass a_cnoSrv)
            {
            m_cnoSrv = a_cnoSrv;
            if (!m_cnoSrv.HasValidData()) { throw new ApplicationException(); }
            }

        /// <summary>
        /// Creates its own service through Services.InvokeOnMTA and turns off registry storage
        /// before reading the configuration from a_stream. Validity is checked only after loading,
        /// and ApplicationException is thrown if the stream yielded no valid data. Type.Missing
        /// fills the omitted first argument of the setter.
        /// </summary>
        internal ATTSNumberConverter(string a_stream)
            {
            m_cnoSrv = Services.InvokeOnMTA<CnoServiceClass>(() => { return new CnoServiceClass(); });
            m_cnoSrv.DisableRegistryStorage = true;
            m_cnoSrv.set_StringStream(Type.Missing, a_stream);
            if (!m_cnoSrv.HasValidData()) { throw new ApplicationException(); }
            }

        // props

        public string CounryCode
            {
            get { return m_cnoSrv.CountryCode; }
            }

        public string AreaCode
            {
            get { return m_cnoSrv.AreaCode; }
            }

        public string HomeNumber
            {
            get { return m_cnoSrv.HomeNumber; }
            }

        public Int32 InternalCnoLength
            {
            get { return m_cnoSrv.InternalCnoLength; }
            }

        public string InternationalDialPrefix
            {
            get { return m_cnoSrv.InternationalDialPrefix; }
            }

        public String LongDistanceDialPrefix
            {
            get { return m_cnoSrv.LongDistanceDialPrefix; }
            }

        // methods

        private static readonly IReadOnlyList<char> s_internalDialPrefix = new List<char>() { 'i', 'I' }.AsReadOnly();

        /// <summary>
        /// To Dialable
        /// </summary>
        public string ToDialable(string a_number, bool a_withDialPrefix)
            {
            // Validation also guarantees that a_number has at least one character, which the
            // a_number[0] test below relies on.
            ThrowValid(a_number);
            string dialPrefix4;
            string dialable;
            // One call yields both candidates: rC is the service's return value and dialable is
            // the out value. If a_withDialPrefix is false or the number starts with 'i' or 'I',
            // dialable is returned; otherwise rC is returned.
            var rC = m_cnoSrv.DisplayToDialable(a_number, bTranslateDID: false, out dialPrefix4, out dialable);
            // Internal numbers: Do not consider dial-prefix.
            if (!a_withDialPrefix || s_internalDialPrefix.Contains(a_number[0])) { return dialable; }
            return rC;
            }

        public string ToHashcode(string a_number)
            {
            ThrowValid(a_number);
            return m_cnoSrv.DisplayToHashCode(a_number);
            }

        public string ToDefaultPartnerDisplay(string a_number)
            {
            ThrowValid(a_number);
            return m_cnoSrv.DisplayToDisplayFmt(a_number, m_cnoSrv.DefaultPhoneToDisplayFmt);
            }

        public string ToDefaultLineDisplay(string a_number)
            {
            ThrowValid(a_number);
            return m_cnoSrv.DisplayToDisplayFmt(a_number, m_cnoSrv.DefaultLineToDisplayFmt);
            }

        public string ToNational(string a_number, bool a_bPartnerNumber)
            {
            ThrowValid(a_number);
            return m_cnoSrv.DisplayToDisplayFmt(a_number, enumCallNumberFormat.CNFMT_NATIONAL);
            }

        public string ToInternational(string a_number)
            {
            ThrowValid(a_number);
            return m_cnoSrv.DisplayToDisplayFmt(a_number, enumCallNumberFormat.CNFMT_INTERNATIONAL);
            }
        public string ToInternationalFlat(string a_number)
            {
            ThrowValid(a_number);
            return m_cnoSrv.DisplayToDisplayFmt(a_number, enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT);
            }

        public bool IsExternal(string a_number)
            {
            ThrowValid(a_number);
            return m_cnoSrv.IsExternal(a_number);
            }

        public bool IsTieLine(string a_number)
            {
            ThrowValid(a_number);
            return m_cnoSrv.IsTie(a_number);
            }

        /// <summary>
        /// Exact negation of the service's IsExternal; unlike the three classification methods
        /// below, it applies no tie-line test.
        /// </summary>
        public bool IsInternal(string a_number)
            {
            ThrowValid(a_number);
            return !m_cnoSrv.IsExternal(a_number);
            }

        /// <summary>
        /// A number counts as local only when it is external, is not a tie line, has a dialable
        /// form that starts with neither dial prefix, and that form is longer than
        /// InternalCnoLength. For example, with InternalCnoLength 4, dialable "12345" is local
        /// while "1234" is not.
        /// </summary>
        public bool IsLocal(string a_number)
            {
            ThrowValid(a_number);
            if (!m_cnoSrv.IsExternal(a_number)) { return false; } // internal numbers are not considered local
            if (m_cnoSrv.IsTie(a_number)) { return false; } // tie lines are not considered local
            string dialPrefix;
            string dialable;
            m_cnoSrv.DisplayToDialable(a_number, bTranslateDID: false, out dialPrefix, out dialable);
            if (dialable.StartsWith(m_cnoSrv.InternationalDialPrefix)) { return false; } // 00 or 011 or NDialPrefix + 00 or 011 -> international
            if (dialable.StartsWith(m_cnoSrv.LongDistanceDialPrefix)) { return false; }   // 0 or NDialPrefix + 0 -> national
            // everything with length greater than internal -> local
            return dialable.Length > m_cnoSrv.InternalCnoLength;
            }

        public bool IsNational(string a_number)
            {
            ThrowValid(a_number);
            if (!m_cnoSrv.IsExternal(a_number)) { return false; } // internal numbers are not considered national
            if (m_cnoSrv.IsTie(a_number)) { return false; } // tie lines are not considered national
            string dialPrefix;
            string dialable;
            m_cnoSrv.DisplayToDialable(a_number, bTranslateDID: false, out dialPrefix, out dialable);
            // The international test must come first. With prefixes "00" and "0", dialable
            // "0049..." starts with both, and only this earlier test keeps it from being reported
            // as national.
            if (dialable.StartsWith(m_cnoSrv.InternationalDialPrefix)) { return false; } // 00 or 011 or NDialPrefix + 00 or 011 -> international
            // 0 or NDialPrefix + 0 -> national
            return dialable.StartsWith(m_cnoSrv.LongDistanceDialPrefix);
            }

        /// <summary>
        /// Uses the same exclusions as IsNational, and the result depends only on the international
        /// prefix, so IsNational and IsInternational are never both true for one number.
        /// </summary>
        public bool IsInternational(string a_number)
            {
            ThrowValid(a_number);
            if (!m_cnoSrv.IsExternal(a_number)) { return false; } // internal numbers are not considered international
            if (m_cnoSrv.IsTie(a_number)) { return false; } // tie lines are not considered international
            string dialPrefix;
            string dialable;
            m_cnoSrv.DisplayToDialable(a_number, bTranslateDID: false, out dialPrefix, out dialable);
            // 00 or 011 or NDialPrefix + 00 or 011 -> international
            return dialable.StartsWith(m_cnoSrv.InternationalDialPrefix);
            }

        /// <summary>
        /// Derives a match pattern and a replacement from this converter's service through
        /// Config.ATTDialParamObjectSerial; the bool result and the out values come straight from
        /// that call.
        /// </summary>
        public bool GenerateRegExpToDialable(out String a_match, out String a_replace)
            {
            return Config.ATTDialParamObjectSerial.CreateToDialableRegExp(m_cnoSrv, out a_match, out a_replace);
            }

        public object Tag
            {
            get { return m_tag; }
            set { m_tag = value; }
            }

        // helpers
        private void ThrowValid(String a_number)
            {
            // Whitespace-only strings such as "   " are rejected like null and empty ones, and the
            // exception names a_number.
            if (a_number == null || a_number.Trim().Length == 0) { throw new ArgumentOutOfRangeException("a_number"); }
            }
        }
    }
