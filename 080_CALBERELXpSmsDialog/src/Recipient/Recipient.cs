using System;
using System.Linq;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;

using CALBEREL.XpSmsShared.Sms;

namespace CALBEREL.XpSmsDialog.Recipient
{

    /// <summary>
    /// stellt einen Empfänger für den SMS-Versand dar.
    /// </summary>
    [Serializable()]
    internal class Recipient: ICloneable
    {

        #region private Variablen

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
            if (actionDlgSearchResult != null && actionDlgSearchResult.Contact != null)
            {
                // An SMS number in OtherFields takes priority over the contact's mobile number.
                Phone = actionDlgSearchResult.OtherFields == null ? null : actionDlgSearchResult.OtherFields.XPSEL_SMS;
                if (Phone.Equals(string.Empty)) Phone = actionDlgSearchResult.Contact.XPDB_Rufnummer_Mobil;
                Firstname = actionDlgSearchResult.Contact.XPDB_Vorname;
                Salutation = actionDlgSearchResult.Contact.XPDB_Anrede;
                Surname = actionDlgSearchResult.Contact.XPDB_Name;
            }
        }


        /// <summary>
        /// Konstruktor zum Anlegen eines neuen Empfänger.
        /// </summary>
        /// <param name="displayText">Anzeigetext gemäß Layout [Nachname], [Vorname] oder [Vorname] [Nachname]</param>
        /// <param name="phone">Mobilnummer</param>
        internal Recipient(string displayText, string phone)
        {
            Firstname = null;
            Phone = phone;
            Salutation = null;
            Surname = null;

            displayText = displayText == null ? string.Empty : displayText.Replace("  ", " ");
            if (displayText.ToCharArray().Count<char>(c => c.Equals(' ')).Equals(0))
            {
                Surname = displayText;
            }
            else
            {
                // "Meier, Hans" gives Surname "Meier" and Firstname "Hans"; "Hans Meier" the other way round.
                string[] strings = displayText.Split(' ');
                string first = strings[0];
                string rest = string.Join(" ", strings, 1, strings.Length - 1);
                if (first.EndsWith(","))
                {
                    Firstname = rest;
                    Surname = first.TrimEnd(new char[] { ',' });
                }
                else
                {
                    Firstname = first;
                    Surname = rest;
                }
            }
        }
        #endregion


        #region öffentliche Eigenschaften

        /// <summary>
        /// gibt den Anzeigetext für den Empfänger ([Vorname] [Nachname], sonst die Mobilnummer).
        /// </summary>
        public string DisplayText
        {
            get { return Util.GetFullName(Firstname, Surname, Phone, "?"); }
        }

        /// <summary>
        /// gibt den Vorname.
        /// </summary>
        public string Firstname
        {
            get { return firstname; }
            set { firstname = value == null ? string.Empty : value.Trim(); }
        }

        /// <summary>
        /// gibt die Mobilnummer.
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set { phone = value == null ? string.Empty : value.Trim(); }
        }

        /// <summary>
        /// gibt die Anrede.
        /// </summary>
        public string Salutation
        {
            get { return salutation; }
            set { salutation = value == null ? string.Empty : value.Trim(); }
        }

        /// <summary>
        /// gibt den Nachname.
        /// </summary>
        public string Surname
        {
            get { return surname; }
            set { surname = value == null ? string.Empty : value.Trim(); }
        }

        #endregion



        #region öffentliche Methoden

        /// <summary>
        /// gibt eine exakte Kopie der Instanz.
        /// </summary>
        public object Clone()
        {
            return new Recipient(null, Phone) { Firstname = Firstname, Salutation = Salutation, Surname = Surname };
        }

        /// <summary>
        /// gibt die Mobilnummer.
        /// </summary>
        public override string ToString()
        {
            return Phone;
        }
        #endregion
    }
}
