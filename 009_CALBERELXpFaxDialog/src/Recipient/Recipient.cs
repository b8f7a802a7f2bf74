/*
 * Models one fax recipient, built either from a contact search result or from a typed display text
 * plus fax number. The search-result constructor chains to the text constructor to start from
 * empty fields, then fills each field from the first non-empty source in a fixed fallback list.
 * The text constructor splits a name into first name and surname. Every string property trims its
 * value and maps null to an empty string, so IsEmpty, DisplayText and the Equals calls in the
 * constructor can rely on non-null values. Clone builds a copy around a cloned search result and
 * then copies the current field values over it.
 */
using System;
using System.Linq;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;

using CALBEREL.XpFaxShared.CoverPage;

namespace CALBEREL.XpFaxDialog.Recipient
{

    /// <summary>
    /// stellt einen Empfänger für den Fax-Versand dar.
    /// </summary>
    [Serializable()]
    internal class Recipient: ICloneable
    {

        #region private Variablen

        /// <summary>
        /// Backing fields for the string properties; after construction none is ever null because
        /// each setter turns null into an empty string.
        /// </summary>
        private string company;
        private string department;
        private string eMail;
        private string fax;
        private string firstname;
        private string phone;
        private string salutation;
        private string surname;
        #endregion



        #region Konstruktoren

        /// <summary>
        /// normaler Konstruktor.
        /// </summary>
        internal Recipient(ActionDlgSearchResult actionDlgSearchResult): this(null, null)
        {
            // Because of the chained this(null, null) call every string is already empty here, so
            // a null result or a result without a contact leaves an empty recipient with only
            // ActionDlgSearchResult set.
            ActionDlgSearchResult = actionDlgSearchResult;
            if (actionDlgSearchResult != null && actionDlgSearchResult.Contact != null)
            {
                // The Equals checks below work even when a contact field is null, because the
                // setter has already turned null into an empty string; each later line only runs
                // when the earlier source gave nothing.
                Company = actionDlgSearchResult.Contact.XPDB_Firma;
                if (Company.Equals(string.Empty)) Company = actionDlgSearchResult.Contact.XPDB_Firma_2;
                Department = actionDlgSearchResult.Contact.XPDB_Abteilung;
                EMail = actionDlgSearchResult.Contact.XPDB_EMail;
                if (EMail.Equals(string.Empty)) EMail = actionDlgSearchResult.Contact.XPDB_EMail_Privat;
                if (EMail.Equals(string.Empty)) EMail = actionDlgSearchResult.Contact.XPDB_EMail_Weitere;
                // A fax number in OtherFields takes precedence; only when it is empty does the
                // contact's business fax, then private fax, get used.
                if (actionDlgSearchResult.OtherFields.XPSEL_Fax.Equals(string.Empty))
                {
                    Fax = actionDlgSearchResult.Contact.XPDB_Fax;
                    if (Fax.Equals(string.Empty)) Fax = actionDlgSearchResult.Contact.XPDB_Fax_Privat;
                }
                else
                {
                    Fax = actionDlgSearchResult.OtherFields.XPSEL_Fax;
                }
                Firstname = actionDlgSearchResult.Contact.XPDB_Vorname;
                // Phone falls back in order: office, mobile, private, first further number, second
                // further number; the first non-empty one wins.
                Phone = actionDlgSearchResult.Contact.XPDB_Rufnummer_Dienst;
                if (Phone.Equals(string.Empty)) Phone = actionDlgSearchResult.Contact.XPDB_Rufnummer_Mobil;
                if (Phone.Equals(string.Empty)) Phone = actionDlgSearchResult.Contact.XPDB_Rufnummer_Privat;
                if (Phone.Equals(string.Empty)) Phone = actionDlgSearchResult.Contact.XPDB_Rufnummer_Weitere_1;
                if (Phone.Equals(string.Empty)) Phone = actionDlgSearchResult.Contact.XPDB_Rufnummer_Weitere_2;
                Salutation = actionDlgSearchResult.Contact.XPDB_Anrede;
                Surname = actionDlgSearchResult.Contact.XPDB_Name;
            }
        }


        /// <summary>
        /// Konstruktor zum Anlegen eines neuen Empfänger.
        /// </summary>
        /// <param name="displayText">Anzeigetext gemäß Layout [Nachname], [Vorname]</param>
        /// <param name="fax">Faxnummer</param>
        internal Recipient(string displayText, string fax)
        {

            // Leeren der Felder
            ActionDlgSearchResult = null;
            Company = null; 
            Department = null;
            EMail = null;
            Fax = fax;
            Firstname = null;
            Phone = null;
            Salutation = null;
            Surname = null;

            // A null text is treated as empty, which later yields an empty surname and empty first
            // name.
            if (displayText == null)
            {
                displayText = string.Empty;
            }
            else
            {
                // Collapses double spaces so that Split below does not produce empty parts between
                // words in the usual case.
                displayText = displayText.Replace("  ", " ");
            }

            // Counts the spaces; with none the whole text is taken as the surname, for example
            // "Miller" gives Surname "Miller" and an empty Firstname.
            int count = displayText.ToCharArray().Count<char>(c => c.Equals(' '));

            if (count.Equals(0))
            {
                Surname = displayText;
            }
            else
            {
                // The first word is split off and the rest rejoined, so "John Van Doe" gives first
                // word "John" and rest "Van Doe".
                string[] strings = displayText.Split(' ');
                string firstname = strings[0];
                string surname = string.Join(" ", strings, 1, strings.Length - 1);
                // A trailing comma marks the layout "Surname, Firstname": "Doe, John" gives
                // Surname "Doe" and Firstname "John"; without the comma the first word is the
                // first name.
                if (firstname.EndsWith(","))
                {
                    Firstname = surname;
                    Surname = firstname.TrimEnd(new char[] { ',' });
                }
                else
                {
                    Firstname = firstname;
                    Surname = surname;
                }
            }
        }
        #endregion


        #region öffentliche Eigenschaften

        /// <summary>
        /// gibt das zugehörige Suchergebnis.
        /// </summary>
        public ActionDlgSearchResult ActionDlgSearchResult { get; set; }


        /// <summary>
        /// gibt die Firma.
        /// </summary>
        public string Company
        {
            get
            {
                return company;
            }
            set
            {
                // Null becomes an empty string and other values are trimmed; every string property
                // below follows the same rule, so stored values never carry leading or trailing
                // blanks.
                if (value == null)
                {
                    company = string.Empty;
                }
                else
                {
                    company = value.Trim();
                }
            }
        }


        /// <summary>
        /// gibt die Abteilung.
        /// </summary>
        public string Department
        {
            get
            {
                return department;
            }
            set
            {
                if (value == null)
                {
                    department = string.Empty;
                }
                else
                {
                    department = value.Trim();
                }
            }
        }


        /// <summary>
        /// gibt den Anzeigetext für den Empfänger. ([Nachname][?Vorname][?Firma][?Faxnummer] -> [Nachname], [Vorname]. [Fax]).
        /// </summary>
        public string DisplayText
        {
            get
            {
                // Computed on each read from the current field values, so later edits to the name,
                // company or fax show up at once.
                return Util.GetFullName(Firstname, Surname, Company, Fax, "?");
            }
        }


        /// <summary>
        /// gibt die E-Mail-Adresse.
        /// </summary>
        public string EMail
        {
            get
            {
                return eMail;
            }
            set
            {
                if (value == null)
                {
                    eMail = string.Empty;
                }
                else
                {
                    eMail = value.Trim();
                }
            }
        }


        /// <summary>
        /// gibt die Faxnummer.
        /// </summary>
        public string Fax
        {
            get
            {
                return fax;
            }
            set
            {
                if (value == null)
                {
                    fax = string.Empty;
                }
                else
                {
                    fax = value.Trim();
                }
            }
        }


        /// <summary>
        /// gibt den Vorname.
        /// </summary>
        public string Firstname
        {
            get
            {
                return firstname;
            }
            set
            {
                if (value == null)
                {
                    firstname = string.Empty;
                }
                else
                {
                    firstname = value.Trim();
                }
            }
        }


        /// <summary>
        /// gibt einen boolschen Wert, ob der Empfänger leer ist.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // True only when all eight string properties are empty; ActionDlgSearchResult is
                // not checked, so a recipient built from a result without contact data still
                // counts as empty.
                return Company.Equals(string.Empty) &&
                    Department.Equals(string.Empty) &&
                    EMail.Equals(string.Empty) &&
                    Fax.Equals(string.Empty) &&
                    Firstname.Equals(string.Empty) &&
                    Phone.Equals(string.Empty) &&
                    Salutation.Equals(string.Empty) &&
                    Surname.Equals(string.Empty);
            }
        }


        /// <summary>
        /// gibt die Telefonnummer.
        /// </summary>
        public string Phone
        {
            get
            {
                return phone;
            }
            set
            {
                if (value == null)
                {
                    phone = string.Empty;
                }
                else
                {
                    phone = value.Trim();
                }
            }
        }


        /// <summary>
        /// gibt die Anrede.
        /// </summary>
        public string Salutation
        {
            get
            {
                return salutation;
            }
            set
            {
                if (value == null)
                {
                    salutation = string.Empty;
                }
                else
                {
                    salutation = value.Trim();
                }
            }
        }


        /// <summary>
        /// gibt den Nachname.
        /// </summary>
        public string Surname
        {
            get
            {
                return surname;
            }
            set
            {
                if (value == null)
                {
                    surname = string.Empty;
                }
                else
                {
                    surname = value.Trim();
                }
            }
        }

        #endregion



        #region öffentliche Methoden

        /// <summary>
        /// gibt eine exakte Kopie der Instanz.
        /// </summary>
        /// <returns>gibt eine Kopie der Instanz.</returns>
        public object Clone()
        {
            // The constructor first fills fields from the cloned search result, then the object
            // initializer overwrites every field with this instance's current values, so edits
            // made after construction survive in the copy.
            return new Recipient(ActionDlgSearchResult == null ? null : (ActionDlgSearchResult)ActionDlgSearchResult.Clone())
            {
                Company = Company,
                Department = Department,
                EMail = EMail,
                Fax = Fax,
                Firstname = Firstname,
                Phone = Phone,
                Salutation = Salutation,
                Surname = Surname
            };
        }


        /// <summary>
        /// gibt die Faxnummer.
        /// </summary>
        /// <returns>Faxnummer</returns>
        public override string ToString()
        {
            // Returns the fax number, which is an empty string rather than null when none was set.
            return Fax;
        }
        #endregion
    }
}
