/*
 * Shows the fax priority as three radio buttons and converts between them and the Priority of a
 * WordFaxSettings object through ISetGetWordFaxSettings. The constructor builds the layout and
 * then replaces the designer's placeholder texts with localized strings. SetDataToControl and
 * GetDataFromControl copy the value in and out.
 */
using System;
using System.Windows.Forms;
using CALBEREL.Component.contracts.Fax;

namespace CALBEREL.AddIn.Word.Fax.GetSettings.GuiControls
{
    public partial class PriorityCtrl :
        UserControl, ISetGetWordFaxSettings
    {
        #region Konstruktor
        public PriorityCtrl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the controls whose texts are set
            // here.
            this.InitControls();
        }

        private void InitControls()
        {
            groupPriority.Text    = AddInWordFaxGetSettings.ids_PriorityCtrl_Title;
            // The tooltip is attached to the user control itself, not to the group or the buttons.
            toolTip.SetToolTip(this, AddInWordFaxGetSettings.ids_PriorityCtrl_ToolTip);

            radioTransPrioHigh.Text   = AddInWordFaxGetSettings.ids_PriorityCtrl_High;
            radioTransPrioNormal.Text = AddInWordFaxGetSettings.ids_PriorityCtrl_Middle;
            radioTransPrioLow.Text    = AddInWordFaxGetSettings.ids_PriorityCtrl_Low;
        }
        #endregion

        #region ISetGetWordFaxSettings Members

        /// <summary>
        /// Any priority other than High or Low, including Middle or an undefined value, checks
        /// Normal.
        /// </summary>
        public void SetDataToControl(WordFaxSettings a_faxSettings)
        {
            switch (a_faxSettings.Priority)
            {
                case eFaxPriority.High:
                    radioTransPrioHigh.Checked   = true;
                    break;
                case eFaxPriority.Low:
                    radioTransPrioLow.Checked    = true;
                    break;
                default:
                    radioTransPrioNormal.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// The result is Middle unless High or Low is checked. The designer checks Normal, so a
        /// read before SetDataToControl also gives Middle.
        /// </summary>
        public void GetDataFromControl(WordFaxSettings a_faxSettings)
        {
            eFaxPriority priority;

            if (radioTransPrioHigh.Checked)
                priority = eFaxPriority.High;
            else if (radioTransPrioLow.Checked)
                priority = eFaxPriority.Low;
            else 
                priority = eFaxPriority.Middle;

            a_faxSettings.Priority = priority;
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
            this.groupPriority = new System.Windows.Forms.GroupBox();
            this.tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioTransPrioLow = new System.Windows.Forms.RadioButton();
            this.radioTransPrioNormal = new System.Windows.Forms.RadioButton();
            this.radioTransPrioHigh = new System.Windows.Forms.RadioButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupPriority.SuspendLayout();
            this.tableLayout.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupPriority
            // 
            this.groupPriority.Controls.Add(this.tableLayout);
            this.groupPriority.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupPriority.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupPriority.Location = new System.Drawing.Point(0, 0);
            this.groupPriority.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupPriority.Name = "groupPriority";
            this.groupPriority.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupPriority.Size = new System.Drawing.Size(315, 277);
            this.groupPriority.TabIndex = 1;
            this.groupPriority.TabStop = false;
            this.groupPriority.Text = "_Mit welcher Priorität";
            // 
            // tableLayout
            // 
            this.tableLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayout.ColumnCount = 3;
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayout.Controls.Add(this.panel1, 1, 1);
            this.tableLayout.Location = new System.Drawing.Point(6, 25);
            this.tableLayout.Name = "tableLayout";
            this.tableLayout.RowCount = 3;
            this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayout.Size = new System.Drawing.Size(303, 245);
            this.tableLayout.TabIndex = 4007;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioTransPrioLow);
            this.panel1.Controls.Add(this.radioTransPrioNormal);
            this.panel1.Controls.Add(this.radioTransPrioHigh);
            this.panel1.Location = new System.Drawing.Point(94, 33);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(114, 108);
            this.panel1.TabIndex = 0;
            // 
            // radioTransPrioLow
            // 
            this.radioTransPrioLow.AutoSize = true;
            this.radioTransPrioLow.Image = global::CALBEREL.AddIn.Word.Fax.GetSettings.Properties.Resources.ArrorDown;
            this.radioTransPrioLow.Location = new System.Drawing.Point(3, 69);
            this.radioTransPrioLow.Name = "radioTransPrioLow";
            this.radioTransPrioLow.Padding = new System.Windows.Forms.Padding(3);
            this.radioTransPrioLow.Size = new System.Drawing.Size(92, 27);
            this.radioTransPrioLow.TabIndex = 4005;
            this.radioTransPrioLow.Text = "Niedrig";
            this.radioTransPrioLow.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioTransPrioLow.UseVisualStyleBackColor = true;
            // 
            // radioTransPrioNormal
            // 
            this.radioTransPrioNormal.AutoSize = true;
            this.radioTransPrioNormal.Checked = true;
            this.radioTransPrioNormal.Image = global::CALBEREL.AddIn.Word.Fax.GetSettings.Properties.Resources.empty;
            this.radioTransPrioNormal.Location = new System.Drawing.Point(3, 36);
            this.radioTransPrioNormal.Name = "radioTransPrioNormal";
            this.radioTransPrioNormal.Padding = new System.Windows.Forms.Padding(3);
            this.radioTransPrioNormal.Size = new System.Drawing.Size(92, 27);
            this.radioTransPrioNormal.TabIndex = 4004;
            this.radioTransPrioNormal.TabStop = true;
            this.radioTransPrioNormal.Text = "Normal";
            this.radioTransPrioNormal.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioTransPrioNormal.UseVisualStyleBackColor = true;
            // 
            // radioTransPrioHigh
            // 
            this.radioTransPrioHigh.AutoSize = true;
            this.radioTransPrioHigh.Image = global::CALBEREL.AddIn.Word.Fax.GetSettings.Properties.Resources.ExclamationMark;
            this.radioTransPrioHigh.Location = new System.Drawing.Point(3, 3);
            this.radioTransPrioHigh.Name = "radioTransPrioHigh";
            this.radioTransPrioHigh.Padding = new System.Windows.Forms.Padding(3);
            this.radioTransPrioHigh.Size = new System.Drawing.Size(78, 27);
            this.radioTransPrioHigh.TabIndex = 4003;
            this.radioTransPrioHigh.Text = "Hoch";
            this.radioTransPrioHigh.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioTransPrioHigh.UseVisualStyleBackColor = true;
            // 
            // PriorityCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupPriority);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "PriorityCtrl";
            this.Size = new System.Drawing.Size(315, 277);
            this.groupPriority.ResumeLayout(false);
            this.tableLayout.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
