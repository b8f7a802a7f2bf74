/*
 * Lets the user choose between rendering on the client or on the server, mapping two radio buttons
 * to the RenderingLocation of WordFaxSettings through ISetGetWordFaxSettings. The constructor
 * builds the controls, replaces the designer texts with localized strings, and puts the same
 * tooltip on the group and both buttons. SetDataToControl and GetDataFromControl copy the value in
 * and out.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CALBEREL.Component.contracts.Fax;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
    public class RenderingCtrl :
        UserControl, ISetGetWordFaxSettings
    {
        /// <summary>
        /// Owns the tooltip created with it, so disposing it in Dispose also releases the tooltip.
        /// </summary>
        private IContainer components;
        private GroupBox groupRendering;
        private TableLayoutPanel tableLayoutPanel;
        /// <summary>
        /// Both buttons sit in the same TableLayoutPanel, so WinForms keeps them mutually
        /// exclusive.
        /// </summary>
        private RadioButton radioClient;
        private RadioButton radioServer;
        private ToolTip toolTip;

        #region Konstruktor
        public RenderingCtrl()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates every control written to here.
            this.InitControls();
        }

        private void InitControls()
        {
            groupRendering.Text    = AddInWordFaxGetSettings.ids_RenderingCtrl_Title;
            radioClient.Text       = AddInWordFaxGetSettings.ids_RenderingCtrl_OnClient;
            radioServer.Text       = AddInWordFaxGetSettings.ids_RenderingCtrl_OnServer;
            // Each control gets its own registration, so hovering over the group or over either
            // button shows the same text.
            toolTip.SetToolTip(groupRendering, AddInWordFaxGetSettings.ids_RenderingCtrl_ToolTip);
            toolTip.SetToolTip(radioClient, AddInWordFaxGetSettings.ids_RenderingCtrl_ToolTip);
            toolTip.SetToolTip(radioServer, AddInWordFaxGetSettings.ids_RenderingCtrl_ToolTip);
        }
        #endregion

        #region ISetGetWordFaxSettings Members

        public void SetDataToControl(WordFaxSettings a_faxSettings)
        {
            // Any value other than OnClient shows as server.
            if (a_faxSettings.RenderingLocation == eFaxRendering.OnClient)
                radioClient.Checked = true;
            else
                radioServer.Checked = true;
        }

        public void GetDataFromControl(WordFaxSettings a_faxSettings)
        {
            // The designer checks neither button, so reading before SetDataToControl yields
            // OnServer.
            if (radioClient.Checked)
                a_faxSettings.RenderingLocation = eFaxRendering.OnClient;
            else
                a_faxSettings.RenderingLocation = eFaxRendering.OnServer;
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
            this.components = new System.ComponentModel.Container();
            this.groupRendering = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.radioClient = new System.Windows.Forms.RadioButton();
            this.radioServer = new System.Windows.Forms.RadioButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupRendering.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupRendering
            // 
            this.groupRendering.Controls.Add(this.tableLayoutPanel);
            this.groupRendering.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupRendering.Location = new System.Drawing.Point(0, 0);
            this.groupRendering.Name = "groupRendering";
            this.groupRendering.Size = new System.Drawing.Size(716, 66);
            this.groupRendering.TabIndex = 2;
            this.groupRendering.TabStop = false;
            this.groupRendering.Text = "_Faxformat erzeugen";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.radioClient, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.radioServer, 1, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(6, 21);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(707, 27);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // radioClient
            // 
            this.radioClient.AutoSize = true;
            this.radioClient.Location = new System.Drawing.Point(3, 3);
            this.radioClient.Name = "radioClient";
            this.radioClient.Size = new System.Drawing.Size(74, 17);
            this.radioClient.TabIndex = 0;
            this.radioClient.TabStop = true;
            this.radioClient.Text = "radioClient";
            this.radioClient.UseVisualStyleBackColor = true;
            // 
            // radioServer
            // 
            this.radioServer.AutoSize = true;
            this.radioServer.Location = new System.Drawing.Point(356, 3);
            this.radioServer.Name = "radioServer";
            this.radioServer.Size = new System.Drawing.Size(79, 17);
            this.radioServer.TabIndex = 1;
            this.radioServer.TabStop = true;
            this.radioServer.Text = "radioServer";
            this.radioServer.UseVisualStyleBackColor = true;
            // 
            // RenderingCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupRendering);
            this.Name = "RenderingCtrl";
            this.Size = new System.Drawing.Size(716, 66);
            this.groupRendering.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
