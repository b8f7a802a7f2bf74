using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace CALBEREL.AddIn.Word.Fax.Execute
{
    /// <summary>
    /// Hilfsklasse zur Weitergabe der anzufäxenden Daten an den FaxService.
    /// </summary>
    internal class WordFaxItem
    {
        /// <summary>
        /// Erstellt ein neues, leeres WordFaxItem.
        /// </summary>
        [SuppressMessage("", "CA1801")]
        public WordFaxItem()
        {
        }

        #region Recipient
        /// <summary>
        /// Ein festgelegter Key für die Empfängerdaten.
        /// </summary>
        public const string FAX = "field_fax";

        /// <summary>
        /// Ein festgelegter Key für die Empfängerdaten.
        /// </summary>
        public const string FIRSTNAME = "field_firstname";

        /// <summary>
        /// Ein festgelegter Key für die Empfängerdaten.
        /// </summary>
        public const string LASTNAME = "field_lastname";

        /// <summary>
        /// Ein festgelegter Key für die Empfängerdaten.
        /// </summary>
        public const string COMPANY = "field_company";

        /// <summary>
        /// Ein festgelegter Key für die Empfängerdaten.
        /// </summary>
        public const string DEPARTMENT = "field_department";

        /// <summary>
        /// Ein festgelegter Key für die Empfängerdaten.
        /// </summary>
        public const string TELEPHONE = "field_telephone";

        /// <summary>
        /// Die Empfängerdaten, abgelegt unter den festgelegten Keys.
        /// </summary>
        public Dictionary<string, string> RecipientData { get; set; }
        #endregion Recipient

        #region Attachement / File
        /// <summary>
        /// Der Name des Bildes.
        /// </summary>
        public string ImageFilename { get; set; }
        #endregion Attachement / File
    }
}
