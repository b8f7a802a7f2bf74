using CALBEREL.XpGUI;
using Vintasoft.Imaging.Annotation.UI.VisualTools;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.UI.VisualTools;
using Vintasoft.Imaging.UI;

namespace CALBEREL.XpFaxViewDotNet
{
	public partial class XpFaxView : System.Windows.Forms.UserControl, XpFaxShared.Print.IBiPrnDrvEventsCallback
	{
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance1 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance2 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance3 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance4 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance5 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance6 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance7 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance8 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance9 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            Vintasoft.Imaging.UI.ThumbnailAppearance thumbnailAppearance10 = new Vintasoft.Imaging.UI.ThumbnailAppearance();
            this.ContextMenuStripStampAnnotation = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenuStripMenuItemStampAnnotation = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuStripMenuItemStampAnnotationsSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.ContextMenuStripMenuItemStampAnnotationsEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripDropDownButtonStampAnnotation = new System.Windows.Forms.ToolStripDropDownButton();
            this.ContextMenuStripRemove = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenuStripMenuItemRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuStripMenuItemRemoveAll = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripDropDownButtonDelete = new System.Windows.Forms.ToolStripDropDownButton();
            this.ContextMenuStripLoad = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenuStripMenuItemLoadReplace = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuStripMenuItemLoadAppend = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripDropDownButtonLoad = new System.Windows.Forms.ToolStripDropDownButton();
            this.ContextMenuStripSave = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenuStripMenuItemSaveAsPDF = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuStripMenuItemSaveAsPDFA = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuStripMenuItemSaveAsTIFF = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuStripMenuItemSaveAsTIFFForFax = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripButtonSave = new System.Windows.Forms.ToolStripDropDownButton();
            this.SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.PrintDialog = new System.Windows.Forms.PrintDialog();
            this.TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.TabControl = new System.Windows.Forms.TabControl();
            this.TabPageCoverPage = new System.Windows.Forms.TabPage();
            this.PictureBox = new System.Windows.Forms.PictureBox();
            this.PictureBoxCoverPage = new System.Windows.Forms.PictureBox();
            this.TableLayoutPanelCoverPage = new System.Windows.Forms.TableLayoutPanel();
            this.ButtonCoverPageRemoveFromFax = new System.Windows.Forms.Button();
            this.ButtonCoverPageAddToFax = new System.Windows.Forms.Button();
            this.ButtonCoverPagesDelete = new System.Windows.Forms.Button();
            this.ButtonCoverPageEdit = new System.Windows.Forms.Button();
            this.ButtonCoverPageNew = new System.Windows.Forms.Button();
            this.ListBoxCoverPages = new System.Windows.Forms.ListBox();
            this.TabPageBody = new System.Windows.Forms.TabPage();
            this.TextBoxExSenderBody = new TextBoxEx();
            this.TabPageTransPrio = new System.Windows.Forms.TabPage();
            this.TableLayoutPanelTransPrio = new System.Windows.Forms.TableLayoutPanel();
            this.RadioButtonTransPrioLow = new System.Windows.Forms.RadioButton();
            this.RadioButtonTransPrioNormal = new System.Windows.Forms.RadioButton();
            this.RadioButtonTransPrioHigh = new System.Windows.Forms.RadioButton();
            this.PictureBoxTransPrio = new System.Windows.Forms.PictureBox();
            this.TabPageTransTime = new System.Windows.Forms.TabPage();
            this.TableLayoutPanelTransTime = new System.Windows.Forms.TableLayoutPanel();
            this.PanelTransTime = new System.Windows.Forms.Panel();
            this.MaskedTextBoxTransTime = new System.Windows.Forms.MaskedTextBox();
            this.DateTimePickerTransTime = new System.Windows.Forms.DateTimePicker();
            this.RadioButtonTransTime = new System.Windows.Forms.RadioButton();
            this.RadioButtonTransTimeManual = new System.Windows.Forms.RadioButton();
            this.RadioButtonTransTimeAsSoonAsPossible = new System.Windows.Forms.RadioButton();
            this.RadioButtonTransTimeCheapTariff = new System.Windows.Forms.RadioButton();
            this.PictureBoxTransTime = new System.Windows.Forms.PictureBox();
            this.TabPageSender = new System.Windows.Forms.TabPage();
            this.TableLayoutPanelSender = new System.Windows.Forms.TableLayoutPanel();
            this.PictureBoxSender = new System.Windows.Forms.PictureBox();
            this.LabelSenderFirstname = new System.Windows.Forms.Label();
            this.LabelSenderFirstnameValue = new System.Windows.Forms.Label();
            this.LabelSenderEMail = new System.Windows.Forms.Label();
            this.LabelSenderPhone = new System.Windows.Forms.Label();
            this.LabelSenderFax = new System.Windows.Forms.Label();
            this.LabelSenderCompany = new System.Windows.Forms.Label();
            this.LabelSenderSurname = new System.Windows.Forms.Label();
            this.LabelSenderEMailValue = new System.Windows.Forms.Label();
            this.LabelSenderPhoneValue = new System.Windows.Forms.Label();
            this.LabelSenderFaxValue = new System.Windows.Forms.Label();
            this.LabelSenderCompanyValue = new System.Windows.Forms.Label();
            this.LabelSenderSurnameValue = new System.Windows.Forms.Label();
            this.TabPageNote = new System.Windows.Forms.TabPage();
            this.TableLayoutPanelNote = new System.Windows.Forms.TableLayoutPanel();
            this.LabelSenderNote = new System.Windows.Forms.Label();
            this.TextBoxExSenderNote = new TextBoxEx();
            this.PictureBoxNote = new System.Windows.Forms.PictureBox();
            this.TabPageAdvanced = new System.Windows.Forms.TabPage();
            this.TableLayoutPanelExtended = new System.Windows.Forms.TableLayoutPanel();
            this.LabelExtended = new System.Windows.Forms.Label();
            this.PictureBoxExtended = new System.Windows.Forms.PictureBox();
            this.ButtonOptionsFaxPrinter = new System.Windows.Forms.Button();
            this.PanelFax = new System.Windows.Forms.Panel();
            this.SplitContainer = new System.Windows.Forms.SplitContainer();
            this.AnnotatedThumbnailViewer = new Vintasoft.Imaging.Annotation.UI.AnnotatedThumbnailViewer();
            this.ThumbnailViewer = new Vintasoft.Imaging.UI.ThumbnailViewer();
            this.AnnotationViewer = new Vintasoft.Imaging.Annotation.UI.AnnotationViewer();
            this.ImageViewer = new Vintasoft.Imaging.UI.ImageViewer();
            this.LabelDrop = new System.Windows.Forms.Label();
            this.PanelToolStrips = new System.Windows.Forms.Panel();
            this.ToolStripProgress = new System.Windows.Forms.ToolStrip();
            this.ToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.ToolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.ToolStripButtonCancel = new System.Windows.Forms.ToolStripButton();
            this.ToolStrip = new System.Windows.Forms.ToolStrip();
            this.ToolStripButtonTextAnnotation = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButtonHighlightAnnotation = new System.Windows.Forms.ToolStripButton();
            this.ToolStripSeparatorAnnotations = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripButtonZoomBestFit = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButtonZoomFitToWidth = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButtonZoomFitToHeight = new System.Windows.Forms.ToolStripButton();
            this.ToolStripComboBoxZoom = new System.Windows.Forms.ToolStripComboBox();
            this.ToolStripButtonRotateLeft = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButtonRotateRight = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.ToolStripSeparatorView = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripButtonLoad = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButtonPrint = new System.Windows.Forms.ToolStripButton();
            this.ToolStripSeparatorOptions = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripButtonOptionCoverPage = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButtonOptionsFaxPrinter = new System.Windows.Forms.ToolStripButton();
            this.ToolStripSeparatorForward = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripDropDownButtonForward = new System.Windows.Forms.ToolStripDropDownButton();
            this.ContextMenuStripForward = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenuStripMenuItemForwardEMail = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuStripMenuItemForwardFax = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenuStripMenuItemForwardFaxAnswer = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripButtonOptionsFax = new System.Windows.Forms.ToolStripButton();
            this.Timer = new System.Windows.Forms.Timer(this.components);
            this.ContextMenuStripStampAnnotation.SuspendLayout();
            this.ContextMenuStripRemove.SuspendLayout();
            this.ContextMenuStripLoad.SuspendLayout();
            this.ContextMenuStripSave.SuspendLayout();
            this.TableLayoutPanel.SuspendLayout();
            this.TabControl.SuspendLayout();
            this.TabPageCoverPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxCoverPage)).BeginInit();
            this.TableLayoutPanelCoverPage.SuspendLayout();
            this.TabPageBody.SuspendLayout();
            this.TabPageTransPrio.SuspendLayout();
            this.TableLayoutPanelTransPrio.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxTransPrio)).BeginInit();
            this.TabPageTransTime.SuspendLayout();
            this.TableLayoutPanelTransTime.SuspendLayout();
            this.PanelTransTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxTransTime)).BeginInit();
            this.TabPageSender.SuspendLayout();
            this.TableLayoutPanelSender.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxSender)).BeginInit();
            this.TabPageNote.SuspendLayout();
            this.TableLayoutPanelNote.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxNote)).BeginInit();
            this.TabPageAdvanced.SuspendLayout();
            this.TableLayoutPanelExtended.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxExtended)).BeginInit();
            this.PanelFax.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainer)).BeginInit();
            this.SplitContainer.Panel1.SuspendLayout();
            this.SplitContainer.Panel2.SuspendLayout();
            this.SplitContainer.SuspendLayout();
            this.PanelToolStrips.SuspendLayout();
            this.ToolStripProgress.SuspendLayout();
            this.ToolStrip.SuspendLayout();
            this.ContextMenuStripForward.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContextMenuStripStampAnnotation
            // 
            this.ContextMenuStripStampAnnotation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextMenuStripMenuItemStampAnnotation,
            this.ContextMenuStripMenuItemStampAnnotationsSeparator,
            this.ContextMenuStripMenuItemStampAnnotationsEdit});
            this.ContextMenuStripStampAnnotation.Name = "ContextMenuStripStampAnnotation";
            this.ContextMenuStripStampAnnotation.OwnerItem = this.ToolStripDropDownButtonStampAnnotation;
            this.ContextMenuStripStampAnnotation.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ContextMenuStripStampAnnotation.ShowImageMargin = false;
            this.ContextMenuStripStampAnnotation.Size = new System.Drawing.Size(43, 54);
            this.ContextMenuStripStampAnnotation.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStripStampAnnotation_Opening);
            // 
            // ContextMenuStripMenuItemStampAnnotation
            // 
            this.ContextMenuStripMenuItemStampAnnotation.Name = "ContextMenuStripMenuItemStampAnnotation";
            this.ContextMenuStripMenuItemStampAnnotation.Size = new System.Drawing.Size(42, 22);
            this.ContextMenuStripMenuItemStampAnnotation.Click += new System.EventHandler(this.ContextMenuStripMenuItemStampAnnotation_Click);
            // 
            // ContextMenuStripMenuItemStampAnnotationsSeparator
            // 
            this.ContextMenuStripMenuItemStampAnnotationsSeparator.Name = "ContextMenuStripMenuItemStampAnnotationsSeparator";
            this.ContextMenuStripMenuItemStampAnnotationsSeparator.Size = new System.Drawing.Size(39, 6);
            // 
            // ContextMenuStripMenuItemStampAnnotationsEdit
            // 
            this.ContextMenuStripMenuItemStampAnnotationsEdit.Name = "ContextMenuStripMenuItemStampAnnotationsEdit";
            this.ContextMenuStripMenuItemStampAnnotationsEdit.Size = new System.Drawing.Size(42, 22);
            this.ContextMenuStripMenuItemStampAnnotationsEdit.Click += new System.EventHandler(this.ContextMenuStripMenuItemStampAnnotationsEdit_Click);
            this.ContextMenuStripMenuItemStampAnnotationsEdit.MouseEnter += new System.EventHandler(this.ContextMenuStripMenuItemStampAnnotation_MouseEnter);
            // 
            // ToolStripDropDownButtonStampAnnotation
            // 
            this.ToolStripDropDownButtonStampAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripDropDownButtonStampAnnotation.DropDown = this.ContextMenuStripStampAnnotation;
            this.ToolStripDropDownButtonStampAnnotation.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripAnnotationRubberStamp;
            this.ToolStripDropDownButtonStampAnnotation.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripDropDownButtonStampAnnotation.Name = "ToolStripDropDownButtonStampAnnotation";
            this.ToolStripDropDownButtonStampAnnotation.Size = new System.Drawing.Size(29, 29);
            this.ToolStripDropDownButtonStampAnnotation.Tag = "Annotations";
            this.ToolStripDropDownButtonStampAnnotation.Visible = false;
            // 
            // ContextMenuStripRemove
            // 
            this.ContextMenuStripRemove.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextMenuStripMenuItemRemove,
            this.ContextMenuStripMenuItemRemoveAll});
            this.ContextMenuStripRemove.Name = "ContextMenuStripRemove";
            this.ContextMenuStripRemove.OwnerItem = this.ToolStripDropDownButtonDelete;
            this.ContextMenuStripRemove.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ContextMenuStripRemove.Size = new System.Drawing.Size(68, 48);
            // 
            // ContextMenuStripMenuItemRemove
            // 
            this.ContextMenuStripMenuItemRemove.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripDelete;
            this.ContextMenuStripMenuItemRemove.Name = "ContextMenuStripMenuItemRemove";
            this.ContextMenuStripMenuItemRemove.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemRemove.Click += new System.EventHandler(this.ContextMenuStripMenuItemRemove_Click);
            // 
            // ContextMenuStripMenuItemRemoveAll
            // 
            this.ContextMenuStripMenuItemRemoveAll.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripDelete;
            this.ContextMenuStripMenuItemRemoveAll.Name = "ContextMenuStripMenuItemRemoveAll";
            this.ContextMenuStripMenuItemRemoveAll.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemRemoveAll.Click += new System.EventHandler(this.ContextMenuStripMenuItemRemoveAll_Click);
            // 
            // ToolStripDropDownButtonDelete
            // 
            this.ToolStripDropDownButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripDropDownButtonDelete.DropDown = this.ContextMenuStripRemove;
            this.ToolStripDropDownButtonDelete.Enabled = false;
            this.ToolStripDropDownButtonDelete.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripDelete;
            this.ToolStripDropDownButtonDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripDropDownButtonDelete.Name = "ToolStripDropDownButtonDelete";
            this.ToolStripDropDownButtonDelete.Size = new System.Drawing.Size(29, 29);
            this.ToolStripDropDownButtonDelete.Tag = "View";
            this.ToolStripDropDownButtonDelete.Visible = false;
            // 
            // ContextMenuStripLoad
            // 
            this.ContextMenuStripLoad.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextMenuStripMenuItemLoadReplace,
            this.ContextMenuStripMenuItemLoadAppend});
            this.ContextMenuStripLoad.Name = "ContextMenuStripLoad";
            this.ContextMenuStripLoad.OwnerItem = this.ToolStripDropDownButtonLoad;
            this.ContextMenuStripLoad.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ContextMenuStripLoad.Size = new System.Drawing.Size(68, 48);
            // 
            // ContextMenuStripMenuItemLoadReplace
            // 
            this.ContextMenuStripMenuItemLoadReplace.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripFolder;
            this.ContextMenuStripMenuItemLoadReplace.Name = "ContextMenuStripMenuItemLoadReplace";
            this.ContextMenuStripMenuItemLoadReplace.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemLoadReplace.Click += new System.EventHandler(this.ContextMenuStripMenuItemLoadReplace_Click);
            // 
            // ContextMenuStripMenuItemLoadAppend
            // 
            this.ContextMenuStripMenuItemLoadAppend.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripFolderAdd;
            this.ContextMenuStripMenuItemLoadAppend.Name = "ContextMenuStripMenuItemLoadAppend";
            this.ContextMenuStripMenuItemLoadAppend.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemLoadAppend.Click += new System.EventHandler(this.ContextMenuStripMenuItemLoadAppend_Click);
            // 
            // ToolStripDropDownButtonLoad
            // 
            this.ToolStripDropDownButtonLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripDropDownButtonLoad.DropDown = this.ContextMenuStripLoad;
            this.ToolStripDropDownButtonLoad.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripFolder;
            this.ToolStripDropDownButtonLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripDropDownButtonLoad.Name = "ToolStripDropDownButtonLoad";
            this.ToolStripDropDownButtonLoad.Size = new System.Drawing.Size(29, 29);
            this.ToolStripDropDownButtonLoad.Tag = "File";
            this.ToolStripDropDownButtonLoad.Visible = false;
            // 
            // ContextMenuStripSave
            // 
            this.ContextMenuStripSave.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextMenuStripMenuItemSaveAsPDF,
            this.ContextMenuStripMenuItemSaveAsPDFA,
            this.ContextMenuStripMenuItemSaveAsTIFF,
            this.ContextMenuStripMenuItemSaveAsTIFFForFax});
            this.ContextMenuStripSave.Name = "ContextMenuStripSave";
            this.ContextMenuStripSave.OwnerItem = this.ToolStripButtonSave;
            this.ContextMenuStripSave.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ContextMenuStripSave.Size = new System.Drawing.Size(68, 92);
            // 
            // ContextMenuStripMenuItemSaveAsPDF
            // 
            this.ContextMenuStripMenuItemSaveAsPDF.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripPDF;
            this.ContextMenuStripMenuItemSaveAsPDF.Name = "ContextMenuStripMenuItemSaveAsPDF";
            this.ContextMenuStripMenuItemSaveAsPDF.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemSaveAsPDF.Click += new System.EventHandler(this.ContextMenuStripMenuItemSaveAsPDF_Click);
            // 
            // ContextMenuStripMenuItemSaveAsPDFA
            // 
            this.ContextMenuStripMenuItemSaveAsPDFA.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripPDFA;
            this.ContextMenuStripMenuItemSaveAsPDFA.Name = "ContextMenuStripMenuItemSaveAsPDFA";
            this.ContextMenuStripMenuItemSaveAsPDFA.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemSaveAsPDFA.Visible = false;
            this.ContextMenuStripMenuItemSaveAsPDFA.Click += new System.EventHandler(this.ContextMenuStripMenuItemSaveAsPDFA_Click);
            // 
            // ContextMenuStripMenuItemSaveAsTIFF
            // 
            this.ContextMenuStripMenuItemSaveAsTIFF.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripPhotoScenery;
            this.ContextMenuStripMenuItemSaveAsTIFF.Name = "ContextMenuStripMenuItemSaveAsTIFF";
            this.ContextMenuStripMenuItemSaveAsTIFF.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemSaveAsTIFF.Click += new System.EventHandler(this.ContextMenuStripMenuItemSaveAsTIFF_Click);
            // 
            // ContextMenuStripMenuItemSaveAsTIFFForFax
            // 
            this.ContextMenuStripMenuItemSaveAsTIFFForFax.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripPhotoScenery;
            this.ContextMenuStripMenuItemSaveAsTIFFForFax.Name = "ContextMenuStripMenuItemSaveAsTIFFForFax";
            this.ContextMenuStripMenuItemSaveAsTIFFForFax.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemSaveAsTIFFForFax.Visible = false;
            this.ContextMenuStripMenuItemSaveAsTIFFForFax.Click += new System.EventHandler(this.ContextMenuStripMenuItemSaveAsTIFFForFax_Click);
            // 
            // ToolStripButtonSave
            // 
            this.ToolStripButtonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonSave.DropDown = this.ContextMenuStripSave;
            this.ToolStripButtonSave.Enabled = false;
            this.ToolStripButtonSave.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripSave;
            this.ToolStripButtonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonSave.Name = "ToolStripButtonSave";
            this.ToolStripButtonSave.Size = new System.Drawing.Size(29, 29);
            this.ToolStripButtonSave.Tag = "File";
            // 
            // OpenFileDialog
            // 
            this.OpenFileDialog.Multiselect = true;
            this.OpenFileDialog.RestoreDirectory = true;
            // 
            // PrintDialog
            // 
            this.PrintDialog.AllowSomePages = true;
            this.PrintDialog.UseEXDialog = true;
            // 
            // TableLayoutPanel
            // 
            this.TableLayoutPanel.ColumnCount = 1;
            this.TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel.Controls.Add(this.TabControl, 0, 1);
            this.TableLayoutPanel.Controls.Add(this.PanelFax, 0, 2);
            this.TableLayoutPanel.Controls.Add(this.PanelToolStrips, 0, 0);
            this.TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.TableLayoutPanel.Name = "TableLayoutPanel";
            this.TableLayoutPanel.RowCount = 3;
            this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.TableLayoutPanel.Size = new System.Drawing.Size(500, 500);
            this.TableLayoutPanel.TabIndex = 1000;
            // 
            // TabControl
            // 
            this.TabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.TableLayoutPanel.SetColumnSpan(this.TabControl, 4);
            this.TabControl.Controls.Add(this.TabPageCoverPage);
            this.TabControl.Controls.Add(this.TabPageBody);
            this.TabControl.Controls.Add(this.TabPageTransPrio);
            this.TabControl.Controls.Add(this.TabPageTransTime);
            this.TabControl.Controls.Add(this.TabPageSender);
            this.TabControl.Controls.Add(this.TabPageNote);
            this.TabControl.Controls.Add(this.TabPageAdvanced);
            this.TabControl.Location = new System.Drawing.Point(3, 38);
            this.TabControl.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new System.Drawing.Size(496, 189);
            this.TabControl.TabIndex = 1003;
            this.TabControl.Visible = false;
            // 
            // TabPageCoverPage
            // 
            this.TabPageCoverPage.BackColor = System.Drawing.Color.White;
            this.TabPageCoverPage.Controls.Add(this.PictureBox);
            this.TabPageCoverPage.Controls.Add(this.PictureBoxCoverPage);
            this.TabPageCoverPage.Controls.Add(this.TableLayoutPanelCoverPage);
            this.TabPageCoverPage.Location = new System.Drawing.Point(4, 22);
            this.TabPageCoverPage.Name = "TabPageCoverPage";
            this.TabPageCoverPage.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageCoverPage.Size = new System.Drawing.Size(488, 163);
            this.TabPageCoverPage.TabIndex = 5;
            this.TabPageCoverPage.Text = "Deckblatt";
            // 
            // PictureBox
            // 
            this.PictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PictureBox.Location = new System.Drawing.Point(353, 6);
            this.PictureBox.Name = "PictureBox";
            this.PictureBox.Size = new System.Drawing.Size(129, 151);
            this.PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBox.TabIndex = 9006;
            this.PictureBox.TabStop = false;
            this.PictureBox.DoubleClick += new System.EventHandler(this.PictureBox_DoubleClick);
            // 
            // PictureBoxCoverPage
            // 
            this.PictureBoxCoverPage.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.CoverPage;
            this.PictureBoxCoverPage.Location = new System.Drawing.Point(6, 6);
            this.PictureBoxCoverPage.Name = "PictureBoxCoverPage";
            this.PictureBoxCoverPage.Size = new System.Drawing.Size(48, 48);
            this.PictureBoxCoverPage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.PictureBoxCoverPage.TabIndex = 9008;
            this.PictureBoxCoverPage.TabStop = false;
            // 
            // TableLayoutPanelCoverPage
            // 
            this.TableLayoutPanelCoverPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TableLayoutPanelCoverPage.ColumnCount = 6;
            this.TableLayoutPanelCoverPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.TableLayoutPanelCoverPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.TableLayoutPanelCoverPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.TableLayoutPanelCoverPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.TableLayoutPanelCoverPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.TableLayoutPanelCoverPage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.TableLayoutPanelCoverPage.Controls.Add(this.ButtonCoverPageRemoveFromFax, 3, 2);
            this.TableLayoutPanelCoverPage.Controls.Add(this.ButtonCoverPageAddToFax, 0, 2);
            this.TableLayoutPanelCoverPage.Controls.Add(this.ButtonCoverPagesDelete, 4, 1);
            this.TableLayoutPanelCoverPage.Controls.Add(this.ButtonCoverPageEdit, 2, 1);
            this.TableLayoutPanelCoverPage.Controls.Add(this.ButtonCoverPageNew, 0, 1);
            this.TableLayoutPanelCoverPage.Controls.Add(this.ListBoxCoverPages, 0, 0);
            this.TableLayoutPanelCoverPage.Location = new System.Drawing.Point(63, 6);
            this.TableLayoutPanelCoverPage.Name = "TableLayoutPanelCoverPage";
            this.TableLayoutPanelCoverPage.RowCount = 3;
            this.TableLayoutPanelCoverPage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelCoverPage.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelCoverPage.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelCoverPage.Size = new System.Drawing.Size(285, 152);
            this.TableLayoutPanelCoverPage.TabIndex = 9007;
            // 
            // ButtonCoverPageRemoveFromFax
            // 
            this.TableLayoutPanelCoverPage.SetColumnSpan(this.ButtonCoverPageRemoveFromFax, 3);
            this.ButtonCoverPageRemoveFromFax.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonCoverPageRemoveFromFax.Enabled = false;
            this.ButtonCoverPageRemoveFromFax.Location = new System.Drawing.Point(142, 127);
            this.ButtonCoverPageRemoveFromFax.Margin = new System.Windows.Forms.Padding(1, 4, 0, 0);
            this.ButtonCoverPageRemoveFromFax.Name = "ButtonCoverPageRemoveFromFax";
            this.ButtonCoverPageRemoveFromFax.Size = new System.Drawing.Size(143, 25);
            this.ButtonCoverPageRemoveFromFax.TabIndex = 2005;
            this.ButtonCoverPageRemoveFromFax.Text = "Aus Fax entfernen";
            this.ButtonCoverPageRemoveFromFax.UseVisualStyleBackColor = true;
            this.ButtonCoverPageRemoveFromFax.Click += new System.EventHandler(this.ButtonCoverPageRemoveFromFax_Click);
            // 
            // ButtonCoverPageAddToFax
            // 
            this.TableLayoutPanelCoverPage.SetColumnSpan(this.ButtonCoverPageAddToFax, 3);
            this.ButtonCoverPageAddToFax.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonCoverPageAddToFax.Enabled = false;
            this.ButtonCoverPageAddToFax.Location = new System.Drawing.Point(0, 127);
            this.ButtonCoverPageAddToFax.Margin = new System.Windows.Forms.Padding(0, 4, 1, 0);
            this.ButtonCoverPageAddToFax.Name = "ButtonCoverPageAddToFax";
            this.ButtonCoverPageAddToFax.Size = new System.Drawing.Size(140, 25);
            this.ButtonCoverPageAddToFax.TabIndex = 2004;
            this.ButtonCoverPageAddToFax.Text = "Zum Fax hinzufügen";
            this.ButtonCoverPageAddToFax.UseVisualStyleBackColor = true;
            this.ButtonCoverPageAddToFax.Click += new System.EventHandler(this.ButtonCoverPageAddToFax_Click);
            // 
            // ButtonCoverPagesDelete
            // 
            this.TableLayoutPanelCoverPage.SetColumnSpan(this.ButtonCoverPagesDelete, 2);
            this.ButtonCoverPagesDelete.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonCoverPagesDelete.Enabled = false;
            this.ButtonCoverPagesDelete.Location = new System.Drawing.Point(188, 99);
            this.ButtonCoverPagesDelete.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.ButtonCoverPagesDelete.Name = "ButtonCoverPagesDelete";
            this.ButtonCoverPagesDelete.Size = new System.Drawing.Size(97, 24);
            this.ButtonCoverPagesDelete.TabIndex = 2003;
            this.ButtonCoverPagesDelete.Text = "Löschen";
            this.ButtonCoverPagesDelete.UseVisualStyleBackColor = true;
            this.ButtonCoverPagesDelete.Visible = false;
            this.ButtonCoverPagesDelete.Click += new System.EventHandler(this.ButtonCoverPagesDelete_Click);
            // 
            // ButtonCoverPageEdit
            // 
            this.TableLayoutPanelCoverPage.SetColumnSpan(this.ButtonCoverPageEdit, 2);
            this.ButtonCoverPageEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonCoverPageEdit.Enabled = false;
            this.ButtonCoverPageEdit.Location = new System.Drawing.Point(96, 99);
            this.ButtonCoverPageEdit.Margin = new System.Windows.Forms.Padding(2, 4, 2, 0);
            this.ButtonCoverPageEdit.Name = "ButtonCoverPageEdit";
            this.ButtonCoverPageEdit.Size = new System.Drawing.Size(90, 24);
            this.ButtonCoverPageEdit.TabIndex = 2002;
            this.ButtonCoverPageEdit.Text = "Bearbeiten";
            this.ButtonCoverPageEdit.UseVisualStyleBackColor = true;
            this.ButtonCoverPageEdit.Visible = false;
            this.ButtonCoverPageEdit.Click += new System.EventHandler(this.ButtonCoverPageEdit_Click);
            // 
            // ButtonCoverPageNew
            // 
            this.TableLayoutPanelCoverPage.SetColumnSpan(this.ButtonCoverPageNew, 2);
            this.ButtonCoverPageNew.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonCoverPageNew.Location = new System.Drawing.Point(0, 99);
            this.ButtonCoverPageNew.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.ButtonCoverPageNew.Name = "ButtonCoverPageNew";
            this.ButtonCoverPageNew.Size = new System.Drawing.Size(94, 24);
            this.ButtonCoverPageNew.TabIndex = 2001;
            this.ButtonCoverPageNew.Text = "Neu";
            this.ButtonCoverPageNew.UseVisualStyleBackColor = true;
            this.ButtonCoverPageNew.Visible = false;
            this.ButtonCoverPageNew.Click += new System.EventHandler(this.ButtonCoverPageNew_Click);
            // 
            // ListBoxCoverPages
            // 
            this.ListBoxCoverPages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.TableLayoutPanelCoverPage.SetColumnSpan(this.ListBoxCoverPages, 6);
            this.ListBoxCoverPages.FormattingEnabled = true;
            this.ListBoxCoverPages.Location = new System.Drawing.Point(1, 0);
            this.ListBoxCoverPages.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ListBoxCoverPages.Name = "ListBoxCoverPages";
            this.ListBoxCoverPages.Size = new System.Drawing.Size(283, 95);
            this.ListBoxCoverPages.TabIndex = 2000;
            this.ListBoxCoverPages.SelectedIndexChanged += new System.EventHandler(this.ListBoxCoverPages_SelectedIndexChanged);
            this.ListBoxCoverPages.DoubleClick += new System.EventHandler(this.ListBoxCoverPages_DoubleClick);
            // 
            // TabPageBody
            // 
            this.TabPageBody.BackColor = System.Drawing.Color.White;
            this.TabPageBody.Controls.Add(this.TextBoxExSenderBody);
            this.TabPageBody.Location = new System.Drawing.Point(4, 22);
            this.TabPageBody.Name = "TabPageBody";
            this.TabPageBody.Padding = new System.Windows.Forms.Padding(6);
            this.TabPageBody.Size = new System.Drawing.Size(488, 163);
            this.TabPageBody.TabIndex = 1;
            this.TabPageBody.Text = "Nachricht";
            // 
            // TextBoxExSenderBody
            // 
            this.TextBoxExSenderBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TextBoxExSenderBody.HintFont = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextBoxExSenderBody.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.TextBoxExSenderBody.Location = new System.Drawing.Point(6, 6);
            this.TextBoxExSenderBody.Multiline = true;
            this.TextBoxExSenderBody.Name = "TextBoxExSenderBody";
            this.TextBoxExSenderBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TextBoxExSenderBody.Size = new System.Drawing.Size(476, 151);
            this.TextBoxExSenderBody.TabIndex = 3000;
            this.TextBoxExSenderBody.TextFormatted = "";
            this.TextBoxExSenderBody.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TextBoxExSender_KeyUp);
            // 
            // TabPageTransPrio
            // 
            this.TabPageTransPrio.BackColor = System.Drawing.Color.White;
            this.TabPageTransPrio.Controls.Add(this.TableLayoutPanelTransPrio);
            this.TabPageTransPrio.Location = new System.Drawing.Point(4, 22);
            this.TabPageTransPrio.Name = "TabPageTransPrio";
            this.TabPageTransPrio.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageTransPrio.Size = new System.Drawing.Size(488, 163);
            this.TabPageTransPrio.TabIndex = 4;
            this.TabPageTransPrio.Text = "Wichtigkeit";
            // 
            // TableLayoutPanelTransPrio
            // 
            this.TableLayoutPanelTransPrio.ColumnCount = 3;
            this.TableLayoutPanelTransPrio.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanelTransPrio.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanelTransPrio.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelTransPrio.Controls.Add(this.RadioButtonTransPrioLow, 1, 2);
            this.TableLayoutPanelTransPrio.Controls.Add(this.RadioButtonTransPrioNormal, 1, 1);
            this.TableLayoutPanelTransPrio.Controls.Add(this.RadioButtonTransPrioHigh, 1, 0);
            this.TableLayoutPanelTransPrio.Controls.Add(this.PictureBoxTransPrio, 0, 0);
            this.TableLayoutPanelTransPrio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanelTransPrio.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanelTransPrio.Name = "TableLayoutPanelTransPrio";
            this.TableLayoutPanelTransPrio.RowCount = 4;
            this.TableLayoutPanelTransPrio.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelTransPrio.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelTransPrio.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelTransPrio.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelTransPrio.Size = new System.Drawing.Size(482, 157);
            this.TableLayoutPanelTransPrio.TabIndex = 4000;
            // 
            // RadioButtonTransPrioLow
            // 
            this.RadioButtonTransPrioLow.AutoSize = true;
            this.RadioButtonTransPrioLow.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ArrorDown;
            this.RadioButtonTransPrioLow.Location = new System.Drawing.Point(57, 61);
            this.RadioButtonTransPrioLow.Name = "RadioButtonTransPrioLow";
            this.RadioButtonTransPrioLow.Padding = new System.Windows.Forms.Padding(3);
            this.RadioButtonTransPrioLow.Size = new System.Drawing.Size(80, 23);
            this.RadioButtonTransPrioLow.TabIndex = 4003;
            this.RadioButtonTransPrioLow.Text = "Niedrig";
            this.RadioButtonTransPrioLow.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.RadioButtonTransPrioLow.UseVisualStyleBackColor = true;
            this.RadioButtonTransPrioLow.CheckedChanged += new System.EventHandler(this.RadioButtonTransPrio_CheckedChanged);
            // 
            // RadioButtonTransPrioNormal
            // 
            this.RadioButtonTransPrioNormal.AutoSize = true;
            this.RadioButtonTransPrioNormal.Checked = true;
            this.RadioButtonTransPrioNormal.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.Empty;
            this.RadioButtonTransPrioNormal.Location = new System.Drawing.Point(57, 32);
            this.RadioButtonTransPrioNormal.Name = "RadioButtonTransPrioNormal";
            this.RadioButtonTransPrioNormal.Padding = new System.Windows.Forms.Padding(3);
            this.RadioButtonTransPrioNormal.Size = new System.Drawing.Size(80, 23);
            this.RadioButtonTransPrioNormal.TabIndex = 4002;
            this.RadioButtonTransPrioNormal.TabStop = true;
            this.RadioButtonTransPrioNormal.Text = "Normal";
            this.RadioButtonTransPrioNormal.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.RadioButtonTransPrioNormal.UseVisualStyleBackColor = true;
            this.RadioButtonTransPrioNormal.CheckedChanged += new System.EventHandler(this.RadioButtonTransPrio_CheckedChanged);
            // 
            // RadioButtonTransPrioHigh
            // 
            this.RadioButtonTransPrioHigh.AutoSize = true;
            this.RadioButtonTransPrioHigh.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ExclamationMark;
            this.RadioButtonTransPrioHigh.Location = new System.Drawing.Point(57, 3);
            this.RadioButtonTransPrioHigh.Name = "RadioButtonTransPrioHigh";
            this.RadioButtonTransPrioHigh.Padding = new System.Windows.Forms.Padding(3);
            this.RadioButtonTransPrioHigh.Size = new System.Drawing.Size(73, 23);
            this.RadioButtonTransPrioHigh.TabIndex = 4001;
            this.RadioButtonTransPrioHigh.Text = "Hoch";
            this.RadioButtonTransPrioHigh.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.RadioButtonTransPrioHigh.UseVisualStyleBackColor = true;
            this.RadioButtonTransPrioHigh.CheckedChanged += new System.EventHandler(this.RadioButtonTransPrio_CheckedChanged);
            // 
            // PictureBoxTransPrio
            // 
            this.PictureBoxTransPrio.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.TransPrio;
            this.PictureBoxTransPrio.Location = new System.Drawing.Point(3, 3);
            this.PictureBoxTransPrio.Name = "PictureBoxTransPrio";
            this.TableLayoutPanelTransPrio.SetRowSpan(this.PictureBoxTransPrio, 4);
            this.PictureBoxTransPrio.Size = new System.Drawing.Size(48, 48);
            this.PictureBoxTransPrio.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.PictureBoxTransPrio.TabIndex = 1;
            this.PictureBoxTransPrio.TabStop = false;
            // 
            // TabPageTransTime
            // 
            this.TabPageTransTime.BackColor = System.Drawing.Color.White;
            this.TabPageTransTime.Controls.Add(this.TableLayoutPanelTransTime);
            this.TabPageTransTime.Location = new System.Drawing.Point(4, 22);
            this.TabPageTransTime.Name = "TabPageTransTime";
            this.TabPageTransTime.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageTransTime.Size = new System.Drawing.Size(488, 163);
            this.TabPageTransTime.TabIndex = 3;
            this.TabPageTransTime.Text = "Sendezeitpunkt";
            // 
            // TableLayoutPanelTransTime
            // 
            this.TableLayoutPanelTransTime.ColumnCount = 3;
            this.TableLayoutPanelTransTime.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanelTransTime.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanelTransTime.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelTransTime.Controls.Add(this.PanelTransTime, 1, 4);
            this.TableLayoutPanelTransTime.Controls.Add(this.RadioButtonTransTime, 1, 3);
            this.TableLayoutPanelTransTime.Controls.Add(this.RadioButtonTransTimeManual, 1, 2);
            this.TableLayoutPanelTransTime.Controls.Add(this.RadioButtonTransTimeAsSoonAsPossible, 1, 0);
            this.TableLayoutPanelTransTime.Controls.Add(this.RadioButtonTransTimeCheapTariff, 1, 1);
            this.TableLayoutPanelTransTime.Controls.Add(this.PictureBoxTransTime, 0, 0);
            this.TableLayoutPanelTransTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanelTransTime.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanelTransTime.Name = "TableLayoutPanelTransTime";
            this.TableLayoutPanelTransTime.RowCount = 6;
            this.TableLayoutPanelTransTime.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelTransTime.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelTransTime.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelTransTime.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelTransTime.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelTransTime.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelTransTime.Size = new System.Drawing.Size(482, 157);
            this.TableLayoutPanelTransTime.TabIndex = 5000;
            // 
            // PanelTransTime
            // 
            this.PanelTransTime.AutoSize = true;
            this.PanelTransTime.Controls.Add(this.MaskedTextBoxTransTime);
            this.PanelTransTime.Controls.Add(this.DateTimePickerTransTime);
            this.PanelTransTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelTransTime.Location = new System.Drawing.Point(77, 119);
            this.PanelTransTime.Margin = new System.Windows.Forms.Padding(23, 3, 3, 3);
            this.PanelTransTime.Name = "PanelTransTime";
            this.PanelTransTime.Size = new System.Drawing.Size(247, 29);
            this.PanelTransTime.TabIndex = 5005;
            // 
            // MaskedTextBoxTransTime
            // 
            this.MaskedTextBoxTransTime.Enabled = false;
            this.MaskedTextBoxTransTime.Location = new System.Drawing.Point(203, 3);
            this.MaskedTextBoxTransTime.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.MaskedTextBoxTransTime.Mask = "90:00";
            this.MaskedTextBoxTransTime.Name = "MaskedTextBoxTransTime";
            this.MaskedTextBoxTransTime.Size = new System.Drawing.Size(41, 20);
            this.MaskedTextBoxTransTime.TabIndex = 5007;
            this.MaskedTextBoxTransTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.MaskedTextBoxTransTime.ValidatingType = typeof(System.DateTime);
            // 
            // DateTimePickerTransTime
            // 
            this.DateTimePickerTransTime.Enabled = false;
            this.DateTimePickerTransTime.Location = new System.Drawing.Point(3, 3);
            this.DateTimePickerTransTime.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.DateTimePickerTransTime.MinDate = new System.DateTime(2011, 11, 3, 0, 0, 0, 0);
            this.DateTimePickerTransTime.Name = "DateTimePickerTransTime";
            this.DateTimePickerTransTime.Size = new System.Drawing.Size(194, 20);
            this.DateTimePickerTransTime.TabIndex = 5006;
            // 
            // RadioButtonTransTime
            // 
            this.RadioButtonTransTime.AutoSize = true;
            this.RadioButtonTransTime.Location = new System.Drawing.Point(57, 90);
            this.RadioButtonTransTime.Name = "RadioButtonTransTime";
            this.RadioButtonTransTime.Padding = new System.Windows.Forms.Padding(3);
            this.RadioButtonTransTime.Size = new System.Drawing.Size(106, 23);
            this.RadioButtonTransTime.TabIndex = 5004;
            this.RadioButtonTransTime.Text = "Datum / Uhrzeit";
            this.RadioButtonTransTime.UseVisualStyleBackColor = true;
            this.RadioButtonTransTime.CheckedChanged += new System.EventHandler(this.RadioButtonTransTime_CheckedChanged);
            // 
            // RadioButtonTransTimeManual
            // 
            this.RadioButtonTransTimeManual.AutoSize = true;
            this.RadioButtonTransTimeManual.Location = new System.Drawing.Point(57, 61);
            this.RadioButtonTransTimeManual.Name = "RadioButtonTransTimeManual";
            this.RadioButtonTransTimeManual.Padding = new System.Windows.Forms.Padding(3);
            this.RadioButtonTransTimeManual.Size = new System.Drawing.Size(262, 23);
            this.RadioButtonTransTimeManual.TabIndex = 5003;
            this.RadioButtonTransTimeManual.Text = "Im Ausgang belassen und später manuell senden";
            this.RadioButtonTransTimeManual.UseVisualStyleBackColor = true;
            this.RadioButtonTransTimeManual.CheckedChanged += new System.EventHandler(this.RadioButtonTransTime_CheckedChanged);
            // 
            // RadioButtonTransTimeAsSoonAsPossible
            // 
            this.RadioButtonTransTimeAsSoonAsPossible.AutoSize = true;
            this.RadioButtonTransTimeAsSoonAsPossible.Checked = true;
            this.RadioButtonTransTimeAsSoonAsPossible.Location = new System.Drawing.Point(57, 3);
            this.RadioButtonTransTimeAsSoonAsPossible.Name = "RadioButtonTransTimeAsSoonAsPossible";
            this.RadioButtonTransTimeAsSoonAsPossible.Padding = new System.Windows.Forms.Padding(3);
            this.RadioButtonTransTimeAsSoonAsPossible.Size = new System.Drawing.Size(125, 23);
            this.RadioButtonTransTimeAsSoonAsPossible.TabIndex = 5001;
            this.RadioButtonTransTimeAsSoonAsPossible.TabStop = true;
            this.RadioButtonTransTimeAsSoonAsPossible.Text = "So bald wie möglich";
            this.RadioButtonTransTimeAsSoonAsPossible.UseVisualStyleBackColor = true;
            this.RadioButtonTransTimeAsSoonAsPossible.CheckedChanged += new System.EventHandler(this.RadioButtonTransTime_CheckedChanged);
            // 
            // RadioButtonTransTimeCheapTariff
            // 
            this.RadioButtonTransTimeCheapTariff.AutoSize = true;
            this.RadioButtonTransTimeCheapTariff.Location = new System.Drawing.Point(57, 32);
            this.RadioButtonTransTimeCheapTariff.Name = "RadioButtonTransTimeCheapTariff";
            this.RadioButtonTransTimeCheapTariff.Padding = new System.Windows.Forms.Padding(3);
            this.RadioButtonTransTimeCheapTariff.Size = new System.Drawing.Size(69, 23);
            this.RadioButtonTransTimeCheapTariff.TabIndex = 5002;
            this.RadioButtonTransTimeCheapTariff.Text = "Billigtarif";
            this.RadioButtonTransTimeCheapTariff.UseVisualStyleBackColor = true;
            this.RadioButtonTransTimeCheapTariff.CheckedChanged += new System.EventHandler(this.RadioButtonTransTime_CheckedChanged);
            // 
            // PictureBoxTransTime
            // 
            this.PictureBoxTransTime.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.TransTime;
            this.PictureBoxTransTime.Location = new System.Drawing.Point(3, 3);
            this.PictureBoxTransTime.Name = "PictureBoxTransTime";
            this.TableLayoutPanelTransTime.SetRowSpan(this.PictureBoxTransTime, 6);
            this.PictureBoxTransTime.Size = new System.Drawing.Size(48, 48);
            this.PictureBoxTransTime.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.PictureBoxTransTime.TabIndex = 1;
            this.PictureBoxTransTime.TabStop = false;
            // 
            // TabPageSender
            // 
            this.TabPageSender.BackColor = System.Drawing.Color.White;
            this.TabPageSender.Controls.Add(this.TableLayoutPanelSender);
            this.TabPageSender.Location = new System.Drawing.Point(4, 22);
            this.TabPageSender.Name = "TabPageSender";
            this.TabPageSender.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageSender.Size = new System.Drawing.Size(488, 163);
            this.TabPageSender.TabIndex = 0;
            this.TabPageSender.Text = "Absender";
            // 
            // TableLayoutPanelSender
            // 
            this.TableLayoutPanelSender.ColumnCount = 3;
            this.TableLayoutPanelSender.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanelSender.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanelSender.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelSender.Controls.Add(this.PictureBoxSender, 0, 0);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderFirstname, 1, 0);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderFirstnameValue, 2, 0);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderEMail, 1, 5);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderPhone, 1, 4);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderFax, 1, 3);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderCompany, 1, 2);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderSurname, 1, 1);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderEMailValue, 2, 5);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderPhoneValue, 2, 4);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderFaxValue, 2, 3);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderCompanyValue, 2, 2);
            this.TableLayoutPanelSender.Controls.Add(this.LabelSenderSurnameValue, 2, 1);
            this.TableLayoutPanelSender.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanelSender.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanelSender.Name = "TableLayoutPanelSender";
            this.TableLayoutPanelSender.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.TableLayoutPanelSender.RowCount = 7;
            this.TableLayoutPanelSender.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelSender.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelSender.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.TableLayoutPanelSender.Size = new System.Drawing.Size(482, 157);
            this.TableLayoutPanelSender.TabIndex = 7000;
            // 
            // PictureBoxSender
            // 
            this.PictureBoxSender.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ContactInfo;
            this.PictureBoxSender.Location = new System.Drawing.Point(3, 3);
            this.PictureBoxSender.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.PictureBoxSender.Name = "PictureBoxSender";
            this.TableLayoutPanelSender.SetRowSpan(this.PictureBoxSender, 7);
            this.PictureBoxSender.Size = new System.Drawing.Size(48, 48);
            this.PictureBoxSender.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.PictureBoxSender.TabIndex = 2008;
            this.PictureBoxSender.TabStop = false;
            // 
            // LabelSenderFirstname
            // 
            this.LabelSenderFirstname.AutoSize = true;
            this.LabelSenderFirstname.Location = new System.Drawing.Point(57, 3);
            this.LabelSenderFirstname.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderFirstname.Name = "LabelSenderFirstname";
            this.LabelSenderFirstname.Size = new System.Drawing.Size(49, 13);
            this.LabelSenderFirstname.TabIndex = 7001;
            this.LabelSenderFirstname.Text = "Vorname";
            // 
            // LabelSenderFirstnameValue
            // 
            this.LabelSenderFirstnameValue.AutoEllipsis = true;
            this.LabelSenderFirstnameValue.AutoSize = true;
            this.LabelSenderFirstnameValue.Location = new System.Drawing.Point(122, 3);
            this.LabelSenderFirstnameValue.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderFirstnameValue.Name = "LabelSenderFirstnameValue";
            this.LabelSenderFirstnameValue.Size = new System.Drawing.Size(0, 13);
            this.LabelSenderFirstnameValue.TabIndex = 7002;
            // 
            // LabelSenderEMail
            // 
            this.LabelSenderEMail.AutoSize = true;
            this.LabelSenderEMail.Location = new System.Drawing.Point(57, 93);
            this.LabelSenderEMail.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderEMail.Name = "LabelSenderEMail";
            this.LabelSenderEMail.Size = new System.Drawing.Size(36, 13);
            this.LabelSenderEMail.TabIndex = 7011;
            this.LabelSenderEMail.Text = "E-Mail";
            // 
            // LabelSenderPhone
            // 
            this.LabelSenderPhone.AutoSize = true;
            this.LabelSenderPhone.Location = new System.Drawing.Point(57, 75);
            this.LabelSenderPhone.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderPhone.Name = "LabelSenderPhone";
            this.LabelSenderPhone.Size = new System.Drawing.Size(43, 13);
            this.LabelSenderPhone.TabIndex = 7009;
            this.LabelSenderPhone.Text = "Telefon";
            // 
            // LabelSenderFax
            // 
            this.LabelSenderFax.AutoSize = true;
            this.LabelSenderFax.Location = new System.Drawing.Point(57, 57);
            this.LabelSenderFax.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderFax.Name = "LabelSenderFax";
            this.LabelSenderFax.Size = new System.Drawing.Size(24, 13);
            this.LabelSenderFax.TabIndex = 7007;
            this.LabelSenderFax.Text = "Fax";
            // 
            // LabelSenderCompany
            // 
            this.LabelSenderCompany.AutoSize = true;
            this.LabelSenderCompany.Location = new System.Drawing.Point(57, 39);
            this.LabelSenderCompany.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderCompany.Name = "LabelSenderCompany";
            this.LabelSenderCompany.Size = new System.Drawing.Size(32, 13);
            this.LabelSenderCompany.TabIndex = 7005;
            this.LabelSenderCompany.Text = "Firma";
            // 
            // LabelSenderSurname
            // 
            this.LabelSenderSurname.AutoSize = true;
            this.LabelSenderSurname.Location = new System.Drawing.Point(57, 21);
            this.LabelSenderSurname.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderSurname.Name = "LabelSenderSurname";
            this.LabelSenderSurname.Size = new System.Drawing.Size(59, 13);
            this.LabelSenderSurname.TabIndex = 7003;
            this.LabelSenderSurname.Text = "Nachname";
            // 
            // LabelSenderEMailValue
            // 
            this.LabelSenderEMailValue.AutoEllipsis = true;
            this.LabelSenderEMailValue.AutoSize = true;
            this.LabelSenderEMailValue.Location = new System.Drawing.Point(122, 93);
            this.LabelSenderEMailValue.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderEMailValue.Name = "LabelSenderEMailValue";
            this.LabelSenderEMailValue.Size = new System.Drawing.Size(0, 13);
            this.LabelSenderEMailValue.TabIndex = 7012;
            // 
            // LabelSenderPhoneValue
            // 
            this.LabelSenderPhoneValue.AutoEllipsis = true;
            this.LabelSenderPhoneValue.AutoSize = true;
            this.LabelSenderPhoneValue.Location = new System.Drawing.Point(122, 75);
            this.LabelSenderPhoneValue.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderPhoneValue.Name = "LabelSenderPhoneValue";
            this.LabelSenderPhoneValue.Size = new System.Drawing.Size(0, 13);
            this.LabelSenderPhoneValue.TabIndex = 7010;
            // 
            // LabelSenderFaxValue
            // 
            this.LabelSenderFaxValue.AutoEllipsis = true;
            this.LabelSenderFaxValue.AutoSize = true;
            this.LabelSenderFaxValue.Location = new System.Drawing.Point(122, 57);
            this.LabelSenderFaxValue.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderFaxValue.Name = "LabelSenderFaxValue";
            this.LabelSenderFaxValue.Size = new System.Drawing.Size(0, 13);
            this.LabelSenderFaxValue.TabIndex = 7008;
            // 
            // LabelSenderCompanyValue
            // 
            this.LabelSenderCompanyValue.AutoEllipsis = true;
            this.LabelSenderCompanyValue.AutoSize = true;
            this.LabelSenderCompanyValue.Location = new System.Drawing.Point(122, 39);
            this.LabelSenderCompanyValue.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderCompanyValue.Name = "LabelSenderCompanyValue";
            this.LabelSenderCompanyValue.Size = new System.Drawing.Size(0, 13);
            this.LabelSenderCompanyValue.TabIndex = 7006;
            // 
            // LabelSenderSurnameValue
            // 
            this.LabelSenderSurnameValue.AutoEllipsis = true;
            this.LabelSenderSurnameValue.AutoSize = true;
            this.LabelSenderSurnameValue.Location = new System.Drawing.Point(122, 21);
            this.LabelSenderSurnameValue.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.LabelSenderSurnameValue.Name = "LabelSenderSurnameValue";
            this.LabelSenderSurnameValue.Size = new System.Drawing.Size(0, 13);
            this.LabelSenderSurnameValue.TabIndex = 7004;
            // 
            // TabPageNote
            // 
            this.TabPageNote.BackColor = System.Drawing.Color.White;
            this.TabPageNote.Controls.Add(this.TableLayoutPanelNote);
            this.TabPageNote.Location = new System.Drawing.Point(4, 22);
            this.TabPageNote.Name = "TabPageNote";
            this.TabPageNote.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageNote.Size = new System.Drawing.Size(488, 163);
            this.TabPageNote.TabIndex = 2;
            this.TabPageNote.Text = "Notiz";
            // 
            // TableLayoutPanelNote
            // 
            this.TableLayoutPanelNote.ColumnCount = 2;
            this.TableLayoutPanelNote.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanelNote.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelNote.Controls.Add(this.LabelSenderNote, 1, 0);
            this.TableLayoutPanelNote.Controls.Add(this.TextBoxExSenderNote, 0, 1);
            this.TableLayoutPanelNote.Controls.Add(this.PictureBoxNote, 0, 0);
            this.TableLayoutPanelNote.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanelNote.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanelNote.Name = "TableLayoutPanelNote";
            this.TableLayoutPanelNote.RowCount = 2;
            this.TableLayoutPanelNote.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelNote.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelNote.Size = new System.Drawing.Size(482, 157);
            this.TableLayoutPanelNote.TabIndex = 8000;
            // 
            // LabelSenderNote
            // 
            this.LabelSenderNote.AutoSize = true;
            this.LabelSenderNote.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelSenderNote.Location = new System.Drawing.Point(57, 3);
            this.LabelSenderNote.Margin = new System.Windows.Forms.Padding(3);
            this.LabelSenderNote.Name = "LabelSenderNote";
            this.LabelSenderNote.Size = new System.Drawing.Size(422, 26);
            this.LabelSenderNote.TabIndex = 8001;
            this.LabelSenderNote.Text = "Sie können hier eine persönliche Notiz für das Fax hinterlegen. Die Notiz wird ni" +
    "cht gefaxt, erscheint aber nach dem Versenden in Ihrem Fax-Journal.";
            // 
            // TextBoxExSenderNote
            // 
            this.TableLayoutPanelNote.SetColumnSpan(this.TextBoxExSenderNote, 2);
            this.TextBoxExSenderNote.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TextBoxExSenderNote.HintFont = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextBoxExSenderNote.HintForeColor = System.Drawing.SystemColors.GrayText;
            this.TextBoxExSenderNote.Location = new System.Drawing.Point(61, 35);
            this.TextBoxExSenderNote.Margin = new System.Windows.Forms.Padding(7, 3, 3, 3);
            this.TextBoxExSenderNote.Multiline = true;
            this.TextBoxExSenderNote.Name = "TextBoxExSenderNote";
            this.TextBoxExSenderNote.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TextBoxExSenderNote.Size = new System.Drawing.Size(418, 119);
            this.TextBoxExSenderNote.TabIndex = 8002;
            this.TextBoxExSenderNote.TextFormatted = "";
            this.TextBoxExSenderNote.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TextBoxExSender_KeyUp);
            // 
            // PictureBoxNote
            // 
            this.PictureBoxNote.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.Note;
            this.PictureBoxNote.Location = new System.Drawing.Point(3, 3);
            this.PictureBoxNote.Name = "PictureBoxNote";
            this.TableLayoutPanelNote.SetRowSpan(this.PictureBoxNote, 2);
            this.PictureBoxNote.Size = new System.Drawing.Size(48, 48);
            this.PictureBoxNote.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.PictureBoxNote.TabIndex = 4002;
            this.PictureBoxNote.TabStop = false;
            // 
            // TabPageAdvanced
            // 
            this.TabPageAdvanced.BackColor = System.Drawing.Color.White;
            this.TabPageAdvanced.Controls.Add(this.TableLayoutPanelExtended);
            this.TabPageAdvanced.Location = new System.Drawing.Point(4, 22);
            this.TabPageAdvanced.Name = "TabPageAdvanced";
            this.TabPageAdvanced.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageAdvanced.Size = new System.Drawing.Size(488, 163);
            this.TabPageAdvanced.TabIndex = 6;
            this.TabPageAdvanced.Text = "Erweitert";
            // 
            // TableLayoutPanelExtended
            // 
            this.TableLayoutPanelExtended.ColumnCount = 3;
            this.TableLayoutPanelExtended.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanelExtended.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanelExtended.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelExtended.Controls.Add(this.LabelExtended, 1, 0);
            this.TableLayoutPanelExtended.Controls.Add(this.PictureBoxExtended, 0, 0);
            this.TableLayoutPanelExtended.Controls.Add(this.ButtonOptionsFaxPrinter, 1, 1);
            this.TableLayoutPanelExtended.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanelExtended.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanelExtended.Name = "TableLayoutPanelExtended";
            this.TableLayoutPanelExtended.RowCount = 2;
            this.TableLayoutPanelExtended.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanelExtended.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanelExtended.Size = new System.Drawing.Size(482, 157);
            this.TableLayoutPanelExtended.TabIndex = 9000;
            // 
            // LabelExtended
            // 
            this.LabelExtended.AutoSize = true;
            this.TableLayoutPanelExtended.SetColumnSpan(this.LabelExtended, 2);
            this.LabelExtended.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelExtended.Location = new System.Drawing.Point(57, 3);
            this.LabelExtended.Margin = new System.Windows.Forms.Padding(3);
            this.LabelExtended.Name = "LabelExtended";
            this.LabelExtended.Size = new System.Drawing.Size(422, 13);
            this.LabelExtended.TabIndex = 9001;
            this.LabelExtended.Text = "Druckeinstellungen des {0}-Druckertreibers aufrufen (Papierformat, Faxauflösung..." +
    ").";
            // 
            // PictureBoxExtended
            // 
            this.PictureBoxExtended.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.PrinterPreferences;
            this.PictureBoxExtended.Location = new System.Drawing.Point(3, 3);
            this.PictureBoxExtended.Name = "PictureBoxExtended";
            this.TableLayoutPanelExtended.SetRowSpan(this.PictureBoxExtended, 2);
            this.PictureBoxExtended.Size = new System.Drawing.Size(48, 48);
            this.PictureBoxExtended.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.PictureBoxExtended.TabIndex = 4003;
            this.PictureBoxExtended.TabStop = false;
            // 
            // ButtonOptionsFaxPrinter
            // 
            this.ButtonOptionsFaxPrinter.AutoSize = true;
            this.ButtonOptionsFaxPrinter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ButtonOptionsFaxPrinter.Location = new System.Drawing.Point(60, 22);
            this.ButtonOptionsFaxPrinter.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.ButtonOptionsFaxPrinter.Name = "ButtonOptionsFaxPrinter";
            this.ButtonOptionsFaxPrinter.Size = new System.Drawing.Size(150, 23);
            this.ButtonOptionsFaxPrinter.TabIndex = 9002;
            this.ButtonOptionsFaxPrinter.Text = "Druckeinstellungen öffnen...";
            this.ButtonOptionsFaxPrinter.UseVisualStyleBackColor = true;
            this.ButtonOptionsFaxPrinter.Click += new System.EventHandler(this.ButtonOptionsFaxPrinter_Click);
            // 
            // PanelFax
            // 
            this.PanelFax.Controls.Add(this.SplitContainer);
            this.PanelFax.Controls.Add(this.LabelDrop);
            this.PanelFax.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelFax.Location = new System.Drawing.Point(3, 233);
            this.PanelFax.Name = "PanelFax";
            this.PanelFax.Size = new System.Drawing.Size(494, 264);
            this.PanelFax.TabIndex = 4;
            // 
            // SplitContainer
            // 
            this.SplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.SplitContainer.Location = new System.Drawing.Point(0, 0);
            this.SplitContainer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.SplitContainer.Name = "SplitContainer";
            // 
            // SplitContainer.Panel1
            // 
            this.SplitContainer.Panel1.Controls.Add(this.AnnotatedThumbnailViewer);
            this.SplitContainer.Panel1.Controls.Add(this.ThumbnailViewer);
            this.SplitContainer.Panel1MinSize = 90;
            // 
            // SplitContainer.Panel2
            // 
            this.SplitContainer.Panel2.Controls.Add(this.AnnotationViewer);
            this.SplitContainer.Panel2.Controls.Add(this.ImageViewer);
            this.SplitContainer.Panel2MinSize = 90;
            this.SplitContainer.Size = new System.Drawing.Size(494, 264);
            this.SplitContainer.SplitterDistance = 90;
            this.SplitContainer.SplitterWidth = 5;
            this.SplitContainer.TabIndex = 2;
            this.SplitContainer.Visible = false;
            this.SplitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.SplitContainer_SplitterMoved);
            this.SplitContainer.DoubleClick += new System.EventHandler(this.SplitContainer_DoubleClick);
            this.SplitContainer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Generic_KeyDown);
            // 
            // AnnotatedThumbnailViewer
            // 
            this.AnnotatedThumbnailViewer.AllowDrop = true;
            this.AnnotatedThumbnailViewer.AutoScroll = true;
            this.AnnotatedThumbnailViewer.AutoScrollMinSize = new System.Drawing.Size(1, 1);
            this.AnnotatedThumbnailViewer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.AnnotatedThumbnailViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            thumbnailAppearance1.BackColor = System.Drawing.Color.Transparent;
            thumbnailAppearance1.BorderColor = System.Drawing.Color.Gray;
            thumbnailAppearance1.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Dotted;
            thumbnailAppearance1.BorderWidth = 1;
            this.AnnotatedThumbnailViewer.FocusedThumbnailAppearance = thumbnailAppearance1;
            thumbnailAppearance2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(186)))), ((int)(((byte)(210)))), ((int)(((byte)(235)))));
            thumbnailAppearance2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(186)))), ((int)(((byte)(210)))), ((int)(((byte)(235)))));
            thumbnailAppearance2.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            thumbnailAppearance2.BorderWidth = 2;
            this.AnnotatedThumbnailViewer.HoveredThumbnailAppearance = thumbnailAppearance2;
            this.AnnotatedThumbnailViewer.Location = new System.Drawing.Point(0, 0);
            this.AnnotatedThumbnailViewer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.AnnotatedThumbnailViewer.Name = "AnnotatedThumbnailViewer";
            thumbnailAppearance3.BackColor = System.Drawing.Color.Black;
            thumbnailAppearance3.BorderColor = System.Drawing.Color.Black;
            thumbnailAppearance3.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            thumbnailAppearance3.BorderWidth = 0;
            this.AnnotatedThumbnailViewer.NotReadyThumbnailAppearance = thumbnailAppearance3;
            thumbnailAppearance4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(238)))), ((int)(((byte)(253)))));
            thumbnailAppearance4.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(222)))), ((int)(((byte)(253)))));
            thumbnailAppearance4.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            thumbnailAppearance4.BorderWidth = 1;
            this.AnnotatedThumbnailViewer.SelectedThumbnailAppearance = thumbnailAppearance4;
            this.AnnotatedThumbnailViewer.Size = new System.Drawing.Size(90, 264);
            this.AnnotatedThumbnailViewer.TabIndex = 9000;
            thumbnailAppearance5.BackColor = System.Drawing.Color.Transparent;
            thumbnailAppearance5.BorderColor = System.Drawing.Color.Transparent;
            thumbnailAppearance5.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            thumbnailAppearance5.BorderWidth = 1;
            this.AnnotatedThumbnailViewer.ThumbnailAppearance = thumbnailAppearance5;
            this.AnnotatedThumbnailViewer.ThumbnailContextMenu = null;
            this.AnnotatedThumbnailViewer.ThumbnailMargin = new System.Windows.Forms.Padding(3);
            this.AnnotatedThumbnailViewer.ThumbnailSize = new System.Drawing.Size(70, 70);
            this.AnnotatedThumbnailViewer.Visible = false;
            this.AnnotatedThumbnailViewer.DragDrop += new System.Windows.Forms.DragEventHandler(this.Generic_DragDrop);
            this.AnnotatedThumbnailViewer.DragEnter += new System.Windows.Forms.DragEventHandler(this.Generic_DragEnter);
            this.AnnotatedThumbnailViewer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Generic_KeyDown);
            this.AnnotatedThumbnailViewer.MouseEnter += new System.EventHandler(this.Generic_MouseEnter);
            // 
            // ThumbnailViewer
            // 
            this.ThumbnailViewer.AllowDrop = true;
            this.ThumbnailViewer.AutoScroll = true;
            this.ThumbnailViewer.AutoScrollMinSize = new System.Drawing.Size(1, 1);
            this.ThumbnailViewer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ThumbnailViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            thumbnailAppearance6.BackColor = System.Drawing.Color.Transparent;
            thumbnailAppearance6.BorderColor = System.Drawing.Color.Gray;
            thumbnailAppearance6.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Dotted;
            thumbnailAppearance6.BorderWidth = 1;
            this.ThumbnailViewer.FocusedThumbnailAppearance = thumbnailAppearance6;
            thumbnailAppearance7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(186)))), ((int)(((byte)(210)))), ((int)(((byte)(235)))));
            thumbnailAppearance7.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(186)))), ((int)(((byte)(210)))), ((int)(((byte)(235)))));
            thumbnailAppearance7.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            thumbnailAppearance7.BorderWidth = 2;
            this.ThumbnailViewer.HoveredThumbnailAppearance = thumbnailAppearance7;
            this.ThumbnailViewer.Location = new System.Drawing.Point(0, 0);
            this.ThumbnailViewer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.ThumbnailViewer.Name = "ThumbnailViewer";
            thumbnailAppearance8.BackColor = System.Drawing.Color.Black;
            thumbnailAppearance8.BorderColor = System.Drawing.Color.Black;
            thumbnailAppearance8.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            thumbnailAppearance8.BorderWidth = 0;
            this.ThumbnailViewer.NotReadyThumbnailAppearance = thumbnailAppearance8;
            thumbnailAppearance9.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(238)))), ((int)(((byte)(253)))));
            thumbnailAppearance9.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(222)))), ((int)(((byte)(253)))));
            thumbnailAppearance9.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            thumbnailAppearance9.BorderWidth = 1;
            this.ThumbnailViewer.SelectedThumbnailAppearance = thumbnailAppearance9;
            this.ThumbnailViewer.Size = new System.Drawing.Size(90, 264);
            this.ThumbnailViewer.TabIndex = 9002;
            thumbnailAppearance10.BackColor = System.Drawing.Color.Transparent;
            thumbnailAppearance10.BorderColor = System.Drawing.Color.Transparent;
            thumbnailAppearance10.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            thumbnailAppearance10.BorderWidth = 1;
            this.ThumbnailViewer.ThumbnailAppearance = thumbnailAppearance10;
            this.ThumbnailViewer.ThumbnailContextMenu = null;
            this.ThumbnailViewer.ThumbnailMargin = new System.Windows.Forms.Padding(3);
            this.ThumbnailViewer.ThumbnailSize = new System.Drawing.Size(70, 70);
            this.ThumbnailViewer.Visible = false;
            this.ThumbnailViewer.DragDrop += new System.Windows.Forms.DragEventHandler(this.Generic_DragDrop);
            this.ThumbnailViewer.DragEnter += new System.Windows.Forms.DragEventHandler(this.Generic_DragEnter);
            this.ThumbnailViewer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Generic_KeyDown);
            this.ThumbnailViewer.MouseEnter += new System.EventHandler(this.Generic_MouseEnter);
            // 
            // AnnotationViewer
            // 
            this.AnnotationViewer.AllowDrop = true;
            this.AnnotationViewer.AnnotationBoundingRect = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.AnnotationViewer.AutoScroll = true;
            this.AnnotationViewer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.AnnotationViewer.Cursor = System.Windows.Forms.Cursors.Default;
            this.AnnotationViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AnnotationViewer.Location = new System.Drawing.Point(0, 0);
            this.AnnotationViewer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.AnnotationViewer.MasterViewer = this.AnnotatedThumbnailViewer;
            this.AnnotationViewer.MaxThreadsForRendering = 2;
            this.AnnotationViewer.Name = "AnnotationViewer";
            this.AnnotationViewer.Size = new System.Drawing.Size(399, 264);
            this.AnnotationViewer.SizeMode = Vintasoft.Imaging.UI.ImageSizeMode.Normal;
            this.AnnotationViewer.TabIndex = 9001;
            this.AnnotationViewer.Visible = false;
            this.AnnotationViewer.AnnotationBuildingStarted += new System.EventHandler<Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs>(this.AnnotationViewer_AnnotationBuildingStarted);
            this.AnnotationViewer.AnnotationBuildingCanceled += new System.EventHandler<Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs>(this.AnnotationViewer_AnnotationBuildingCanceled);
            this.AnnotationViewer.AnnotationBuildingFinished += new System.EventHandler<Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs>(this.AnnotationViewer_AnnotationBuildingFinished);
            this.AnnotationViewer.AnnotationTransformingStarted += new System.EventHandler<Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs>(this.AnnotationViewer_AnnotationTransformingStarted);
            this.AnnotationViewer.AnnotationTransformingFinished += new System.EventHandler<Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs>(this.AnnotationViewer_AnnotationTransformingFinished);
            this.AnnotationViewer.FocusedIndexChanged += new System.EventHandler<Vintasoft.Imaging.UI.FocusedIndexChangedEventArgs>(this.AnnotationViewer_FocusedIndexChanged);
            this.AnnotationViewer.DragDrop += new System.Windows.Forms.DragEventHandler(this.Generic_DragDrop);
            this.AnnotationViewer.DragEnter += new System.Windows.Forms.DragEventHandler(this.Generic_DragEnter);
            this.AnnotationViewer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Generic_KeyDown);
            this.AnnotationViewer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AnnotationViewer_MouseDown);
            this.AnnotationViewer.MouseEnter += new System.EventHandler(this.Generic_MouseEnter);
            this.AnnotationViewer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.AnnotationViewer_MouseUp);
            // 
            // ImageViewer
            // 
            this.ImageViewer.AllowDrop = true;
            this.ImageViewer.AutoScroll = true;
            this.ImageViewer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ImageViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ImageViewer.Location = new System.Drawing.Point(0, 0);
            this.ImageViewer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.ImageViewer.MasterViewer = this.ThumbnailViewer;
            this.ImageViewer.MaxThreadsForRendering = 2;
            this.ImageViewer.Name = "ImageViewer";
            this.ImageViewer.Size = new System.Drawing.Size(399, 264);
            this.ImageViewer.SizeMode = Vintasoft.Imaging.UI.ImageSizeMode.Normal;
            this.ImageViewer.TabIndex = 9003;
            this.ImageViewer.Visible = false;
            this.ImageViewer.FocusedIndexChanged += new System.EventHandler<Vintasoft.Imaging.UI.FocusedIndexChangedEventArgs>(this.ImageViewer_FocusedIndexChanged);
            this.ImageViewer.DragDrop += new System.Windows.Forms.DragEventHandler(this.Generic_DragDrop);
            this.ImageViewer.DragEnter += new System.Windows.Forms.DragEventHandler(this.Generic_DragEnter);
            this.ImageViewer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Generic_KeyDown);
            this.ImageViewer.MouseEnter += new System.EventHandler(this.Generic_MouseEnter);
            // 
            // LabelDrop
            // 
            this.LabelDrop.AllowDrop = true;
            this.LabelDrop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LabelDrop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelDrop.Location = new System.Drawing.Point(0, 0);
            this.LabelDrop.Name = "LabelDrop";
            this.LabelDrop.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.LabelDrop.Size = new System.Drawing.Size(494, 264);
            this.LabelDrop.TabIndex = 8004;
            this.LabelDrop.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LabelDrop.DragDrop += new System.Windows.Forms.DragEventHandler(this.Generic_DragDrop);
            this.LabelDrop.DragEnter += new System.Windows.Forms.DragEventHandler(this.Generic_DragEnter);
            // 
            // PanelToolStrips
            // 
            this.PanelToolStrips.AutoSize = true;
            this.PanelToolStrips.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.PanelToolStrips.Controls.Add(this.ToolStripProgress);
            this.PanelToolStrips.Controls.Add(this.ToolStrip);
            this.PanelToolStrips.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelToolStrips.Location = new System.Drawing.Point(3, 3);
            this.PanelToolStrips.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.PanelToolStrips.Name = "PanelToolStrips";
            this.PanelToolStrips.Size = new System.Drawing.Size(494, 32);
            this.PanelToolStrips.TabIndex = 2001;
            // 
            // ToolStripProgress
            // 
            this.ToolStripProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ToolStripProgress.AutoSize = false;
            this.ToolStripProgress.Dock = System.Windows.Forms.DockStyle.None;
            this.ToolStripProgress.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ToolStripProgress.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripLabel,
            this.ToolStripProgressBar,
            this.ToolStripButtonCancel});
            this.ToolStripProgress.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.ToolStripProgress.Location = new System.Drawing.Point(0, 0);
            this.ToolStripProgress.Name = "ToolStripProgress";
            this.ToolStripProgress.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.ToolStripProgress.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ToolStripProgress.Size = new System.Drawing.Size(494, 32);
            this.ToolStripProgress.TabIndex = 1002;
            this.ToolStripProgress.Visible = false;
            this.ToolStripProgress.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolStrip_ItemClicked);
            // 
            // ToolStripLabel
            // 
            this.ToolStripLabel.Name = "ToolStripLabel";
            this.ToolStripLabel.Size = new System.Drawing.Size(0, 29);
            this.ToolStripLabel.Tag = "Progress";
            // 
            // ToolStripProgressBar
            // 
            this.ToolStripProgressBar.AutoSize = false;
            this.ToolStripProgressBar.Name = "ToolStripProgressBar";
            this.ToolStripProgressBar.Size = new System.Drawing.Size(100, 22);
            this.ToolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.ToolStripProgressBar.Tag = "Progress";
            // 
            // ToolStripButtonCancel
            // 
            this.ToolStripButtonCancel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ToolStripButtonCancel.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripStop;
            this.ToolStripButtonCancel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonCancel.Name = "ToolStripButtonCancel";
            this.ToolStripButtonCancel.Size = new System.Drawing.Size(85, 29);
            this.ToolStripButtonCancel.Text = "Abbrechen";
            // 
            // ToolStrip
            // 
            this.ToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ToolStrip.AutoSize = false;
            this.ToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripDropDownButtonStampAnnotation,
            this.ToolStripButtonTextAnnotation,
            this.ToolStripButtonHighlightAnnotation,
            this.ToolStripSeparatorAnnotations,
            this.ToolStripButtonZoomBestFit,
            this.ToolStripButtonZoomFitToWidth,
            this.ToolStripButtonZoomFitToHeight,
            this.ToolStripComboBoxZoom,
            this.ToolStripButtonRotateLeft,
            this.ToolStripButtonRotateRight,
            this.ToolStripButtonDelete,
            this.ToolStripDropDownButtonDelete,
            this.ToolStripSeparatorView,
            this.ToolStripButtonLoad,
            this.ToolStripDropDownButtonLoad,
            this.ToolStripButtonSave,
            this.ToolStripButtonPrint,
            this.ToolStripSeparatorOptions,
            this.ToolStripButtonOptionCoverPage,
            this.ToolStripButtonOptionsFaxPrinter,
            this.ToolStripSeparatorForward,
            this.ToolStripDropDownButtonForward,
            this.ToolStripButtonOptionsFax});
            this.ToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.ToolStrip.Location = new System.Drawing.Point(0, 0);
            this.ToolStrip.Name = "ToolStrip";
            this.ToolStrip.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.ToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ToolStrip.Size = new System.Drawing.Size(494, 32);
            this.ToolStrip.TabIndex = 1001;
            this.ToolStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolStrip_ItemClicked);
            // 
            // ToolStripButtonTextAnnotation
            // 
            this.ToolStripButtonTextAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonTextAnnotation.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripAnnotationText;
            this.ToolStripButtonTextAnnotation.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonTextAnnotation.Name = "ToolStripButtonTextAnnotation";
            this.ToolStripButtonTextAnnotation.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonTextAnnotation.Visible = false;
            // 
            // ToolStripButtonHighlightAnnotation
            // 
            this.ToolStripButtonHighlightAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonHighlightAnnotation.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripAnnotationHighlight;
            this.ToolStripButtonHighlightAnnotation.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonHighlightAnnotation.Name = "ToolStripButtonHighlightAnnotation";
            this.ToolStripButtonHighlightAnnotation.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonHighlightAnnotation.Visible = false;
            // 
            // ToolStripSeparatorAnnotations
            // 
            this.ToolStripSeparatorAnnotations.Name = "ToolStripSeparatorAnnotations";
            this.ToolStripSeparatorAnnotations.Size = new System.Drawing.Size(6, 32);
            this.ToolStripSeparatorAnnotations.Tag = "Annotations";
            // 
            // ToolStripButtonZoomBestFit
            // 
            this.ToolStripButtonZoomBestFit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonZoomBestFit.Enabled = false;
            this.ToolStripButtonZoomBestFit.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripFitToSize;
            this.ToolStripButtonZoomBestFit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonZoomBestFit.Name = "ToolStripButtonZoomBestFit";
            this.ToolStripButtonZoomBestFit.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonZoomBestFit.Tag = "View";
            this.ToolStripButtonZoomBestFit.Visible = false;
            // 
            // ToolStripButtonZoomFitToWidth
            // 
            this.ToolStripButtonZoomFitToWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonZoomFitToWidth.Enabled = false;
            this.ToolStripButtonZoomFitToWidth.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripFitToWidth;
            this.ToolStripButtonZoomFitToWidth.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonZoomFitToWidth.Name = "ToolStripButtonZoomFitToWidth";
            this.ToolStripButtonZoomFitToWidth.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonZoomFitToWidth.Tag = "View";
            this.ToolStripButtonZoomFitToWidth.Visible = false;
            // 
            // ToolStripButtonZoomFitToHeight
            // 
            this.ToolStripButtonZoomFitToHeight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonZoomFitToHeight.Enabled = false;
            this.ToolStripButtonZoomFitToHeight.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripFitToHeight;
            this.ToolStripButtonZoomFitToHeight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonZoomFitToHeight.Name = "ToolStripButtonZoomFitToHeight";
            this.ToolStripButtonZoomFitToHeight.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonZoomFitToHeight.Tag = "View";
            this.ToolStripButtonZoomFitToHeight.Visible = false;
            // 
            // ToolStripComboBoxZoom
            // 
            this.ToolStripComboBoxZoom.AutoSize = false;
            this.ToolStripComboBoxZoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ToolStripComboBoxZoom.Enabled = false;
            this.ToolStripComboBoxZoom.Items.AddRange(new object[] {
            "BestFit",
            "FitToWidth",
            "FitToHeight",
            "25%",
            "50%",
            "100%",
            "150%",
            "200%"});
            this.ToolStripComboBoxZoom.Name = "ToolStripComboBoxZoom";
            this.ToolStripComboBoxZoom.Size = new System.Drawing.Size(75, 23);
            this.ToolStripComboBoxZoom.Tag = "View";
            this.ToolStripComboBoxZoom.SelectedIndexChanged += new System.EventHandler(this.ToolStripComboBoxZoom_SelectedIndexChanged);
            // 
            // ToolStripButtonRotateLeft
            // 
            this.ToolStripButtonRotateLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonRotateLeft.Enabled = false;
            this.ToolStripButtonRotateLeft.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripRotateLeft;
            this.ToolStripButtonRotateLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonRotateLeft.Name = "ToolStripButtonRotateLeft";
            this.ToolStripButtonRotateLeft.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonRotateLeft.Tag = "View";
            this.ToolStripButtonRotateLeft.Visible = false;
            // 
            // ToolStripButtonRotateRight
            // 
            this.ToolStripButtonRotateRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonRotateRight.Enabled = false;
            this.ToolStripButtonRotateRight.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripRotateRight;
            this.ToolStripButtonRotateRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonRotateRight.Name = "ToolStripButtonRotateRight";
            this.ToolStripButtonRotateRight.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonRotateRight.Tag = "View";
            // 
            // ToolStripButtonDelete
            // 
            this.ToolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonDelete.Enabled = false;
            this.ToolStripButtonDelete.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripDelete;
            this.ToolStripButtonDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonDelete.Name = "ToolStripButtonDelete";
            this.ToolStripButtonDelete.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonDelete.Tag = "View";
            // 
            // ToolStripSeparatorView
            // 
            this.ToolStripSeparatorView.Name = "ToolStripSeparatorView";
            this.ToolStripSeparatorView.Size = new System.Drawing.Size(6, 32);
            this.ToolStripSeparatorView.Tag = "View";
            // 
            // ToolStripButtonLoad
            // 
            this.ToolStripButtonLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonLoad.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripFolder;
            this.ToolStripButtonLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonLoad.Name = "ToolStripButtonLoad";
            this.ToolStripButtonLoad.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonLoad.Tag = "File";
            // 
            // ToolStripButtonPrint
            // 
            this.ToolStripButtonPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonPrint.Enabled = false;
            this.ToolStripButtonPrint.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripPrinter;
            this.ToolStripButtonPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonPrint.Name = "ToolStripButtonPrint";
            this.ToolStripButtonPrint.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonPrint.Tag = "File";
            // 
            // ToolStripSeparatorOptions
            // 
            this.ToolStripSeparatorOptions.Name = "ToolStripSeparatorOptions";
            this.ToolStripSeparatorOptions.Size = new System.Drawing.Size(6, 32);
            this.ToolStripSeparatorOptions.Tag = "Options";
            this.ToolStripSeparatorOptions.Visible = false;
            // 
            // ToolStripButtonOptionCoverPage
            // 
            this.ToolStripButtonOptionCoverPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonOptionCoverPage.Enabled = false;
            this.ToolStripButtonOptionCoverPage.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripCoverPage;
            this.ToolStripButtonOptionCoverPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonOptionCoverPage.Name = "ToolStripButtonOptionCoverPage";
            this.ToolStripButtonOptionCoverPage.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonOptionCoverPage.Tag = "Options";
            this.ToolStripButtonOptionCoverPage.Visible = false;
            // 
            // ToolStripButtonOptionsFaxPrinter
            // 
            this.ToolStripButtonOptionsFaxPrinter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButtonOptionsFaxPrinter.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripPrinterPreferences;
            this.ToolStripButtonOptionsFaxPrinter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonOptionsFaxPrinter.Name = "ToolStripButtonOptionsFaxPrinter";
            this.ToolStripButtonOptionsFaxPrinter.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonOptionsFaxPrinter.Tag = "Options";
            this.ToolStripButtonOptionsFaxPrinter.Visible = false;
            // 
            // ToolStripSeparatorForward
            // 
            this.ToolStripSeparatorForward.Name = "ToolStripSeparatorForward";
            this.ToolStripSeparatorForward.Size = new System.Drawing.Size(6, 32);
            this.ToolStripSeparatorForward.Tag = "Forward";
            this.ToolStripSeparatorForward.Visible = false;
            // 
            // ToolStripDropDownButtonForward
            // 
            this.ToolStripDropDownButtonForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripDropDownButtonForward.DropDown = this.ContextMenuStripForward;
            this.ToolStripDropDownButtonForward.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.ToolStripArrowRight;
            this.ToolStripDropDownButtonForward.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripDropDownButtonForward.Name = "ToolStripDropDownButtonForward";
            this.ToolStripDropDownButtonForward.Size = new System.Drawing.Size(29, 29);
            this.ToolStripDropDownButtonForward.Tag = "Forward";
            this.ToolStripDropDownButtonForward.Visible = false;
            // 
            // ContextMenuStripForward
            // 
            this.ContextMenuStripForward.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextMenuStripMenuItemForwardEMail,
            this.ContextMenuStripMenuItemForwardFax,
            this.ContextMenuStripMenuItemForwardFaxAnswer});
            this.ContextMenuStripForward.Name = "ContextMenuStripForward";
            this.ContextMenuStripForward.OwnerItem = this.ToolStripDropDownButtonForward;
            this.ContextMenuStripForward.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ContextMenuStripForward.Size = new System.Drawing.Size(68, 70);
            // 
            // ContextMenuStripMenuItemForwardEMail
            // 
            this.ContextMenuStripMenuItemForwardEMail.Name = "ContextMenuStripMenuItemForwardEMail";
            this.ContextMenuStripMenuItemForwardEMail.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemForwardEMail.Click += new System.EventHandler(this.ContextMenuStripMenuItemForwardEMail_Click);
            // 
            // ContextMenuStripMenuItemForwardFax
            // 
            this.ContextMenuStripMenuItemForwardFax.Name = "ContextMenuStripMenuItemForwardFax";
            this.ContextMenuStripMenuItemForwardFax.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemForwardFax.Click += new System.EventHandler(this.ContextMenuStripMenuItemForwardFax_Click);
            // 
            // ContextMenuStripMenuItemForwardFaxAnswer
            // 
            this.ContextMenuStripMenuItemForwardFaxAnswer.Name = "ContextMenuStripMenuItemForwardFaxAnswer";
            this.ContextMenuStripMenuItemForwardFaxAnswer.Size = new System.Drawing.Size(67, 22);
            this.ContextMenuStripMenuItemForwardFaxAnswer.Visible = false;
            this.ContextMenuStripMenuItemForwardFaxAnswer.Click += new System.EventHandler(this.ContextMenuStripMenuItemForwardFaxAnswer_Click);
            // 
            // ToolStripButtonOptionsFax
            // 
            this.ToolStripButtonOptionsFax.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ToolStripButtonOptionsFax.Image = global::CALBEREL.XpFaxViewDotNet.Properties.Resources.NavigateClose;
            this.ToolStripButtonOptionsFax.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButtonOptionsFax.Name = "ToolStripButtonOptionsFax";
            this.ToolStripButtonOptionsFax.Size = new System.Drawing.Size(23, 29);
            this.ToolStripButtonOptionsFax.Tag = "Options";
            this.ToolStripButtonOptionsFax.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // Timer
            // 
            this.Timer.Interval = 2500;
            this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // XpFaxView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.TableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "XpFaxView";
            this.Size = new System.Drawing.Size(500, 500);
            this.Load += new System.EventHandler(this.XpFaxView_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Generic_KeyDown);
            this.ContextMenuStripStampAnnotation.ResumeLayout(false);
            this.ContextMenuStripRemove.ResumeLayout(false);
            this.ContextMenuStripLoad.ResumeLayout(false);
            this.ContextMenuStripSave.ResumeLayout(false);
            this.TableLayoutPanel.ResumeLayout(false);
            this.TableLayoutPanel.PerformLayout();
            this.TabControl.ResumeLayout(false);
            this.TabPageCoverPage.ResumeLayout(false);
            this.TabPageCoverPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxCoverPage)).EndInit();
            this.TableLayoutPanelCoverPage.ResumeLayout(false);
            this.TabPageBody.ResumeLayout(false);
            this.TabPageBody.PerformLayout();
            this.TabPageTransPrio.ResumeLayout(false);
            this.TableLayoutPanelTransPrio.ResumeLayout(false);
            this.TableLayoutPanelTransPrio.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxTransPrio)).EndInit();
            this.TabPageTransTime.ResumeLayout(false);
            this.TableLayoutPanelTransTime.ResumeLayout(false);
            this.TableLayoutPanelTransTime.PerformLayout();
            this.PanelTransTime.ResumeLayout(false);
            this.PanelTransTime.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxTransTime)).EndInit();
            this.TabPageSender.ResumeLayout(false);
            this.TableLayoutPanelSender.ResumeLayout(false);
            this.TableLayoutPanelSender.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxSender)).EndInit();
            this.TabPageNote.ResumeLayout(false);
            this.TableLayoutPanelNote.ResumeLayout(false);
            this.TableLayoutPanelNote.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxNote)).EndInit();
            this.TabPageAdvanced.ResumeLayout(false);
            this.TableLayoutPanelExtended.ResumeLayout(false);
            this.TableLayoutPanelExtended.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxExtended)).EndInit();
            this.PanelFax.ResumeLayout(false);
            this.SplitContainer.Panel1.ResumeLayout(false);
            this.SplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainer)).EndInit();
            this.SplitContainer.ResumeLayout(false);
            this.PanelToolStrips.ResumeLayout(false);
            this.ToolStripProgress.ResumeLayout(false);
            this.ToolStripProgress.PerformLayout();
            this.ToolStrip.ResumeLayout(false);
            this.ToolStrip.PerformLayout();
            this.ContextMenuStripForward.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
