using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.EBCPatterns;
using CALBEREL.XpFaxShared.Pdf;
using CALBEREL.XpFaxShared.Print;
using CALBEREL.XpFaxViewDotNet.CoverPage;
using CALBEREL.XpFaxViewDotNet.Files;
using CALBEREL.XpFaxViewDotNet.Print;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using TXTextControl;

using Vintasoft.Imaging;
using Vintasoft.Imaging.Pdf;
using Vintasoft.Imaging.UI;

namespace CALBEREL.XpFaxViewDotNet
{
	#region XpFaxView

	/// <summary>
	/// Component to use as user control to get a graphical user interface (GUI) to view, fill or switch the fax sheets containing the fax contents when sending a fax or view a received one.
	/// </summary>
	[Designer(typeof(XpFaxViewDesigner))]
    [ToolboxBitmap(typeof(XpFaxView), "Gfx.ToolboxBitmap.bmp")]
    [ToolboxItem(true)]
    public partial class XpFaxView : UserControl, CALBEREL.XpFaxShared.Print.IBiPrnDrvEventsCallback
    {
        #region Constants

        /// <summary>
        ///  Fine fax resolution in horizontal direction (204 dpi).
        /// </summary>
        private const float FAXRES_FINE_H = 204F;
        /// <summary>
        ///  Fine fax resolution in vertical direction (196 dpi).
        /// </summary>
        private const float FAXRES_FINE_V = 196F;
        /// <summary>
        ///  Standard fax resolution in horizontal direction (204 dpi).
        /// </summary>
        private const float FAXRES_STANDARD_H = 204F;
        /// <summary>
        ///  Standard fax resolution in vertical direction (98 dpi).
        /// </summary>
        private const float FAXRES_STANDARD_V = 98F;
        /// <summary>
        /// Threshold for A4 page using Floyd and Steinberg method.
        /// </summary>
        private const byte FLOYDSTEINBERG_THRESHOLD = 191;
        /// <summary>
        /// Key for the registry.
        /// </summary>
        private const string REGKEY = @"SOFTWARE\CALBEREL\XPhone50\XpFaxView";
        /// <summary>
        /// Max width of a A4 portrait fax image page in pixel.
        /// </summary>
        private const float SV_LINEWIDTH_A4 = 1728f;
        /// <summary>
        /// Radius of a rounded stamp annotation in pixel.
        /// </summary>
        internal const float STAMPANNOTATION_CORNERRADIUS = 5F;
        /// <summary>
        /// Rotation of text in a stamp annotation in degrees.
        /// </summary>
        internal const float STAMPANNOTATION_ROTATION = 15F;
        /// <summary>
        /// Padding of text in a stamp annotation in pixel.
        /// </summary>
        internal const float STAMPANNOTATION_TEXTPADDING = 10F;
        /// <summary>
        /// Size of text in a stamp annotation in pixel.
        /// </summary>
        internal const float STAMPANNOTATION_TEXTSIZE = 12F;
        /// <summary>
        /// Padding of text in a text annotation in pixel.
        /// </summary>
        internal const float TEXTANNOTATION_TEXTPADDING = 5F;
        /// <summary>
        /// Size of text in a text annotation in pixel.
        /// </summary>
        internal const float TEXTANNOTATION_TEXTSIZE = 5F;
        #endregion

        #region Fields
        /// <summary>
        /// Indicates wheter the annotation building is started.
        /// </summary>
        private bool _annotationBuildingStarted;

        /// <summary>
        /// Indicates whether the annotation formatting is running.
        /// </summary>
        private bool _annotationTransfomationRunning;

        /// <summary>
        /// Annotation when the left mouse button was pressed.
        /// </summary>
        private DateTime annotationMouseDown;

        /// <summary>
        /// Annotation when the left mouse button was released.
        /// </summary>
        private DateTime annotationMouseUp;

        /// <summary>
        /// Indicates whether the cover page info of the added pages (via function AddFaxPages) still exists.
        /// An exisiting cover page info overrules the setting of the property <see cref="DefaultCoverpage"/> and prevents to display the cover page dialog automatically.
        /// </summary>
        private XpFaxShared.CoverPage.CoverPageInfo addedCoverPageInfo;

        /// <summary>
        /// Indicates whether the cover page is allowed to change.
        /// </summary>
        private bool allowChangeCoverpage;

        /// <summary>
        /// Indicates whether the control always uses the installed Black Ice printer driver to append files.
        /// </summary>
        private bool alwaysUseBiPrnDrvToAppendFiles;

        /// <summary>
        /// Defaults to true in the constructor.
        /// </summary>
        private bool autoDisplayOptionsFaxWhenUserSelectsCoverPage;

        /// <summary>
        /// Indicates whether the document viewer and document thumbnail viewer are focused automatically.
        /// </summary>
        private bool autoFocus;

        /// <summary>
        /// Available file types to save the fax.
        /// </summary>
        private SaveFileTypes availableSaveFileTypes;

        /// <summary>
        /// Created once in the constructor with this control as its events callback.
        /// </summary>
        private BiPrnDrv biPrnDrv;
        /// <summary>
        /// False by default, so the driver is used non-interactively unless a host changes it.
        /// </summary>
        private bool biPrnDrvInteractive;

        private bool cancelPrinting;
        private bool cancelSaving;
        /// <summary>
        /// Lock object only. It is created once in the constructor and serialises progress bar
        /// updates.
        /// </summary>
        private object changeProgressBarSyncRoot;
        private IControlCTI controlCTI;
        private List<CoverPageMemoryStream> coverPageMemoryStreams;
        /// <summary>
        /// Guards coverPageMemoryStreams. Take this lock whenever that list is read or changed.
        /// </summary>
        private object coverPageMemoryStreamsSyncRoot;
        private bool coverPagesRemoved;
        /// <summary>
        /// Open destination streams, keyed by a string, one stream per key. Dictionary keys cannot
        /// repeat, so adding an existing key throws.
        /// </summary>
        private Dictionary<string, FileStream> destFiles;
        /// <summary>
        /// Guards destFiles.
        /// </summary>
        private object destFilesSyncRoot;
        private string defaultCoverpage;
        private string defaultPrinterName;
        private bool disableControlDuringAppendingFilesUsingBiPrnDrv;
        private bool displayButtonForward;
        private bool displayButtonForwardFaxAnswer;
        private bool displayButtonRotateLeft;
        private bool displayButtonRotateRight;
        private bool displayButtonZoomBestFit;
        private bool displayButtonZoomFitToHeight;
        private bool displayButtonZoomFitToWidth;
        private bool displayDefaultCoverPageOnStartup;
        private bool displayRadioButtonTransTimeManual;
        private bool enableAnnotations;
        private bool enableBiPrnDrvMonitoring;
        private bool enableEdit;
        private bool enableEditCoverPages;
        private bool enableOpenFiles;
        private bool enableOptionCoverPage;
        private bool enableOptionFaxBody;
        private bool enableOptionFaxNote;
        private bool enableOptionFaxTransmissionPriority;
        private bool enableOptionsFax;
        private bool enableOptionsFaxPrinter;
        private bool enablePrint;
        private bool enableRemove;
        private bool enableSave;
        private string faxPrinterName;
        private List<FaxPrinterFile> faxPrinterFiles;
        /// <summary>
        /// Guards faxPrinterFiles.
        /// </summary>
        private object faxPrinterFilesSyncRoot;
        private Font font;
        private FontProgramsController fontProgramsController;
        private string forwardBody;
        private string forwardSubject;
        private string forwardReceivedDateTime;
        private string forwardNumberOfPages;
        private string forwardSenderId;
        private string forwardNumber;
        private IGetClientSettings getClientSettings;
        private IGetUMSettings getUMSettings;
        /// <summary>
        /// Lock object for access to the viewers' image collections.
        /// </summary>
        private object imageCollectionSyncRoot;
        /// <summary>
        /// Position within imagesToPrint. It starts at 0, while imagesToPrint itself is still null.
        /// </summary>
        private int imageToPrint;
        private ImageCollection imagesToPrint;
        private bool initUcSingleSignOnService;
        private CALBEREL.XpUmsShared.Log.Logging logging;
        private bool onHandleCreated;
        private OpenFileModes openFileMode;
        private List<OpenFile> openFiles;
        /// <summary>
        /// Guards openFiles.
        /// </summary>
        private object openFilesSyncRoot;

        /// <summary>
        /// Option mode of cover page.
        /// </summary>
        private OptionModes optionModeCoverPage;
        /// <summary>
        /// Option mode of fax printer.
        /// </summary>
        private OptionModes optionModeFaxPrinter;
        /// <summary>
        /// False until the parent form reports it is active. Automatic focus depends on this.
        /// </summary>
        private bool parentFormActive;
        private List<Printing> printings;
        /// <summary>
        /// Guards printings.
        /// </summary>
        private object printingsSyncRoot;
        private ResolutionTypes resolutionType;
        private SaveFileModes saveFileModeInteractive;
        private SaveFileModes saveFileModeNonInteractive;
        /// <summary>
        /// First sender custom text field value.
        /// </summary>
        private string senderCustom1;
        /// <summary>
        /// Second sender custom text field value.
        /// </summary>
        private string senderCustom2;
        /// <summary>
        /// Third sender custom text field value.
        /// </summary>
        private string senderCustom3;
        /// <summary>
        /// Forth sender custom text field value.
        /// </summary>
        private string senderCustom4;
        /// <summary>
        /// Department of the sender.
        /// </summary>
        private string senderDepartment;
        /// <summary>
        /// False by default.
        /// </summary>
        private bool serverSupported;
        private ServerTextControl serverTextControl;
        /// <summary>
        /// Starts at 0. A stored splitter distance of zero is the initial value.
        /// </summary>
        private int splitContainer_SplitterDistance;
        /// <summary>
        /// Synchronisation context carrying a culture.
        /// </summary>
        private SyncContext<System.Globalization.CultureInfo> syncContext;
        /// <summary>
        /// Synchronisation context carrying a UMSettings value paired with a flag.
        /// </summary>
        private SyncContext<CALBERELTuple<UMSettings, bool>> syncContextUMSettings;
        private bool toolStripProgressVisible;
        private bool updateCoverPagesAsynchronously;
        private bool updatedCoverPages;
        /// <summary>
        /// Stays false until the load handling has run. The constructor never sets it to true.
        /// </summary>
        private bool xpFaxViewLoadHandled;
        #endregion

        #region Controls
        private IContainer components;
        private SaveFileDialog SaveFileDialog;
        private ContextMenuStrip ContextMenuStripSave;
        private ToolStripMenuItem ContextMenuStripMenuItemSaveAsPDF;
        private ToolStripMenuItem ContextMenuStripMenuItemSaveAsPDFA;
        private ContextMenuStrip ContextMenuStripStampAnnotation;
        private ToolStripSeparator ContextMenuStripMenuItemStampAnnotationsSeparator;
        private ToolStripMenuItem ContextMenuStripMenuItemStampAnnotationsEdit;
        private ToolStripMenuItem ContextMenuStripMenuItemSaveAsTIFF;
        private ContextMenuStrip ContextMenuStripLoad;
        private ToolStripMenuItem ContextMenuStripMenuItemLoadReplace;
        private ToolStripMenuItem ContextMenuStripMenuItemLoadAppend;
        private OpenFileDialog OpenFileDialog;
        private ContextMenuStrip ContextMenuStripRemove;
        private ToolStripMenuItem ContextMenuStripMenuItemRemove;
        private ToolStripMenuItem ContextMenuStripMenuItemRemoveAll;
        private ToolStripMenuItem ContextMenuStripMenuItemSaveAsTIFFForFax;
        private PrintDialog PrintDialog;
        private TableLayoutPanel TableLayoutPanel;
        private Panel PanelFax;
        private SplitContainer SplitContainer;
        private Vintasoft.Imaging.Annotation.UI.AnnotatedThumbnailViewer AnnotatedThumbnailViewer;
        private Vintasoft.Imaging.UI.ThumbnailViewer ThumbnailViewer;
        private Vintasoft.Imaging.Annotation.UI.AnnotationViewer AnnotationViewer;
        private Vintasoft.Imaging.UI.ImageViewer ImageViewer;
        private Label LabelDrop;
        private TabControl TabControl;
        private TabPage TabPageSender;
        private TableLayoutPanel TableLayoutPanelSender;
        private PictureBox PictureBoxSender;
        private TabPage TabPageBody;
        private TabPage TabPageNote;
        private PictureBox PictureBoxNote;
        private TabPage TabPageTransTime;
        private TableLayoutPanel TableLayoutPanelTransTime;
        private PictureBox PictureBoxTransTime;
        private TabPage TabPageTransPrio;
        private TableLayoutPanel TableLayoutPanelTransPrio;
        private PictureBox PictureBoxTransPrio;
        private TabPage TabPageCoverPage;
        private PictureBox PictureBoxCoverPage;
        private TableLayoutPanel TableLayoutPanelCoverPage;
        private Button ButtonCoverPageRemoveFromFax;
        private Button ButtonCoverPageAddToFax;
        private Button ButtonCoverPagesDelete;
        private Button ButtonCoverPageEdit;
        private Button ButtonCoverPageNew;
        private PictureBox PictureBox;
        private XpGUI.TextBoxEx TextBoxExSenderBody;
        private System.Windows.Forms.Timer Timer;
        private Label LabelSenderFirstname;
        private Label LabelSenderSurname;
        private Label LabelSenderCompany;
        private Label LabelSenderFax;
        private Label LabelSenderPhone;
        private Label LabelSenderEMail;
        private Label LabelSenderFirstnameValue;
        private Label LabelSenderSurnameValue;
        private Label LabelSenderCompanyValue;
        private Label LabelSenderFaxValue;
        private Label LabelSenderPhoneValue;
        private Label LabelSenderEMailValue;
        private ToolStripDropDownButton ToolStripDropDownButtonStampAnnotation;
        private ToolStripDropDownButton ToolStripDropDownButtonDelete;
        private ToolStripDropDownButton ToolStripDropDownButtonLoad;
        private ToolStripDropDownButton ToolStripButtonSave;
        private Panel PanelToolStrips;
        private ToolStrip ToolStripProgress;
        private ToolStripLabel ToolStripLabel;
        private ToolStripProgressBar ToolStripProgressBar;
        private ToolStrip ToolStrip;
        private ToolStripSeparator ToolStripSeparatorAnnotations;
        private ToolStripButton ToolStripButtonZoomBestFit;
        private ToolStripComboBox ToolStripComboBoxZoom;
        private ToolStripButton ToolStripButtonRotateLeft;
        private ToolStripButton ToolStripButtonRotateRight;
        private ToolStripButton ToolStripButtonDelete;
        private ToolStripSeparator ToolStripSeparatorView;
        private ToolStripButton ToolStripButtonLoad;
        private ToolStripButton ToolStripButtonPrint;
        private ToolStripSeparator ToolStripSeparatorOptions;
        private ToolStripButton ToolStripButtonOptionCoverPage;
        private ToolStripButton ToolStripButtonOptionsFax;
        private ToolStripButton ToolStripButtonOptionsFaxPrinter;
        private ToolStripButton ToolStripButtonZoomFitToWidth;
        private ToolStripButton ToolStripButtonZoomFitToHeight;
        private ListBox ListBoxCoverPages;
        private ToolStripButton ToolStripButtonTextAnnotation;
        private ToolStripButton ToolStripButtonHighlightAnnotation;
        private ToolStripButton ToolStripButtonCancel;
        private TabPage TabPageAdvanced;
        private PictureBox PictureBoxExtended;
        private TableLayoutPanel TableLayoutPanelExtended;
        private Button ButtonOptionsFaxPrinter;
        private TableLayoutPanel TableLayoutPanelNote;
        private Label LabelExtended;
        private XpGUI.TextBoxEx TextBoxExSenderNote;
        private Label LabelSenderNote;
        private ToolStripSeparator ToolStripSeparatorForward;
        private ToolStripDropDownButton ToolStripDropDownButtonForward;
        private ContextMenuStrip ContextMenuStripForward;
        private ToolStripMenuItem ContextMenuStripMenuItemForwardEMail;
        private ToolStripMenuItem ContextMenuStripMenuItemForwardFax;
        private ToolStripMenuItem ContextMenuStripMenuItemForwardFaxAnswer;
        private ToolStripMenuItem ContextMenuStripMenuItemStampAnnotation;
        private RadioButton RadioButtonTransTimeAsSoonAsPossible;
        private RadioButton RadioButtonTransTimeCheapTariff;
        private RadioButton RadioButtonTransTimeManual;
        private RadioButton RadioButtonTransTime;
        private Panel PanelTransTime;
        private MaskedTextBox MaskedTextBoxTransTime;
        private DateTimePicker DateTimePickerTransTime;
        private RadioButton RadioButtonTransPrioLow;
        private RadioButton RadioButtonTransPrioNormal;
        private RadioButton RadioButtonTransPrioHigh;
        #endregion

        #region Native methods

        /// <summary>
        /// Returns the number of characters copied into retVal. The size argument must not exceed
        /// the capacity of retVal, or the value is truncated.
        /// </summary>
        [DllImport("KERNEL32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// An entry is written to the INI file given by filePath, creating the section if needed.
        /// </summary>
        [DllImport("KERNEL32.dll", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the XpFaxView class.
        /// </summary>
        public XpFaxView()
        {
            // Registration with the imaging library comes first, ahead of InitializeComponent,
            // which creates the thumbnail, image and annotation viewers. When neither ServerName
            // nor Url is set, the desktop registration set is used; otherwise the server
            // registration set is used. Both branches register the same five modules: imaging,
            // annotation, JBIG2, PDF reader and PDF writer.
            if (string.IsNullOrEmpty(Vintasoft.Imaging.ImagingGlobalSettings.ServerName) && string.IsNullOrEmpty(Vintasoft.Imaging.ImagingGlobalSettings.Url))
            {
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterImaging("Example Licensee", "licensing@licensee.example", "<VINTASOFT_IMAGING_LICENSE_KEY>");
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterAnnotation("<VINTASOFT_ANNOTATION_LICENSE_KEY>");
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterJbig2("<VINTASOFT_JBIG2_LICENSE_KEY>");
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterPdfReader("<VINTASOFT_PDF_READER_LICENSE_KEY>");
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterPdfWriter("<VINTASOFT_PDF_WRITER_LICENSE_KEY>");
            }
            else
            {
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterImaging("Example Licensee", "licensee.example", "<VINTASOFT_IMAGING_SERVER_LICENSE_KEY>");
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterAnnotation("<VINTASOFT_ANNOTATION_SERVER_LICENSE_KEY>");
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterJbig2("<VINTASOFT_JBIG2_SERVER_LICENSE_KEY>");
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterPdfReader("<VINTASOFT_PDF_READER_SERVER_LICENSE_KEY>");
                Vintasoft.Imaging.ImagingGlobalSettings.RegisterPdfWriter("<VINTASOFT_PDF_WRITER_SERVER_LICENSE_KEY>");
            }
            // InitializeComponent must run before the code below, because later steps touch
            // designer-created controls such as ToolStripDropDownButtonForward,
            // DateTimePickerTransTime and both viewers.
            InitializeComponent();

            // Every field is assigned explicitly here, even where the value equals the CLR
            // default. The constructor therefore doubles as the list of defaults.
            addedCoverPageInfo = null;
            allowChangeCoverpage = false;
            alwaysUseBiPrnDrvToAppendFiles = false;
            annotationMouseDown = DateTime.MinValue;
            annotationMouseUp = DateTime.MinValue;
            // On by default, so selecting a cover page opens the fax options with the body tab
            // unless a host turns it off.
            autoDisplayOptionsFaxWhenUserSelectsCoverPage = true;
            autoFocus = false;
            // Flags combination. Both PDF and TIFF are offered until a host narrows the set.
            availableSaveFileTypes = SaveFileTypes.Pdf | SaveFileTypes.Tiff;
            // The driver wrapper receives this control as its callback, since the class implements
            // IBiPrnDrvEventsCallback.
            biPrnDrv = new BiPrnDrv(this);
            biPrnDrvInteractive = false;
            cancelPrinting = false;
            cancelSaving = false;
            changeProgressBarSyncRoot = new object();
            controlCTI = new CALBEREL.ControlCTI.XPhone.ControlCTIXPhone();
            coverPageMemoryStreams = new List<CoverPageMemoryStream>();
            coverPageMemoryStreamsSyncRoot = new object();
            coverPagesRemoved = false;
            defaultCoverpage = null;
            defaultPrinterName = null;
            destFiles = new Dictionary<string, FileStream>();
            destFilesSyncRoot = new object();
            disableControlDuringAppendingFilesUsingBiPrnDrv = false;
            displayButtonForward = false;
            displayButtonForwardFaxAnswer = false;
            displayButtonRotateLeft = false;
            // Of the rotate and zoom buttons, only rotate right is shown by default.
            displayButtonRotateRight = true;
            displayButtonZoomBestFit = false;
            displayButtonZoomFitToHeight = false;
            displayButtonZoomFitToWidth = false;
            displayDefaultCoverPageOnStartup = true;
            displayRadioButtonTransTimeManual = true;
            enableAnnotations = false;
            enableBiPrnDrvMonitoring = false;
            enableEdit = true;
            enableEditCoverPages = false;
            enableOpenFiles = true;
            enableOptionCoverPage = true;
            enableOptionFaxBody = true;
            enableOptionFaxNote = false;
            enableOptionFaxTransmissionPriority = true;
            enableOptionsFax = true;
            enableOptionsFaxPrinter = true;
            enablePrint = true;
            enableRemove = true;
            enableSave = true;
            // Starts from the static printer name of BiPrnDrv and can diverge from it afterwards.
            faxPrinterName = BiPrnDrv.FaxPrinterName;
            faxPrinterFiles = new List<FaxPrinterFile>();
            faxPrinterFilesSyncRoot = new object();
            // Takes the family of the control's inherited Font at a fixed 8 points, so the size
            // does not follow later Font changes.
            font = new Font(Font.FontFamily, 8F);
            fontProgramsController = new FontProgramsController();
            getClientSettings = new CALBEREL.GetClientSettings.Atlas.GetClientSettings();
            getUMSettings = new CALBEREL.GetUMSettings.Atlas.UMSettingsAtlas();
            imageCollectionSyncRoot = new object();
            imageToPrint = 0;
            imagesToPrint = null;
            initUcSingleSignOnService = true;
            logging = new CALBEREL.XpUmsShared.Log.Logging();
            onHandleCreated = false;
            // New documents only append files by default instead of replacing the current pages.
            openFileMode = OpenFileModes.AppendOnly;
            openFiles = new List<OpenFile>();
            openFilesSyncRoot = new object();
            optionModeCoverPage = OptionModes.ToolStrip;
            optionModeFaxPrinter = OptionModes.TabPage;
            parentFormActive = false;
            printings = new List<Printing>();
            printingsSyncRoot = new object();
            // Unknown until a resolution is actually determined. Code reading this field must
            // handle that state.
            resolutionType = ResolutionTypes.Unknown;
            // Interactive saves include everything, while non-interactive saves leave the cover
            // page out by default. The two modes are kept separately for that reason.
            saveFileModeInteractive = SaveFileModes.Complete;
            saveFileModeNonInteractive = SaveFileModes.WithoutCoverPage;
            senderCustom1 = string.Empty;
            senderCustom2 = string.Empty;
            senderCustom3 = string.Empty;
            senderCustom4 = string.Empty;
            senderDepartment = string.Empty;
            serverSupported = false;
            serverTextControl = new ServerTextControl();
            splitContainer_SplitterDistance = 0;
            syncContext = new SyncContext<System.Globalization.CultureInfo>();
            syncContextUMSettings = new SyncContext<CALBERELTuple<UMSettings, bool>>();
            toolStripProgressVisible = false;
            updateCoverPagesAsynchronously = true;
            updatedCoverPages = false;
            xpFaxViewLoadHandled = false;

            // These are assigned through the properties rather than the fields, so any logic in
            // their setters runs here. It runs after all fields above are initialised.
            Changed = false;
            ForwardBody = null;
            ForwardSubject = null;
            ForwardNumberOfPages = null;
            ForwardReceivedDateTime = null;
            ForwardSenderId = null;
            ForwardNumber = null;

            // The tooltip is set outside the DesignMode check and so is applied in the designer as
            // well.
            ToolStripDropDownButtonForward.ToolTipText = Resource.ToolStripDropDownButtonForward_ToolTipText;
            // In a constructor, DesignMode is always false because the Site has not been assigned
            // yet. In practice this block therefore also runs when the control is hosted by a
            // designer.
            if (!DesignMode)
            {
                // The server text control is created before InitTexts and the other setup calls
                // that follow.
                serverTextControl.Create();

                InitTexts();
                EnableOptions();
                EnableToolsCoverPages();
                InitSenderDetails();
                InitStandardStampAnnotations();
                // TransDateTime is read once so that MinDate, Value and the time text all agree.
                // Setting MinDate to now keeps the picker from offering a past transmission date.
                DateTime now = TransDateTime;
                DateTimePickerTransTime.MinDate = now;
                DateTimePickerTransTime.Value = now;
                // A 24-hour pattern, so a quarter past two in the afternoon shows as 14:15.
                MaskedTextBoxTransTime.Text = now.ToString("HH:mm");

                // Standardmäßigen Zoomwert setzen
                ToolStripComboBoxZoom.SelectedIndex = 1;

                // Anwendungsereignisse
                Disposed += new EventHandler(XpFaxView_Disposed);
                // Bildereignisse
                AnnotatedThumbnailViewer.Images.ImageCollectionChanged += new EventHandler<ImageCollectionChangeEventArgs>(ViewerThumbnail_Images_ImageCollectionChanged);
                // The same handlers are wired to both the annotated and the plain thumbnail
                // viewer. The handlers therefore receive events from either collection and have to
                // cope with both senders.
                AnnotatedThumbnailViewer.Images.ImageCollectionChanging += new EventHandler<ImageCollectionChangeEventArgs>(ViewerThumbnail_Images_ImageCollectionChanging);

                // Ereignisse der Miniaturansichten
                AnnotatedThumbnailViewer.SelectedIndices.Changed += new EventHandler(ViewerThumbnail_SelectedIndices_Changed);
                // Shared with ThumbnailViewer below, so a change to one painting handler affects
                // both viewers.
                AnnotatedThumbnailViewer.ThumbnailPainted += new EventHandler<ThumbnailPaintEventArgs>(ViewerThumbnail_ThumbnailPainted);

                // Debug and error output from the CTI component is routed into this control's own
                // handlers.
                controlCTI.Out_Log_Debug += new Action<string>(controlCTI_Out_Log_Debug);
                controlCTI.Out_Log_Error += new Action<string>(controlCTI_Out_Log_Error);

                // FontProgramsController
                fontProgramsController.LogDebug += new FontProgramsController.LogDebugHandler(fontProgramsController_LogDebug);

                // Bildereignisse
                ThumbnailViewer.Images.ImageCollectionChanged += new EventHandler<ImageCollectionChangeEventArgs>(ViewerThumbnail_Images_ImageCollectionChanged);
                // Mirrors the wiring of AnnotatedThumbnailViewer above for the plain viewer.
                ThumbnailViewer.Images.ImageCollectionChanging += new EventHandler<ImageCollectionChangeEventArgs>(ViewerThumbnail_Images_ImageCollectionChanging);

                // Ereignisse der Miniaturansichten
                ThumbnailViewer.SelectedIndices.Changed += new EventHandler(ViewerThumbnail_SelectedIndices_Changed);
                // The same painting handler as the annotated viewer.
                ThumbnailViewer.ThumbnailPainted += new EventHandler<ThumbnailPaintEventArgs>(ViewerThumbnail_ThumbnailPainted);

                // Ereignisse des PDF-Dokumentencontrollers
                PdfDocumentController.DocumentOpened += new EventHandler<PdfDocumentOpenedEventArgs>(PdfDocumentController_DocumentOpened);
            }
        }

        #endregion


        #region Properties

        /// <summary>
        /// Indicates whether the control always uses the installed Black Ice printer driver to append files.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Always use an installed Black Ice printer driver to append files. If set to false, files ending with \".bmp\", \".emf\", \".gif\", \".ico\", \".jpg\", \".jpeg\", \".pdf\", \".png\", \".tif\", \".tiff\" or \".wmf\" will be appended dircetly.")]
        [DesignOnly(false)]
        public bool AlwaysUseBiPrnDrvToAppendFiles
        {
            // No validation. The value is read when files are appended, so a change affects later
            // appends only.
            get { return alwaysUseBiPrnDrvToAppendFiles; }
            set { alwaysUseBiPrnDrvToAppendFiles = value; }
        }

        /// <summary>
        /// Indicates whether the annoations exist in image.
        /// </summary>
        private bool AnnotationsExist
        {
            // Returns false whenever annotations are disabled, even if annotation data is present
            // on the images. Otherwise it stops at the first image that has at least one
            // annotation. An empty image collection yields false.
            get
            {
                if (EnableAnnotations)
                {
                    foreach (VintasoftImage image in AnnotationViewer.Images)
                    {
                        // GetAnnotations is called per image, so the cost grows with the page
                        // count until a match is found.
                        if (AnnotationViewer.AnnotationDataController.GetAnnotations(image).Count > 0)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Automatically display fax options with selected body tab when a user selects a cover page.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Automatically display fax options with selected body tab when a user selects a cover page.")]
        [DesignOnly(false)]
        public bool AutoDisplayOptionsFaxWhenUserSelectsCoverPage
        {
            // Plain pass-through with no side effects. The new value only affects later cover page
            // selections.
            get { return autoDisplayOptionsFaxWhenUserSelectsCoverPage; }
            set { autoDisplayOptionsFaxWhenUserSelectsCoverPage = value; }
        }
        /// <summary>
        /// Indicates whether the document viewer and document thumbnail viewer are focused automatically.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Enable automatic focus for fax and thumbnail preview controls when entering them and parent form is active. An enabled automatic focus guarantees that mouse wheel scrolling works.")]
        [DesignOnly(false)]
        public bool AutoFocus
        {
            // Plain pass-through. The description ties mouse wheel scrolling to this focus
            // behaviour, which applies only while the parent form is active.
            get { return autoFocus; }
            set { autoFocus = value; }
        }
        #endregion
        #region Events
        /// <summary>
        /// Occurs after a file was appended to the Fax document.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DesignOnly(false)]
        [Description("Occurs after a file was appended to the Fax document.")]
        public event AppendedFileHandler AppendedFile;

        /// <summary>
        /// Occurs after the files were added to the Fax document.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DesignOnly(false)]
        [Description("Occurs after the files were added to the Fax document.")]
        public event EventHandler AppendedFiles;

        /// <summary>
        /// Occurs after the cover page options were updated and the cover pages were inserted.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [DesignOnly(false)]
        [Description("Occurs after the cover page options were updated and the cover pages were inserted.")]
        public event CoverPageUpdatingHandler CoverPageUpdating;

        /// <summary>
        /// Occurs after the cover pages were inserted.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [DesignOnly(false)]
        [Description("Occurs after the cover pages were inserted.")]
        public event EventHandler CoverPagesInserted;

        /// <summary>
        /// Occurs after the cover pages were removed.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [DesignOnly(false)]
        [Description("Occurs after the cover pages were removed.")]
        public event EventHandler CoverPagesRemoved;

        /// <summary>
        /// Occurs if a new Fax document will display. So a default cover page can be added to this instance.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [DesignOnly(false)]
        [Description("Occurs if a new Fax document will display. So a default cover page can be added to this instance.")]
        public event DisplayingDefaultCoverPageHandler DisplayingDefaultCoverPage;

        /// <summary>
        /// Occurs when the document property <see cref="Changed"/> was changed.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DesignOnly(false)]
        [Description("Occurs when the document property Changed was changed.")]
        public event EventHandler HasChanged;

        /// <summary>
        /// Occurs after the user selected the recipients in the fax panel control.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [DesignOnly(false)]
        [Description("Occurs after the user selected the recipients in the fax panel control.")]
        public event InitRecipientsHandler InitRecipients;

        /// <summary>
        /// Occurs after the pages were inserted at a certain position in the Fax document.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DesignOnly(false)]
        [Description("Occurs after the pages were inserted at a certain position in the Fax document.")]
        public event PagesInsertedHandler PagesInserted;

        /// <summary>
        /// Occurs after the pages were removed from the Fax document.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DesignOnly(false)]
        [Description("Occurs after the pages were removed from the Fax document.")]
        public event PagesRemovedHandler PagesRemoved;

        /// <summary>
        /// Occurs after the fax panel control was initialized and is ready to use.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [DesignOnly(false)]
        [Description("Occurs after the fax panel control was initialized and is ready to use.")]
        public event EventHandler Ready;

        /// <summary>
        /// Occurs after the Fax document was saved as a file.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DesignOnly(false)]
        [Description("Occurs after the Fax document was saved as a file.")]
        public event SavedFileHandler SavedFile;

        /// <summary>
        /// Occurs after the Fax document was saved as a stream.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DesignOnly(false)]
        [Description("Occurs after the Fax document was saved as a stream.")]
        public event SavedStreamHandler SavedStream;
        #endregion
    }

    #endregion
}
