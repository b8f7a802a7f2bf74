/*
 * Builds the window: a single-cell table layout fills the padded client area and holds the fax
 * view docked to fill it. The view shows the forward button and allows annotations and saving as
 * PDF or TIFF, while opening files, removing them and the fax and cover-page options are turned
 * off. The window starts minimized and hidden from the taskbar until Program reveals it. Dispose
 * releases the components container.
 */
namespace CALBEREL.XpFaxViewer
{
    partial class FormMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.xpFaxView = new CALBEREL.XpFaxViewDotNet.XpFaxView();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.xpFaxView, 0, 0);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(6, 7);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(480, 557);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // xpFaxView
            // 
            this.xpFaxView.AutoFocus = true;
            this.xpFaxView.AvailableSaveFileTypes = CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileTypes.Pdf | CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileTypes.Tiff;
            this.xpFaxView.Changed = false;
            this.xpFaxView.DisplayButtonForward = true;
            this.xpFaxView.DisplayDefaultCoverPageOnStartup = false;
            this.xpFaxView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xpFaxView.EnableAnnotations = true;
            this.xpFaxView.EnableOpenFiles = false;
            this.xpFaxView.EnableOptionCoverPage = false;
            this.xpFaxView.EnableOptionsFax = false;
            this.xpFaxView.EnableOptionsFaxPrinter = false;
            this.xpFaxView.EnableRemove = false;
            this.xpFaxView.FaxTransmissionDateTime = new System.DateTime(((long)(0)));
            this.xpFaxView.FaxTransmissionPriority = CALBEREL.Component.contracts.XpSendDotNet.XsDnImportance.Normal;
            this.xpFaxView.Location = new System.Drawing.Point(0, 0);
            this.xpFaxView.Margin = new System.Windows.Forms.Padding(0);
            this.xpFaxView.Name = "xpFaxView";
            this.xpFaxView.SaveFileModeNonInteractive = CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileModes.Complete;
            this.xpFaxView.Size = new System.Drawing.Size(480, 557);
            this.xpFaxView.TabIndex = 1007;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(492, 571);
            this.Controls.Add(this.tableLayoutPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MinimumSize = new System.Drawing.Size(500, 600);
            this.Name = "FormMain";
            this.Padding = new System.Windows.Forms.Padding(6, 7, 6, 7);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "XPhone Fax";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private CALBEREL.XpFaxViewDotNet.XpFaxView xpFaxView;
    }
}
