/*
 * A modal dialog for editing one fax recipient: each public property reads or writes the
 * TextFormatted value of one TextBoxEx, so the values live only in the boxes and not in fields of
 * the form. The constructor sets the title, the hints and the tooltips from Resource. The Shown
 * handler centres the window. Accept and Cancel close the form; the designer gives them
 * DialogResult OK and Cancel and maps them to Enter and Escape. A caller sets the properties,
 * shows the form, and reads them back after OK.
 */
using CALBEREL.XpGUI;
using System;
using System.Windows.Forms;

namespace CALBEREL.XpFaxDialog
{
    /// <summary>
    /// Formular für Empfänger
    /// </summary>
    public partial class FormRecipient : Form
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public FormRecipient()
        {
            // This must run first, because the text boxes and the tooltip are created here and
            // would still be null for the assignments below.
            InitializeComponent();
            // This replaces the title that the designer set, so the caption comes from Resource.
            Text = Resource.XpFax; 

            // Hints
            textBoxExRecipientCompany.Hint = Resource.textBoxExRecipientCompany_Text; 
            // Each box gets its hint from Resource; the designer gives all hints a GrayText colour
            // and an 8.25 pt font.
            textBoxExRecipientDepartment.Hint = Resource.textBoxExRecipientDepartment_Text; 
            textBoxExRecipientEMail.Hint = Resource.textBoxExRecipientEMail_Hint; 
            textBoxExRecipientFax.Hint = Resource.textBoxExRecipientFax_Hint; 
            textBoxExRecipientFirstname.Hint = Resource.textBoxExRecipientFirstname_Hint; 
            textBoxExRecipientPhone.Hint = Resource.textBoxExRecipientPhone_Hint; 
            textBoxExRecipientSalutation.Hint = Resource.textBoxExRecipientSalutation_Hint; 
            textBoxExRecipientSurname.Hint = Resource.textBoxExRecipientSurname_Hint;

            // ToolTips
            toolTip.SetToolTip(textBoxExRecipientCompany, Resource.textBoxExRecipientCompany_Text);
            // Each tooltip reuses the same resource string as that box's hint, so editing one
            // resource text changes both.
            toolTip.SetToolTip(textBoxExRecipientDepartment, Resource.textBoxExRecipientDepartment_Text);
            toolTip.SetToolTip(textBoxExRecipientEMail, Resource.textBoxExRecipientEMail_Hint);
            toolTip.SetToolTip(textBoxExRecipientFax, Resource.textBoxExRecipientFax_Hint);
            toolTip.SetToolTip(textBoxExRecipientFirstname, Resource.textBoxExRecipientFirstname_Hint);
            toolTip.SetToolTip(textBoxExRecipientPhone, Resource.textBoxExRecipientPhone_Hint);
            toolTip.SetToolTip(textBoxExRecipientSalutation, Resource.textBoxExRecipientSalutation_Hint);
            toolTip.SetToolTip(textBoxExRecipientSurname, Resource.textBoxExRecipientSurname_Hint);
        }

        /// <summary>
        /// Firma
        /// </summary>
        public string Company
        {
            // Get returns what the box holds now, so reading this after the dialog has closed
            // gives the last edited value.
            get { return textBoxExRecipientCompany.TextFormatted; }
            set { textBoxExRecipientCompany.TextFormatted = value; }
        }

        /// <summary>
        /// Abteilung
        /// </summary>
        public string Department
        {
            get { return textBoxExRecipientDepartment.TextFormatted; }
            set { textBoxExRecipientDepartment.TextFormatted = value; }
        }

        /// <summary>
        /// EMailAdresse
        /// </summary>
        public string EMail
        {
            get { return textBoxExRecipientEMail.TextFormatted; }
            set { textBoxExRecipientEMail.TextFormatted = value; }
        }

        /// <summary>
        /// Fax
        /// </summary>
        public string Fax
        {
            get { return textBoxExRecipientFax.TextFormatted; }
            // The designer's MaxLength of 32 limits what a user can type here, the same as for
            // Phone; the name boxes allow 64.
            set { textBoxExRecipientFax.TextFormatted = value; }
        }

        /// <summary>
        /// Vorname
        /// </summary>
        public string Firstname
        {
            get { return textBoxExRecipientFirstname.TextFormatted; }
            set { textBoxExRecipientFirstname.TextFormatted = value; }
        }

        /// <summary>
        /// Telefon
        /// </summary>
        public string Phone
        {
            get { return textBoxExRecipientPhone.TextFormatted; }
            set { textBoxExRecipientPhone.TextFormatted = value; }
        }

        /// <summary>
        /// Anrede
        /// </summary>
        public string Salutation
        {
            get { return textBoxExRecipientSalutation.TextFormatted; }
            set { textBoxExRecipientSalutation.TextFormatted = value; }
        }

        /// <summary>
        /// Nachname
        /// </summary>
        public string Surname
        {
            get { return textBoxExRecipientSurname.TextFormatted; }
            set { textBoxExRecipientSurname.TextFormatted = value; }
        }

        /// <summary>
        /// positioniert das Formular auf dem ersten Monitor
        /// vertikale Mitte
        /// horizontale Mitte
        /// </summary>
        private void FormRecipient_Shown(object sender, EventArgs e)
        {
            // The designer sets StartPosition to Manual, so the position is computed here;
            // Screen.FromControl picks the monitor holding the largest part of the form.
            Screen currentMonitor = Screen.FromControl(this);
            int topVertMiddle = (int)((currentMonitor.WorkingArea.Height - this.Height) / 2);
            int topHoriMiddle = (int)((currentMonitor.WorkingArea.Width - this.Width) / 2);

            // If the form is larger than the working area, the offset is clamped to 0, so the
            // top-left corner stays visible instead of going off-screen.
            topVertMiddle = topVertMiddle < 0 ? 0 : topVertMiddle;
            topHoriMiddle = topHoriMiddle < 0 ? 0 : topHoriMiddle;

            // The offsets are added to WorkingArea.Top and Left, because on a second monitor, or
            // with a taskbar at the top or left, the area does not start at 0. For example, a
            // 1920×1040 area and a 428×290 form give 375 and 746.
            this.Top = currentMonitor.WorkingArea.Top + topVertMiddle;
            this.Left = currentMonitor.WorkingArea.Left + topHoriMiddle;
        }

        // -------  Aktionen -------

        /// <summary>
        /// akzeptieren
        /// </summary>
        private void buttonAccept_Click(object sender, EventArgs e)
        {
            // The button's DialogResult is OK, so the caller's ShowDialog returns OK.
            Close();
        }

        /// <summary>
        /// abbrechen
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // This returns Cancel, from the button or from Escape through CancelButton.
            Close();
        }
    }
}
