using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Common;

namespace CALBEREL.Atlas.Telephony
    {
    /// <summary>
    /// Wrapper for internal number handling.
    /// </summary>
    public class ATTInternalNumberMatch
        {
        /// <summary>
        /// CallNo service using this internal number.
        /// </summary>
        public CnoServiceClass CnoService
            { get; private set; }

        /// <summary>
        /// Guid of <see cref="CnoService"/>
        /// </summary>
        public ATGuid           CnoServiceGuid
            {
            get
                {
                try
                    {
                    if (CnoService != null)
                        {
                        // SpecialData1 holds the service guid as text. An empty value or one that
                        // cannot be parsed gives ATGuid.Empty, because the exception is swallowed.
                        string lv_sGuid = CnoService.SpecialData1;
                        if (!string.IsNullOrEmpty(lv_sGuid))
                            return new ATGuid(lv_sGuid);
                        }
                    }
                catch { }

                return ATGuid.Empty;
                }
            }

        /// <summary>
        /// Pattern as used in Administrator UI.
        /// </summary>
        public string Pattern
            { get; private set; }

        /// <summary>
        /// Regex expression built from <see cref="Pattern"/>.
        /// </summary>
        public Regex Expression
            { get; private set; }

        /// <summary>
        /// Type of internal number.
        /// </summary>
        public ATTInternalNumberType NumberType
            { get; private set; }

        /// <summary>
        /// Test if the instance is valid.
        /// </summary>
        public bool IsValid
            { get; private set; }

        /// <summary>
        /// IEqualityComparer to compare instances by service configuration.
        /// </summary>
        public static readonly IEqualityComparer<ATTInternalNumberMatch> CompareEqualConfig =
                new LambdaEqualityComparer2<ATTInternalNumberMatch>(
                    (a,b) => (ReferenceEquals(a, b) || a.HasEqualConfig(b)),
                    null);

        /// <summary>
        /// Compare two instances to see if they are based on same hidden number configuration.
        /// </summary>
        public bool HasEqualConfig(ATTInternalNumberMatch a_other)
            {
            if (a_other == null)
                return false;
            if (ReferenceEquals(a_other, this))
                return true;

            return string.Equals(a_other.Pattern, Pattern) &&
                    a_other.NumberType == NumberType && 
                    a_other.CnoServiceGuid == CnoServiceGuid;
            }

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        public ATTInternalNumberMatch(CnoServiceClass a_cnoService, string a_pattern, ATTInternalNumberType a_numberType)
            {
            IsValid = false;
            Init(a_cnoService, a_pattern);
            // NumberType is set even when Init fails; only IsValid marks the instance as usable.
            NumberType = a_numberType;
            }

        private void Init(CnoServiceClass a_cnoService, string a_pattern)
            {
            try
                {
                // A null service or an empty pattern leaves IsValid false. IsMatch then always
                // returns false.
                if (a_cnoService == null || string.IsNullOrEmpty(a_pattern))
                    return;

                CnoService = a_cnoService;
                Pattern = a_pattern;

                // 'X' counts digits that must be present and 'x' counts extra digits that may be
                // present. Both are removed and the rest of the pattern is used as a fixed prefix.
                int lv_nHidden = Pattern.Count(x => x == 'X');
                int lv_nAmbiguos = Pattern.Count(x => x == 'x');

                string lv_sMod = Pattern.Replace("X", "");
                lv_sMod = lv_sMod.Replace("x", "");

                // String:
                //  ^<ccc><ac><localnum><int>[0-9_]{N}
                // ccc: Country code
                // ac: Area code
                // localnum: Local number header
                //
                // Regex begin includes CC, AC and localnum so we can compare the entire number

                StringBuilder lv_sb = new StringBuilder();
                lv_sb.AppendFormat("^{0}{1}{2}", CnoService.CountryCode, CnoService.AreaCode, CnoService.HomeNumber);
                if (!string.IsNullOrEmpty(lv_sMod))
                    lv_sb.Append(lv_sMod);

                // For example, "12XXxx" gives ^<cc><ac><home>12[0-9]{2,4}$. Here the second number
                // is the total count of 'X' and 'x'. A pattern with no X or x accepts any digits
                // after the prefix.
                if (lv_nHidden == 0 && lv_nAmbiguos == 0)
                    lv_sb.Append("[0-9]+$");
                else
                    {
                    // This is always true, so with only 'x' present the result is [0-9]{0,N}.
                    if (lv_nHidden >= 0)
                        lv_sb.AppendFormat("[0-9]{{{0}", lv_nHidden);
                    if (lv_nAmbiguos > 0)
                        lv_sb.AppendFormat(",{0}", lv_nHidden + lv_nAmbiguos);
                    lv_sb.Append("}$");
                    }

                // The prefix parts and the pattern text go into the regex unescaped.
                Expression = new Regex(lv_sb.ToString(),
                    RegexOptions.Compiled);

                IsValid = true;
                }
            catch { }
            }

        /// <summary>
        /// Test if a number is matched by this instance.
        /// </summary>
        public bool IsMatch(ATTCallNumber a_number)
            {
            if (!IsValid)
                return false;

            if (ATTCallNumber.IsNullOrEmpty(a_number))
                return false;

            // The target number must be equal to the service config
            // otherwise the matching will produce incorrect results.
            if (!a_number.HasValidCnoService)
                a_number = new ATTCallNumber(a_number.GetCallNumber(), CnoService);

            // The service-based hash holds country, area and home number in front, which lines up
            // with the regex prefix built in Init.
            string lv_hash = a_number.GetCnoHash(null);
            return Expression.IsMatch(lv_hash);
            }
        }
    }
