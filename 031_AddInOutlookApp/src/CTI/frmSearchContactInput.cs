/*
 * Provides the borderless search box: a text field with gray placeholder text, a search image, a
 * close image, and four one-pixel dark labels drawn along its edges as a border. The first key
 * press or click in the text clears the placeholder. Return passes the text to In_DialOrSearch and
 * closes the form, while Escape, Tab or the close image only close it. Every close raises Closing,
 * which the owner uses for its cleanup.
 */
namespace AddinOutlookApp.CTI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
   
    internal class frmSearchContactInput : Form
    {
        public const string LogPrefix = "AddinOutlookApp.CTI.frmSearchContactInput";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// richTextBoxInput.
        /// </summary>
        private RichTextBox richTextBox;

        /// <summary>
        /// pictureBoxSearch.
        /// </summary>
        private PictureBox pictureBox1;

        /// <summary>
        /// lblBottom.
        /// </summary>
        private Label lblBottom;

        /// <summary>
        /// lblTop.
        /// </summary>
        private Label lblTop;

        /// <summary>
        /// lblLeft.
        /// </summary>
        private Label lblLeft;

        /// <summary>
        /// lblRight.
        /// </summary>
        private Label lblRight;

        /// <summary>
        /// pictureBoxClose.
        /// </summary>
        private PictureBox pictureBox2;

        /// <summary>
        /// Initializes a new instance of the <see cref="frmSearchContactInput"/> class.
        /// </summary>
        public frmSearchContactInput()
        {
            // The placeholder text and color are set after InitializeComponent so they replace the
            // designer's empty text; the handlers detect the placeholder by comparing against this
            // same resource string.
            this.InitializeComponent();
            this.richTextBox.ForeColor = Color.Gray;
            this.richTextBox.Text = ResX.Frm_Search_Contact_Input;
            this.richTextBox.Multiline = false;
            this.pictureBox1.Image = (Image)ResX.img_rbn_btn_search;
            this.pictureBox2.Image = (Image)ResX.btn_close;
        }

        /// <summary>
        /// frmSearchContactInputLoad.
        /// </summary>
        /// <param name="point">point.</param>
        public void frmSearchContactInputLoad(Point point)
        {
            // Sets the form's top-left corner to the given screen point; with no border, this is
            // also the corner of the text area's container.
            this.Location = point;
        }

        /// <summary>
        /// RichTextBoxKeyDown.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void RichTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // KeyDown runs for every key before the key is applied, so typed text never mixes with
            // the placeholder; pressing Return on an untouched box clears it first and submits an
            // empty string.
            if (this.richTextBox.Text == ResX.Frm_Search_Contact_Input)
            {
                this.richTextBox.ForeColor = Color.Black;
                this.richTextBox.Text = "";
            }

            if (e.KeyCode == Keys.Return)
            {
                try
                {
                    string input = this.richTextBox.Text;

                    AddinModule.CurrentInstance.DI.GetControlCTI().In_DialOrSearch(input, true);
                }
                catch (Exception ex)
                {
                    // Errors from the search are logged, and the finally closes the form whether
                    // or not the call succeeded.
                    AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix} RichTextBoxKeyDown Exception: {ex}");
                }
                finally
                {
                    this.Close();
                }
            }
            else if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Tab)
            {
                // Escape and Tab discard the input; any other key just goes to the text box.
                this.Close();
            }
        }

        /// <summary>
        /// richTextBox_Click.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e"> e.</param>
        private void richTextBox_Click(object sender, EventArgs e)
        {
            // This is the same placeholder check as in KeyDown, so clicking into the box clears it
            // before any typing.
            if (this.richTextBox.Text == ResX.Frm_Search_Contact_Input)
            {
                this.richTextBox.ForeColor = Color.Black;
                this.richTextBox.Text = "";
            }
        }

        /// <summary>
        /// pictureBox2_Click.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            // Close raises Closing, so the owner's cleanup runs just as it does for Return or
            // Escape.
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null because InitializeComponent never creates it, so in practice
            // only base.Dispose does any work here.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.richTextBox = new System.Windows.Forms.RichTextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblBottom = new System.Windows.Forms.Label();
            this.lblTop = new System.Windows.Forms.Label();
            this.lblLeft = new System.Windows.Forms.Label();
            this.lblRight = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // richTextBox
            // 
            this.richTextBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox.Location = new System.Drawing.Point(34, 8);
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.Size = new System.Drawing.Size(167, 22);
            this.richTextBox.TabIndex = 0;
            this.richTextBox.Text = "";
            this.richTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RichTextBoxKeyDown);
            this.richTextBox.Click += new System.EventHandler(this.richTextBox_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(8, 11);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // lblBottom
            // 
            this.lblBottom.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblBottom.Location = new System.Drawing.Point(0, 38);
            this.lblBottom.Name = "lblBottom";
            this.lblBottom.Size = new System.Drawing.Size(232, 1);
            this.lblBottom.TabIndex = 2;
            this.lblBottom.Text = "label1";
            // 
            // lblTop
            // 
            this.lblTop.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblTop.Location = new System.Drawing.Point(0, 0);
            this.lblTop.Name = "lblTop";
            this.lblTop.Size = new System.Drawing.Size(232, 1);
            this.lblTop.TabIndex = 3;
            this.lblTop.Text = "label2";
            // 
            // lblLeft
            // 
            this.lblLeft.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblLeft.Location = new System.Drawing.Point(0, 0);
            this.lblLeft.Name = "lblLeft";
            this.lblLeft.Size = new System.Drawing.Size(1, 38);
            this.lblLeft.TabIndex = 4;
            this.lblLeft.Text = "label3";
            // 
            // lblRight
            // 
            this.lblRight.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblRight.Location = new System.Drawing.Point(231, 0);
            this.lblRight.Name = "lblRight";
            this.lblRight.Size = new System.Drawing.Size(1, 38);
            this.lblRight.TabIndex = 5;
            this.lblRight.Text = "label4";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox2.Location = new System.Drawing.Point(215, 1);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(16, 16);
            this.pictureBox2.TabIndex = 6;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // frmSearchContactInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(232, 39);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.lblRight);
            this.Controls.Add(this.lblLeft);
            this.Controls.Add(this.lblTop);
            this.Controls.Add(this.lblBottom);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.richTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmSearchContactInput";
            this.ShowInTaskbar = false;
            this.Text = "frmSearchContactInput";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
