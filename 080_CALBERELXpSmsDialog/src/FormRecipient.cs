/*
 * A modal dialog for editing one recipient's phone number, salutation, first name and surname. The
 * constructor replaces the designer's hint texts with localized resource strings and reuses the
 * same strings as tooltips. Callers set and read the four values through properties that pass
 * straight through to the text boxes. Both buttons only close the form, and the DialogResult set
 * on each button in the designer tells the caller which one was pressed. When the form is first
 * shown, it centers itself in the working area of its current screen.
 */
using System;
using System.Windows.Forms;

namespace CALBEREL.XpSmsDialog
{
    public partial class FormRecipient : Form
    {
        public FormRecipient()
        {
            // This must run first: the lines below overwrite the Hint values it assigns and use
            // fields it creates.
            InitializeComponent();

            // form
            this.Text = Resource.XpSms;

            // textboxes
            this.textBoxExRecipientFirstname.Hint = Resource.textBoxExRecipientFirstname_Hint;
            this.textBoxExRecipientPhone.Hint = Resource.textBoxExRecipientPhone_Hint;
            this.textBoxExRecipientSalutation.Hint = Resource.textBoxExRecipientSalutation_Hint;
            this.textBoxExRecipientSurname.Hint = Resource.textBoxExRecipientSurname_Hint;

            // tooltips
            this.toolTip.SetToolTip( this.textBoxExRecipientFirstname, Resource.textBoxExRecipientFirstname_Hint );
            this.toolTip.SetToolTip( this.textBoxExRecipientPhone, Resource.textBoxExRecipientPhone_Hint );
            this.toolTip.SetToolTip( this.textBoxExRecipientSalutation, Resource.textBoxExRecipientSalutation_Hint );
            this.toolTip.SetToolTip( this.textBoxExRecipientSurname, Resource.textBoxExRecipientSurname_Hint );
        }

        #region Methods

        /// <summary>
        /// Each property reads and writes TextFormatted rather than Text, so any formatting is left
        /// to TextBoxEx.
        /// </summary>
        public string Firstname
        {
            get { return this.textBoxExRecipientFirstname.TextFormatted; }
            set { this.textBoxExRecipientFirstname.TextFormatted = value; }
        }

        public string Phone
        {
            get { return this.textBoxExRecipientPhone.TextFormatted; }
            set { this.textBoxExRecipientPhone.TextFormatted = value; }
        }

        public string Salutation
        {
            get { return this.textBoxExRecipientSalutation.TextFormatted; }
            set { this.textBoxExRecipientSalutation.TextFormatted = value; }
        }

        public string Surname
        {
            get { return this.textBoxExRecipientSurname.TextFormatted; }
            set { this.textBoxExRecipientSurname.TextFormatted = value; }
        }

        #endregion

        #region Events

        private void FormRecipient_Shown( object sender, EventArgs e )
        {
            // Example: a working area 1040 high and a form 218 high give top = 411. A form taller
            // than the working area gives a negative value, which is clamped to 0 below.
            int top = ( Screen.FromControl( this ).WorkingArea.Height - this.Height ) / 2;
            int left = ( Screen.FromControl( this ).WorkingArea.Width - this.Width ) / 2;
            if ( top < 0 )
            {
                top = 0;
            }
            if ( left < 0 )
            {
                left = 0;
            }
            // The offsets are relative, so they are added to the working area's origin, which is
            // not 0 on a secondary screen or when the taskbar is docked at the top or left.
            this.Top = Screen.FromControl( this ).WorkingArea.Top + top;
            this.Left = Screen.FromControl( this ).WorkingArea.Left + left;
        }

        /// <summary>
        ///     Übernehmen der Eingaben und schließen des Dialogs. 
        /// </summary>
        private void buttonAccept_Click( object sender, EventArgs e )
        {
            // The OK result comes from the button's DialogResult set in the designer, not from
            // this call.
            this.Close();
        }

        /// <summary>
        ///     Abbrechen des Dialogs. 
        /// </summary>
        private void buttonCancel_Click( object sender, EventArgs e )
        {
            this.Close();
        }

        #endregion
    }
}
