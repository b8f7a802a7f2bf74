/*
 * Describes a language template: a selected language string that can be changed, plus a dictionary
 * of available languages, both serialized from their private fields. AddChangeListener registers
 * this class's own parameter names separately from the inherited function parameter.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Template {
    [DataContract]
    public class CFGTemplateLanguage : CFGTemplateBase {
        [DataMember]
        private string m_language;

        [DataMember]
        private Dictionary<string, string> m_languageList;

        /// <summary>
        /// Stores the caller's dictionary instance itself, so later changes the caller makes to it
        /// show through LanguageList.
        /// </summary>
        public CFGTemplateLanguage(string a_language, Dictionary<string, string> a_languages) {
            m_language = a_language;
            m_languageList = a_languages;
        }

        public string Language {
            get { return m_language; }
            set { m_language = value; }
        }

        public Dictionary<string, string> LanguageList {
            get { return m_languageList; }
        }

        /// <summary>
        /// Its value is the private field name m_language, not the property name.
        /// </summary>
        public const string ParamLanguage = "m_language";

        public void AddChangeListener() {
            base.AddChangeListener(new ATVisualParamChangeListener("CFGTemplateLanguage", new string[] { ParamDescription, CFGTemplateLanguage.ParamLanguage, ParamName }));
            base.AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new string[] { ParamFunction }));
        }

        public override string ToString() {
            return CALBEREL.Atlas.Config.ResX.Ids_Settings_TemplateLanguage;
        }
    }
}
