namespace CALBEREL.Atlas.Telephony.DialParam {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;
    using CALBEREL.Atlas.Telephony.Config;

    /// <summary>
    /// Helpers of the dialing configuration: number checks, format conversion, the flat rule
    /// lists of ATTDialParamObjectSerial and the XML of the configuration objects.
    /// </summary>
    public static class ATTDPExtensionMethods {
        public enum NumberDigits {
            /// <summary>Digits and the dial characters '*' and '#'.</summary>
            Any,
            /// <summary>Digits only.</summary>
            Numeric,
        }

        #region Numbers

        /// <summary>
        /// True for a string of digits with at least a_minLength digits.
        /// </summary>
        public static bool IsNumericNumber(string a_value, int a_minLength) {
            return a_value != null && a_value.Length >= a_minLength && a_value.All(char.IsDigit);
        }

        /// <summary>
        /// True for a non-empty dialable string; a_allowPlus allows a leading '+'.
        /// </summary>
        public static bool IsDialableNumber(string a_value, NumberDigits a_first, NumberDigits a_other, bool a_allowPlus) {
            if (string.IsNullOrEmpty(a_value)) {
                return false;
            }
            Func<char, NumberDigits, bool> valid = (c, d) => char.IsDigit(c) || (d == NumberDigits.Any && (c == '*' || c == '#'));
            int start = a_allowPlus && a_value[0] == '+' ? 1 : 0;
            if (start >= a_value.Length || !valid(a_value[start], a_first)) {
                return false;
            }
            return a_value.Skip(start + 1).All(c => valid(c, a_other));
        }

        /// <summary>
        /// Pattern of an internal number with min to max digits, e.g. (2,3) gives "\d{2,3}".
        /// </summary>
        public static string InternalNumberRegExpMatch(Tuple<int, int> a_length) {
            return a_length.Item1 == a_length.Item2 ? $@"\d{{{a_length.Item1}}}" : $@"\d{{{a_length.Item1},{a_length.Item2}}}";
        }

        /// <summary>
        /// Short form of the internal number length, e.g. (4,4) gives "xxxx" and (2,3) "xx[x]".
        /// </summary>
        public static string InternalNumberQuickDisplay(Tuple<int, int> a_length) {
            string ret = new string('x', a_length.Item1);
            if (a_length.Item2 > a_length.Item1) {
                ret += "[" + new string('x', a_length.Item2 - a_length.Item1) + "]";
            }
            return ret;
        }

        /// <summary>
        /// The number to dial from a_from's exchange to a_to's exchange: the home number within
        /// the same area, else the international number.
        /// </summary>
        public static string GetExternalDialRoute(ATTDPDialParam a_from, ATTDPDialParam a_to, bool a_throw) {
            if (a_from == null || a_to == null || a_to.IsUniversal) {
                if (a_throw) {
                    throw new ArgumentOutOfRangeException(nameof(a_to), "No dial route");
                }
                return string.Empty;
            }
            if (a_from.CountryCode == a_to.CountryCode && a_from.AreaCode == a_to.AreaCode) {
                return a_to.HomeNumber;
            }
            return "+" + a_to.CountryCode + a_to.AreaCode + a_to.HomeNumber;
        }

        #endregion

        #region Formats

        private static readonly Dictionary<ATTDPNumberDisplayFormat, enumCallNumberFormat> m_nativeFormats = new Dictionary<ATTDPNumberDisplayFormat, enumCallNumberFormat> {
            { ATTDPNumberDisplayFormat.Default, enumCallNumberFormat.CNFMT_UNKNOWN },
            { ATTDPNumberDisplayFormat.CommonCanonical, enumCallNumberFormat.CNFMT_CANONICAL },
            { ATTDPNumberDisplayFormat.CommonInternal, enumCallNumberFormat.CNFMT_DISPLAY },
            { ATTDPNumberDisplayFormat.National, enumCallNumberFormat.CNFMT_NATIONAL },
            { ATTDPNumberDisplayFormat.International, enumCallNumberFormat.CNFMT_INTERNATIONAL },
            { ATTDPNumberDisplayFormat.E164, enumCallNumberFormat.CNFMT_INTERNATIONAL_FLAT },
            { ATTDPNumberDisplayFormat.CanonicalNational, enumCallNumberFormat.CNFMT_CANONICAL | enumCallNumberFormat.CNFMT_NATIONAL },
            { ATTDPNumberDisplayFormat.CanonicalInternational, enumCallNumberFormat.CNFMT_CANONICAL | enumCallNumberFormat.CNFMT_INTERNATIONAL },
        };

        /// <summary>
        /// The number service format of a display format; Custom has none (its text stays in VarConfig).
        /// </summary>
        public static enumCallNumberFormat ConvertToNativeFormat(ATTDPNumberDisplayFormat a_format) {
            return m_nativeFormats.TryGetValue(a_format, out var ret) ? ret : enumCallNumberFormat.CNFMT_UNKNOWN;
        }

        /// <summary>
        /// Inverse of ConvertToNativeFormat; any other value is Custom.
        /// </summary>
        public static ATTDPNumberDisplayFormat ConvertToDisplayFormat(enumCallNumberFormat a_format) {
            var found = m_nativeFormats.Where(x => x.Value == a_format).Select(x => (ATTDPNumberDisplayFormat?)x.Key).FirstOrDefault();
            return found ?? ATTDPNumberDisplayFormat.Custom;
        }

        #endregion

        #region VarConfig

        public static Dictionary<string, string> ConvertToGeneric(ATStringDictionary a_source, ICollection<string> a_hidden) {
            var ret = new Dictionary<string, string>();
            if (a_source != null) {
                foreach (string key in a_source.Keys) {
                    if (a_hidden == null || !a_hidden.Contains(key)) {
                        ret[key] = a_source[key];
                    }
                }
            }
            return ret;
        }

        public static void LoadFromGeneric(ATStringDictionary a_target, Dictionary<string, string> a_source) {
            a_target.Clear();
            a_source?.ForEach(x => a_target[x.Key] = x.Value);
        }

        #endregion

        #region Rule lists

        /// <summary>
        /// Match (and replace) lists are kept flat: match lists hold one pattern per rule,
        /// replace lists a pattern followed by its replacement.
        /// </summary>
        public static bool IsReplace(this ATTDPRegExpType a_type) {
            switch (a_type) {
                case ATTDPRegExpType.TieLineMatch:
                case ATTDPRegExpType.ExtToInt:
                case ATTDPRegExpType.IntToExt:
                case ATTDPRegExpType.Unknown:
                    return false;
            }
            return true;
        }

        public static string ToXML(this ATTDPRegExpType a_type) {
            return a_type.ToString();
        }

        /// <summary>
        /// The rules of a flat list as match/replace pairs (replace is null for match lists).
        /// </summary>
        public static List<Tuple<string, string>> CreateRegExpValues(ArrayList a_source, ATTDPRegExpList a_target) {
            var ret = new List<Tuple<string, string>>();
            if (a_source == null) {
                return ret;
            }
            var values = a_source.Cast<object>().Select(x => x as string ?? string.Empty).ToList();
            int step = a_target.RegExpType.IsReplace() ? 2 : 1;
            for (int i = 0; i < values.Count; i += step) {
                ret.Add(Tuple.Create(values[i], step == 2 ? (i + 1 < values.Count ? values[i + 1] : string.Empty) : null));
            }
            return ret;
        }

        /// <summary>
        /// Loads a list from a flat list (configurations without XML).
        /// </summary>
        public static void LoadFromConfig(ATTDPRegExpList a_target, ArrayList a_source) {
            a_target.ClearUnprotected();
            CreateRegExpValues(a_source, a_target).ForEach(x => a_target.AddRegExp(x.Item1, x.Item2));
        }

        /// <summary>
        /// Writes the rules in effect (plain rules and script results) to a flat list. With
        /// a_convert the target cannot run scripts, so a script that was not run makes it fail.
        /// </summary>
        public static void ConvertToConfig(this ATTDPRegExpList a_source, ArrayList a_target, bool a_convert = false) {
            if (a_convert && a_source.Script.Any(x => x.ScriptType != ATTDPRegExpScriptType.RegExp && x.ScriptResult == null && !string.IsNullOrWhiteSpace(x.GetScript()))) {
                throw new InvalidOperationException($"{a_source.Context}: scripts were not run");
            }
            a_target.Clear();
            foreach (var rule in a_source.Rules) {
                a_target.Add(rule.Item1);
                if (a_source.RegExpType.IsReplace()) {
                    a_target.Add(rule.Item2 ?? string.Empty);
                }
            }
        }

        #endregion

        #region XML

        public static string SerializeXML(string a_rootName, Action<XmlElement> a_write) {
            var doc = new XmlDocument();
            var root = doc.CreateElement(a_rootName);
            doc.AppendChild(root);
            a_write(root);
            return doc.OuterXml;
        }

        /// <summary>
        /// A missing attribute gives a_default, or throws when it is required.
        /// </summary>
        public static string ParseAttribute(this XmlElement a_node, string a_name, string a_default, bool a_required = false) {
            return ParseAttribute<string>(a_node, a_name, a_default, a_required);
        }

        public static T ParseAttribute<T>(this XmlElement a_node, string a_name, T a_default, bool a_required = false) {
            var attr = a_node.GetAttributeNode(a_name);
            if (attr == null) {
                if (a_required) {
                    throw new FormatException($"Attribute '{a_name}' missing in <{a_node.Name}>");
                }
                return a_default;
            }
            if (typeof(T) == typeof(string)) {
                return (T)(object)attr.Value;
            }
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(attr.Value);
        }

        public static ATGuid ParseAttributeGuid(this XmlElement a_node, string a_name, bool a_required = false) {
            string value = a_node.ParseAttribute(a_name, (string)null, a_required);
            return string.IsNullOrEmpty(value) ? ATGuid.EmptyGuid() : ATGuid.Parse(value);
        }

        /// <summary>
        /// Reads a UTC file time; missing gives 01.01.1601.
        /// </summary>
        public static DateTime ParseAttributeFileTime(this XmlElement a_node, string a_name, bool a_required = false) {
            return DateTime.FromFileTimeUtc(a_node.ParseAttribute<long>(a_name, 0, a_required));
        }

        #endregion
    }
}
