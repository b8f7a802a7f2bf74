/*
 * Shows a text line, a progress bar and a cancel button with no title-bar close box.
 * SetProgressData applies whichever parts of ProgressData are present, and a click on cancel
 * raises CancelMergeFax for the subscriber to stop the run.
 */
using System;
using System.Windows.Forms;
using CALBEREL.AddIn.Word.Fax.GetSettings.Dialog;

namespace CALBEREL.AddIn.Word.Fax.GetSettings
{
  /// <summary>
  /// Fortschrittsanzeige des Serienfaxes; "Abbrechen" meldet CancelMergeFax.
  /// </summary>
  internal class ProgressForm : Form, IProgressDialog
  {
    private Label m_lblText;
    private ProgressBar m_progressBar;
    private Button m_btnCancel;

    public event EventHandler CancelMergeFax;

    public ProgressForm()
    {
      InitializeComponent();
      Text = AddInWordFax.ids_ProgressForm_Title;
      m_btnCancel.Text = AddInWordFax.ids_ProgressForm_ButtonCancel;
    }

    /// <summary>
    /// Only the values that are set are taken over.
    /// </summary>
    public void SetProgressData(ProgressData data)
    {
      // The maximum is applied first, so a value sent in the same call is clamped against the new
      // maximum.
      if (data.MaxValue.HasValue)
        m_progressBar.Maximum = data.MaxValue.Value;
      if (data.ActualValue.HasValue)
        m_progressBar.Value = Math.Min(data.ActualValue.Value, m_progressBar.Maximum);
      if (data.ProgressText != null)
        m_lblText.Text = data.ProgressText;
    }

    private void m_btnCancel_Click(object sender, EventArgs e)
    {
      // Disabled first, so a second click cannot raise the event again while cancelling is under
      // way.
      m_btnCancel.Enabled = false;
      m_lblText.Text = AddInWordFax.ids_ProgressForm_Canceling;
      if (CancelMergeFax != null)
        CancelMergeFax(this, EventArgs.Empty);
    }

    private void InitializeComponent()
    {
      m_lblText = new Label();
      m_progressBar = new ProgressBar();
      m_btnCancel = new Button();
      SuspendLayout();
      m_lblText.Location = new System.Drawing.Point(12, 12);
      m_lblText.Size = new System.Drawing.Size(360, 20);
      m_progressBar.Location = new System.Drawing.Point(12, 40);
      m_progressBar.Size = new System.Drawing.Size(360, 23);
      m_btnCancel.Location = new System.Drawing.Point(272, 75);
      m_btnCancel.Size = new System.Drawing.Size(100, 26);
      m_btnCancel.Click += m_btnCancel_Click;
      ClientSize = new System.Drawing.Size(384, 113);
      Controls.Add(m_lblText);
      Controls.Add(m_progressBar);
      Controls.Add(m_btnCancel);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      ControlBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterScreen;
      ResumeLayout(false);
    }
  }
}
