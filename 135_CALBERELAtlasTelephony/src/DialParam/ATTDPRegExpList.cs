/*
 * Keeps the entries of one list (plain match/replace pairs or scripts) paired with their editable
 * wrappers, inserting, removing and moving both collections at the same index so position i of one
 * belongs to position i of the other. Add, Remove and Move refuse to run when the owner is
 * read-only and mark the owner dirty; ClearUnprotected and AddUnprotected, used when loading, skip
 * that check and do not mark it dirty themselves. Script entries add nothing to Rules until
 * RunScriptsAsync has stored their ScriptResult.
 */
namespace CALBEREL.Atlas.Telephony.DialParam {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.TPL;

    /// <summary>
    /// The ordered rules of one conversion (ATTDPRegExpType) of a dial parameter or template.
    /// Script holds the entries, RegExp one editable wrapper per entry in the same order.
    /// </summary>
    public class ATTDPRegExpList : ATPropertyChangedBase {
        private readonly IATTDPRegExpListOwner m_owner;
        private readonly ATObservableCollection<ATTDPRegExpScript> m_scripts = new ATObservableCollection<ATTDPRegExpScript>(true);
        private readonly ATObservableCollection<ATTDPRegExp> m_regexps = new ATObservableCollection<ATTDPRegExp>(true);

        internal ATTDPRegExpList(IATTDPRegExpListOwner a_owner, ATTDPRegExpType a_type) {
            if (a_owner == null) {
                throw new ArgumentNullException(nameof(a_owner));
            }
            m_owner = a_owner;
            RegExpType = a_type;
            Script = new ATReadOnlyObservableCollection<ATTDPRegExpScript>(m_scripts, true, null, this);
            RegExp = new ATReadOnlyObservableCollection<ATTDPRegExp>(m_regexps, true, null, this);
        }

        public ATTDPRegExpType RegExpType { get; private set; }
        public ATReadOnlyObservableCollection<ATTDPRegExpScript> Script { get; private set; }
        public ATReadOnlyObservableCollection<ATTDPRegExp> RegExp { get; private set; }

        public bool IsReadonly => m_owner.IsReadonly;
        public bool IsTemplate => m_owner.IsTemplate;
        internal ATTDPConfig Root => m_owner.Root;
        /// <summary>
        /// Used in error and log texts, e.g. an owner context "X" with type IntToExt gives
        /// "X/IntToExt".
        /// </summary>
        public string Context => $"{m_owner.Context}/{RegExpType}";
        public override string ToString() {
            return Context;
        }

        internal T GetRoot<T>() where T : class {
            // Null when the owner is not a T.
            return m_owner as T;
        }

        /// <summary>
        /// SetDirty(false) does nothing, so this list never clears the owner's dirty flag.
        /// </summary>
        internal void SetDirty(bool a_dirty = true) {
            if (a_dirty) {
                m_owner.SetDirty(true);
            }
        }

        public int IndexOf(ATTDPRegExp a_regexp) {
            return m_regexps.IndexOf(a_regexp);
        }

        /// <summary>
        /// Adds a match/replace rule (a_replace is ignored for match lists).
        /// </summary>
        public ATTDPRegExpScript AddRegExp(string a_match, string a_replace = null, int a_index = -1) {
            // The shape of the pair marks the rule kind: a match list stores ("^0", null) even if
            // a replacement is passed, a replace list turns a null replacement into "".
            return Add(ATTDPRegExpScriptType.RegExp, Tuple.Create(a_match ?? string.Empty, RegExpType.IsReplace() ? a_replace ?? string.Empty : null), null, a_index);
        }

        /// <summary>
        /// Adds a script; with a key the script is a generated one, found again by the key.
        /// </summary>
        public ATTDPRegExpScript AddScript(string a_script, int a_index = -1, string a_scriptKey = null) {
            return Add(a_scriptKey == null ? ATTDPRegExpScriptType.Script : ATTDPRegExpScriptType.ScriptKey, a_script ?? string.Empty, a_scriptKey, a_index);
        }

        /// <summary>
        /// Adds a copy of an entry of another list.
        /// </summary>
        internal ATTDPRegExpScript AddObject(ATTDPRegExpScript a_source) {
            // Goes through Add, so it throws on a read-only list; ScriptResult is not taken over,
            // so a copied script adds no rules until it runs again.
            var ret = Add(a_source.ScriptType, a_source.Value, a_source.ScriptKey, -1);
            ret.Description = a_source.Description;
            ret.IsTemplate = a_source.IsTemplate;
            return ret;
        }

        private ATTDPRegExpScript Add(ATTDPRegExpScriptType a_type, object a_value, string a_scriptKey, int a_index) {
            ThrowReadonly();
            var script = new ATTDPRegExpScript(this, a_type, a_value, a_scriptKey);
            // An out-of-range index appends: with 3 entries, -1 or 7 both become 3.
            if (a_index < 0 || a_index > m_scripts.Count) {
                a_index = m_scripts.Count;
            }
            m_scripts.Insert(a_index, script);
            m_regexps.Insert(a_index, new ATTDPRegExp(this, script));
            SetDirty();
            return script;
        }

        /// <summary>
        /// An entry that is not in this list is ignored and nothing is marked dirty.
        /// </summary>
        internal void Remove(ATTDPRegExpScript a_script) {
            ThrowReadonly();
            int index = m_scripts.IndexOf(a_script);
            if (index >= 0) {
                m_scripts.RemoveAt(index);
                m_regexps.RemoveAt(index);
                SetDirty();
            }
        }

        internal void Move(ATTDPRegExpScript a_script, int a_offset) {
            ThrowReadonly();
            int index = m_scripts.IndexOf(a_script);
            // MoveUp on the first entry gives -1 and MoveDown on the last gives Count, so both are
            // ignored.
            int newIndex = index + a_offset;
            if (index >= 0 && newIndex >= 0 && newIndex < m_scripts.Count) {
                m_scripts.Move(index, newIndex);
                m_regexps.Move(index, newIndex);
                SetDirty();
            }
        }

        /// <summary>
        /// Keeps the wrapper of a changed entry in step with it.
        /// </summary>
        internal void OnScriptChanged(ATTDPRegExpScript a_script) {
            // The wrapper is found by reference, not by index; for script entries only the
            // description is copied. The owner is marked dirty even when no wrapper is found.
            var regexp = m_regexps.FirstOrDefault(x => x.Script == a_script);
            if (regexp != null) {
                regexp.DescriptionUnprotected = a_script.Description;
                var tuple = a_script.Value as Tuple<string, string>;
                if (a_script.ScriptType == ATTDPRegExpScriptType.RegExp && tuple != null) {
                    regexp.MatchUnprotected = tuple.Item1;
                    regexp.ReplaceUnprotected = tuple.Item2;
                }
            }
            SetDirty();
        }

        public void ClearTemplateData() {
            // ToList takes a snapshot because Remove changes m_scripts while it runs; on a
            // read-only list the first Remove throws.
            m_scripts.Where(x => x.IsTemplate).ToList().ForEach(x => Remove(x));
        }

        internal void ClearUnprotected() {
            m_scripts.Clear();
            m_regexps.Clear();
        }

        internal bool HasActiveScripts() {
            // Script entries with blank text do not count as active.
            return m_scripts.Any(x => x.ScriptType != ATTDPRegExpScriptType.RegExp && !string.IsNullOrWhiteSpace(x.GetScript()));
        }

        /// <summary>
        /// The rules in effect: plain rules and the results of the last script runs, in list order.
        /// </summary>
        public IReadOnlyList<Tuple<string, string>> Rules => m_scripts.SelectMany(x => x.Rules).ToList();

        /// <summary>
        /// Runs the scripts of the list and keeps their output as ScriptResult. Returns the
        /// number of scripts that failed.
        /// </summary>
        public async Task<int> RunScriptsAsync(CancellationToken a_cancel, ATTDPScriptEngine.ExecutionContext a_context = null, bool a_compileOnly = false) {
            int failed = 0;
            // The snapshot lets the loop await without being disturbed by edits to the list; plain
            // rules are skipped.
            foreach (var script in m_scripts.Where(x => x.ScriptType != ATTDPRegExpScriptType.RegExp).ToList()) {
                try {
                    var output = await ATTDPScriptEngine.RunScriptAsync(script, a_cancel, a_context, a_compileOnly).ContinueWithThreadPool(false);
                    if (output != null) {
                        // A Lazy that was never created means the script produced no patterns,
                        // which gives an empty list.
                        var match = output.Match.IsValueCreated ? output.Match.Value : new List<string>();
                        var replace = output.Replace.IsValueCreated ? output.Replace.Value : new List<string>();
                        // Pairs are built by index: matches ["a","b"] with replacements ["x"] give
                        // ("a","x") and ("b",""); extra replacements are dropped. Setting
                        // ScriptResult does not mark the owner dirty.
                        script.ScriptResult = match.Select((m, i) => Tuple.Create(m, RegExpType.IsReplace() ? (i < replace.Count ? replace[i] : string.Empty) : null)).ToList();
                    } else if (!a_compileOnly) {
                        script.ScriptResult = null;
                    }
                } catch (Exception ex) {
                    failed++;
                    Root.Log.ERROR(ex);
                }
            }
            return failed;
        }

        public string Trace() {
            var ret = new StringBuilder();
            ret.AppendLine($"  {RegExpType}:");
            m_regexps.ForEach(x => ret.AppendLine("    " + x.Trace()));
            return ret.ToString();
        }

        internal void FromXML(XmlElement a_node, Func<ATTDPRegExpList, List<Tuple<string, string>>> a_initRegExp = null) {
            // Loading replaces the whole list and does not check whether it is read-only.
            ClearUnprotected();
            var items = a_node.SelectNodes("./Item").Cast<XmlElement>().ToList();
            // A node without Item elements is filled from the initializer, with every pair added
            // as a plain rule exactly as returned.
            if (items.Count == 0 && a_initRegExp != null) {
                a_initRegExp(this)?.ForEach(x => AddUnprotected(ATTDPRegExpScriptType.RegExp, x, null));
                return;
            }
            foreach (var item in items) {
                // A missing Type attribute means a plain rule; an unknown type name makes
                // Enum.Parse throw.
                var type = (ATTDPRegExpScriptType)Enum.Parse(typeof(ATTDPRegExpScriptType), item.ParseAttribute("Type", ATTDPRegExpScriptType.RegExp.ToString(), false));
                // The entry starts without a value and takes its description, template flag and
                // value from its own XML.
                AddUnprotected(type, null, item.ParseAttribute("Key", (string)null, false)).FromXML(item);
            }
        }

        private ATTDPRegExpScript AddUnprotected(ATTDPRegExpScriptType a_type, object a_value, string a_scriptKey) {
            var script = new ATTDPRegExpScript(this, a_type, a_value, a_scriptKey);
            m_scripts.Add(script);
            m_regexps.Add(new ATTDPRegExp(this, script));
            return script;
        }

        internal void ToXML(XmlElement a_node, bool a_withScriptResult = false) {
            // RemoveAll drops the node's earlier attributes and children, so writing twice gives
            // the same XML.
            a_node.RemoveAll();
            a_node.SetAttribute("Type", RegExpType.ToXML());
            foreach (var script in m_scripts) {
                var item = a_node.OwnerDocument.CreateElement("Item");
                // Result elements written with a_withScriptResult are not read back by the
                // entries' FromXML, so loaded scripts start without results.
                script.ToXML(item, a_withScriptResult);
                a_node.AppendChild(item);
            }
        }

        private void ThrowReadonly() {
            if (IsReadonly) {
                throw new InvalidOperationException("Object/Property is readonly");
            }
        }

        public static readonly ATPropertyInfo ScriptProperty = ATPropertyInfo.Create<ATTDPRegExpList>(c => c.Script, false, false);
        public static readonly ATPropertyInfo RegExpProperty = ATPropertyInfo.Create<ATTDPRegExpList>(c => c.RegExp, false, false);
    }
}
