/*
 * Offers a fixed drop-down of field names headed by a placeholder whose value is empty, and turns
 * the chosen entry back into a name. SetInitData or SetFieldNames fills the list.
 * SetSelectedFieldName then selects an entry by exact name or, when given null, by a
 * comma-separated default pattern. The SelectedText property works in both directions and uses the
 * pattern stored by SetInitData, so that call has to come first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
    public class FieldNameComboBox : ComboBox
    {
        /// <summary>
        /// Pattern used by the SelectedText setter; it stays null until SetInitData runs, and
        /// SetSelectedFieldName then treats null as empty.
        /// </summary>
        private string m_defaultSubString;
        private IContainer components;
        #region Konstruktor
        #region Konstruktor
        public FieldNameComboBox()
        {
            InitializeComponent();

            // Users cannot type free text; only listed entries can be chosen.
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }
        #endregion

        public void SetInitData(string[] a_fieldNames, string a_defaultSubString)
        {
            this.SetFieldNames(a_fieldNames);
            m_defaultSubString = a_defaultSubString;
        }

        public void SetFieldNames(string[] a_fieldNames)
        {
            Items.Clear();
            // The placeholder at index 0 carries the value "", so selecting it reads back as no
            // field.
            Items.Add(new ComboBoxItem(AddInWordFaxGetSettings.ids_NotSelected, "")); ;

            foreach (string fieldName in a_fieldNames)
                Items.Add(new ComboBoxItem(fieldName, fieldName));

            this.DisplayMember = "DisplayName";
            this.ValueMember = "Value";
        }

        /// <summary>
        /// Yields "" when nothing is selected, when the selection is not a ComboBoxItem, or when
        /// its Value is not a string.
        /// </summary>
        public string GetSelectedFieldName()
        {
            string result = "";

            if (this.SelectedItem is ComboBoxItem selectedItem)
            {
                result = selectedItem.Value as string;

                if (result == null)
                    result = "";
            }

            return result;
        }

        /// <summary>
        /// The pattern is lowercased and split on commas. An entry such as "-x" excludes values
        /// containing x, and any other entry is a request. Requests are tried in order against the
        /// items in order, and the first item that contains the request and none of the exclusions
        /// is selected. Example: "fax,-cc" over Fax_CC and FaxNr picks FaxNr, because fax_cc
        /// contains cc. Entries are not trimmed, and an empty request matches the placeholder.
        /// </summary>
        private void FindDefaultString(string a_selectedItem, string a_defaultSubString)
        {
            a_defaultSubString = a_defaultSubString.ToLower();
            string[] items = a_defaultSubString.Split(',');
            List<string> requests = new List<string>();
            List<string> exclusions = new List<string>();
            bool foundSpec;

            foreach (var item in items)
            {
                if (item.StartsWith("-") && item.Length > 1)
                    exclusions.Add(item.Substring(1));
                else
                    requests.Add(item);
            }

            foundSpec = false;
            foreach (string request in requests)
            {
                foreach (ComboBoxItem cbItem in Items)
                {
                    string cbValueToLower = cbItem.Value.ToString().ToLower();

                    if (cbValueToLower.Contains(request))
                    {
                        foundSpec = true;

                        foreach (string exclusion in exclusions)
                        {
                            if (cbValueToLower.Contains(exclusion))
                                foundSpec = false;
                        }
                    }

                    if (foundSpec)
                    {
                        this.SelectedItem = cbItem;
                        return;
                    }
                }
            }

            SelectedIndex = 0;            // ganz oben (Keine Auswahl) selektieren
        }


        /// <summary>
        /// Only null applies the default pattern. Any other name must equal an item's Value exactly
        /// and case-sensitively, and "" or an unknown name selects the placeholder.
        /// </summary>
        public void SetSelectedFieldName(string a_selectedItem, string a_defaultSubString)
        {
            if (a_defaultSubString == null)
                a_defaultSubString = string.Empty;

            // Ensures the placeholder exists so that SelectedIndex 0 is valid below.
            if (Items.Count == 0)
                SetFieldNames(new string[] { });

            if (a_selectedItem != null)
            {
                foreach (ComboBoxItem item in Items)
                {
                    if (item.Value.ToString() == a_selectedItem && a_selectedItem != "")
                    {
                        this.SelectedItem = item;
                        return;
                    }
                }

                SelectedIndex = 0;            // ganz oben (Keine Auswahl) selektieren
            }
            else
                FindDefaultString(a_selectedItem, a_defaultSubString);
        }

        /// <summary>
        /// Hides ComboBox.SelectedText. Failures are swallowed, so the getter then returns "" and
        /// the setter does nothing further.
        /// </summary>
        public string SelectedText
        {
            get
            {
                try
                {
                    return GetSelectedFieldName();
                }
                catch
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    SetSelectedFieldName(value, m_defaultSubString);
                }
                catch { }
            }
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }


        #endregion
        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new Container();
        }
        #endregion
    }
}
