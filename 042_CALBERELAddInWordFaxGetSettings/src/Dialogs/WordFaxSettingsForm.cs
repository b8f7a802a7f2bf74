/*
 * Collects the Word fax settings in a modal dialog. The caller fills it with InitData and
 * SetDataToControl, shows it with ShowSettingsDialog, and gets back which button closed it. Send
 * and Apply are enabled only while every validating part passes. Close checks this again before
 * accepting either button, while Cancel always closes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls;
using CALBEREL.Component.contracts.Fax;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.Dialogs
{
    /// <summary>
    /// Einstellungsdialog fuer das Word-Fax: allgemeine Angaben, Deckblatt und Absender in Reitern, darunter das
    /// Faxformat. "Uebernehmen" und "Senden" schliessen ihn nur, wenn alle Eingaben gueltig sind.
    /// </summary>
    internal class WordFaxSettingsForm : Form
    {
        private IContainer components;
        private TabControl tabControl;
        private TabPage tabCommon;
        private TabPage tabCoverPage;
        private TabPage tabSender;
        private CommonSettings commonSettings;
        private CoverPageSettingsCtrl coverPageSettings;
        private SenderDataCtrl senderData;
        private RenderingCtrl renderingCtrl;
        private Button buttonSend;
        private Button buttonApply;
        private Button buttonCancel;
        private ToolTip toolTip;

        // Schliessen ueber das Fenster oder "Abbrechen" gibt Cancel zurueck.
        private eGetSettingsDialogResult m_result = eGetSettingsDialogResult.Cancel;

        public WordFaxSettingsForm()
        {
            // InitControls sets texts on the controls created here, so it must run second.
            InitializeComponent();
            InitControls();
        }

        private void InitControls()
        {
            Text = AddInWordFaxGetSettings.ids_FormSettings_Title;
            tabCommon.Text = AddInWordFaxGetSettings.ids_TabCommon;
            tabCoverPage.Text = AddInWordFaxGetSettings.ids_TabCoverPage;
            tabSender.Text = AddInWordFaxGetSettings.ids_TabSender;
            buttonSend.Text = AddInWordFaxGetSettings.ids_buttonSend;
            buttonApply.Text = AddInWordFaxGetSettings.ids_buttonApply;
            buttonCancel.Text = AddInWordFaxGetSettings.ids_buttonCancel;
            toolTip.SetToolTip(buttonApply, AddInWordFaxGetSettings.ids_buttonApply_ToolTip);

            // A change in any validating part rechecks all of them, because the buttons depend on
            // every part.
            foreach (IValidation control in ValidationControls)
                control.ValidationChanged += (s, e) => UpdateButtons();
        }

        /// <summary>
        /// Both arrays are rebuilt on each access. This order is the order in which settings are
        /// written to and read from the parts, and the format control takes part in the settings
        /// but is never validated.
        /// </summary>
        private ISetGetWordFaxSettings[] SettingsControls => new ISetGetWordFaxSettings[] { commonSettings, coverPageSettings, renderingCtrl };

        private IValidation[] ValidationControls => new IValidation[] { commonSettings, coverPageSettings };

        /// <summary>
        /// Feldnamen des Dokuments, Deckblaetter und Absenderdaten in den Dialog.
        /// </summary>
        public void InitData(WordGetSettingsInitData a_initData)
        {
            commonSettings.SetFieldNames(a_initData.FieldNames);
            coverPageSettings.InitData(a_initData);
            senderData.InitData(a_initData);
            // Disabling only stops the user from editing the format control; it still receives and
            // returns its settings.
            renderingCtrl.Enabled = a_initData.IsEditFaxFormat;
        }

        public void SetDataToControl(WordFaxSettings a_faxSettings)
        {
            foreach (ISetGetWordFaxSettings control in SettingsControls)
                control.SetDataToControl(a_faxSettings);

            // Sets the buttons for the loaded values right away instead of waiting for the first
            // ValidationChanged.
            UpdateButtons();
        }

        public void GetDataFromControl(WordFaxSettings a_faxSettings)
        {
            foreach (ISetGetWordFaxSettings control in SettingsControls)
                control.GetDataFromControl(a_faxSettings);
        }

        public eGetSettingsDialogResult ShowSettingsDialog()
        {
            // ShowDialog blocks until the form closes, and only an accepted Close changes
            // m_result.
            ShowDialog();
            return m_result;
        }

        /// <summary>
        /// Every control is checked, so each shows its own error.
        /// </summary>
        private bool IsValid()
        {
            string errorMessage;
            // ToList makes every control run its check before All reads the results; without it,
            // All would stop at the first failure and skip the rest. The error messages are
            // discarded here.
            return ValidationControls.Select(x => x.IsValid(out errorMessage)).ToList().All(x => x);
        }

        private void UpdateButtons()
        {
            bool isValid = IsValid();
            buttonSend.Enabled = isValid;
            buttonApply.Enabled = isValid;
        }

        private void Close(eGetSettingsDialogResult a_result)
        {
            // Die Eingaben koennen seit der letzten Pruefung ungueltig geworden sein (z.B. eine Sendezeit, die
            // inzwischen vergangen ist).
            if (a_result != eGetSettingsDialogResult.Cancel && !IsValid())
            {
                // Turns off Send and Apply, so the dialog stays open and shows that the input is
                // no longer valid.
                UpdateButtons();
                return;
            }

            m_result = a_result;
            // Form.Close ends the ShowDialog call in ShowSettingsDialog.
            Close();
        }

        private void buttonSend_Click(object sender, EventArgs e)
        {
            Close(eGetSettingsDialogResult.ApplyAndSendFax);
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            Close(eGetSettingsDialogResult.Apply);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close(eGetSettingsDialogResult.Cancel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Tabs fill the upper area, the format control sits below them, and the three buttons are
        /// in a row at the bottom right. Cancel is the cancel button, so Escape also ends in Close
        /// with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabCommon = new System.Windows.Forms.TabPage();
            this.tabCoverPage = new System.Windows.Forms.TabPage();
            this.tabSender = new System.Windows.Forms.TabPage();
            this.commonSettings = new CommonSettings();
            this.coverPageSettings = new CoverPageSettingsCtrl();
            this.senderData = new SenderDataCtrl();
            this.renderingCtrl = new RenderingCtrl();
            this.buttonSend = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabCommon);
            this.tabControl.Controls.Add(this.tabCoverPage);
            this.tabControl.Controls.Add(this.tabSender);
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new System.Drawing.Size(800, 420);
            this.tabCommon.Controls.Add(this.commonSettings);
            this.tabCommon.Name = "tabCommon";
            this.tabCoverPage.Controls.Add(this.coverPageSettings);
            this.tabCoverPage.Name = "tabCoverPage";
            this.tabSender.Controls.Add(this.senderData);
            this.tabSender.Name = "tabSender";
            this.commonSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commonSettings.Name = "commonSettings";
            this.coverPageSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.coverPageSettings.Name = "coverPageSettings";
            this.senderData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.senderData.Name = "senderData";
            // 
            // renderingCtrl
            // 
            this.renderingCtrl.Location = new System.Drawing.Point(12, 440);
            this.renderingCtrl.Name = "renderingCtrl";
            this.renderingCtrl.Size = new System.Drawing.Size(800, 66);
            // 
            // buttons
            // 
            this.buttonSend.Location = new System.Drawing.Point(494, 516);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(100, 28);
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            this.buttonApply.Location = new System.Drawing.Point(603, 516);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(100, 28);
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            this.buttonCancel.Location = new System.Drawing.Point(712, 516);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 28);
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // WordFaxSettingsForm
            // 
            this.AcceptButton = this.buttonSend;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(824, 556);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.renderingCtrl);
            this.Controls.Add(this.buttonSend);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WordFaxSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
