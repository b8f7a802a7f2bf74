using System;
using System.Collections.Specialized;

namespace CALBEREL.Component.contracts.Fax
{
    /// <summary>
    /// Cover page choice for a fax: a message, the cover page document and a map of field names.
    /// </summary>
    [Serializable]
    public class CoverPageSettings : ICloneable
    {
        #region public fields

        /// <summary>
        /// Keys used in FieldNames.
        /// </summary>
        public const string FIELD_FIRSTNAME = "field_firstname";
        public const string FIELD_LASTNAME = "field_lastname";
        public const string FIELD_COMPANY = "field_company";
        public const string FIELD_DEPARTMENT = "field_department";
        public const string FIELD_TELEPHONE = "field_telephone";

        #endregion

        #region public properties

        /// <summary>
        /// Message that should appear on the coverpage
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Name of coverpage document
        /// </summary>
        public string CoverPage { get; set; }

        /// <summary>
        /// Maps USFM/CALBEREL fields to Xpertfax specific names
        /// </summary>
        public StringDictionary FieldNames { get; private set; }

        #endregion

        #region public constructors

        /// <summary>
        /// Creates a new instance of this class. (default constructor)
        /// </summary>
        public CoverPageSettings()
        {
            Message = string.Empty;
            CoverPage = string.Empty;
            // StringDictionary compares keys case-insensitively and stores them in lower case,
            // which matches these lower-case keys.
            FieldNames = new System.Collections.Specialized.StringDictionary();
        }

        #endregion

        #region Implementation of ICloneable

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            CoverPageSettings result = new CoverPageSettings();
            result.Message = Message;
            result.CoverPage = CoverPage;
            // The new instance's dictionary is already empty, so this Clear has no effect.
            result.FieldNames.Clear();
            foreach (System.Collections.DictionaryEntry entry in FieldNames)
            {
                // Calling ToString on a null value throws, so cloning fails when any field name
                // maps to null.
                result.FieldNames.Add(entry.Key.ToString(), entry.Value.ToString());
            }
            return result;
        }

        #endregion
    }
}
