/*
 * Holds a serializable language template record: name, description and language strings set at
 * construction and freely changeable afterwards, plus a GuidTemplateContainer id.
 */
namespace CALBEREL.Atlas.User.Language
{
    using System;

    /* *************************************************************************
    * ATLanguageTemplate
    * ************************************************************************* */
    [Serializable]
    public class ATLanguageTemplate
    {
        private string m_name;
        private string m_description;
        private string m_language;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
        public string Language
        {
            get { return m_language; }
            set { m_language = value; }
        }
        public ATGuid GuidTemplateContainer { get; set; }

        public ATLanguageTemplate(string a_name, string a_description, string a_language)
        {
            m_name = a_name;
            m_description = a_description;
            m_language = a_language;
            // Starts as ATGuid.EmptyGuid() rather than an unset value, so readers get an empty
            // Guid until one is assigned.
            GuidTemplateContainer = ATGuid.EmptyGuid();
        }
    }
}
