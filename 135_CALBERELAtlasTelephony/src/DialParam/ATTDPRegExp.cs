/*
 * Presents one script entry of an ATTDPRegExpList as an editable match/replace pair with change
 * notification. The constructor copies the script's description and, for RegExp scripts, its
 * (match, replace) tuple into local observable values. Public setters write only to the underlying
 * script, and the local values change only through the internal Unprotected setters. Scripts of
 * any other type are read-only. Validate and Trace check the pattern through
 * Services.CnoServiceRaw, while RegExpEquals, GetRegExpHashCode and CompareRegExp define equality
 * on Match and Replace alone.
 */
namespace CALBEREL.Atlas.Telephony.DialParam {
    using System;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Common;

    public class ATTDPRegExp : ATPropertyChangedBase {
        /// <summary>
        /// Owning list, which supplies RegExpType and the index used in Context.
        /// </summary>
        internal readonly ATTDPRegExpList Root;
        internal ATTDPRegExp(ATTDPRegExpList a_root, ATTDPRegExpScript a_script) {
            if (a_root == null) {
                throw new ArgumentNullException(nameof(a_root));
            }
            if (a_script == null) {
                throw new ArgumentNullException(nameof(a_script));
            }
            Root = a_root;
            Script = a_script;
            // The Unprotected setters bypass ThrowReadonly, so read-only scripts still get their
            // description shown.
            DescriptionUnprotected = Script.Description;
            if (Script.ScriptType == ATTDPRegExpScriptType.RegExp) {
                // For RegExp scripts Value is expected to be a Tuple of match and replace; any
                // other value leaves both at their empty default.
                Tuple<string, string> tuple = Script.Value as Tuple<string, string>;
                if (tuple != null) {
                    MatchUnprotected = tuple.Item1;
                    ReplaceUnprotected = tuple.Item2;
                }
            }
        }

        public ATTDPRegExpType RegExpType {
            get {
                return Root.RegExpType;
            }
        }
        public bool IsReadonly {
            get {
                // Any script type other than RegExp cannot be edited through the public setters.
                return (Script.ScriptType != ATTDPRegExpScriptType.RegExp);
            }
        }
        public ATTDPRegExpScript Script {
            get;
            private set;
        }

        /// <summary>
        /// Combines the list's context, the script type and this entry's position in the list.
        /// </summary>
        public string Context => $"{Root.Context}/{Script.ScriptType}[{Root.IndexOf(this)}]";
        public override string ToString() {
            return $"{Context}: {Match}->{Replace}";
        }
        public string Trace() {
            Tuple<bool, string> validate = this.Validate();
            // Replace is shown only when the list's type is a replace type.
            if (RegExpType.IsReplace()) {
                return $"Match/Replace: {Match} -> {Replace}: {(validate.Item1 ? "OK" : validate.Item2)}";
            } else {
                return $"Match: {Match}: {(validate.Item1 ? "OK" : validate.Item2)}";
            }
        }
        public Tuple<bool, string> Validate() {
            try {
                // A blank Match counts as valid without calling the service.
                if (!string.IsNullOrWhiteSpace(Match)) {
                    string errorreg = null;
                    // The replacement is checked only for replace-type lists. A non-empty string
                    // from ValidateRegExp is the error text, and a thrown exception becomes a
                    // failure carrying its message.
                    if (RegExpType.IsReplace()) {
                        errorreg = Services.CnoServiceRaw.ValidateRegExp(Match, Replace);
                    } else {
                        errorreg = Services.CnoServiceRaw.ValidateRegExp(Match, null);
                    }
                    if (!string.IsNullOrEmpty(errorreg)) {
                        return Tuple.Create<bool, string>(false, errorreg);
                    }
                }
            } catch(Exception ex) {
                return Tuple.Create(false, ex.Message);
            }
            return Tuple.Create<bool, string>(true, null);
        }

        [ATSupportPropertyChangedAttribute(true)]
        public string Description {
            get => AutoGet<string>(string.Empty);
            set {
                ThrowReadonly();
                // Writes only to Script, so Description keeps returning the old value until
                // DescriptionUnprotected is set.
                Script.Description = value;
            }
        }
        [ATSupportPropertyChangedAttribute(true)]
        public string Match {
            get => AutoGet<string>(string.Empty);
            set {
                ThrowReadonly();
                // Keeps the current Replace half. With Match ^0 and Replace $1, setting Match to
                // ^00 writes the tuple (^00, $1) to Script.Value, while the Match getter still
                // returns ^0 until MatchUnprotected is set.
                Script.Value = Tuple.Create<string, string>(value, Replace);
            }
        }
        [ATSupportPropertyChangedAttribute(true)]
        public string Replace {
            get => AutoGet<string>(string.Empty);
            set {
                ThrowReadonly();
                // Mirrors the Match setter, keeping the current Match half of the tuple.
                Script.Value = Tuple.Create<string, string>(Match, value);
            }
        }

        /// <summary>
        /// Reordering and removal are delegated to the script and are not blocked by IsReadonly.
        /// </summary>
        public void MoveUp() {
            Script.MoveUp();
        }
        public void MoveDown() {
            Script.MoveDown();
        }
        public void Remove() {
            Script.Remove();
        }
        /// <summary>
        /// Description is ignored: two entries are equal when both Match and Replace are equal by
        /// ordinal, case-sensitive comparison.
        /// </summary>
        public bool RegExpEquals(ATTDPRegExp a_other) {
            if (a_other == this) {
                return true;
            }
            if (a_other == null) {
                return false;
            }
            return (string.Equals(Match, a_other.Match)
                && string.Equals(Replace, a_other.Replace));
        }
        /// <summary>
        /// Item1 is compared with Match and Item2 with Replace, the same layout as the script's
        /// Value tuple.
        /// </summary>
        public bool RegExpEquals(Tuple<string, string> a_value) {
            if (a_value == null) {
                return false;
            }
            return (string.Equals(Match, a_value.Item1)
                && string.Equals(Replace, a_value.Item2));
        }
        /// <summary>
        /// Hashes only Match and Replace, consistent with RegExpEquals.
        /// </summary>
        public int GetRegExpHashCode() {
            return ATCSServices.CombineHashCodes(Match.GetHashCode(), Replace.GetHashCode());
        }

        private void ThrowReadonly() {
            if(IsReadonly) {
                throw new InvalidOperationException("Object/Property is readonly");
            }
        }
        #region Unprotected
        /// <summary>
        /// Refresh the displayed values without the read-only check and without writing to Script.
        /// </summary>
        internal string MatchUnprotected {
            get => Match;
            set => AutoSet<string>(value, MatchProperty);
        }
        internal string ReplaceUnprotected {
            get => Replace;
            set => AutoSet<string>(value, ReplaceProperty);
        }
        internal string DescriptionUnprotected {
            get => Description;
            set => AutoSet<string>(value, DescriptionProperty);
        }
        #endregion Unprotected

        public static readonly ATPropertyInfo  DescriptionProperty     = ATPropertyInfo.Create<ATTDPRegExp>(c => c.Description    , true, false);
        public static readonly ATPropertyInfo  MatchProperty           = ATPropertyInfo.Create<ATTDPRegExp>(c => c.Match          , true, false);
        public static readonly ATPropertyInfo  ReplaceProperty         = ATPropertyInfo.Create<ATTDPRegExp>(c => c.Replace        , true, false);

        /// <summary>
        /// The same instance, or two nulls, counts as equal; a null first argument against a
        /// non-null second is unequal; a null hashes to 0.
        /// </summary>
        internal static readonly LambdaEqualityComparer2<ATTDPRegExp> CompareRegExp = new LambdaEqualityComparer2<ATTDPRegExp>(
            (a, b) => ReferenceEquals(a, b) ? true : (a != null ? a.RegExpEquals(b) : false),
            a => a != null ? a.GetRegExpHashCode() : 0
        );

    }
}
