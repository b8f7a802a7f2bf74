/*
 * Holds one sort key: an attribute name, an optional matching rule and a reverse-order flag. It
 * can be built from parts or parsed from a short text form.
 */
using System;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251 {
    public class RfcSortKey {
        private string m_key;
        private bool m_reverse;
        private string m_matchRule;

        /// <summary>
        /// Parses "[-]attr[:rule]". For example "-cn:caseIgnore" gives reverse true, key "cn" and
        /// rule "caseIgnore". The split happens at the first colon, so the rule may contain more
        /// colons. An empty string throws on description[0].
        /// </summary>
        public RfcSortKey(string a_keyDescription) {
            this.m_matchRule = null;
            this.m_reverse = false;
            string description = a_keyDescription;
            if (description[0] == '-') {
                description = description.Substring(1);
                this.m_reverse = true;
            }
            int colonIndex = description.IndexOf(":");
            if (colonIndex != -1) {
                this.m_key = description.Substring(0, colonIndex);
                this.m_matchRule = description.Substring(colonIndex + 1);
            }
            else {
                this.m_key = description;
            }
        }

        public RfcSortKey(string a_key, bool a_reverse) : this(a_key, a_reverse, null) {
        }

        public RfcSortKey(string a_key, bool a_reverse, string a_matchRule) {
            this.m_key = a_key;
            this.m_reverse = a_reverse;
            this.m_matchRule = a_matchRule;
        }

        public virtual string Key {
            get {
                return this.m_key;
            }
        }

        public virtual bool Reverse {
            get {
                return this.m_reverse;
            }
        }

        public virtual string MatchRule {
            get {
                return this.m_matchRule;
            }
        }
    }
}
