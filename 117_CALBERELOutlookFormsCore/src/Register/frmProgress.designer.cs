using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALBEREL.Outlook.Forms.Core.Register
{
  partial class frmProgress
  {
    private IContainer components = null;
    private ProgressBar _prgInstall;
    private Label _lblInfo;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      _prgInstall = new System.Windows.Forms.ProgressBar();
      _lblInfo = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // _prgInstall
      // 
      _prgInstall.BackColor = System.Drawing.Color.WhiteSmoke;
      _prgInstall.ForeColor = System.Drawing.Color.Blue;
      _prgInstall.Location = new System.Drawing.Point(12, 72);
      _prgInstall.MarqueeAnimationSpeed = 50;
      _prgInstall.Name = "_prgInstall";
      _prgInstall.Size = new System.Drawing.Size(359, 23);
      _prgInstall.TabIndex = 0;
      // 
      // _lblInfo
      // 
      _lblInfo.AutoSize = true;
      _lblInfo.Location = new System.Drawing.Point(12, 13);
      _lblInfo.Name = "_lblInfo";
      _lblInfo.Size = new System.Drawing.Size(35, 13);
      _lblInfo.TabIndex = 1;
      _lblInfo.Text = "label1";
      // 
      // frmProgress
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.ClientSize = new System.Drawing.Size(383, 117);
      this.Controls.Add(_lblInfo);
      this.Controls.Add(_prgInstall);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmProgress";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "frmProgress";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
