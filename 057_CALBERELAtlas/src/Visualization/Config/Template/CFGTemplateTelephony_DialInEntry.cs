/*
 * A dial-in entry for one language: the language code, its display name, the Pretty display text
 * and an optional DialInOverride. Only the override can be changed after construction, and it
 * starts as an empty string.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    [DataContract]
    public class CFGTemplateTelephony_DialInEntry : IExtensibleDataObject
	{
	    #region Constructor

        public CFGTemplateTelephony_DialInEntry(string language, string languageDisplayName, string pretty)
        {
            DialInOverride = string.Empty;
            Language = language;
            LanguageDisplayName = languageDisplayName;
            Pretty = pretty;
        }

        #endregion

        #region Methods

	    /// <summary>
	    /// Returns Pretty alone when DialInOverride is null, empty or whitespace, and otherwise
	    /// appends the override in parentheses: Pretty P with override X gives "P (X)".
	    /// </summary>
	    public override string ToString()
	    {
	        return string.IsNullOrWhiteSpace(DialInOverride) ? Pretty : Pretty + " (" + DialInOverride + ")";
	    }

        #endregion

        #region Properties

        [DataMember]
        public string DialInOverride { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember]
        public string Language { get; private set; }
        [DataMember]
        public string LanguageDisplayName { get; private set; }
        [DataMember]
        public string Pretty { get; private set; }

        #endregion
    }
}
