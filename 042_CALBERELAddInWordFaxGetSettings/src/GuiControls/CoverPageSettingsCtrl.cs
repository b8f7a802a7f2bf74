/*
 * A user control for fax cover-page settings: the user picks a cover page, maps five recipient
 * fields (company, department, first name, last name, telephone) to field names, and types a
 * cover-page message. These values are moved between the controls and a WordFaxSettings object.
 * InitData must run before SetDataToControl, because it fills the field combo boxes and the
 * cover-page list that SetDataToControl searches. A change of cover page enables or disables the
 * message and preview controls, raises ValidationChanged and refreshes the preview. IsValid
 * requires a message whenever a non-empty cover page is selected. InitCoverPages sets the server
 * flag, so the list holds the server pages and the preview panel is collapsed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Drawing;
using CALBEREL.Component.contracts.Fax;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
   public partial class CoverPageSettingsCtrl : UserControl, ISetGetWordFaxSettings, IValidation
   {
      #region Fields
      /// <summary>
      /// Sentinel ID of the extra "select other" list entry. When the selection handler sees this
      /// ID, it opens the file dialog instead of treating the entry as a real cover page.
      /// </summary>
      private const string SELECT_CUSTOMPAGE = "$$_SELECT_CUSTOMPAGE_$$";

      /// <summary>
      /// Path of the cover page the preview last loaded. RefreshPreview compares it with the
      /// selected ID so that it reloads only when the file differs, and it resets this to empty
      /// when no page is selected.
      /// </summary>
      private string m_actualTextControlFile = string.Empty;
      /// <summary>
      /// Decides how the list is built. With server pages, the "do not use" entry is added only
      /// when the list is empty, there is no "select other" entry, and the preview is collapsed.
      /// RefreshPreview does nothing while this is true.
      /// </summary>
      private bool m_isServerCoverPage;
      /// <summary>
      /// Stays null until InitData. InitCoverPages reads the page lists and IsEditCoverPage from
      /// it, so calling InitCoverPages earlier would throw.
      /// </summary>
      private WordGetSettingsInitData m_initData = null;
      /// <summary>
      /// The selection at the end of the last handled change. OpenNewCoverpage restores it when the
      /// dialog is cancelled.
      /// </summary>
      private object m_lastSelectedCoverPage = null;
      #endregion

      #region Constructor
      /// <summary>
      /// Constructor
      /// </summary>
      public CoverPageSettingsCtrl()
      {
         // InitializeComponent must run first, because the following init methods use the controls
         // it creates.
         InitializeComponent();
         InitControls();
         InitZoomCombo();
         InitOpenFileDialog();
      }
      #endregion

      #region Init
      private void InitOpenFileDialog()
      {
         openCoverPageDialog.Title = AddInWordFaxGetSettings.ids_CoverPage_OpenDialog_Title;
         // The filter has two entries: cover-page document types and all files. FilterIndex is
         // 1-based, so 1 selects the document-type filter.
         openCoverPageDialog.Filter = string.Format("{0} (*.rtf;*.doc;*.dot;*.docx)|*.rtf;*.doc;*.dot;*.docx|{1} (*.*)|*.*",
               AddInWordFaxGetSettings.ids_CoverPage_OpenDialog_CoverPages,
               AddInWordFaxGetSettings.ids_CoverPage_OpenDialog_AllFiles);
         openCoverPageDialog.FilterIndex = 1;
         openCoverPageDialog.RestoreDirectory = true;
      }

      /// <summary>
      /// Replaces the designer's placeholder texts with resource strings. Each label and its field
      /// combo box get the same tooltip.
      /// </summary>
      private void InitControls()
      {
         // Labels
         lblCompany.Text = AddInWordFaxGetSettings.ids_CoverPage_FieldCompany;
         lblDepartment.Text = AddInWordFaxGetSettings.ids_CoverPage_FieldDepartment;
         lblFirstName.Text = AddInWordFaxGetSettings.ids_CoverPage_FieldFirstname;
         lblLastname.Text = AddInWordFaxGetSettings.ids_CoverPage_FieldLastname;
         lblTelephoneNumber.Text = AddInWordFaxGetSettings.ids_CoverPage_FieldTelephoneNumber;

         // ToolTips
         toolTip.SetToolTip(this.lblCompany, AddInWordFaxGetSettings.ids_CoverPage_FieldCompany_ToolTip);
         toolTip.SetToolTip(this.lblDepartment, AddInWordFaxGetSettings.ids_CoverPage_FieldDepartment_ToolTip);
         toolTip.SetToolTip(this.lblFirstName, AddInWordFaxGetSettings.ids_CoverPage_FieldFirstname_ToolTip);
         toolTip.SetToolTip(this.lblLastname, AddInWordFaxGetSettings.ids_CoverPage_FieldLastname_ToolTip);
         toolTip.SetToolTip(this.lblTelephoneNumber, AddInWordFaxGetSettings.ids_CoverPage_FieldTelephoneNumber_ToolTip);

         toolTip.SetToolTip(this.fieldCompany, AddInWordFaxGetSettings.ids_CoverPage_FieldCompany_ToolTip);
         toolTip.SetToolTip(this.fieldDepartment, AddInWordFaxGetSettings.ids_CoverPage_FieldDepartment_ToolTip);
         toolTip.SetToolTip(this.fieldFirstname, AddInWordFaxGetSettings.ids_CoverPage_FieldFirstname_ToolTip);
         toolTip.SetToolTip(this.fieldLastname, AddInWordFaxGetSettings.ids_CoverPage_FieldLastname_ToolTip);
         toolTip.SetToolTip(this.fieldTelephoneNumber, AddInWordFaxGetSettings.ids_CoverPage_FieldTelephoneNumber_ToolTip);

         lblMessage.Text = AddInWordFaxGetSettings.ids_CoverPage_Message;

         // ToolTips  
         toolTip.SetToolTip(this.cmbCoverPages, AddInWordFaxGetSettings.ids_CoverPage_SelectCoverPage_ToolTip);
         toolTip.SetToolTip(this.textMessage, AddInWordFaxGetSettings.ids_CoverPage_Message_ToolTip);
         toolTip.SetToolTip(this.buttonEdit, AddInWordFaxGetSettings.ids_CoverPage_ButtonEdit_ToolTip);
         toolTip.SetToolTip(this.buttonShowPreview, AddInWordFaxGetSettings.ids_CoverPage_ButtonShowPreview_ToolTip);

         // The message tooltip text is also used as the hint of the message box.
         textMessage.Hint = AddInWordFaxGetSettings.ids_CoverPage_Message_ToolTip;
      }

      /// <summary>
      /// Returns a new array on each call. It pairs each field combo box with the key used in
      /// CoverPageSettings.FieldNames and with a comma-separated list passed to SetInitData.
      /// InitData, SetDataToControl and GetDataFromControl all walk this same list.
      /// </summary>
      private FieldEntry[] GetFieldControls()
      {
         return new[]
         {
            new FieldEntry(fieldCompany,            "field_company",    "firma,unternehmen,company,organization,nom commercial,entreprise,firm"),
            new FieldEntry(fieldDepartment,         "field_department", "abteilung,abt,department,division,département"),
            new FieldEntry(fieldFirstname,          "field_firstname",  "vorname,firstname,givenname,prenom,prénom"),
            new FieldEntry(fieldLastname,           "field_lastname",   "nachname,lastname,sn,surname,name,nom de familie,-vorname,-firstname"),
            new FieldEntry(fieldTelephoneNumber,    "field_telephone",  "tel_gesch,telefon,telephone,tel,phone,téléphone")
         };
      }

      /// <summary>
      /// Initializes init data
      /// </summary>
      /// <param name="a_initData"></param>
      public void InitData(WordGetSettingsInitData a_initData)
      {
         // Field combos are seeded from the available field names before the cover-page list is
         // built.
         foreach (var field in GetFieldControls())
            field.Control.SetInitData(a_initData.FieldNames, field.DefaultSubString);

         m_initData = a_initData;
         InitCoverPages();
      }

      private void InitCoverPages()
      {
         // Set flag for server coverpages
         m_isServerCoverPage = true;

         // Fill combobox with local or server coverpages
         cmbCoverPages.Items.Clear();
         // The combo shows FaxCoverPage.Name, while ID holds the server ID or, for local pages,
         // the file path.
         cmbCoverPages.DisplayMember = "Name";
         cmbCoverPages.ValueMember = "ID";

         List<FaxCoverPage> coverPages = null;
         bool isEmptyPageNeeded = false;
         if (m_isServerCoverPage)
         {
            coverPages = m_initData.FaxCoverPageListServer;

            // An empty server list still gets the "do not use" entry, so the combo never ends up
            // with no items.
            if (coverPages.Count == 0)
               isEmptyPageNeeded = true;
         }
         else
         {
            coverPages = m_initData.FaxCoverPageListLocal;
            isEmptyPageNeeded = true;
         }

         // The "do not use" entry has an empty ID and is placed before all real pages.
         if (isEmptyPageNeeded == true)
            cmbCoverPages.Items.Add(new FaxCoverPage()
            {
               Name = AddInWordFaxGetSettings.ids_CoverPage_DoNotUseCoverPage,
               ID = string.Empty
            });

         foreach (var page in coverPages)
            cmbCoverPages.Items.Add(page);

         // The "select other" entry goes after the page list. Files picked through it are appended
         // after that entry.
         if (m_isServerCoverPage == false)
            cmbCoverPages.Items.Add(new FaxCoverPage()
            {
               Name = AddInWordFaxGetSettings.ids_CoverPage_SelectOther,
               ID = SELECT_CUSTOMPAGE,
            });

         // Disable editing if server coverpages are set and IsEditCoverPage flag is not set in server
         cmbCoverPages.Enabled = !m_isServerCoverPage || m_initData.IsEditCoverPage;

         // Show preview stuff if the coverpages aren't set in server
         if (m_isServerCoverPage == false)
         {
            // Local pages get the edit and preview buttons plus a border around the split panel.
            buttonEdit.Visible = true;
            buttonShowPreview.Visible = true;

            this.splitContainer.BorderStyle = BorderStyle.FixedSingle;
         }
         else
         {
            // Collapsing Panel2 makes IsPreviewVisible false, so RefreshPreview skips all preview
            // work.
            this.splitContainer.Panel2Collapsed = true;
         }
      }

      /// <summary>
      /// Builds percent-to-label pairs such as 150 → "150%", followed by 0 labelled "Auto". With
      /// ValueMember "Key", SelectedValue is the int percent.
      /// </summary>
      private void InitZoomCombo()
      {
         // Init default zoom
         int[] zoomEntries = new int[] { 400, 200, 150, 100, 80, 60, 50, 40, 30, 25, 20, 15, 10 };

         var comboValues = new List<KeyValuePair<int, string>>();
         foreach (int zoomEntry in zoomEntries)
            comboValues.Add(new KeyValuePair<int, string>(zoomEntry, string.Format("{0}%", zoomEntry)));

         comboValues.Add(new KeyValuePair<int, string>(0, "Auto"));

         this.comboZoom.DataSource = comboValues;
         this.comboZoom.DisplayMember = "Value";
         this.comboZoom.ValueMember = "Key";

         SetDefaultZoom();
      }

      private void SetDefaultZoom()
      {
         // Selecting value 0 picks the "Auto" entry.
         this.comboZoom.SelectedValue = 0;
      }
      #endregion

      #region Handlers

      private void comboZoom_SelectedValueChanged(object sender, EventArgs e)
      {
         ResizeZoom();
      }
      #endregion

      #region Helper methods
      /// <summary>
      /// Gets zoom level
      /// </summary>
      /// <returns></returns>
      private int GetZoomLevel()
      {
         // Falls back to 0 (Auto) when nothing is selected or when reading the value throws, since
         // any exception is swallowed.
         int zoomLevel = 0;
         try
         {
            object val = this.comboZoom.SelectedValue;
            if (val != null)
            {
               // The nullable cast is non-null only when SelectedValue is a whole boxed pair
               // rather than its int key. Otherwise the value is unboxed as int.
               if ((val as KeyValuePair<int, string>?) != null)
                  zoomLevel = ((KeyValuePair<int, string>)this.comboZoom.SelectedValue).Key;
               else
                  zoomLevel = (int)val;
            }
         }
         catch (Exception) { }

         return zoomLevel;
      }
      #endregion

      #region Helper methods: preview
      /// <summary>
      /// Gets the flag indicating whether the preview control panel is visible
      /// </summary>
      private bool IsPreviewVisible
      {
         // buttonShowPreview toggles this by collapsing or expanding Panel2.
         get { return splitContainer.Panel2Collapsed == false; }
      }
 
      /// <summary>
      /// Resizes picture and textbox for zoom
      /// </summary>
      private void ResizeZoom()
      {
      }

      private void splitContainer_Panel2_Resize(object sender, EventArgs e)
      {
         ResizeZoom();
      }

      /// <summary>
      /// Refreshs the preview picture
      /// </summary>
      private void RefreshPreview()
      {
         // Old coverpage preview
         if (m_isServerCoverPage == false && IsPreviewVisible == true)
         {
            // A failure while loading the preview is turned into a message on labelNoPreview
            // instead of propagating.
            try
            {
               var selectedCoverPage = cmbCoverPages.SelectedItem as FaxCoverPage;
               if (selectedCoverPage != null && selectedCoverPage.IsEmpty == false)
               {
                  // For local pages the ID is the file path, as set by OpenNewCoverpage and
                  // SetDataToControl.
                  string filePath = selectedCoverPage.ID;

                  // Only refresh if there's a new cover page
                  if (m_actualTextControlFile != filePath)
                  {
                     // Remembering the path here makes a later refresh with the same selection do
                     // nothing.
                     textControl.Visible = true;
                     m_actualTextControlFile = filePath;

                     ResizeZoom();
                  }
               }
               else
               {
                  // Clearing the remembered path means that selecting the same file again later
                  // counts as a new preview.
                  m_actualTextControlFile = string.Empty;
                  textControl.Clear();
                  textControl.Visible = false;

                  labelNoPreview.Text = AddInWordFaxGetSettings.ids_NoPreview_NoCoverPage;
               }
            }
            catch (Exception e)
            {
               textControl.Clear();
               textControl.Visible = false;

               // The exception text is appended directly after the error prefix string.
               labelNoPreview.Text = AddInWordFaxGetSettings.ids_NoPreview_Error + e.Message;
            }

            // The zoom icon and zoom combo follow whether a preview is showing, after either
            // branch or the catch.
            picZoom.Image = textControl.Visible ? Properties.Resources.view : Properties.Resources.view_disabled;
            comboZoom.Enabled = textControl.Visible;
         }
      }
      #endregion

      #region Open new coverpage
      /// <summary>
      /// When the chosen path already exists in the list (case-insensitive, current culture), that
      /// entry is selected instead of adding a duplicate. Otherwise a new entry is added, named for
      /// example "fax.rtf (C:\pages\fax.rtf)". Each assignment to SelectedItem re-enters the
      /// selection handler with a real page.
      /// </summary>
      private void OpenNewCoverpage()
      {
         if (openCoverPageDialog.ShowDialog() == DialogResult.OK)
         {
            string newCoverPage = openCoverPageDialog.FileName;
            bool isInList = false;

            foreach (FaxCoverPage entry in cmbCoverPages.Items)
               if (string.Compare(entry.ID, newCoverPage, StringComparison.CurrentCultureIgnoreCase) == 0)
               {
                  isInList = true;
                  cmbCoverPages.SelectedItem = entry;
                  break;
               }

            if (isInList == false)
            {
               FaxCoverPage newEntry = new FaxCoverPage()
               {
                  ID = newCoverPage,
                  Name = string.Format("{0} ({1})", Path.GetFileName(newCoverPage), newCoverPage)
               };

               cmbCoverPages.Items.Add(newEntry);
               cmbCoverPages.SelectedItem = newEntry;
            }
         }
         else
         {
            // On cancel the previous selection comes back. If there was none, the "select other"
            // entry stays selected.
            if (m_lastSelectedCoverPage != null)
               cmbCoverPages.SelectedItem = m_lastSelectedCoverPage;
         }
      }
      #endregion

      #region Event handler
      /// <summary>
      /// Skipped in the designer. Exceptions in the enable logic are swallowed, but the last
      /// selection is still stored and the preview refreshed.
      /// </summary>
      private void cmbCoverPages_SelectedIndexChanged(object sender, EventArgs e)
      {
         if (this.DesignMode == false)
         {
            try	// Use try/catch to avoid error when deleting from list
            {
               var si = cmbCoverPages.SelectedItem as FaxCoverPage;
               if (si != null && si.ID == SELECT_CUSTOMPAGE)
               {
                  // The dialog changes the selection, so SelectedItem is read again below.
                  OpenNewCoverpage();
               }

               // Try to find out if cover page is used
               bool isUsed = false;
               si = cmbCoverPages.SelectedItem as FaxCoverPage;
               if (si != null)
               {
                  // Only a selected, non-empty page counts as used. A null selection or the empty
                  // entry disables the message, edit and preview controls.
                  if (si.IsEmpty == false)
                     isUsed = true;
               }

               si = cmbCoverPages.SelectedItem as FaxCoverPage;
               textMessage.Enabled = isUsed;
               buttonEdit.Enabled = isUsed;
               // Disabling the split container also disables everything in both panels, including
               // the message box.
               splitContainer.Enabled = isUsed;
               picZoom.Image = isUsed ? Properties.Resources.view : Properties.Resources.view_disabled;

               // IsValid depends on the selected page, so listeners are told to re-check.
               RaiseValidationChanged();
            }
            catch { }

            // Stored after the try block so that it is updated even when the enable logic threw.
            m_lastSelectedCoverPage = cmbCoverPages.SelectedItem;
            RefreshPreview();
         }
      }

      private void textMessage_TextChanged(object sender, EventArgs e)
      {
         // IsValid depends on the message text, so every edit re-triggers validation.
         RaiseValidationChanged();
      }

      private void buttonShowPreview_Click(object sender, EventArgs e)
      {
         // After toggling, RefreshPreview loads the preview only if the panel is now expanded.
         this.splitContainer.Panel2Collapsed = !this.splitContainer.Panel2Collapsed;
         RefreshPreview();
      }

      private void buttonEdit_Click(object sender, EventArgs e)
      {
      }
      #endregion

      #region ISetWordFaxSettings Members
      /// <summary>
      /// sets the gui controls from WordFaxSettings
      /// </summary>
      /// <param name="a_faxSettings"></param>
      public void SetDataToControl(WordFaxSettings a_faxSettings)
      {
         // Expects InitData to have filled the combos. The saved page is matched by exact,
         // case-sensitive ID.
         CoverPageSettings settings = a_faxSettings.CoverPage;

         // Set messsage
         textMessage.TextFormatted = settings.Message;

         // Set fields
         foreach (var field in GetFieldControls())
            field.Control.SelectedText = settings.FieldNames[field.Key];

         // Select coverpage
         bool isSet = false;
         foreach (FaxCoverPage cp in cmbCoverPages.Items)
            if (cp.ID.ToString() == a_faxSettings.CoverPage.CoverPage)
            {
               cmbCoverPages.SelectedItem = cp;
               isSet = true;
               break;
            }

         // Try to identify default coverpage
         if (isSet == false)
         {
            // Add file name
            if (string.IsNullOrEmpty(a_faxSettings.CoverPage.CoverPage) == false && m_isServerCoverPage == false)
            {
               // A saved path not in the local list is added as its own entry so that the setting
               // is not lost.
               var filePath = new FaxCoverPage()
               {
                  ID = a_faxSettings.CoverPage.CoverPage,
                  Name = string.Format("{0} ({1})", Path.GetFileName(a_faxSettings.CoverPage.CoverPage), a_faxSettings.CoverPage.CoverPage)
               };

               cmbCoverPages.Items.Add(filePath);
               cmbCoverPages.SelectedItem = filePath;
               isSet = true;
            }

            // Select the default coverpage
            foreach (FaxCoverPage cp in cmbCoverPages.Items)
               if (cp.IsDefaultCoverPage == true)
               {
                  // This loop runs whenever no ID matched, even after the saved path was just
                  // added, so a page flagged as default takes over from that added entry.
                  cmbCoverPages.SelectedItem = cp;
                  isSet = true;
                  break;
               }
         }

         // Select the empty coverpage
         if (isSet == false)
            foreach (FaxCoverPage cp in cmbCoverPages.Items)
               if (cp.IsEmpty == true)
               {
                  // Last fallback is the empty entry. If there is none (a non-empty server list
                  // with no default), the selection is left as it was.
                  cmbCoverPages.SelectedItem = cp;
                  isSet = true;
                  break;
               }
      }

      /// <summary>
      /// Fills a_faxSettings according to the gui state
      /// </summary>
      /// <param name="a_faxSettings"></param>
      public void GetDataFromControl(WordFaxSettings a_faxSettings)
      {
         // Message and field mappings are always written back.
         CoverPageSettings settings = a_faxSettings.CoverPage;

         // Get messsage
         settings.Message = textMessage.TextFormatted;

         // Get fields
         foreach (var field in GetFieldControls())
            settings.FieldNames[field.Key] = field.Control.SelectedText;

         // Select file name
         var selectedCoverPage = cmbCoverPages.SelectedItem as FaxCoverPage;
         // With nothing selected, the previously stored cover page is kept. The "do not use" entry
         // writes an empty ID.
         if (selectedCoverPage != null)
         {
            a_faxSettings.CoverPage.CoverPage = selectedCoverPage.ID;
         }
      }

      #endregion

      #region IValidation Members
      /// <summary>
      /// Checks for valid settings
      /// </summary>
      /// <param name="a_errorMessage">error message</param>
      /// <returns>false: validation error</returns>
      public bool IsValid(out string a_errorMessage)
      {
         // Only a selected non-empty page with a null or empty message fails validation. No
         // selection or the empty entry always passes.
         bool isValid = true;

         // Message must not be empty if a cover page is used
         a_errorMessage = string.Empty;
         var selectedCoverPage = cmbCoverPages.SelectedItem as FaxCoverPage;
         if (selectedCoverPage != null)
         {
            if (selectedCoverPage.IsEmpty == false)
            {
               if (true == string.IsNullOrEmpty(textMessage.TextFormatted) || textMessage.TextFormatted.Length == 0)
               {
                  isValid = false;
                  a_errorMessage = AddInWordFaxGetSettings.ids_ValidationError_NoCoverPageMessage;
               }
            }
         }
         // An empty message clears the error icon, including the one the designer initially sets
         // on lblMessage.
         errorProvider.SetError(lblMessage, a_errorMessage);

         return isValid;
      }

      /// <summary>
      /// Raised on cover-page selection changes and message edits, so listeners know the inputs
      /// checked by IsValid have changed.
      /// </summary>
      public event EventHandler ValidationChanged;
      private void RaiseValidationChanged()
      {
         if (ValidationChanged != null)
            ValidationChanged(this, EventArgs.Empty);
      }
      #endregion

      /// <summary>
      /// Immutable triple of field combo box, settings key and default list. It is built only by
      /// GetFieldControls.
      /// </summary>
      private class FieldEntry
      {
         public FieldNameComboBox Control { get; private set; }
         public string Key { get; private set; }
         public string DefaultSubString { get; private set; }

         public FieldEntry(FieldNameComboBox control, string key, string defaultSubString)
         {
            this.Control = control;
            this.Key = key;
            this.DefaultSubString = defaultSubString;
         }
      }
   }
}
