/*
 * Defines Number, a fax number with its field kind and a Selected flag, and frmSelectNumber, a
 * dialog that lists such numbers as checkbox lines and marks the ones the user checks. The form
 * keeps a reference to the caller's list, so the Selected flags it sets are what FaxItemBuilder
 * reads after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AddInOutlookApp.UM.UMItemBuilder
{
    internal class Number
    {
        #region Properties

        public string Value { get; private set; }
        public NumberType NumberType { get; private set; }

        /// <summary>
        /// Starts false in the constructor and is set only by the dialog.
        /// </summary>
        public bool Selected { get; set; }

        #endregion

        #region Constructor

        public Number(string a_value, NumberType a_numberType)
        {
            Value = a_value;
            NumberType = a_numberType;
            Selected = false;
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            // This text is both the line shown in the list and the key btnOk_Click uses to find
            // the Number. Two entries with the same kind and value would both map to the first.
            return string.Format("{0} - {1}", NumberType, Value);
        }

        #endregion
    }

    internal partial class frmSelectNumber : Form
    {
        #region Fields

        private readonly List<Number> m_numbers;

        #endregion

        #region Constructor

        public frmSelectNumber(string a_contactName, List<Number> a_numbers)
        {
            InitializeComponent();
            m_numbers = a_numbers;
            Set_Captions(a_contactName);
            Show_Numbers();
        }

        private void Set_Captions(string a_contactName)
        {
            lblContactName.Text = a_contactName;
            // Resource strings replace the designer's fixed texts.
            this.Text = ResX.Frm_SelectNumber_Caption;
            lblDescription.Text = ResX.Frm_SelectNumber_Lbl_Description;
            btnCancel.Text = ResX.Frm_Btn_Cancel;
            btnOk.Text = ResX.Frm_Btn_OK;
        }

        private void Show_Numbers()
        {
            m_numbers.ForEach(nmb =>
            {
                // Lines are added in list order, so line i belongs to m_numbers[i].
                chkLbNumbers.Items.Add(nmb.ToString());
            });
        }

        #endregion

        #region Events

        private void btnOk_Click(object sender, EventArgs e)
        {
            Action ShowInfoBox = () =>
            {
                MessageBox.Show(ResX.Frm_SelectNumber_MsgBox_Info,
                    ResX.MsgBox_Caption_XPhoneUM, MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            };

            // With nothing highlighted, an info box is shown and the dialog stays open.
            if (chkLbNumbers.SelectedItems.Count == 0)
            {
                ShowInfoBox();
                return;
            }

            // Each checked line is matched back to its Number by text; every line was built from
            // one of these Numbers.
            chkLbNumbers.CheckedItems.Cast<object>().ToList().ForEach(selItem =>
            {
                m_numbers.First(nmb => nmb.ToString() == selItem.ToString()).Selected = true;
            });

            // Covers the case of highlighted but unchecked lines, since at least one line must be
            // checked.
            if (!m_numbers.Any(nmb => nmb.Selected))
            {
                ShowInfoBox();
                return;
            }

            // Setting DialogResult makes ShowDialog return OK; Cancel comes from the Cancel
            // button's own DialogResult or from closing the window.
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

    }

}
