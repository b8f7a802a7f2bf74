namespace AddInOutlookApp.UM.MailItems.Fax
{
    using AddinOutlookApp;
    using CALBEREL.AddIn.Common;
    using CALBEREL.AddIn.Outlook.Common;
    using CALBEREL.XpFaxViewDotNet;
    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Windows.Forms;

    partial class adxFrmFax
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private XpFaxView _faxPreview;

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (_faxPreview != null)
                {
                    _faxPreview.CoverPageUpdating -= _faxPreview_CoverPageUpdating;
                    _faxPreview.HasChanged -= _faxPreview_HasChanged;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            try {
                this._faxPreview = new CALBEREL.XpFaxViewDotNet.XpFaxView();
            }
            catch (System.Runtime.InteropServices.SEHException seEx)
            {
                StringBuilder msg = new StringBuilder("SEHException");
                msg.AppendLine();
                msg.AppendFormat("ErrorCode: {0}", seEx.ErrorCode);
                msg.AppendLine();
                msg.AppendFormat("Exception: {0}", seEx);

                if (null != seEx.InnerException)
                {
                    msg.AppendLine();
                    msg.AppendFormat("InnerException: {0}", seEx.InnerException);
                }

                AddinModule.CurrentInstance
                           .DI
                           .GetLogger()
                           .ERROR(string.Format("create ImageView SEHEception: {0}", msg));
                throw;

            }
            catch (Exception e) {
                AddinModule.CurrentInstance
                           .DI
                           .GetLogger()
                           .ERROR(string.Format("create ImageView exception: {0}", e));
                throw;
            }

            this.SuspendLayout();

            // faxPreview
            _faxPreview.AvailableSaveFileTypes = CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileTypes.TiffForFax | CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileTypes.Pdf;
            _faxPreview.Changed = false;
            _faxPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            _faxPreview.EnableAnnotations = true;
            _faxPreview.EnableEditCoverPages = true;
            _faxPreview.EnableOptionFaxBody = false;
            _faxPreview.FaxTransmissionDateTime = new System.DateTime(0L);
            _faxPreview.FaxTransmissionPriority = CALBEREL.Component.contracts.XpSendDotNet.XsDnImportance.Normal;
            _faxPreview.Location = new System.Drawing.Point(0, 0);
            _faxPreview.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            _faxPreview.Name = "_faxPreview";
            _faxPreview.Size = new System.Drawing.Size(532, 403);
            _faxPreview.TabIndex = 0;

            // adxFrmFax
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(532, 403);
            this.Controls.Add(this._faxPreview);
            this.Name = "adxFrmFax";
            this.Text = "adxOlFrmFax";
            this.ADXLeave += new AddinExpress.OL.ADXLeaveEventHandler(this.adxFrmFax_ADXLeave);
            this.ADXBeforeFormShow += new AddinExpress.OL.ADXOlForm.BeforeFormShow_EventHandler(this.adxOlFrmFax_ADXBeforeFormShow);
            this.ADXAfterFormShow += new AddinExpress.OL.ADXOlForm.AfterFormShow_EventHandler(this.adxOlFrmFax_ADXFormShow);
            this.ADXEnter += new AddinExpress.OL.ADXEnterEventHandler(this.adxFrmFax_ADXEnter);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
