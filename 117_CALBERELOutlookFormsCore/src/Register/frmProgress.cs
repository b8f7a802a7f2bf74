/*
 * Shows a progress window. Callers set its texts with Init, set its range with ProgressBar_Init,
 * then call ProgressBar_Increment once per step.
 */
using System;
using System.Windows.Forms;

namespace CALBEREL.Outlook.Forms.Core.Register
{
  internal partial class frmProgress : Form
  {
    /* Reference:
     * https://msdn.microsoft.com/en-us/library/system.windows.forms.form.createparams(v=vs.110).aspx
     * 
     * Hide Close-Button / hide close-button / disable close-button / without close-button 
     */
    private const int WS_SYSMENU = 0x00080000; 
    
    public frmProgress()
    {
      InitializeComponent();
    }

    public void Init()
    {
      _lblInfo.Text = ResX.frmProgress_Info;
      this.Text = ResX.frmProgress_Caption;
    }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        // Clearing WS_SYSMENU removes the title-bar system menu and its close button, so the
        // window cannot be closed by the user while work runs.
        cp.Style = cp.Style & ~WS_SYSMENU;

        return cp;
      }
    }

    public void ProgressBar_Init(int a_prgMaximum)
    {
      _prgInstall.Minimum = 0;
      _prgInstall.Maximum = a_prgMaximum;
    }

    public void ProgressBar_Increment()
    {
      try
      {
        // Value is capped at Maximum, so with Maximum 3 a fourth increment leaves Value at 3.
        if (_prgInstall.Value < _prgInstall.Maximum)
        {
          _prgInstall.Value++;
        }

        // Lets the form repaint while the caller keeps the UI thread busy.
        Application.DoEvents();
      }
      catch (Exception) { }
    }
  }
}
