namespace CALBEREL.Atlas.Telephony.DialParam {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using CALBEREL.Atlas.Model;

    /// <summary>
    /// One entry of a regular expression list: a plain match/replace rule (Value is a
    /// Tuple&lt;string, string&gt;) or a script (Value is the script text) whose run gives rules.
    /// </summary>
    public class ATTDPRegExpScript : ATPropertyChangedBase {
        internal readonly ATTDPRegExpList Root;

        internal ATTDPRegExpScript(ATTDPRegExpList a_root, ATTDPRegExpScriptType a_type, object a_value, string a_scriptKey = null) {
            if (a_root == null) {
                throw new ArgumentNullException(nameof(a_root));
            }
            Root = a_root;
            ScriptType = a_type;
            ScriptKey = a_scriptKey;
            AutoSet(a_value, ValueProperty);
        }

        public ATTDPRegExpScriptType ScriptType { get; private set; }

        /// <summary>
        /// Key of a generated script (e.g. "VarConfig"), null for all other entries.
        /// </summary>
        public string ScriptKey { get; private set; }

        /// <summary>
        /// Entries taken over from a template.
        /// </summary>
        public bool IsTemplate { get; internal set; }

        [ATSupportPropertyChanged(true)]
        public string Description {
            get => AutoGet<string>(string.Empty);
            set {
                if (AutoSet(value)) {
                    Root.OnScriptChanged(this);
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public object Value {
            get => AutoGet<object>(ValueProperty, null);
            set {
                if (AutoSet(value, ValueProperty)) {
                    ScriptResult = null;
                    Root.OnScriptChanged(this);
                }
            }
        }

        /// <summary>
        /// Match/replace pairs of the last script run (Item2 is null for match lists), null when
        /// the script was not run since its last change.
        /// </summary>
        public IReadOnlyList<Tuple<string, string>> ScriptResult { get; internal set; }

        /// <summary>
        /// Path of a compiled script assembly, used by the script engine instead of compiling.
        /// </summary>
        internal object ScriptCache { get; set; }

        public string Context => $"{Root.Context}/{ScriptType}[{Root.Script.IndexOf(this)}]";
        public override string ToString() {
            return Context;
        }

        /// <summary>
        /// The text to compile, null for plain match/replace rules.
        /// </summary>
        public string GetScript() {
            return ScriptType == ATTDPRegExpScriptType.RegExp ? null : Value as string;
        }

        public bool IsScriptKey(string a_key) {
            return ScriptKey != null && string.Equals(ScriptKey, a_key);
        }

        /// <summary>
        /// Generated scripts are equal by key, all other entries by type and value.
        /// </summary>
        public bool HasEqualValueOrScriptKey(ATTDPRegExpScript a_other) {
            if (a_other == null) {
                return false;
            }
            if (ScriptKey != null || a_other.ScriptKey != null) {
                return string.Equals(ScriptKey, a_other.ScriptKey);
            }
            return ScriptType == a_other.ScriptType && Equals(Value, a_other.Value);
        }

        public void MoveUp() {
            Root.Move(this, -1);
        }
        public void MoveDown() {
            Root.Move(this, 1);
        }
        public void Remove() {
            Root.Remove(this);
        }

        /// <summary>
        /// The rules this entry adds to the list: its own pair, or the pairs of the last run.
        /// </summary>
        internal IEnumerable<Tuple<string, string>> Rules {
            get {
                if (ScriptType == ATTDPRegExpScriptType.RegExp) {
                    var tuple = Value as Tuple<string, string>;
                    return tuple != null && !string.IsNullOrWhiteSpace(tuple.Item1) ? new[] { tuple } : Enumerable.Empty<Tuple<string, string>>();
                }
                return ScriptResult ?? Enumerable.Empty<Tuple<string, string>>();
            }
        }

        internal void FromXML(XmlElement a_node) {
            Description = a_node.ParseAttribute("Description", string.Empty, false);
            IsTemplate = a_node.ParseAttribute<bool>("IsTemplate", false, false);
            if (ScriptType == ATTDPRegExpScriptType.RegExp) {
                Value = Tuple.Create(a_node.ParseAttribute("Match", string.Empty, false), a_node.ParseAttribute("Replace", (string)null, false));
            } else {
                Value = a_node.SelectSingleNode("./Code")?.InnerText ?? string.Empty;
            }
        }

        internal void ToXML(XmlElement a_node, bool a_withScriptResult) {
            a_node.SetAttribute("Type", ScriptType.ToString());
            if (ScriptKey != null) {
                a_node.SetAttribute("Key", ScriptKey);
            }
            if (!string.IsNullOrEmpty(Description)) {
                a_node.SetAttribute("Description", Description);
            }
            if (IsTemplate) {
                a_node.SetAttribute("IsTemplate", IsTemplate.ToString());
            }
            if (ScriptType == ATTDPRegExpScriptType.RegExp) {
                var tuple = Value as Tuple<string, string>;
                a_node.SetAttribute("Match", tuple?.Item1 ?? string.Empty);
                if (tuple?.Item2 != null) {
                    a_node.SetAttribute("Replace", tuple.Item2);
                }
                return;
            }
            var code = a_node.OwnerDocument.CreateElement("Code");
            code.InnerText = Value as string ?? string.Empty;
            a_node.AppendChild(code);
            if (a_withScriptResult && ScriptResult != null) {
                foreach (var rule in ScriptResult) {
                    var result = a_node.OwnerDocument.CreateElement("Result");
                    result.SetAttribute("Match", rule.Item1);
                    if (rule.Item2 != null) {
                        result.SetAttribute("Replace", rule.Item2);
                    }
                    a_node.AppendChild(result);
                }
            }
        }

        public static readonly ATPropertyInfo DescriptionProperty = ATPropertyInfo.Create<ATTDPRegExpScript>(c => c.Description, true, false);
        public static readonly ATPropertyInfo ValueProperty = ATPropertyInfo.Create<ATTDPRegExpScript>(c => c.Value, true, false);
    }
}
