/*
 * Shows one image in a hosted Vintasoft AnnotationViewer and lets the user draw arrow, ellipse,
 * highlight, marker, pen and text annotations on it from a WPF toolbar of tools and option
 * swatches. It exports the image with all annotations burned in to the clipboard, a file, an
 * e-mail or the shell "Open with" dialog. Control runs from tool clicks or shortcuts into
 * UpdateTool, then from a mouse-down into AddAnnotation, then through the viewer's
 * building-started and building-finished events, with the mouse handlers deciding between a drag
 * and a plain click. The selectedValues dictionary carries the last chosen color or stroke per
 * value type between tools, and the annotations list keeps a cloned baseline that is taken when
 * the window becomes visible and restored when the window is closed with Cancel, Escape or the
 * system close command. The control must live inside a Window, because its Loaded handler attaches
 * the key, closing and window-message handlers that the rest of the code depends on.
 */
using CALBEREL.GUI.Windows.EMail;
using CALBEREL.GUI.Windows.Controls.ImageViewerAnnotations;
using CALBEREL.GUI.Windows.Controls.ImageViewerViews;
using CALBEREL.GUI.Windows.Extensions;
using CALBEREL.GUI.Windows.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.Annotation.UI.VisualTools;
using Vintasoft.Imaging.Annotation.UI.VisualTools.UserInteraction;
using Vintasoft.Imaging.Codecs.Encoders;
using Vintasoft.Imaging.UI.VisualTools.UserInteraction;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Zeigt ein Bild an und erlaubt es darin Anmerkungen einzufügen.
    /// </summary>
    public partial class ImageViewer : UserControl
    {
        #region Felder

        /// <summary>
        /// Die Stärke einer einzufügenden neuen Anmerkung in Prozent.
        /// </summary>
        internal const float ANNOTATION_STRENGTH = 75;
        /// <summary>
        /// Das Präfix des Dateinamens von temporär erstellte Bilder.
        /// </summary>
        private const string IMAGE_PREFIX = "XPhoneConnect_Image_";
        /// <summary>
        /// Metadaten des Befehls zum Schließen der Anwendung.
        /// </summary>
        private const int SC_CLOSE = 0xF060;
        /// <summary>
        /// Metadaten einer Nachricht, um anzuzeigen, dass ein Fensterbefehl vom Menü, von einer Steuerelement-Verknüpfung oder von einem Aufruf an die DefWindowProc-Funktion ausgewählt wurde.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;

        /// <summary>
        /// Die nötigen Pixel, bis mindestens eine Anmerkung hinzugefügt werden kann.
        /// </summary>
        private int annotationMinSize;
        /// <summary>
        /// Min. eine Anmerkung wurde hinzugefügt.
        /// </summary>
        private bool annotationMinSizeReached;
        /// <summary>
        /// Die Anmerkungen, die zu Beginn des Bearbeitens auf der Bildanzeige vorhanden waren.
        /// </summary>
        private List<AnnotationData> annotations;
        /// <summary>
        /// Der Typ der aktuell hinzufügten Anmerkung.
        /// </summary>
        private ImageViewerAnnotations.AnnotationTypes annotationType;
        /// <summary>
        /// Der AnnotationViewer der Bildanzeige.
        /// </summary>
        private AnnotationViewer annotationViewer;
        /// <summary>
        /// Verfügbare E-Mail-Client Typen.
        /// </summary>
        private EMailClientTypes availableEMailClientTypes;
        /// <summary>
        /// Die Quelle der WndProc-Nachricht für dieses Fenster.
        /// </summary>
        private HwndSource hwndSource;
        /// <summary>
        /// Das Bild auf welchem Anmerkungen angezeigt werden sollen.
        /// </summary>
        private Drawing.Image image;
        /// <summary>
        /// Die Position eines Mausklicks.
        /// </summary>
        private Drawing.Point mouseDownLocation;
        /// <summary>
        /// Die Position eines Mausendes.
        /// </summary>
        private Drawing.Point mouseUpLocation;
        /// <summary>
        /// Die Werte der mit der Anmerkungen änderbaren Outline-Farbe, Füllfarbe und Linienbreite.
        /// </summary>
        private Dictionary<string, string> selectedValues;
        /// <summary>
        /// Das aktuelle Fenster wurde über den X-Button geschlossen.
        /// </summary>
        private bool windowClosedByCancel;
        /// <summary>
        /// Das aktuelle Fenster wurde über die Esc-Taste geschlossen.
        /// </summary>
        private bool windowClosedByEscape;
        /// <summary>
        /// Das aktuelle Fenster wurde über das SysCommand geschlossen.
        /// </summary>
        private bool windowClosedBySysCommandClose;

        #endregion

        #region Abhängigkeitseigenschaften

        /// <summary>
        /// Every dependency property in this region is registered without a property-changed
        /// callback, so code here sees a new value only when it next reads the property. The
        /// constructor reads the image background and selection colors once while it creates the
        /// viewer, so later changes to those properties do not reach the viewer or its rotation
        /// handle from code in this class.
        /// </summary>
        public static readonly DependencyProperty ViewerAllowApplyProperty = DependencyProperty.Register(nameof(ViewerAllowApply), typeof(bool), typeof(ImageViewer), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ViewerAllowEditProperty = DependencyProperty.Register(nameof(ViewerAllowEdit), typeof(bool), typeof(ImageViewer), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ViewerAllowShareProperty = DependencyProperty.Register(nameof(ViewerAllowShare), typeof(bool), typeof(ImageViewer), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ViewerButtonFillColorProperty = DependencyProperty.Register(nameof(ViewerButtonFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.Color.WhiteSmoke));
        /// <summary>
        /// Colors given as "#RRGGBB" strings are parsed by ColorTranslator.FromHtml into opaque
        /// System.Drawing colors. Named defaults such as WhiteSmoke or Gray are used directly.
        /// </summary>
        public static readonly DependencyProperty ViewerButtonHoveredFillColorProperty = DependencyProperty.Register(nameof(ViewerButtonHoveredFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#bee6fd")));
        public static readonly DependencyProperty ViewerButtonHoveredTextColorProperty = DependencyProperty.Register(nameof(ViewerButtonHoveredTextColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#2d2d2d")));
        public static readonly DependencyProperty ViewerButtonTextColorProperty = DependencyProperty.Register(nameof(ViewerButtonTextColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#2d2d2d")));
        public static readonly DependencyProperty ViewerAutoSizeTextAnnotationProperty = DependencyProperty.Register(nameof(ViewerAutoSizeTextAnnotation), typeof(bool), typeof(ImageViewer), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ViewerBackgroundColorProperty = DependencyProperty.Register(nameof(ViewerBackgroundColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#41484C")));
        public static readonly DependencyProperty ViewerImageBackgroundColorProperty = DependencyProperty.Register(nameof(ViewerImageBackgroundColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#DEE2EA")));
        public static readonly DependencyProperty ViewerInsertAnnotationOnMouseClickProperty = DependencyProperty.Register(nameof(ViewerInsertAnnotationOnMouseClick), typeof(bool), typeof(ImageViewer), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ViewerOptionColorProperty = DependencyProperty.Register(nameof(ViewerOptionColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#FFFFFF")));
        public static readonly DependencyProperty ViewerOptionCheckedFillColorProperty = DependencyProperty.Register(nameof(ViewerOptionCheckedFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#aecfe7")));
        public static readonly DependencyProperty ViewerOptionHoveredColorProperty = DependencyProperty.Register(nameof(ViewerOptionHoveredColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#a2a2a2")));
        public static readonly DependencyProperty ViewerOptionHoveredFillColorProperty = DependencyProperty.Register(nameof(ViewerOptionHoveredFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#aecfe7")));
        public static readonly DependencyProperty ViewerOptionLabelTextColorProperty = DependencyProperty.Register(nameof(ViewerOptionLabelTextColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#FFFFFF")));
        public static readonly DependencyProperty ViewerOptionSelectedColorProperty = DependencyProperty.Register(nameof(ViewerOptionSelectedColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#a2a2a2")));
        public static readonly DependencyProperty ViewerOptionSelectedFillColorProperty = DependencyProperty.Register(nameof(ViewerOptionSelectedFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#aecfe7")));
        public static readonly DependencyProperty ViewerOptionsBackgroundColorProperty = DependencyProperty.Register(nameof(ViewerOptionsBackgroundColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#f5f5f5")));
        public static readonly DependencyProperty ViewerPopupBorderColorProperty = DependencyProperty.Register(nameof(ViewerPopupBorderColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#c7c7c7")));
        public static readonly DependencyProperty ViewerPopupFillColorProperty = DependencyProperty.Register(nameof(ViewerPopupFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#DEE2EA")));
        public static readonly DependencyProperty ViewerPopupHoveredFillColorProperty = DependencyProperty.Register(nameof(ViewerPopupHoveredFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#bee6fd")));
        public static readonly DependencyProperty ViewerPopupHoveredTextColorProperty = DependencyProperty.Register(nameof(ViewerPopupHoveredTextColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#2d2d2d")));
        public static readonly DependencyProperty ViewerPopupTextColorProperty = DependencyProperty.Register(nameof(ViewerPopupTextColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#2d2d2d")));
        /// <summary>
        /// The default array is created once in the metadata and is shared by every ImageViewer
        /// that does not set its own value, so changing its elements in place would affect all
        /// instances. With this default, finishing a dragged arrow, ellipse or text annotation
        /// switches back to the selection tool, while marker, pen and highlight stay active.
        /// </summary>
        public static readonly DependencyProperty ViewerResetToolAfterAnnotationsProperty = DependencyProperty.Register(nameof(ViewerResetToolAfterAnnotations), typeof(ImageViewerAnnotations.AnnotationTypes[]), typeof(ImageViewer), new FrameworkPropertyMetadata(new ImageViewerAnnotations.AnnotationTypes[] { ImageViewerAnnotations.AnnotationTypes.Arrow, ImageViewerAnnotations.AnnotationTypes.Ellipse, ImageViewerAnnotations.AnnotationTypes.Text }));
        public static readonly DependencyProperty ViewerSelectionBorderColorProperty = DependencyProperty.Register(nameof(ViewerSelectionBorderColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.Color.Gray));
        public static readonly DependencyProperty ViewerSelectionFillColorProperty = DependencyProperty.Register(nameof(ViewerSelectionFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.Color.White));
        public static readonly DependencyProperty ViewerShowOptionDeleteProperty = DependencyProperty.Register(nameof(ViewerShowOptionDelete), typeof(bool), typeof(ImageViewer), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ViewerShowOptionPositionProperty = DependencyProperty.Register(nameof(ViewerShowOptionPosition), typeof(bool), typeof(ImageViewer), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ViewerTextEditColorProperty = DependencyProperty.Register(nameof(ViewerTextEditColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.Color.Black));
        /// <summary>
        /// The font family is read when a text annotation is built (BuildAnnotationText) and again
        /// when a text view is initialized (InitView), so a change only affects text annotations
        /// created afterwards.
        /// </summary>
        public static readonly DependencyProperty ViewerTextFontProperty = DependencyProperty.Register(nameof(ViewerTextFont), typeof(string), typeof(ImageViewer), new FrameworkPropertyMetadata("Segoe UI"));
        public static readonly DependencyProperty ViewerTextPlaceholderColorProperty = DependencyProperty.Register(nameof(ViewerTextPlaceholderColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.Color.Silver));
        public static readonly DependencyProperty ViewerToolColorProperty = DependencyProperty.Register(nameof(ViewerToolColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#a2a2a2")));
        public static readonly DependencyProperty ViewerToolCheckedFillColorProperty = DependencyProperty.Register(nameof(ViewerToolCheckedFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.Color.Gray));
        public static readonly DependencyProperty ViewerToolHoveredColorProperty = DependencyProperty.Register(nameof(ViewerToolHoveredColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#79D3FE")));
        public static readonly DependencyProperty ViewerToolHoveredFillColorProperty = DependencyProperty.Register(nameof(ViewerToolHoveredFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#4b4d51")));
        public static readonly DependencyProperty ViewerToolSelectedBorderColorProperty = DependencyProperty.Register(nameof(ViewerToolSelectedBorderColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#63ade4")));
        public static readonly DependencyProperty ViewerToolSelectedColorProperty = DependencyProperty.Register(nameof(ViewerToolSelectedColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#D9D9D9")));
        public static readonly DependencyProperty ViewerToolSelectedFillColorProperty = DependencyProperty.Register(nameof(ViewerToolSelectedFillColor), typeof(Drawing.Color), typeof(ImageViewer), new FrameworkPropertyMetadata(Drawing.ColorTranslator.FromHtml("#333333")));

        #endregion

        #region Ereignisdeklarationen

        /// <summary>
        /// Wird beim Klick auf den Button zum Übernehmen des Bildes ausgelöst.
        /// </summary>
        public event EventHandler Apply;

        #endregion

        #region Konstruktor

        /// <summary>
        /// Erstellt eine neue Bildanzeige.
        /// </summary>
        public ImageViewer()
        {
            // InitializeComponent must run first, because the named XAML elements
            // (WindowsFormsHost, StackPanelTools, the current-value Borders and others) are used
            // below and throughout the class.
            InitializeComponent();

            // In the designer the constructor stops here, so licensing, the viewer and its event
            // wiring are skipped and annotationViewer stays null; every member that touches the
            // viewer relies on the runtime path below.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Bildbearbeitungsbibliothek registrieren
            if (string.IsNullOrEmpty(ImagingGlobalSettings.ServerName) && string.IsNullOrEmpty(ImagingGlobalSettings.Url))
            {
                // The imaging, annotation and JBIG2 components are registered before the
                // AnnotationViewer is created below. This first branch is taken when neither
                // ImagingGlobalSettings.ServerName nor ImagingGlobalSettings.Url is set, and the
                // else branch is taken when either one has a value.
                ImagingGlobalSettings.RegisterImaging("Example Vendor", "licensing@vendor.example", "<VINTASOFT_IMAGING_REGISTRATION_KEY>");
                ImagingGlobalSettings.RegisterAnnotation("<VINTASOFT_ANNOTATION_REGISTRATION_KEY>");
                ImagingGlobalSettings.RegisterJbig2("<VINTASOFT_JBIG2_REGISTRATION_KEY>");
            }
            else
            {
                // Server branch: the same three components are registered with the other set of
                // registration arguments.
                ImagingGlobalSettings.RegisterImaging("Example Vendor", "vendor.example", "<VINTASOFT_IMAGING_SERVER_REGISTRATION_KEY>");
                ImagingGlobalSettings.RegisterAnnotation("<VINTASOFT_ANNOTATION_SERVER_REGISTRATION_KEY>");
                ImagingGlobalSettings.RegisterJbig2("<VINTASOFT_JBIG2_SERVER_REGISTRATION_KEY>");
            }

            // All editing state starts empty. annotationMinSize and annotationMinSizeReached are
            // recomputed for each new annotation in AnnotationViewer_AnnotationBuildingStarted and
            // AnnotationViewer_MouseMove, and annotationType starts as Unknown, so no mouse
            // handler treats the first drag as a marker or pen stroke.
            this.annotationMinSize = 0;
            this.annotationMinSizeReached = false;
            this.annotations = new List<AnnotationData>();
            this.annotationType = ImageViewerAnnotations.AnnotationTypes.Unknown;
            // The WinForms viewer fills its host and starts in BestFit mode. Its back color is
            // copied from ViewerImageBackgroundColor at this point only.
            this.annotationViewer = new AnnotationViewer()
            {
                BackColor = this.ViewerImageBackgroundColor,
                Dock = Forms.DockStyle.Fill,
                SizeMode = Vintasoft.Imaging.UI.ImageSizeMode.BestFit
            };
            // Alpha 191 of 255 gives the selection pen about 75 % opacity in the configured border
            // color, drawn 2.5 wide. The rotation handle below uses the same translucent border
            // and a translucent fill in ViewerSelectionFillColor.
            this.annotationViewer.AnnotationVisualTool.AnnotationSelectionPen = new Drawing.Pen(Drawing.Color.FromArgb(191, this.ViewerSelectionBorderColor), 2.5f);
            // With the rotation assistant turned off, annotations can still be turned through the
            // rotation point, but only those whose data allows rotation (CanRotate); among the
            // built-in builders this is only the ellipse.
            this.annotationViewer.AnnotationVisualTool.RotationAssistant.IsEnabled = false;
            this.annotationViewer.AnnotationVisualTool.RotationPoint.BorderPen.Color = Drawing.Color.FromArgb(191, this.ViewerSelectionBorderColor);
            this.annotationViewer.AnnotationVisualTool.RotationPoint.BorderPen.Width = 2.5f;
            this.annotationViewer.AnnotationVisualTool.RotationPoint.FillBrush = new Drawing.SolidBrush(Drawing.Color.FromArgb(191, this.ViewerSelectionFillColor));
            // The rotation point is placed 45 units from the annotation. Its radius and
            // interaction radius are set later in ImageViewerControl_Loaded, because they depend
            // on ScaleX, which needs the control to be connected to a window.
            this.annotationViewer.AnnotationVisualTool.RotationPointDistance = 45;
            // This placeholder value is overwritten in ImageViewerControl_Loaded with the e-mail
            // client types that are actually available, which then decide which e-mail share
            // buttons are shown.
            this.availableEMailClientTypes = EMailClientTypes.Notes;
            this.hwndSource = null;
            this.image = null;
            this.mouseDownLocation = Drawing.Point.Empty;
            this.mouseUpLocation = Drawing.Point.Empty;
            this.selectedValues = new Dictionary<string, string>();
            this.windowClosedByCancel = false;
            this.windowClosedByEscape = false;
            this.windowClosedBySysCommandClose = false;

            // These subscriptions drive the whole editing flow: building started and finished set
            // up and finalize each new annotation, the three mouse handlers decide between a drag
            // and a click, and focus and selection changes keep the option panels in step with the
            // current annotations.
            this.annotationViewer.AnnotationBuildingFinished += this.AnnotationViewer_AnnotationBuildingFinished;
            this.annotationViewer.AnnotationBuildingStarted += this.AnnotationViewer_AnnotationBuildingStarted;
            this.annotationViewer.DeleteKeyPressed += this.AnnotationViewer_DeleteKeyPressed;
            this.annotationViewer.FocusedAnnotationViewChanged += this.AnnotationViewer_FocusedAnnotationViewChanged;
            this.annotationViewer.ImageLoaded += this.AnnotationViewer_ImageLoaded;
            // Whenever images are added or removed, the apply button and the image, option and
            // tool panels are enabled only while at least one image is loaded, so none of the
            // tools can start drawing on an empty viewer.
            this.annotationViewer.Images.ImageCollectionChanged += this.AnnotationViewer_Images_ImageCollectionChanged;
            this.annotationViewer.MouseDown += this.AnnotationViewer_MouseDown;
            this.annotationViewer.MouseMove += this.AnnotationViewer_MouseMove;
            this.annotationViewer.MouseUp += this.AnnotationViewer_MouseUp;
            this.annotationViewer.SelectedAnnotations.Changed += this.AnnotationViewer_SelectedAnnotations_Changed;

            // The WinForms viewer is placed into the WPF WindowsFormsHost. Mouse events therefore
            // come as WinForms events, and keyboard shortcuts are handled at the WPF window level
            // in Window_KeyDown.
            this.WindowsFormsHost.Child = this.annotationViewer;

            // Darstellungen der Anmerkungen registrieren
            AnnotationViewFactory.RegisterViewForAnnotationData(typeof(ArrowToolAnnotationData), typeof(ArrowToolAnnotationView));
            // Together with the arrow registration just above, each custom data type is mapped to
            // its custom view class, so AnnotationViewFactory.CreateView in AddAnnotation, in the
            // Image getter and in Window_Closing produces the tool views and not the library
            // defaults. The mappings are registered again on every construction.
            AnnotationViewFactory.RegisterViewForAnnotationData(typeof(EllipseToolAnnotationData), typeof(EllipseToolAnnotationView));
            AnnotationViewFactory.RegisterViewForAnnotationData(typeof(HighlightToolAnnotationData), typeof(HighlightToolAnnotationView));
            AnnotationViewFactory.RegisterViewForAnnotationData(typeof(MarkerToolAnnotationData), typeof(MarkerToolAnnotationView));
            AnnotationViewFactory.RegisterViewForAnnotationData(typeof(PenToolAnnotationData), typeof(PenToolAnnotationView));
            AnnotationViewFactory.RegisterViewForAnnotationData(typeof(TextToolAnnotationData), typeof(TextToolAnnotationView));
        }

        #endregion

        #region Eigenschaften

        /// <summary>
        /// Das Bild der Bildanzeige.
        /// </summary>
        [Browsable(false)]
        public System.Drawing.Image Image
        {
            // Builds a flattened copy for export. A temporary AnnotationViewer receives a clone of
            // the stored original image and clones of every current annotation, burns them onto
            // its image 0, encodes the result as BMP into memory and returns a new Bitmap read
            // back from it. Each call returns a separate bitmap that the caller owns and has to
            // dispose (SaveImage and ShareCopy wrap it in using). The displayed image and the live
            // annotations are not touched.
            get
            {
                // Returns null when the viewer holds no image, for example after Image was set to
                // null.
                if (this.annotationViewer.Images.Count > 0)
                {
                    // Speicher für spätere Verwendung freigeben
                    using (var annotationViewer = new AnnotationViewer())
                    {
                        // Bild zum AnnotationViewer hinzufügen
                        annotationViewer.Images.Add((System.Drawing.Image)image.Clone(), true);

                        // Anmerkungen zum AnnotationViewer hinzufügen
                        foreach (AnnotationData annotationData in this.annotationViewer.AnnotationDataCollection)
                        {
                            // Each annotation is cloned before a view is created for it, so
                            // burning the annotations and disposing the temporary viewer at the
                            // end of the using block cannot affect the annotations the user is
                            // still editing.
                            AnnotationView annotationView = AnnotationViewFactory.CreateView((AnnotationData)annotationData.Clone());
                            annotationViewer.AnnotationViewCollection.Add(annotationView);
                        }

                        // BMP is used as a lossless intermediate format, so the burned-in result
                        // reaches the returned Bitmap without compression artifacts. A lossy
                        // format is only applied later by SaveImage when it writes the JPEG.
                        using (var encoder = new BmpEncoder())
                        {
                            // The stream is not wrapped in using: a GDI+ Bitmap constructed from a
                            // stream needs that stream for the bitmap's whole lifetime, so it has
                            // to outlive this block.
                            MemoryStream stream = new MemoryStream();

                            // Anmerkungen auf dem Bild zeichnen
                            annotationViewer.AnnotationViewController.BurnAnnotationCollectionOnImage(0);

                            // Bilddaten in den Stream schreiben
                            annotationViewer.Image.Save(stream, encoder);
                            // Rewinding is required after the save left the position at the end;
                            // without it the Bitmap constructor would start reading at the end of
                            // the data and fail.
                            stream.Position = 0;

                            // Bilddaten wieder aus dem Stream lesen
                            return new System.Drawing.Bitmap(stream);
                        }
                    }
                }
                return default;
            }
            set
            {
                // The setter stores the image without annotations, clears and disposes any
                // existing annotations first so none of them carry over to the new picture, then
                // clears the previous image and adds the new one. A null value leaves the viewer
                // empty and the OriginalImage property null.
                this.image = value; // Bild ohne Anmerkungen sichern
                if (this.annotationViewer.AnnotationDataCollection != null && this.annotationViewer.AnnotationDataCollection.Count > 0)
                    this.annotationViewer.AnnotationDataCollection.ClearAndDisposeItems(); // bestehende Anmerkungen löschen
                if (this.annotationViewer.Images.Count > 0)
                    this.annotationViewer.Images.ClearAndDisposeItems(); // bestehendes Bild löschen
                // Adding an image raises ImageLoaded, which runs Zoom to choose the size mode, and
                // ImageCollectionChanged, which enables the tool and option panels.
                if (value != default) // neues Bild darstellen
                    this.annotationViewer.Images.Add(value, true);
            }
        }

        /// <summary>
        /// Die Werkzeugoptionen der Bildanzeige.
        /// </summary>
        private IEnumerable<UIElement> Options
        {
            get
            {
                // Color options come first, followed by the stroke options. The sequence is
                // re-enumerated on every access, so it always reflects the current children of the
                // two panels.
                return this.StackPanelOptionColor.Children.Cast<UIElement>().Concat(this.StackPanelOptionStroke.Children.Cast<UIElement>());
            }
        }

        /// <summary>
        /// Das Originalbild der Bildanzeige.
        /// </summary>
        public System.Drawing.Image OriginalImage
        {
            get
            {
                // Returns the stored field itself and not a copy: the unannotated image as it was
                // last passed to the Image setter.
                return image;
            }
        }

        /// <summary>
        /// Die Skalierung der horizontalen DPI gegenüber der Systemauflösung.
        /// </summary>
        private float ScaleX
        {
            get
            {
                // Horizontal device scale, for example 1.25 at 120 DPI (120 / 96).
                // PresentationSource.FromVisual returns null while the control is not connected to
                // a window, so this is only read after loading: in InitView, which runs after a
                // click, and in ImageViewerControl_Loaded.
                return (float)PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
            }
        }

        /// <summary>
        /// Die Skalierung der vertikalen DPI gegenüber der Systemauflösung.
        /// </summary>
        private float ScaleY
        {
            get
            {
                // Vertical counterpart of ScaleX, read from M22 of the same device transform; it
                // has the same requirement that the control is already connected to a window.
                return (float)PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M22;
            }
        }

        /// <summary>
        /// Das selektierte Werkzeug der Bildanzeige.
        /// </summary>
        private UIElement SelectedTool
        {
            get
            {
                // Returns the first tool in StackPanelTools that is marked selected, or null when
                // none is. UpdateTool keeps at most one selectable tool marked.
                foreach (UIElement tool in this.Tools)
                    if (tool.IsSelected())
                        return tool;
                return default;
            }
        }

        /// <summary>
        /// Die Werkzeuge der Bildanzeige.
        /// </summary>
        private IEnumerable<UIElement> Tools
        {
            get
            {
                // Tools are the direct children of StackPanelTools, in XAML order; GetTool(string)
                // and SelectedTool search them in this order.
                return this.StackPanelTools.Children.Cast<UIElement>();
            }
        }

        /// <summary>
        /// Zeigt ein Button zum Übernehmen des Bildes an?
        /// </summary>
        [Category("Behavior")]
        [Description("Button zum Übernehmen des Bildes anzeigen? Ein Klick auf den Button löst das Ereignis \"Apply\" aus.")]
        public bool ViewerAllowApply
        {
            // WPF bindings, styles and XAML attributes set dependency properties through SetValue
            // directly, so code placed in the CLR wrappers of this region only runs when the value
            // is set from code.
            get { return (bool)GetValue(ViewerAllowApplyProperty); }
            set { SetValue(ViewerAllowApplyProperty, value); }
        }

        /// <summary>
        /// Ist das Bearbeiten des Bildes erlaubt?
        /// </summary>
        [Category("Behavior")]
        [Description("Bearbeiten des Bildes erlauben?")]
        public bool ViewerAllowEdit
        {
            get { return (bool)GetValue(ViewerAllowEditProperty); }
            set { SetValue(ViewerAllowEditProperty, value); }
        }

        /// <summary>
        /// Ist der Menü zum Exportieren des Bildes erlaubt?
        /// </summary>
        [Category("Behavior")]
        [Description("Menü zum Exportieren des Bildes mit anderen Anwendungen anzeigen?")]
        public bool ViewerAllowShare
        {
            get { return (bool)GetValue(ViewerAllowShareProperty); }
            set { SetValue(ViewerAllowShareProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe für Abbrechen- / OK-Button.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe für den Abbrechen- / OK-Button.")]
        public Drawing.Color ViewerButtonFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerButtonFillColorProperty); }
            set { SetValue(ViewerButtonFillColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe des mit der Maus überfahrenen Abbrechen- / OK-Button.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe für den mit der Maus überfahrenen Abbrechen- / OK-Button.")]
        public Drawing.Color ViewerButtonHoveredFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerButtonHoveredFillColorProperty); }
            set { SetValue(ViewerButtonHoveredFillColorProperty, value); }
        }

        /// <summary>
        /// Die Textfarbe des mit der Maus überfahrenen Abbrechen- / OK-Button.
        /// </summary>
        [Category("Appearance")]
        [Description("Textfarbe für den mit der Maus überfahrenen Abbrechen- / OK-Button.")]
        public Drawing.Color ViewerButtonHoveredTextColor
        {
            get { return (Drawing.Color)GetValue(ViewerButtonHoveredTextColorProperty); }
            set { SetValue(ViewerButtonHoveredTextColorProperty, value); }
        }

        /// <summary>
        /// Die Textfarbe für Abbrechen- / OK-Button.
        /// </summary>
        [Category("Appearance")]
        [Description("Textfarbe für den Abbrechen- / OK-Button.")]
        public Drawing.Color ViewerButtonTextColor
        {
            get { return (Drawing.Color)GetValue(ViewerButtonTextColorProperty); }
            set { SetValue(ViewerButtonTextColorProperty, value); }
        }

        /// <summary>
        /// Die Größe einer Text-Anmerkungen automatisch festlegen?
        /// </summary>
        [Category("Behavior")]
        [Description("Größe von Text-Anmerkungen automatisch festlegen?")]
        public bool ViewerAutoSizeTextAnnotation
        {
            get { return (bool)GetValue(ViewerAutoSizeTextAnnotationProperty); }
            set { SetValue(ViewerAutoSizeTextAnnotationProperty, value); }
        }

        /// <summary>
        /// Die Hintergrundfarbe der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Hintergrundfarbe der Bildanzeige.")]
        public Drawing.Color ViewerBackgroundColor
        {
            get { return (Drawing.Color)GetValue(ViewerBackgroundColorProperty); }
            set { SetValue(ViewerBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Die Hintergrundfarbe des Bildes der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Hintergrundfarbe des Bildes der Bildanzeige.")]
        public Drawing.Color ViewerImageBackgroundColor
        {
            get { return (Drawing.Color)GetValue(ViewerImageBackgroundColorProperty); }
            set { SetValue(ViewerImageBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Anmerkungen außer der Text-Anmerkung statt nur per Klicken & Ziehen auch mittels eines Mausklicks einfügen?
        /// </summary>
        [Category("Behavior")]
        [Description("Anmerkungen außer der Text-Anmerkung statt nur per Klicken & Ziehen auch mittels eines Mausklicks einfügen? Text-Anmerkungen werden immer angelegt, sofern die Eigenschaft \"ViewerAutoSizeTextAnnotation\" true ist.")]
        public bool ViewerInsertAnnotationOnMouseClick
        {
            get { return (bool)GetValue(ViewerInsertAnnotationOnMouseClickProperty); }
            set { SetValue(ViewerInsertAnnotationOnMouseClickProperty, value); }
        }

        /// <summary>
        /// Die Farbe der Werkzeugoptionen der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Farbe der Werkzeugoptionen der Bildanzeige.")]
        public Drawing.Color ViewerOptionColor
        {
            get { return (Drawing.Color)GetValue(ViewerOptionColorProperty); }
            set { SetValue(ViewerOptionColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe der gesetzten Werkzeugoptionen der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe der gesetzten Werkzeugoptionen der Bildanzeige.")]
        public Drawing.Color ViewerOptionCheckedFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerOptionCheckedFillColorProperty); }
            set { SetValue(ViewerOptionCheckedFillColorProperty, value); }
        }

        /// <summary>
        /// Die Farbe der mit der Maus überfahrenen Werkzeugoptionen der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Farbe der mit der Maus überfahrenen Werkzeugoptionen der Bildanzeige.")]
        public Drawing.Color ViewerOptionHoveredColor
        {
            get { return (Drawing.Color)GetValue(ViewerOptionHoveredColorProperty); }
            set { SetValue(ViewerOptionHoveredColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe der mit der Maus überfahrenen Werkzeugoptionen der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe der mit der Maus überfahrenen Werkzeugoptionen der Bildanzeige.")]
        public Drawing.Color ViewerOptionHoveredFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerOptionHoveredFillColorProperty); }
            set { SetValue(ViewerOptionHoveredFillColorProperty, value); }
        }

        /// <summary>
        /// Die Schriftfarbe eines Labels innerhalb der Werkzeugoptionen der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Schriftfarbe eines Labels innerhalb der Werkzeugoptionen der Bildanzeige.")]
        public Drawing.Color ViewerOptionLabelTextColor
        {
            get { return (Drawing.Color)GetValue(ViewerOptionLabelTextColorProperty); }
            set { SetValue(ViewerOptionLabelTextColorProperty, value); }
        }

        /// <summary>
        /// Die Farbe der ausgewählten Werkzeugoptionen der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Farbe der ausgewählten Werkzeugoptionen der Bildanzeige.")]
        public Drawing.Color ViewerOptionSelectedColor
        {
            get { return (Drawing.Color)GetValue(ViewerOptionSelectedColorProperty); }
            set { SetValue(ViewerOptionSelectedColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe der Werkzeugoptionen der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe der ausgewählten Werkzeugoptionen der Bildanzeige.")]
        public Drawing.Color ViewerOptionSelectedFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerOptionSelectedFillColorProperty); }
            set { SetValue(ViewerOptionSelectedFillColorProperty, value); }
        }

        /// <summary>
        /// Die Hintergrundfarbe der Werkzeugoptionen Bildes der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Hintergrundfarbe der Werkzeugoptionen Bildes der Bildanzeige.")]
        public Drawing.Color ViewerOptionsBackgroundColor
        {
            get { return (Drawing.Color)GetValue(ViewerOptionsBackgroundColorProperty); }
            set { SetValue(ViewerOptionsBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Die Rahmenfarbe für Popup-Fenster der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Rahmenfarbe für Popup-Fenster der Bildanzeige.")]
        public Drawing.Color ViewerPopupBorderColor
        {
            get { return (Drawing.Color)GetValue(ViewerPopupBorderColorProperty); }
            set { SetValue(ViewerPopupBorderColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe der Popup-Fenster der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe für Popup-Fenster der Bildanzeige.")]
        public Drawing.Color ViewerPopupFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerPopupFillColorProperty); }
            set { SetValue(ViewerPopupFillColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe für mit der Maus überfahrene Elemente in Popup-Fenstern der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe für mit der Maus überfahrene Elemente in Popup-Fenstern der Bildanzeige.")]
        public Drawing.Color ViewerPopupHoveredFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerPopupHoveredFillColorProperty); }
            set { SetValue(ViewerPopupHoveredFillColorProperty, value); }
        }

        /// <summary>
        /// Die Textfarbe für mit der Maus überfahrene Elemente in Popup-Fenstern der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Textfarbe für mit der Maus überfahrene Elemente in Popup-Fenstern der Bildanzeige.")]
        public Drawing.Color ViewerPopupHoveredTextColor
        {
            get { return (Drawing.Color)GetValue(ViewerPopupHoveredTextColorProperty); }
            set { SetValue(ViewerPopupHoveredTextColorProperty, value); }
        }

        /// <summary>
        /// Die Textfarbe für Elemente in Popup-Fenstern der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Textfarbe für Elemente in Popup-Fenstern der Bildanzeige.")]
        public Drawing.Color ViewerPopupTextColor
        {
            get { return (Drawing.Color)GetValue(ViewerPopupTextColorProperty); }
            set { SetValue(ViewerPopupTextColorProperty, value); }
        }

        /// <summary>
        /// Die Anmerkungen, nach deren Einfügen automatisch wieder der Selektionsmodus aktiviert wird.
        /// </summary>
        [Category("Behavior")]
        [Description("Liste der Anmerkungen, nach deren Einfügen automatisch wieder der Selektionsmodus aktiviert wird.")]
        public ImageViewerAnnotations.AnnotationTypes[] ViewerResetToolAfterAnnotations
        {
            get { return (ImageViewerAnnotations.AnnotationTypes[])GetValue(ViewerResetToolAfterAnnotationsProperty); }
            set { SetValue(ViewerResetToolAfterAnnotationsProperty, value); }
        }

        /// <summary>
        /// Die Rahmenfarbe des Auswahlwerkzeugs der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Rahmenfarbe des Auswahlwerkzeugs der Bildanzeige.")]
        public Drawing.Color ViewerSelectionBorderColor
        {
            get { return (Drawing.Color)GetValue(ViewerSelectionBorderColorProperty); }
            set { SetValue(ViewerSelectionBorderColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe des Auswahlwerkzeugs der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe des Auswahlwerkzeugs der Bildanzeige.")]
        public Drawing.Color ViewerSelectionFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerSelectionFillColorProperty); }
            set { SetValue(ViewerSelectionFillColorProperty, value); }
        }
        
        /// <summary>
        /// Zeigt ein Option zum Löschen einer Anmerkung an?
        /// </summary>
        [Category("Behavior")]
        [Description("Option zum Löschen einer Anmerkung anzeigen?")]
        public bool ViewerShowOptionDelete
        {
            get { return (bool)GetValue(ViewerShowOptionDeleteProperty); }
            set
            {
                // Setting this from code refreshes the focused-only options immediately, so the
                // delete option appears or disappears at once. A value set through binding or XAML
                // bypasses this setter and takes effect at the next focus change.
                SetValue(ViewerShowOptionDeleteProperty, value);
                UpdateOptionsForFocusedAnnotation();
            }
        }

        /// <summary>
        /// Zeigt ein Option zum Positionieren einer Anmerkung an?
        /// </summary>
        [Category("Behavior")]
        [Description("Option zum Positionieren einer Anmerkung anzeigen?")]
        public bool ViewerShowOptionPosition
        {
            get { return (bool)GetValue(ViewerShowOptionPositionProperty); }
            set
            {
                // Same refresh as for ViewerShowOptionDelete, here for the Back and Front position
                // options of the focused annotation.
                SetValue(ViewerShowOptionPositionProperty, value);
                UpdateOptionsForFocusedAnnotation();
            }
        }

        /// <summary>
        /// Die Vordergrundfarbe einer Text-Anmerkung der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Vordergrundfarbe einer Text-Anmerkung der Bildanzeige.")]
        public Drawing.Color ViewerTextEditColor
        {
            get { return (Drawing.Color)GetValue(ViewerTextEditColorProperty); }
            set { SetValue(ViewerTextEditColorProperty, value); }
        }

        /// <summary>
        /// Die Schriftfamilie einer Text-Anmerkung der Bildanzeige.
        /// </summary>
        [Category("Layout")]
        [Description("Schriftfamilie einer Text-Anmerkung der Bildanzeige.")]
        public string ViewerTextFont
        {
            get { return (string)GetValue(ViewerTextFontProperty); }
            set { SetValue(ViewerTextFontProperty, value); }
        }

        /// <summary>
        /// Die Vordergrundfarbe eines Platzhaltertextes innerhalb einer Text-Anmerkung der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Vordergrundfarbe eines Platzhaltertextes innerhalb einer Text-Anmerkung der Bildanzeige.")]
        public Drawing.Color ViewerTextPlaceholderColor
        {
            get { return (Drawing.Color)GetValue(ViewerTextPlaceholderColorProperty); }
            set { SetValue(ViewerTextPlaceholderColorProperty, value); }
        }

        /// <summary>
        /// Die Farbe der Werkzeuge der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Farbe der Werkzeuge der Bildanzeige.")]
        public Drawing.Color ViewerToolColor
        {
            get { return (Drawing.Color)GetValue(ViewerToolColorProperty); }
            set { SetValue(ViewerToolColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe eines gesetzten Werkzeugs der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe eines gesetzten Werkzeugs der Bildanzeige.")]
        public Drawing.Color ViewerToolCheckedFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerToolCheckedFillColorProperty); }
            set { SetValue(ViewerToolCheckedFillColorProperty, value); }
        }

        /// <summary>
        /// Die Farbe der mit der Maus überfahrenen Werkzeuge der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Farbe der mit der Maus überfahrenen Werkzeuge der Bildanzeige.")]
        public Drawing.Color ViewerToolHoveredColor
        {
            get { return (Drawing.Color)GetValue(ViewerToolHoveredColorProperty); }
            set { SetValue(ViewerToolHoveredColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe eines mit der Maus überfahrenen Werkzeugs der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe eines mit der Maus überfahrenen Werkzeugs der Bildanzeige.")]
        public Drawing.Color ViewerToolHoveredFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerToolHoveredFillColorProperty); }
            set { SetValue(ViewerToolHoveredFillColorProperty, value); }
        }

        /// <summary>
        /// Die Rahmenfarbe eines ausgewählten Werkzeugs der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Farbe des Rahmens um ein ausgewähltes Werkzeug der Bildanzeige.")]
        public Drawing.Color ViewerToolSelectedBorderColor
        {
            get { return (Drawing.Color)GetValue(ViewerToolSelectedBorderColorProperty); }
            set { SetValue(ViewerToolSelectedBorderColorProperty, value); }
        }

        /// <summary>
        /// Die Farbe der ausgewählten Werkzeuge der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Farbe der ausgewählten Werkzeuge der Bildanzeige.")]
        public Drawing.Color ViewerToolSelectedColor
        {
            get { return (Drawing.Color)GetValue(ViewerToolSelectedColorProperty); }
            set { SetValue(ViewerToolSelectedColorProperty, value); }
        }

        /// <summary>
        /// Die Füllfarbe eines ausgewählten Werkzeugs der Bildanzeige.
        /// </summary>
        [Category("Appearance")]
        [Description("Füllfarbe eines ausgewählten Werkzeugs der Bildanzeige.")]
        public Drawing.Color ViewerToolSelectedFillColor
        {
            get { return (Drawing.Color)GetValue(ViewerToolSelectedFillColorProperty); }
            set { SetValue(ViewerToolSelectedFillColorProperty, value); }
        }
        /// <summary>
        /// Eine neue Anmerkung zum Annotation-Viewer hinzufügen.
        /// </summary>
        /// <param name="toolType">Der Typ der Anmerkung.</param>
        private void AddAnnotation(string toolType)
        {
            // Maps one of the six tool type strings to its builder. MouseDown calls this only for
            // those six types, so annotationData is set on every path it uses.
            AnnotationData annotationData = null;

            switch (toolType)
            {
                case "Arrow":
                    annotationData = this.BuildAnnotationArrow();
                    break;

                case "Ellipse":
                    annotationData = this.BuildAnnotationEllipse();
                    break;

                case "Highlight":
                    annotationData = this.BuildAnnotationHighlight();
                    break;

                case "Marker":
                    annotationData = this.BuildAnnotationMarker();
                    break;

                case "Pen":
                    annotationData = this.BuildAnnotationPen();
                    break;

                case "Text":
                    annotationData = this.BuildAnnotationText();
                    break;
            }

            // CreateView uses the registrations made in the constructor to pick the custom view,
            // and InitView then applies the DPI scale, the selection colors and, for text, the
            // editing colors and font.
            AnnotationView annotationView = AnnotationViewFactory.CreateView(annotationData);
            this.InitView(annotationView);

            // Marker and pen replace the default builder with a freehand builder on the view's
            // point list, so dragging records a path instead of spanning a rectangle.
            if (toolType.Equals("Marker") || toolType.Equals("Pen"))
                annotationView.Builder = new PointBasedAnnotationFreehandBuilder((IPointBasedAnnotation)annotationView, 2, 10);

            // Starts interactive building at the current mouse position. The viewer raises
            // AnnotationBuildingStarted, where the selected color and stroke options are applied
            // to this new annotation.
            this.annotationViewer.AddAndBuildAnnotation(annotationView);
        }

        /// <summary>
        /// Die Anmerkungsdaten einer Pfeil-Anmerkung erstellen.
        /// </summary>
        /// <returns>Die Anmerkungsdaten der erstellten Pfeil-Anmerkung.</returns>
        private AnnotationData BuildAnnotationArrow()
        {
            // Arrow sizes scale with the smaller image side. For a smaller side of 960 DIP the end
            // cap is 960 / 24 × 75 / 100 = 30 on both axes and the line width is 960 / 48 × 0.75 =
            // 15. The outline and fill start transparent, so the arrow becomes visible only once
            // ChangeColor sets the outline in AnnotationViewer_AnnotationBuildingStarted.
            ArrowToolAnnotationData arrowToolAnnotationData = new ArrowToolAnnotationData();
            {
                arrowToolAnnotationData.Border = false;
                arrowToolAnnotationData.CanRotate = false;
                arrowToolAnnotationData.FillBrush = new AnnotationSolidBrush(Drawing.Color.Transparent);
                arrowToolAnnotationData.Outline.Color = Drawing.Color.Transparent;
                arrowToolAnnotationData.Outline.EndCap.Style = LineCapStyles.Custom;
                arrowToolAnnotationData.Outline.EndCap.Size = new Drawing.SizeF(this.annotationViewer.ImageMinSizeInDIP / 24 * ANNOTATION_STRENGTH / 100, this.annotationViewer.ImageMinSizeInDIP / 24 * ANNOTATION_STRENGTH / 100);
                arrowToolAnnotationData.Outline.Width = this.annotationViewer.ImageMinSizeInDIP / 48 * ANNOTATION_STRENGTH / 100;
            }

            return arrowToolAnnotationData;
        }

        /// <summary>
        /// Die Anmerkungsdaten einer Elipsen-Anmerkung erstellen.
        /// </summary>
        /// <returns>Die Anmerkungsdaten der erstellten Elipsen-Anmerkung.</returns>
        private AnnotationData BuildAnnotationEllipse()
        {
            // The ellipse keeps a border and may rotate. ChangeColor later fills it with the
            // chosen color and ChangeStroke colors its outline; for a smaller image side of 960
            // DIP the outline is 15 wide.
            EllipseToolAnnotationData ellipseToolAnnotationData = new EllipseToolAnnotationData();
            {
                ellipseToolAnnotationData.Border = true;
                ellipseToolAnnotationData.CanRotate = true;
                ellipseToolAnnotationData.FillBrush = new AnnotationSolidBrush(Drawing.Color.Transparent);
                ellipseToolAnnotationData.Outline.Color = Drawing.Color.Transparent;
                ellipseToolAnnotationData.Outline.Width = this.annotationViewer.ImageMinSizeInDIP / 48 * ANNOTATION_STRENGTH / 100;
            }

            return ellipseToolAnnotationData;
        }

        /// <summary>
        /// Die Anmerkungsdaten einer Markierer-Anmerkung erstellen.
        /// </summary>
        /// <returns>Die Anmerkungsdaten der erstellten Markierer-Anmerkung.</returns>
        private AnnotationData BuildAnnotationHighlight()
        {
            // The highlight has no outline setup and starts with a transparent fill. ChangeColor
            // later gives it the chosen color at alpha 127, about half opacity, so the image stays
            // visible underneath.
            HighlightToolAnnotationData highlightToolAnnotationData = new HighlightToolAnnotationData();
            {
                highlightToolAnnotationData.Border = false;
                highlightToolAnnotationData.CanRotate = false;
                highlightToolAnnotationData.FillBrush = new AnnotationSolidBrush(Drawing.Color.Transparent);
            }

            return highlightToolAnnotationData;
        }

        /// <summary>
        /// Die Anmerkungsdaten einer Überschreiber-Anmerkung erstellen.
        /// </summary>
        /// <returns>Die Anmerkungsdaten der erstellten Überschreiber-Anmerkung.</returns>
        private AnnotationData BuildAnnotationMarker()
        {
            // The marker line is twice the pen width, for example 960 / 24 × 0.75 = 30 for a
            // smaller image side of 960 DIP. It cannot be resized or rotated, and ChangeColor
            // later paints its outline at alpha 127.
            MarkerToolAnnotationData markerToolAnnotationData = new MarkerToolAnnotationData();
            {
                markerToolAnnotationData.Border = false;
                markerToolAnnotationData.CanResize = false;
                markerToolAnnotationData.CanRotate = false;
                markerToolAnnotationData.Outline.Color = Drawing.Color.Transparent;
                markerToolAnnotationData.Outline.Width = this.annotationViewer.ImageMinSizeInDIP / 24 * ANNOTATION_STRENGTH / 100;
            }

            return markerToolAnnotationData;
        }

        /// <summary>
        /// Die Anmerkungsdaten einer Stift-Anmerkung erstellen.
        /// </summary>
        /// <returns>Die Anmerkungsdaten der erstellten Stift-Anmerkung.</returns>
        private AnnotationData BuildAnnotationPen()
        {
            // The pen line is half the marker width, 15 for a smaller image side of 960 DIP. Like
            // the marker it cannot be resized or rotated, and its outline gets the full chosen
            // color.
            PenToolAnnotationData penToolAnnotationData = new PenToolAnnotationData();
            {
                penToolAnnotationData.Border = false;
                penToolAnnotationData.CanResize = false;
                penToolAnnotationData.CanRotate = false;
                penToolAnnotationData.Outline.Color = Drawing.Color.Transparent;
                penToolAnnotationData.Outline.Width = this.annotationViewer.ImageMinSizeInDIP / 48 * ANNOTATION_STRENGTH / 100;
            }

            return penToolAnnotationData;
        }

        /// <summary>
        /// Die Anmerkungsdaten einer Text-Anmerkung erstellen.
        /// </summary>
        /// <returns>Die Anmerkungsdaten der erstellten Text-Anmerkung.</returns>
        private AnnotationData BuildAnnotationText()
        {
            // AutoSize is copied from ViewerAutoSizeTextAnnotation when the annotation is created,
            // so changing the property later does not alter text annotations that already exist.
            TextToolAnnotationData textToolAnnotationData = new TextToolAnnotationData()
            {
                AutoSize = this.ViewerAutoSizeTextAnnotation
            };
            {
                textToolAnnotationData.Border = true;
                textToolAnnotationData.CanRotate = false;
                // The font size follows the same rule as the arrow cap: 30 for a smaller image
                // side of 960 DIP. The font brush is transparent until ChangeColor sets it, and
                // the resource hint text is what the view shows until the user types.
                textToolAnnotationData.Font = new AnnotationFont(ViewerTextFont, this.annotationViewer.ImageMinSizeInDIP / 24 * ANNOTATION_STRENGTH / 100);
                textToolAnnotationData.FontBrush = new AnnotationSolidBrush(Drawing.Color.Transparent);
                textToolAnnotationData.Text = Properties.Resources.ImageViewer_TextEditingHint;
                // The padding is one sixth of the font size: 960 / 144 × 0.75 = 5 for a smaller
                // image side of 960 DIP.
                textToolAnnotationData.TextPadding = new PaddingF(this.annotationViewer.ImageMinSizeInDIP / (24 * 6) * ANNOTATION_STRENGTH / 100);
            }

            return textToolAnnotationData;
        }

        /// <summary>
        /// Die Farbe für eine Anmerkung festlegen.
        /// </summary>
        /// <param name="annotationView">Die Darstellung der Anmerkung.</param>
        /// <param name="color">Die Farbe.</param>
        private void ChangeColor(AnnotationView annotationView, Drawing.Color color)
        {
            ((IToolAnnotationData)annotationView.Data).Color = color;
            
            // The chosen color is first stored on the tool data, where UpdateOptions reads it
            // back, and then applied per type: arrow and pen outline, ellipse fill, highlight fill
            // at alpha 127, marker outline at alpha 127, and text font brush. For pure red, for
            // example, a highlight gets the fill ARGB(127, 255, 0, 0).
            if (annotationView.Data is ArrowToolAnnotationData)
                annotationView.Data.Outline.Color = color;
            else if (annotationView.Data is EllipseToolAnnotationData)
                annotationView.Data.FillBrush = new AnnotationSolidBrush(color);
            else if (annotationView.Data is HighlightToolAnnotationData)
                annotationView.Data.FillBrush = new AnnotationSolidBrush(Drawing.Color.FromArgb(127, color));
            else if (annotationView.Data is PenToolAnnotationData)
                annotationView.Data.Outline.Color = color;
            else if (annotationView.Data is MarkerToolAnnotationData)
                annotationView.Data.Outline.Color = Drawing.Color.FromArgb(127, color);
            else if (annotationView.Data is TextToolAnnotationData)
                ((TextToolAnnotationData)annotationView.Data).FontBrush = new AnnotationSolidBrush(color);
        }

        /// <summary>
        /// Die Farbe für alle ausgewählten und fokussierten Anmerkungen festlegen.
        /// </summary>
        /// <param name="color">Die Farbe.</param>
        private void ChangeColors(Drawing.Color color)
        {
            // The color goes to every selected view and then to the focused one. The focused view
            // is usually also selected, but applying the same assignments twice gives the same
            // result.
            SelectedAnnotationViewCollection selectedAnnotationViews = null;
            if ((selectedAnnotationViews = this.annotationViewer.SelectedAnnotations) != default)
                foreach (AnnotationView annotationView in selectedAnnotationViews)
                    this.ChangeColor(annotationView, color);
            AnnotationView focusedAnnotationView = null;
            if ((focusedAnnotationView = this.annotationViewer.FocusedAnnotationView) != default)
                this.ChangeColor(focusedAnnotationView, color);
        }

        /// <summary>
        /// Die Strich-Farbe für eine Anmerkung festlegen.
        /// </summary>
        /// <param name="annotationView">Die Darstellung der Anmerkung.</param>
        /// <param name="stroke">Die Farbe.</param>
        private void ChangeStroke(AnnotationView annotationView, Drawing.Color stroke)
        {
            ((IToolAnnotationData)annotationView.Data).Stroke = stroke;

            // The stroke is stored for every type, but among these types it only changes what is
            // drawn for an ellipse, by coloring its outline.
            if (annotationView.Data is EllipseToolAnnotationData)
                annotationView.Data.Outline.Color = stroke;
        }

        /// <summary>
        /// Die Strich-Farbe für alle ausgewählten und fokussierten Anmerkungen festlegen.
        /// </summary>
        /// <param name="stroke">Die Farbe.</param>
        private void ChangeStrokes(Drawing.Color stroke)
        {
            // Same pattern as ChangeColors: every selected view, then the focused view.
            SelectedAnnotationViewCollection selectedAnnotationViews = null;
            if ((selectedAnnotationViews = this.annotationViewer.SelectedAnnotations) != default)
                foreach (AnnotationView annotationView in selectedAnnotationViews)
                    this.ChangeStroke(annotationView, stroke);
            AnnotationView focusedAnnotationView = null;
            if ((focusedAnnotationView = this.annotationViewer.FocusedAnnotationView) != default)
                this.ChangeStroke(focusedAnnotationView, stroke);
        }
        
        /// <summary>
        /// Die selektierte Anmerkung aus dem AnnotationViewer der Bildanzeige entfernen.
        /// </summary>
        private void DeleteSelectedAnnotations()
        {
            // Removes and disposes the selected annotations or, when nothing is selected, the
            // focused one, then focuses and selects the last remaining view. Repeated Delete or
            // Backspace presses therefore remove annotations from the end of the collection one
            // after another.
            AnnotationDataCollection annotationDataCollection = null;
            if ((annotationDataCollection = this.annotationViewer.AnnotationDataCollection) != default)
            {
                SelectedAnnotationViewCollection selectedAnnotationViews = null;
                if ((selectedAnnotationViews = this.annotationViewer.SelectedAnnotations) != default)
                {
                    AnnotationData annotationData = null;
                    AnnotationView annotationView;
                    if (selectedAnnotationViews.Count > 0)
                    {
                        // Walking from the last index to the first keeps the not-yet-visited
                        // indices valid even if removing data also shrinks the selection
                        // collection.
                        for (int i = (selectedAnnotationViews.Count - 1); i >= 0; i--)
                        {
                            annotationData = selectedAnnotationViews[i].Data;
                            annotationDataCollection.Remove(annotationData);
                            // The data is disposed right after removal, so no reference to it may
                            // be kept or reused, including in the annotations baseline list, which
                            // holds separate clones.
                            annotationData.Dispose();
                        }
                        // Focus and selection are cleared before a new target is picked below, so
                        // neither one points at a deleted view.
                        this.annotationViewer.FocusedAnnotationView = default;
                        selectedAnnotationViews.Clear();
                    }
                    else if ((annotationData = this.annotationViewer.FocusedAnnotationData) != default)
                    {
                        annotationDataCollection.Remove(annotationData);
                        annotationData.Dispose();
                    }
                    // LastOrDefault returns null when the collection is now empty, which leaves
                    // nothing focused or selected.
                    if ((annotationView = this.annotationViewer.AnnotationViewCollection.LastOrDefault()) != default)
                    {
                        this.annotationViewer.FocusedAnnotationView = annotationView;
                        this.annotationViewer.SelectedAnnotations.Add(annotationView);
                    }
                }
            }
        }

        /// <summary>
        /// Das Werkzeug (der Bildanzeige) mit dem übergebenen Key ermitteln.
        /// </summary>
        /// <param name="key">Der Key des Werkzeugs der Bildanzeige.</param>
        /// <returns>Das Werkzeug mit dem übergebenen Key oder null falls nicht gefunden.</returns>
        private UIElement GetTool(Key key)
        {
            // Plain-letter shortcuts map to tool types: A arrow, E ellipse, H highlight, M marker,
            // P pen, S selection, T text. Any other key gives null.
            switch (key)
            {
                case Key.A:
                    return this.GetTool("Arrow");
                case Key.E:
                    return this.GetTool("Ellipse");
                case Key.H:
                    return this.GetTool("Highlight");
                case Key.M:
                    return this.GetTool("Marker");
                case Key.P:
                    return this.GetTool("Pen");
                case Key.S:
                    return this.GetTool("Selection");
                case Key.T:
                    return this.GetTool("Text");
                default:
                    return default;
            }
        }

        /// <summary>
        /// Das Werkzeug (der Bildanzeige) mit dem übergebenen Type ermitteln.
        /// </summary>
        /// <param name="toolType">Der Typ des Werkzeugs der Bildanzeige.</param>
        /// <returns>Das Werkzeug mit dem übergebenen Typ oder null falls nicht gefunden.</returns>
        private UIElement GetTool(string toolType)
        {
            // Linear search on the tool's attached ToolType value with an ordinal comparison;
            // returns null when no tool in StackPanelTools carries that type.
            foreach (UIElement tool in this.Tools)
                if (string.Equals(tool.GetPropertyToolType(), toolType))
                    return tool;
            return default;
        }

        /// <summary>
        /// Die übergebene Darstellung einer Anmerkung initialisieren.
        /// </summary>
        /// <param name="annotationView">Die Darstellung einer Anmerkung.</param>
        private void InitView(AnnotationView annotationView)
        {
            // Only tool views get the DPI scale, taken from ScaleX for both axes, and the
            // selection colors. Text views additionally receive the viewer itself and the text
            // colors and font, because they handle editing in place.
            if (annotationView is IToolAnnotationView)
            {
                ((IToolAnnotationView)annotationView).Scale = this.ScaleX;
                ((IToolAnnotationView)annotationView).SelectionBorderColor = this.ViewerSelectionBorderColor;
                ((IToolAnnotationView)annotationView).SelectionFillColor = this.ViewerSelectionFillColor;
            }
            if (annotationView is TextToolAnnotationView)
            {
                ((TextToolAnnotationView)annotationView).AnnotationViewer = this.annotationViewer;
                ((TextToolAnnotationView)annotationView).TextEditColor = this.ViewerTextEditColor;
                ((TextToolAnnotationView)annotationView).TextPlaceholderColor = this.ViewerTextPlaceholderColor;
                ((TextToolAnnotationView)annotationView).TextFont = this.ViewerTextFont;
            }
        }

        /// <summary>
        /// Den Popup zum Setzen von Farben verstecken.
        /// </summary>
        private void PopupColorHide()
        {
            // Besides the explicit hides, UpdateOption calls the color and stroke hides on every
            // option change, so picking any swatch closes both pickers.
            this.PopupColor.IsOpen = false;
        }

        /// <summary>
        /// Den Popup zum Exportieren des Bildes verstecken.
        /// </summary>
        private void PopupShareHide()
        {
            this.PopupShare.IsOpen = false;
        }
        
        /// <summary>
        /// Den Popup zum Setzen von Strichen verstecken.
        /// </summary>
        private void PopupStrokeHide()
        {
            this.PopupStroke.IsOpen = false;
        }

        /// <summary>
        /// Den Popup zum Setzen von Farben anzeigen.
        /// </summary>
        /// <param name="element">Das Element zu Positionierung des Popups.</param>
        private void PopupColorShow(UIElement element)
        {
            // The placement target is set before opening, so the popup appears next to the
            // current-value swatch that was clicked.
            this.PopupColor.PlacementTarget = element;
            this.PopupColor.IsOpen = true;
        }

        /// <summary>
        /// Den Popup zum Exportieren des Bildes anzeigen.
        /// </summary>
        /// <param name="element">Das Element zu Positionierung des Popups.</param>
        private void PopupShareShow(UIElement element)
        {
            // The share popup is anchored at the share tool, which UpdateTool passes in. Every
            // share action starts by hiding it again.
            this.PopupShare.PlacementTarget = element;
            this.PopupShare.IsOpen = true;
        }

        /// <summary>
        /// Den Popup zum Setzen von Strichen anzeigen.
        /// </summary>
        /// <param name="element">Das Element zu Positionierung des Popups.</param>
        private void PopupStrokeShow(UIElement element)
        {
            // The stroke popup is anchored at the current stroke swatch, which
            // OptionCurrent_Execute passes in.
            this.PopupStroke.PlacementTarget = element;
            this.PopupStroke.IsOpen = true;
        }
        
        /// <summary>
        /// Den Selektionsmodus aktivieren.
        /// </summary>
        private void ResetTool()
        {
            // Selecting the "Selection" tool through UpdateTool also restores the normal cursor
            // and clears focus and selection when no annotation is being built.
            this.UpdateTool(this.GetTool("Selection"));
        }

        /// <summary>
        /// Das Bild in einer Datei sichern.
        /// </summary>
        /// <param name="file">Die Datei in welcher das Bild gesichert werden soll.</param>
        /// <param name="imageFormat">Das zu verwendete Bildformat, default Drawing.Imaging.ImageFormat.Jpeg.</param>
        /// <returns>Die Datei in welcher das Bild gesichert wurde.</returns>
        public string SaveImage(string file = default, Drawing.Imaging.ImageFormat imageFormat = default, long quality = 100)
        {
            // The defaults are JPEG at quality 100 in the system temp folder under a name from
            // SaveImageFileName, so Window_Closing can find and delete the file later. The quality
            // is only applied on the JPEG path; other formats are written with GDI+ default
            // settings.
            if (imageFormat == default)
                imageFormat = Drawing.Imaging.ImageFormat.Jpeg;
            if (file == default)
                file = Path.Combine(Path.GetTempPath(), this.SaveImageFileName(imageFormat: imageFormat));

            // The Image getter creates a new flattened bitmap on each call, and this using
            // disposes it once it has been written.
            using (Drawing.Image image = this.Image)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    // JPEG is written with an explicit encoder and a quality parameter, while
                    // every other format uses the plain format overload.
                    if (imageFormat == Drawing.Imaging.ImageFormat.Jpeg)
                    {
                        using (Drawing.Imaging.EncoderParameters encoderParams = GetJpegEncoderParams(quality))
                        {
                            image.Save(file, GetJpegEncoder(), encoderParams);
                        }
                    }
                    else
                    {
                        image.Save(file, imageFormat);
                    }
                }
            }

            // Returns the path that was actually used, which is the generated temp path when no
            // file was given; ShareEMail attaches exactly this file.
            return file;
        }

        /// <summary>
        /// Den Namen der zu verwendenden Datei bestimmen.
        /// </summary>
        /// <param name="imageFormat">Das zu verwendete Bildformat, default Drawing.Imaging.ImageFormat.Jpeg.</param>
        /// <returns>Der Dateiname.</returns>
        public string SaveImageFileName(Drawing.Imaging.ImageFormat imageFormat = default)
        {
            // The extension is derived from the first entry of the matching GDI+ encoder's
            // extension list; for JPEG that list starts with "*.JPG", which becomes ".jpg". First
            // throws InvalidOperationException when no installed encoder matches the format.
            if (imageFormat == default)
                imageFormat = Drawing.Imaging.ImageFormat.Jpeg;

            // Erweiterung für gewähltes Bildformat festlegen
            string extension = Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(e => e.FormatID.Equals(imageFormat.Guid)).FilenameExtension.Split(';')[0].ToLower();
            // Strips the leading wildcard and then ensures a leading dot, so "*.PNG" and "PNG"
            // both end up as ".png" after the lower-casing above.
            if (extension.StartsWith("*"))
                extension = extension.Substring(1);
            if (!extension.StartsWith("."))
                extension = "." + extension;

            // The name is IMAGE_PREFIX plus a year-month-day_hour-minute-second-millisecond
            // timestamp. The millisecond part keeps quick successive exports apart, and the shared
            // prefix is what Window_Closing searches for in the temp folder.
            return IMAGE_PREFIX + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff") + extension;
        }

        /// <summary>
        /// Das Bild in die Zwischenablage kopieren.
        /// </summary>
        private void ShareCopy()
        {
            // Hides the share popup first, then puts a flattened copy on the clipboard; nothing is
            // copied when no image is loaded, and the local bitmap is disposed after the call.
            this.PopupShareHide();
            using (Drawing.Image image = this.Image)
            {
                if (image != default)
                    Forms.Clipboard.SetImage(image);
            }
        }

        /// <summary>
        /// Das Bild in einer E-Mail verwenden.
        /// </summary>
        /// <param name="eMailClientType">Der zu verwendende E-Mail-Client.</param>
        private async void ShareEMail(EMailClientTypes eMailClientType)
        {
            // As an async void method, it has to catch every exception itself, and the try covers
            // the awaited client lookup, saving and mail creation, all of which are logged.
            // Nothing is saved when no client of the requested type is returned.
            this.PopupShareHide();
            try
            {
                using (EMail.EMail email = new EMail.EMail())
                {
                    EMailClient eMailClient = null;
                    if ((eMailClient = await email.GetEMailClient(eMailClientType)) != null)
                    {
                        // The flattened image goes to a fresh JPEG in the temp folder and is
                        // attached as embedded content; the mail is created for display with no
                        // recipient or subject filled in from here.
                        String file = this.SaveImage();
                        EMailAttachment[] eMailAttachments = { new EMailAttachment() { Embedded = true, File = file } };
                        email.CreateEMail(eMailClient, "", "", eMailAttachments, display: true);
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Logger.ERROR(() => $"ImageViewer.{nameof(this.ShareEMail)}. Exception: {e}");
            }
        }

        /// <summary>
        /// Das Bild mit (einer anderen) Anwendung verwenden.
        /// </summary>
        private void ShareOpenWith()
        {
            this.PopupShareHide();
            // The continuation runs after 250 ms on the synchronization context captured here on
            // the UI thread, so the share popup hidden just above is closed before the dialog
            // opens, and WPF objects can be used inside the continuation.
            Task.Delay(250).ContinueWith(t =>
            {
                String file = this.SaveImage();

                // IntPtr um das aktuelle Fenster zu erhalten 
                IntPtr handle = new WindowInteropHelper(Window.GetWindow(this)).Handle;

                // Flags 0x04 | 0x20 = 0x24: OAIF_EXEC opens the file with the program the user
                // picks, and OAIF_HIDE_REGISTRATION hides the option to make that program the
                // default.
                OpenAsInfo info = new OpenAsInfo
                {
                    cszClass = string.Empty,
                    cszFile = file,
                    oaifInFlags = OpenAsInfoFlags.OAIF_EXEC | OpenAsInfoFlags.OAIF_HIDE_REGISTRATION
                };

                // Anwendung auswählen
                SHOpenWithDialog(handle, ref info);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Shell32 import of SHOpenWithDialog, marshalled as Unicode to match the wide-string
        /// fields of OpenAsInfo.
        /// </summary>
        [DllImport("SHELL32.DLL", CharSet = CharSet.Unicode)]
        static extern int SHOpenWithDialog(IntPtr hWndParent, ref OpenAsInfo oainfo);

        /// <summary>
        /// Sequential layout of file path, class and flags matches the shell's OPENASINFO
        /// structure; the two strings are passed as wide-character pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OpenAsInfo
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string cszFile;
            [MarshalAs(UnmanagedType.LPWStr)] public string cszClass;
            [MarshalAs(UnmanagedType.I4)] public OpenAsInfoFlags oaifInFlags;
        }

        /// <summary>
        /// Flag values as the shell defines them for OPENASINFO; only OAIF_EXEC and
        /// OAIF_HIDE_REGISTRATION are combined in this class.
        /// </summary>
        [Flags]
        private enum OpenAsInfoFlags
        {
            OAIF_ALLOW_REGISTRATION = 0x00000001,
            OAIF_REGISTER_EXT = 0x00000002,
            OAIF_EXEC = 0x00000004,
            OAIF_FORCE_REGISTRATION = 0x00000008,
            OAIF_HIDE_REGISTRATION = 0x00000020,
            OAIF_URL_PROTOCOL = 0x00000040,
            OAIF_FILE_IS_URI = 0x00000080
        }

        /// <summary>
        /// Das Speichern des Bildes in einer Datei anstoßen.
        /// </summary>
        private void ShareSave()
        {
            // Uses the same 250 ms deferral on the UI context as ShareOpenWith, so the popup is
            // closed before the modal save dialog appears.
            this.PopupShareHide();
            Task.Delay(250).ContinueWith(t =>
            {
                // The dialog opens in the user's Pictures folder with a generated name and a
                // filter and title taken from resources.
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                {
                    AddExtension = true,
                    CheckPathExists = true,
                    DefaultExt = ".jpg",
                    FileName = this.SaveImageFileName(),
                    Filter = Properties.Resources.ImageViewer_Share_SaveFilter,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                    Title = Properties.Resources.ImageViewer_Share_Save
                };
                // GetValueOrDefault turns a null dialog result into false. SaveImage is called
                // with only the chosen file name, so the data is encoded as JPEG whatever
                // extension the user types.
                if (saveFileDialog.ShowDialog(Window.GetWindow(this)).GetValueOrDefault())
                    this.SaveImage(saveFileDialog.FileName);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Alle Anmerkungen selektieren.
        /// </summary>
        /// <param name="e">Ereignisdaten.</param>
        private void SelectAllAnnotations(KeyEventArgs e)
        {
            // Replaces the selection with all views in collection order and leaves the focus
            // unchanged; with no annotations nothing happens. The key arguments are not read.
            AnnotationViewCollection annotationViews = null;
            SelectedAnnotationViewCollection selectedAnnotationViews = null;
            if ((annotationViews = this.annotationViewer.AnnotationViewCollection) != default && annotationViews.Count > 0)
                if ((selectedAnnotationViews = this.annotationViewer.SelectedAnnotations) != default)
                    selectedAnnotationViews.ClearAndAddRange(annotationViews.ToArray());

        }

        /// <summary>
        /// Die nächste Anmerkung selektieren.
        /// </summary>
        /// <param name="e">Ereignisdaten.</param>
        private void SelectNextAnnotation(KeyEventArgs e)
        {
            // With nothing selected, Tab focuses and selects the first annotation. Otherwise it
            // moves from the first selected view forward, or backward with Shift, wrapping at both
            // ends. With three views and index 2 selected, Tab gives 3, which equals the count and
            // wraps to 0, while Shift+Tab from index 0 gives -1, which wraps to 2.
            AnnotationViewCollection annotationViews = null;
            SelectedAnnotationViewCollection selectedAnnotationViews = null;
            if ((annotationViews = this.annotationViewer.AnnotationViewCollection) != default && annotationViews.Count > 0)
                if ((selectedAnnotationViews = this.annotationViewer.SelectedAnnotations) != default)
                    if (selectedAnnotationViews.Count.Equals(0))
                    {
                        this.annotationViewer.FocusedAnnotationView = annotationViews.First();
                        selectedAnnotationViews.Add(annotationViews.First());
                    }
                    else
                    {
                        AnnotationView selectedAnnotationView = null;
                        if ((selectedAnnotationView = selectedAnnotationViews.FirstOrDefault()) != default)
                        {
                            int index = annotationViews.IndexOf(selectedAnnotationView);
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                            {
                                if ((index -= 1) < 0)
                                    index = (annotationViews.Count - 1);
                            }
                            else if ((index += 1).Equals(annotationViews.Count))
                                index = 0;
                            this.annotationViewer.FocusedAnnotationView = annotationViews[index];
                            // ClearAndAddRange leaves exactly one selected view, so a
                            // multi-selection collapses to the single next annotation.
                            selectedAnnotationViews.ClearAndAddRange(annotationViews[index]);
                        }
                    }
        }

        /// <summary>
        /// Das übergebene Element als selektiert markieren falls es eine Tool- oder Option-Element ist.
        /// </summary>
        /// <param name="child">Das zu prüfende Element.</param>
        /// <param name="valueType">Der Werttyp des Elements.</param>
        private void UpdateOption(UIElement child, string valueType)
        {
            // Both pickers close on any option change. The clicked option must be a Decorator
            // wrapping a Border; its background is copied into the inner Border of the
            // current-value swatch for its value type, and the swatch's own child is shown only
            // when the option's Border has a child, hidden otherwise.
            this.PopupColorHide();
            this.PopupStrokeHide();
            if (child is Decorator)
            {
                Border childBorder = null;
                if ((childBorder = ((Decorator)child).Child as Border) != default)
                {
                    Border borderCurrent = null;
                    // Each value type has its own current-value swatch, so the general, ellipse,
                    // opaque and text color groups show their last choice independently of each
                    // other and of the stroke.
                    switch (valueType)
                    {
                        case "color":
                            borderCurrent = this.BorderCurrentColor;
                            break;
                        case "colorEllipse":
                            borderCurrent = this.BorderCurrentColorEllipse;
                            break;
                        case "colorOpaque":
                            borderCurrent = this.BorderCurrentColorOpaque;
                            break;
                        case "colorText":
                            borderCurrent = this.BorderCurrentColorText;
                            break;
                        case "stroke":
                            borderCurrent = this.BorderCurrentStroke;
                            break;
                    }
                    Border borderCurrentCurrent = null;
                    if ((borderCurrentCurrent = borderCurrent.Child as Border) != default)
                    {
                        borderCurrentCurrent.Background = childBorder.Background;
                        if (borderCurrentCurrent.Child != default)
                            borderCurrentCurrent.Child.Visibility = (childBorder.Child == default) ? Visibility.Hidden : Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Die selektierten und nicht zum Zeitpunkt des Hinzufügens einer Anmerkung verfügbaren Werkzeugoption selektieren.
        /// </summary>
        private void UpdateOptions()
        {
            // Collects the distinct colors, strokes and tool types of all initialized selected
            // annotations and the focused one. Named colors are recorded by name and others by
            // HTML string, the same form the option Value strings use, so the two can be compared
            // later.
            HashSet<string> selectedValuesColor = new HashSet<string>();
            HashSet<string> selectedValuesStroke = new HashSet<string>();
            HashSet<string> selectedToolTypes = new HashSet<string>();
            SelectedAnnotationViewCollection selectedAnnotationViews = null;
            if ((selectedAnnotationViews = this.annotationViewer.SelectedAnnotations) != default)
                foreach (AnnotationView selectedAnnotationView in selectedAnnotationViews)
                    if (((IToolAnnotationData)selectedAnnotationView.Data).IsInitialized)
                    {
                        // ColorTranslator.ToHtml drops the alpha channel. The compared value is
                        // the raw option color stored by ChangeColor and not the alpha-127 fill,
                        // so a highlight still matches its swatch.
                        if (((IToolAnnotationData)selectedAnnotationView.Data).Color.IsNamedColor)
                            selectedValuesColor.Add(((IToolAnnotationData)selectedAnnotationView.Data).Color.Name);
                        else
                            selectedValuesColor.Add(Drawing.ColorTranslator.ToHtml(((IToolAnnotationData)selectedAnnotationView.Data).Color));
                        if (((IToolAnnotationData)selectedAnnotationView.Data).Stroke.IsNamedColor)
                            selectedValuesStroke.Add(((IToolAnnotationData)selectedAnnotationView.Data).Stroke.Name);
                        else
                            selectedValuesStroke.Add(Drawing.ColorTranslator.ToHtml(((IToolAnnotationData)selectedAnnotationView.Data).Stroke));
                        // The type name from the enum has to match the entries in each option's
                        // ForToolTypes list for the matching below to find the option group.
                        selectedToolTypes.Add(Enum.GetName(typeof(ImageViewerAnnotations.AnnotationTypes), ((IToolAnnotationData)selectedAnnotationView.Data).Type));
                    }
            AnnotationView annotationView = null;
            if ((annotationView = this.annotationViewer.FocusedAnnotationView) != default)
                if (((IToolAnnotationData)annotationView.Data).IsInitialized)
                {
                    if (((IToolAnnotationData)annotationView.Data).Color.IsNamedColor)
                        selectedValuesColor.Add(((IToolAnnotationData)annotationView.Data).Color.Name);
                    else
                        selectedValuesColor.Add(Drawing.ColorTranslator.ToHtml(((IToolAnnotationData)annotationView.Data).Color));
                    if (((IToolAnnotationData)annotationView.Data).Stroke.IsNamedColor)
                        selectedValuesStroke.Add(((IToolAnnotationData)annotationView.Data).Stroke.Name);
                    else
                        selectedValuesStroke.Add(Drawing.ColorTranslator.ToHtml(((IToolAnnotationData)annotationView.Data).Stroke));
                    selectedToolTypes.Add(Enum.GetName(typeof(ImageViewerAnnotations.AnnotationTypes), ((IToolAnnotationData)annotationView.Data).Type));
                }
            // Each group of options is identified by its joined ForToolTypes string, for example
            // "Arrow,Pen". The set collects every group that serves any of the selected tool
            // types.
            HashSet<string> selectedOptionsForToolTypes = new HashSet<string>();
            foreach (string selectedToolType in selectedToolTypes)
                foreach (UIElement option in this.Options)
                    if (option.IsToolOrOption() && !option.GetPropertyIsForFocusedAnnotationOnly())
                    {
                        string[] toolTypes = option.GetPropertyForToolTypes();
                        if (toolTypes.Contains(selectedToolType))
                            selectedOptionsForToolTypes.Add(string.Join(",", toolTypes));
                    }
            // No group means no initialized annotation is involved, so the options fall back to
            // the panel state of the currently selected tool through UpdateTool.
            if (selectedOptionsForToolTypes.Count.Equals(0))
                this.UpdateTool(this.SelectedTool);
            else if (selectedOptionsForToolTypes.Count.Equals(1))
            {
                foreach (UIElement option in this.Options)
                    if (option.IsToolOrOption() && !option.GetPropertyIsForFocusedAnnotationOnly())
                    {
                        string forToolTypesString = string.Join(",", option.GetPropertyForToolTypes());
                        string value = option.GetPropertyValue();
                        string valueType = option.GetPropertyValueType();
                        if (forToolTypesString.Equals(selectedOptionsForToolTypes.First()))
                            option.SetVisible();
                        else
                            option.SetCollapsed();
                        if (valueType.Equals("color") || valueType.Equals("colorEllipse") || valueType.Equals("colorOpaque") || valueType.Equals("colorText"))
                            if (selectedValuesColor.Count.Equals(1))
                            {
                                // The comparison ignores case, so an option value "red" matches
                                // the recorded name "Red".
                                if (value.Equals(selectedValuesColor.First(), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    option.SetSelected();
                                    this.UpdateOption(option, valueType);
                                }
                                else
                                    option.SetUnselected();
                            }
                            else
                                option.SetUnselected();
                        if (valueType.Equals("stroke"))
                            if (selectedValuesStroke.Count.Equals(1))
                            {
                                if (value.Equals(selectedValuesStroke.First(), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    option.SetSelected();
                                    this.UpdateOption(option, valueType);
                                }
                                else
                                    option.SetUnselected();
                            }
                            else
                                option.SetUnselected();
                    }
            }
            else
                foreach (UIElement option in this.Options)
                    if (option.IsToolOrOption())
                        option.SetCollapsed();
        }

        /// <summary>
        /// Die selektierten und nicht zum Zeitpunkt des Hinzufügens einer Anmerkung verfügbaren Werkzeugoption selektieren.
        /// </summary>
        /// <param name="force">Erzwingung der Änderung, zum Beispiel ob ein fokussiertes Objekt gerade gebaut wird oder nicht.</param>
        private void UpdateOptionsForFocusedAnnotation(bool force = false)
        {
            // Focused-only options are hidden while nothing is focused. With a focus, they are
            // refreshed unless an annotation is being built and force is false, in which case
            // their visibility is left as it is until the next focus change.
            foreach (UIElement option in this.Options)
                if (option.IsToolOrOption() && option.GetPropertyIsForFocusedAnnotationOnly())
                    if (this.annotationViewer.FocusedAnnotationView == default)
                        option.SetCollapsed();
                    else if (force || !this.annotationViewer.IsAnnotationBuilding)
                    {
                        string value = null;
                        string valueType = null;
                        if ((value = option.GetPropertyValue()) != default)
                            if ((valueType = option.GetPropertyValueType()) != default)
                                switch (valueType)
                                {
                                    case "edit":
                                        // The Delete edit option follows ViewerShowOptionDelete.
                                        // Any other edit value is shown unconditionally through
                                        // the fall-through below.
                                        if (value == "Delete")
                                            if (this.ViewerShowOptionDelete)
                                            {
                                                option.SetVisible();
                                                continue;
                                            }
                                            else
                                            {
                                                option.SetCollapsed();
                                                continue;
                                            }
                                        option.SetVisible();
                                        continue;
                                    case "position":
                                        // Back and Front follow ViewerShowOptionPosition; other
                                        // position values, and value types other than edit and
                                        // position, are shown.
                                        if (value == "Back" || value == "Front")
                                            if (this.ViewerShowOptionPosition)
                                            {
                                                option.SetVisible();
                                                continue;
                                            }
                                            else
                                            {
                                                option.SetCollapsed();
                                                continue;
                                            }
                                        option.SetVisible();
                                        continue;
                                }
                        option.SetVisible();
                    }
        }

        /// <summary>
        /// Das übergebene Element als selektiert markieren falls es eine Tool-Element ist.
        /// </summary>
        /// <param name="tool">Das zu prüfende Element.</param>
        private void UpdateTool(UIElement tool)
        {
            // A selectable tool becomes the only selected tool; then the cursor is chosen, focus
            // and selection are cleared unless a build is running, and the option panels are
            // rebuilt for that tool. Non-selectable tools act as buttons: ImageShare opens the
            // share popup and ImageZoom toggles the zoom. The tool argument must not be null.
            var toolType = tool.GetPropertyToolType();

            if (tool.GetPropertyIsSelectable())
            {
                // andere Tools deselektieren und selektieren des aktuellen Tools
                foreach (UIElement element in this.Tools)
                    if (element.GetPropertyIsSelectable())
                        if (tool == element)
                            element.SetSelected();
                        else
                            element.SetUnselected();
                // auf dem ImageViewer ein Fadenkreuz oder ein normale Mauszeiger anzeigen
                if (toolType.Equals("Selection"))
                {
                    // The cursor override is only written when it has to change: Selection removes
                    // the crosshair, and every drawing tool sets it. MouseDown later accepts a new
                    // drawing only while the viewer shows the crosshair or the default cursor.
                    if (this.annotationViewer.OverrideCursor == Forms.Cursors.Cross)
                        this.annotationViewer.OverrideCursor = default;
                }
                else if (this.annotationViewer.OverrideCursor != Forms.Cursors.Cross)
                    this.annotationViewer.OverrideCursor = Forms.Cursors.Cross;
                // UpdateTool is also called from AnnotationViewer_AnnotationBuildingStarted; this
                // guard keeps the focus and selection of the annotation being built while the
                // panels are refreshed.
                if (!this.annotationViewer.IsAnnotationBuilding)
                {
                    this.annotationViewer.FocusedAnnotationView = default;
                    this.annotationViewer.SelectedAnnotations.Clear();
                }
                // alle anderen Optionen deselektieren und die vorher verwendeten / festgelegten selektieren
                foreach (UIElement option in this.Options)
                    if (option.IsToolOrOption() && !option.GetPropertyIsForFocusedAnnotationOnly())
                    {
                        string[] toolTypes = option.GetPropertyForToolTypes();
                        bool isDefault = option.GetPropertyIsDefault();
                        string value = option.GetPropertyValue();
                        string valueType = option.GetPropertyValueType();
                        // Options appear only when their ForToolTypes list contains the tool type,
                        // so switching from arrow to text swaps the visible swatch groups.
                        if (toolTypes.Contains(toolType))
                            option.SetVisible();
                        else
                            option.SetCollapsed();
                        // A value remembered by Option_Execute wins over the option's IsDefault
                        // flag. After choosing "Red", selectedValues["color"] holds "Red", and any
                        // tool whose color swatches include "Red" keeps it marked. This comparison
                        // is ordinal and case-sensitive.
                        if (this.selectedValues.ContainsKey(valueType))
                        {
                            if (this.selectedValues[valueType].Equals(value))
                            {
                                option.SetSelected();
                                this.UpdateOption(option, valueType);
                            }
                            else
                                option.SetUnselected();
                        }
                        else if (isDefault)
                        {
                            option.SetSelected();
                            this.UpdateOption(option, valueType);
                        }
                        else
                            option.SetUnselected();
                    }
            }
            else if (toolType == "ImageShare")
                this.PopupShareShow(tool);
            else if (toolType == "ImageZoom")
                this.Zoom(toggle: true);
        }

        /// <summary>
        /// Vergrößert / verkleinert eine Zoom-Anzeige des Bildes.
        /// </summary>
        /// <param name="toggle">Soll auf Zoom nach Fenster bzw. normal umgeschaltet werden true oder nicht false.</param>
        private void Zoom(bool toggle = false)
        {
            // Zoom-Modus festlegen
            if (toggle)
            {
                // alle selektieren Anmerkungen immer deselektieren
                this.annotationViewer.EndAnnotationTextEditing();
                // Ending text editing first commits any text being typed before the size mode
                // changes. The toggle switches between BestFit and Normal (100 %).
                if (this.annotationViewer.SizeMode == Vintasoft.Imaging.UI.ImageSizeMode.BestFit)
                    this.annotationViewer.SizeMode = Vintasoft.Imaging.UI.ImageSizeMode.Normal;
                else
                    this.annotationViewer.SizeMode = Vintasoft.Imaging.UI.ImageSizeMode.BestFit;
            }
            else
            {
                // Without toggling, BestFit is tried first and replaced by Normal when it would
                // enlarge the image. A 400-pixel-wide image in an 800-pixel viewer gives
                // ViewerZoom 2, so it is shown at its native size instead of being stretched.
                this.annotationViewer.SizeMode = Vintasoft.Imaging.UI.ImageSizeMode.BestFit;
                if (this.annotationViewer.ViewerZoom > 1)
                    this.annotationViewer.SizeMode = Vintasoft.Imaging.UI.ImageSizeMode.Normal;
            }
            // Scroll-Modus festlegen
            if (this.annotationViewer.SizeMode == Vintasoft.Imaging.UI.ImageSizeMode.BestFit)
            {
                // Scrollbars are only enabled in Normal mode, where the image can exceed the
                // viewer. The two zoom borders swap so that only the button for the other mode is
                // visible.
                this.annotationViewer.HorizontalScroll.Enabled = this.annotationViewer.VerticalScroll.Enabled = false;
                this.BorderZoomBestFit.Visibility = Visibility.Collapsed;
                this.BorderZoomNormal.Visibility = Visibility.Visible;
            }
            else
            {
                this.annotationViewer.HorizontalScroll.Enabled = this.annotationViewer.VerticalScroll.Enabled = true;
                this.BorderZoomBestFit.Visibility = Visibility.Visible;
                this.BorderZoomNormal.Visibility = Visibility.Collapsed;
            }
            // Returning focus to the viewer lets keys and mouse wheel input reach it after a
            // toolbar click.
            if (this.annotationViewer.CanFocus)
                this.annotationViewer.Focus();
        }

        /// <summary>
        /// Den JPEG Bild-Encoder zurückgeben.
        /// </summary>
        /// <returns>Der Bild-Encoder, falls nicht gefunden, dann default.</returns>
        private static Drawing.Imaging.ImageCodecInfo GetJpegEncoder()
        {
            // Returns the first installed GDI+ encoder whose format ID is JPEG, or null when there
            // is none.
            return Drawing.Imaging.ImageCodecInfo.GetImageEncoders().FirstOrDefault(e => e.FormatID == Drawing.Imaging.ImageFormat.Jpeg.Guid);
        }

        /// <summary>
        /// Die Parameter des JPEG Bild-Encoder zurückgeben.
        /// </summary>
        /// <returns>Die Parameter des Bild-Encoder, falls nicht gefunden, dann default.</returns>
        private static Drawing.Imaging.EncoderParameters GetJpegEncoderParams(long quality)
        {
            // One parameter is enough: Encoder.Quality with a long value, which is the value type
            // the GDI+ JPEG encoder expects; 100 is the highest quality and lower values compress
            // more.
            Drawing.Imaging.EncoderParameters result = new Drawing.Imaging.EncoderParameters(1);
            result.Param[0] = new Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            return result;
        }
        #endregion

        #region Ereignisse

        /// <summary>
        /// Des Anfang des Anmerkungsbaus.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_AnnotationBuildingStarted(object sender, AnnotationViewEventArgs e)
        {
            // IsInitialized makes this setup run once per annotation, even if building restarts.
            // The minimum drag distance scales with the zoom: at ViewerZoom 1.5 an arrow needs
            // Math.Round(37.5) = 38 pixels (rounding to even) and a text needs 75.
            if (!((IToolAnnotationData)e.AnnotationView.Data).IsInitialized)
            {
                ((IToolAnnotationData)e.AnnotationView.Data).IsInitialized = true;

                this.annotationMinSize = (int)Math.Round(this.annotationViewer.ViewerZoom * (e.AnnotationView.Data is TextToolAnnotationData ? 50 : 25));
                this.annotationMinSizeReached = false;
                // The type is stored for the mouse handlers, which decide by it whether to finish,
                // keep or cancel the build.
                this.annotationType = ((IToolAnnotationData)e.AnnotationView.Data).Type;

                // The options are refreshed for the active tool before colors are read, so each
                // selected swatch is either the remembered or the default value of its value type.
                this.UpdateTool(this.SelectedTool);
                foreach (UIElement option in this.Options)
                    if (option.IsToolOrOption())
                    {
                        string value = null;
                        string valueType = null;
                        if ((value = option.GetPropertyValue()) != default)
                            if ((valueType = option.GetPropertyValueType()) != default)
                                switch (valueType)
                                {
                                    case "color":
                                    case "colorEllipse":
                                    case "colorOpaque":
                                    case "colorText":
                                        // Every selected color option of any color group is
                                        // applied in Options order, so when several groups have a
                                        // selected swatch, the last one in the panels determines
                                        // the color. Values starting with "#" are parsed as HTML
                                        // colors and all others as color names.
                                        if (option.IsSelected())
                                            if (value.StartsWith("#"))
                                                this.ChangeColor(e.AnnotationView, Drawing.ColorTranslator.FromHtml(value));
                                            else
                                                this.ChangeColor(e.AnnotationView, Drawing.Color.FromName(value));
                                        break;
                                    case "stroke":
                                        // Strokes follow the same rule: every selected stroke
                                        // option is applied in order and the last one decides.
                                        if (option.IsSelected())
                                            if (value.StartsWith("#"))
                                                this.ChangeStroke(e.AnnotationView, Drawing.ColorTranslator.FromHtml(value));
                                            else
                                                this.ChangeStroke(e.AnnotationView, Drawing.Color.FromName(value));
                                        break;
                                }
                    }
            }
        }

        /// <summary>
        /// Des Ende des Anmerkungsbaus.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_AnnotationBuildingFinished(object sender, AnnotationViewEventArgs e)
        {
            // When the drag never reached the minimum size, the annotation was placed by a click
            // and gets default geometry at the mouse-up point, converted to image DIP. A text
            // annotation is moved right and down by half its size from that point; the other types
            // are placed at the point itself.
            if (!this.annotationMinSizeReached)
            {
                Drawing.PointF point = this.annotationViewer.ClientPointToImagePointInDIP(this.mouseUpLocation);
                if (e.AnnotationView.Data is TextToolAnnotationData)
                    e.AnnotationView.Data.Location = new Drawing.PointF(point.X + e.AnnotationView.Data.Size.Width / 2, point.Y + e.AnnotationView.Data.Size.Height / 2);
                else
                    e.AnnotationView.Data.Location = point;
                // Default sizes are fractions of the original image divided by the viewer's image
                // scale. For a 1200 × 800 image at scale 1, an arrow gets 300 × 100, and an
                // ellipse or highlight gets 300 × 200.
                if (e.AnnotationView.Data is ArrowToolAnnotationData)
                    e.AnnotationView.Data.Size = new Drawing.SizeF(this.image.Width / 4f / this.annotationViewer.ImageScaleX, this.image.Height / 8f / this.annotationViewer.ImageScaleY);
                else if (e.AnnotationView.Data is EllipseToolAnnotationData || e.AnnotationView.Data is HighlightToolAnnotationData)
                    e.AnnotationView.Data.Size = new Drawing.SizeF(this.image.Width / 4f / this.annotationViewer.ImageScaleX, this.image.Height / 4f / this.annotationViewer.ImageScaleY);
                else if (e.AnnotationView.Data is MarkerToolAnnotationData || e.AnnotationView.Data is PenToolAnnotationData)
                {
                    // Marker and pen clicks replace the point list with 360 points on a circle of
                    // radius width / 4 around the origin, which gives a dot. A marker 30 wide
                    // gives a radius of 7.5.
                    float width = e.AnnotationView.Data.Outline.Width / 4;
                    ((LinesAnnotationData)e.AnnotationView.Data).Points.Clear();
                    for (double i = 0; i < 360; i++)
                        ((LinesAnnotationData)e.AnnotationView.Data).Points.Add(new Drawing.PointF((float)Math.Sin(i) * width, (float)Math.Cos(i) * width));
                }
            }

            // Only a dragged annotation whose type is in ViewerResetToolAfterAnnotations switches
            // back to the selection tool; a click-placed one keeps the drawing tool active.
            if (this.annotationMinSizeReached && this.ViewerResetToolAfterAnnotations != default && this.ViewerResetToolAfterAnnotations.Contains(((IToolAnnotationData)e.AnnotationView.Data).Type))
                this.ResetTool();

            // Task.Delay(1) with the UI context runs the rest after the viewer has finished
            // handling this event; focus and selection are then cleared, and the data is marked
            // Finished.
            Task.Delay(1).ContinueWith(t =>
            {
                this.annotationViewer.FocusedAnnotationView = default;

                SelectedAnnotationViewCollection selectedAnnotationViews = null;
                if ((selectedAnnotationViews = this.annotationViewer.SelectedAnnotations) != default && selectedAnnotationViews.Count > 0)
                    selectedAnnotationViews.Clear();

                ((IToolAnnotationData)e.AnnotationView.Data).Finished = true;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Das (in der Bildanzeige übliche) Löschen der selektierten Anmerkung / en.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_DeleteKeyPressed(object sender, Forms.KeyEventArgs e)
        {
            // Marking the key handled leaves deletion to DeleteSelectedAnnotations, which also
            // focuses and selects the next remaining annotation.
            this.DeleteSelectedAnnotations();
            e.Handled = true;
        }

        /// <summary>
        /// Das Ändern der fokussierten Anmerkungsdarstellung.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_FocusedAnnotationViewChanged(object sender, AnnotationViewChangedEventArgs e)
        {
            // Focus changes decide whether the focused-only options (delete, back, front) are
            // visible.
            this.UpdateOptionsForFocusedAnnotation();
        }

        /// <summary>
        /// Das Aufzeigen eines neuen Bilds.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_ImageLoaded(object sender, ImageLoadedEventArgs e)
        {
            // Every newly loaded image starts in BestFit, or at 100 % if fitting would enlarge it.
            this.Zoom();
        }

        /// <summary>
        /// Die Anzeige des Buttons per Button_Execute nur aktivieren falls die ImageCollection nicht leer ist.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_Images_ImageCollectionChanged(object sender, ImageCollectionChangeEventArgs e)
        { this.ButtonApply.IsEnabled = this.StackPanelImage.IsEnabled = this.StackPanelOptions.IsEnabled = this.StackPanelTools.IsEnabled = (this.annotationViewer.Images.Count > 0); }

        /// <summary>
        /// Der Mausklick des AnnotationViewer.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_MouseDown(object sender, Forms.MouseEventArgs e)
        {
            // A left click with a drawing tool, while the viewer shows the crosshair or the
            // default cursor, first only clears an existing selection; the next click records the
            // down location and starts a new annotation. Any other cursor leaves the click
            // entirely to the viewer.
            UIElement selectedTool = null;
            if ((selectedTool = this.SelectedTool) != default)
            {
                string toolType = selectedTool.GetPropertyToolType();
                if (!toolType.Equals("Selection"))
                    if (this.annotationViewer.Cursor == Forms.Cursors.Cross || this.annotationViewer.Cursor == Forms.Cursors.Default)
                        if (e.Button == Forms.MouseButtons.Left)
                        {
                            SelectedAnnotationViewCollection selectedAnnotationViews = null;
                            if ((selectedAnnotationViews = this.annotationViewer.SelectedAnnotations) != default && selectedAnnotationViews.Count > 0)
                                selectedAnnotationViews.Clear();
                            else
                            {
                                this.mouseDownLocation = e.Location;
                                if (toolType == "Arrow" || toolType == "Ellipse" || toolType == "Highlight" || toolType == "Marker" || toolType == "Pen" || toolType == "Text")
                                    this.AddAnnotation(toolType);
                            }
                        }
            }
        }

        /// <summary>
        /// Die Mausbewegung des AnnotationViewer.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_MouseMove(object sender, Forms.MouseEventArgs e)
        {
            // Only left-button drags during a build are measured, on either axis from the
            // mouse-down point. With annotationMinSize 25, a move from (100, 100) to (120, 130)
            // has dy = 30 ≥ 25, so the size counts as reached. Marker and pen keep the flag once
            // it is set, because a freehand stroke may return near its start; other types
            // recompute it on every move.
            if (e.Button == Forms.MouseButtons.Left && this.annotationViewer.IsAnnotationBuilding)
                if (this.annotationType == ImageViewerAnnotations.AnnotationTypes.Marker || this.annotationType == ImageViewerAnnotations.AnnotationTypes.Pen)
                    this.annotationMinSizeReached |= (Math.Abs(this.mouseDownLocation.X - e.Location.X) >= this.annotationMinSize || Math.Abs(this.mouseDownLocation.Y - e.Location.Y) >= this.annotationMinSize);
                else
                    this.annotationMinSizeReached = (Math.Abs(this.mouseDownLocation.X - e.Location.X) >= this.annotationMinSize || Math.Abs(this.mouseDownLocation.Y - e.Location.Y) >= this.annotationMinSize);
        }

        /// <summary>
        /// Das Mausende des AnnotationViewer.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_MouseUp(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Left && this.annotationViewer.IsAnnotationBuilding)
            {
                // The mouse-up position is what AnnotationViewer_AnnotationBuildingFinished uses
                // to place a click-sized annotation, so it is stored before any finish or cancel
                // below.
                this.mouseUpLocation = e.Location;
                if (this.annotationMinSizeReached)
                {
                    // Freehand marker and pen builds are finished explicitly on mouse-up; other
                    // dragged types are left to the viewer to complete.
                    if (this.annotationType == ImageViewerAnnotations.AnnotationTypes.Marker || this.annotationType == ImageViewerAnnotations.AnnotationTypes.Pen)
                        this.annotationViewer.FinishAnnotationBuilding();
                }
                else if (this.annotationType == ImageViewerAnnotations.AnnotationTypes.Text)
                {
                    if (!this.ViewerAutoSizeTextAnnotation)
                        this.annotationViewer.CancelAnnotationBuilding();
                }
                else if (!this.ViewerInsertAnnotationOnMouseClick)
                    this.annotationViewer.CancelAnnotationBuilding();
            }
        }

        /// <summary>
        /// Auswahländerung im AnnotationViewer.
        /// </summary>
        /// <param name="sender">Der AnnotationViewer welcher diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void AnnotationViewer_SelectedAnnotations_Changed(object sender, EventArgs e)
        {
            // During a build the option panels are driven from
            // AnnotationViewer_AnnotationBuildingStarted through UpdateTool, so selection changes
            // caused by the build itself do not rebuild them.
            if (!this.annotationViewer.IsAnnotationBuilding)
                this.UpdateOptions();
        }

        /// <summary>
        /// Das Klicken des Apply-/ OK-Buttons.
        /// </summary>
        /// <param name="sender">Das Steuerelement, welches diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void Button_Execute(object sender, RoutedEventArgs e)
        {
            // Buttons are told apart by their XAML names. Apply raises the Apply event through a
            // local copy of the delegate, which is checked for null first.
            switch (((Button)sender).Name)
            {
                case "ButtonApply":
                    EventHandler eventHandler = null;
                    if ((eventHandler = this.Apply) != default)
                        eventHandler(this, EventArgs.Empty);
                    break;

                case "ButtonCancel":
                    // Cancel aborts a running build and closes the hosting window with
                    // windowClosedByCancel set, which Window_Closing reads when it decides whether
                    // to restore the baseline annotations.
                    if (this.annotationViewer.IsAnnotationBuilding)
                        this.annotationViewer.CancelAnnotationBuilding();
                    Window window = null;
                    if ((window = Window.GetWindow(this)) != default)
                    {
                        this.windowClosedByCancel = true;
                        window.Close();
                    }
                    break;
            }
        }

        /// <summary>
        /// Die Verarbeitung von Nachricht des Fensters.
        /// </summary>
        /// <param name="hwnd">Die Fensterprozedur, die diese Nachricht empfangen hat.</param>
        /// <param name="msg">Die Nachricht.</param>
        /// <param name="wParam">Zusatzinformationen.</param>
        /// <param name="lParam">Zusatzinformationen.</param>
        /// <param name="handled">Gibt an, ob die Fensterprozedur die Nachricht verarbeitet hat (true) oder nicht (false).</param>
        /// <returns></returns>
        private IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Windows uses the low four bits of the SC_* value in wParam internally, so the value
            // is masked with 0xFFF0 before the comparison. For example 0xF063 & 0xFFF0 gives
            // 0xF060, which is SC_CLOSE.
            if (msg == WM_SYSCOMMAND)
                if ((wParam.ToInt32() & 0xfff0) == SC_CLOSE)
                    this.windowClosedBySysCommandClose = true;
            // The hook only observes the message; handled stays false so the window still
            // processes the close normally.
            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Das Laden der Bildanzeige.
        /// </summary>
        /// <param name="sender">Das Steuerelement, welches diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void ImageViewerControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = null;
            if ((window = Window.GetWindow(this)) != default)
            {
                // The rotation handle radius follows the DPI, for example 5 × 1.25 = 6.25 at 125
                // %. This is set here because ScaleX needs the control to be connected to a
                // window.
                this.annotationViewer.AnnotationVisualTool.RotationPoint.InteractionRadius = this.annotationViewer.AnnotationVisualTool.RotationPoint.Radius = 5 * this.ScaleX;

                // AvailableEMailClientTypes is a flags value. Notes | Outlook shows both e-mail
                // buttons and the separator, a single type shows only its button, and None hides
                // both buttons and the separator.
                this.availableEMailClientTypes = EMail.EMail.AvailableEMailClientTypes;
                this.ButtonShareEMailNotes.Visibility = ((this.availableEMailClientTypes & EMailClientTypes.Notes) == EMailClientTypes.Notes) ? Visibility.Visible : Visibility.Collapsed;
                this.ButtonShareEMailOutlook.Visibility = ((this.availableEMailClientTypes & EMailClientTypes.Outlook) == EMailClientTypes.Outlook) ? Visibility.Visible : Visibility.Collapsed;
                this.SeparatorShareEMail.Visibility = (this.availableEMailClientTypes == EMailClientTypes.None) ? Visibility.Collapsed : Visibility.Visible;

                // The window's message hook, closing, visibility and key handlers are attached
                // here, and Window_Closing detaches them when the close goes ahead.
                this.hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
                this.hwndSource.AddHook(HwndSourceHook);
                window.Closing += this.Window_Closing;
                window.IsVisibleChanged += this.Window_IsVisibleChanged;
                window.KeyDown += this.Window_KeyDown;
            }
        }
        
        /// <summary>
        /// Das Klicken einer Option.
        /// </summary>
        /// <param name="sender">Das Steuerelement, welches diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void Option_Execute(object sender, MouseButtonEventArgs e)
        {
            // Options marked focused-only act as commands on the current annotation: Delete
            // removes it, and Back or Front change its stacking order. All other options are value
            // swatches: the clicked one is marked, the others of the same value type are unmarked,
            // the value is remembered, and it is applied to the selected and focused annotations.
            UIElement element = (UIElement)sender;
            string value = null;
            string valueType = null;
            if ((value = element.GetPropertyValue()) != default)
                if ((valueType = element.GetPropertyValueType()) != default)
                    if (element.GetPropertyIsForFocusedAnnotationOnly())
                        switch (valueType)
                        {
                            case "edit":
                                if (value == "Delete")
                                    this.DeleteSelectedAnnotations();
                                break;
                            case "position":
                                AnnotationView focusedAnnotationView = null;
                                if ((focusedAnnotationView = this.annotationViewer.FocusedAnnotationView) != default)
                                {
                                    switch (value)
                                    {
                                        case "Back":
                                            this.annotationViewer.BringFocusedAnnotationToBack();
                                            break;
                                        case "Front":
                                            this.annotationViewer.BringFocusedAnnotationToFront();
                                            break;
                                    }
                                    // The saved view is focused again after reordering, so the
                                    // same annotation stays focused and further Back or Front
                                    // clicks keep acting on it.
                                    this.annotationViewer.FocusedAnnotationView = focusedAnnotationView;
                                }
                                break;
                        }
                    else
                    {
                        string setValueType = element.GetPropertyValueType();
                        foreach (UIElement option in this.Options)
                            if (sender == option)
                            {
                                option.SetSelected();
                                this.UpdateOption(option, valueType);
                            }
                            else if (option.IsToolOrOption() && option.GetPropertyValueType().Equals(setValueType))
                                option.SetUnselected();
                        // Remembering the value per value type lets UpdateTool re-mark the same
                        // swatch when the user switches to another tool whose options share that
                        // value type.
                        this.selectedValues[valueType] = value;
                        // The text in value is either an HTML color starting with "#" or a color
                        // name; the first goes through ColorTranslator.FromHtml and the second
                        // through Color.FromName.
                        if (valueType == "color" || valueType == "colorEllipse" || valueType == "colorOpaque" || valueType == "colorText")
                        {
                            if (value.StartsWith("#"))
                                this.ChangeColors(Drawing.ColorTranslator.FromHtml(value));
                            else
                                this.ChangeColors(Drawing.Color.FromName(value));
                        }
                        else if (valueType == "stroke")
                        {
                            if (value.StartsWith("#"))
                                this.ChangeStrokes(Drawing.ColorTranslator.FromHtml(value));
                            else
                                this.ChangeStrokes(Drawing.Color.FromName(value));
                        }
                    }
        }

        /// <summary>
        /// Das Klicken der derzeit verwendeten Option anzeigen.
        /// </summary>
        /// <param name="sender">Das Steuerelement, welches diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void OptionCurrent_Execute(object sender, MouseButtonEventArgs e)
        {
            // A click on a current-value swatch opens the matching picker next to it: one of the
            // four color swatches opens the color popup, and the stroke swatch opens the stroke
            // popup.
            if (sender == this.BorderCurrentColor || sender == this.BorderCurrentColorEllipse || sender == this.BorderCurrentColorOpaque || sender == this.BorderCurrentColorText)
                this.PopupColorShow((UIElement)sender);
            else if (sender == this.BorderCurrentStroke)
                this.PopupStrokeShow((UIElement)sender);
        }

        /// <summary>
        /// Das Klicken des Popup.
        /// </summary>
        /// <param name="sender">Das Steuerelement, welches diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void Popup_Execute(object sender, RoutedEventArgs e)
        {
            // The share popup's buttons are told apart by their XAML names, and each action hides
            // the popup itself.
            switch (((Button)sender).Name)
            {
                case "ButtonShareCopy":
                    this.ShareCopy();
                    break;
                case "ButtonShareEMailNotes":
                    this.ShareEMail(EMailClientTypes.Notes);
                    break;
                case "ButtonShareEMailOutlook":
                    this.ShareEMail(EMailClientTypes.Outlook);
                    break;
                case "ButtonShareOpenWith":
                    this.ShareOpenWith();
                    break;
                case "ButtonShareSave":
                    this.ShareSave();
                    break;
            }
        }

        /// <summary>
        /// Das Klicken eines Werkzeugs.
        /// </summary>
        /// <param name="sender">Das Steuerelement, welches diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void Tool_Execute(object sender, MouseButtonEventArgs e)
        { this.UpdateTool((UIElement)sender); }

        /// <summary>
        /// Das Schließen des ImageViewer-Fenster.
        /// </summary>
        /// <param name="sender">Das Fenster, welches diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // temporäre Dateien aufräumen
            if (e.Cancel)
            {
                // e.Cancel is true here only when a Closing handler that ran earlier cancelled the
                // close. If the attempt came from the Cancel button, the Escape key or the system
                // close command, all views are replaced by views over the baseline taken when the
                // window became visible, which discards the edits.
                if (this.windowClosedByCancel || this.windowClosedByEscape || this.windowClosedBySysCommandClose)
                {
                    AnnotationViewCollection annotationViewCollection = null;
                    if ((annotationViewCollection = this.annotationViewer.AnnotationViewCollection) != default)
                    {
                        annotationViewCollection.Clear();
                        foreach (AnnotationData annotationData in this.annotations)
                        {
                            // The views are created over the baseline objects themselves; the next
                            // time the window becomes visible, a fresh set of clones becomes the
                            // baseline.
                            AnnotationView annotationView = AnnotationViewFactory.CreateView(annotationData);
                            this.InitView(annotationView);
                            annotationViewCollection.Add(annotationView);
                        }
                    }
                }
            }
            else
            {
                try
                {
                    // When the close goes ahead, every IMAGE_PREFIX file in the top level of the
                    // temp folder is deleted. A file that cannot be deleted is logged and the loop
                    // continues with the rest.
                    string[] files = Directory.GetFiles(Path.GetTempPath(), IMAGE_PREFIX + "*.*", SearchOption.TopDirectoryOnly);
                    for (int i = 0; i < files.Length; i++)
                    {
                        string file = files[i];
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception fileException)
                        {
                            Logging.Logger.ERROR(() => $"ImageViewer.{nameof(this.Window_Closing)}. Exception while deleting temporary file \"{file}\": {fileException}");
                        }
                    }
                }
                catch (Exception filesException)
                {
                    Logging.Logger.ERROR(() => $"ImageViewer.{nameof(this.Window_Closing)}. Exception while deleting temporary files: {filesException}");
                }
                try
                {
                    // The message hook is removed inside its own try, so a failure there is logged
                    // without stopping the event detaching below.
                    if (this.hwndSource != default)
                        this.hwndSource.RemoveHook(this.HwndSourceHook);
                }
                catch (Exception hookException)
                {
                    Logging.Logger.ERROR(() => $"ImageViewer.{nameof(this.Window_Closing)}. Exception while removing window messages hook: {hookException}");
                }
                Window windowParent = null;
                if ((windowParent = Window.GetWindow(this)) != default)
                {
                    // The handlers are detached so that the closed window no longer calls into
                    // this control.
                    windowParent.Closing -= this.Window_Closing;
                    windowParent.IsVisibleChanged -= this.Window_IsVisibleChanged;
                    windowParent.KeyDown -= this.Window_KeyDown;
                }
            }
        }

        /// <summary>
        /// Das Ändern der Sichtbarkeit des ImageViewer-Fenster.
        /// </summary>
        /// <param name="sender">Das Fenster, welches diese Daten gesendet hat.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the window becomes visible, a new editing session starts: the baseline is
            // refilled with clones of the current annotations and the three close flags are
            // cleared.
            if (object.Equals(e.NewValue, true))
            {
                this.annotations.Clear();
                foreach (AnnotationData annotationData in this.annotationViewer.AnnotationDataCollection)
                    this.annotations.Add((AnnotationData)annotationData.Clone());

                this.windowClosedByCancel = false;
                this.windowClosedByEscape = false;
                this.windowClosedBySysCommandClose = false;
            }
        }

        /// <summary>
        /// Die Verwendung einer Tastenkombination.
        /// </summary>
        /// <param name="sender">Das Fenster zu welchem dieses Ereignis gehört.</param>
        /// <param name="e">Ereignisdaten.</param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts are ignored while a text annotation is being edited, so letters go into
            // the text. Only key-down events are handled, and most shortcuts require that no
            // modifier key is held.
            if (!this.annotationViewer.IsAnnotationTextEditing)
                if (e.IsDown)
                    switch (e.Key)
                    {
                        case Key.A: // alle Anmerkungen selektieren bzw. Tool auswählen und Pfeil-Anmerkungsmodus aktivieren
                            // Ctrl+A selects every annotation, while a plain A switches to the
                            // arrow tool.
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                            {
                                e.Handled = true;
                                this.SelectAllAnnotations(e);
                            }
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                            {
                                e.Handled = true;
                                this.UpdateTool(this.GetTool(e.Key));
                            }
                            break;

                        case Key.B: // fokussierte Anmerkung nach hinten verschieben
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                            {
                                e.Handled = true;
                                AnnotationView annotationView = null;
                                if ((annotationView = this.annotationViewer.FocusedAnnotationView) != default)
                                {
                                    // The focused annotation is moved behind the others and then
                                    // focused again, so further B or F presses keep acting on the
                                    // same annotation.
                                    this.annotationViewer.BringFocusedAnnotationToBack();
                                    this.annotationViewer.FocusedAnnotationView = annotationView;
                                }
                            }
                            break;

                        case Key.C: // Bild in die Zwischenablage kopieren
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                            {
                                e.Handled = true;
                                // Ctrl+C copies the flattened image, the same action as the share
                                // popup's copy button.
                                this.ShareCopy();
                            }
                            break;

                        case Key.E: // Tool auswählen und Elipsen-Anmerkungsmodus aktivieren
                        case Key.H: // Tool auswählen und Markierer-Anmerkungsmodus aktivieren
                        case Key.M: // Tool auswählen und Überschreiber-Anmerkungsmodus aktivieren
                        case Key.P: // Tool auswählen und Stift-Anmerkungsmodus aktivieren
                        case Key.S: // Tool auswählen und Selektionsmodus aktivieren
                        case Key.T: // Tool auswählen und Text-Anmerkungsmodus aktivieren
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                            {
                                e.Handled = true;
                                // GetTool maps the key to its tool type, and UpdateTool then
                                // selects that tool as if its toolbar item had been clicked.
                                this.UpdateTool(this.GetTool(e.Key));
                            }
                            break;

                        case Key.F: // fokussierte Anmerkung nach vorn verschieben
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                            {
                                e.Handled = true;
                                AnnotationView annotationView = null;
                                if ((annotationView = this.annotationViewer.FocusedAnnotationView) != default)
                                {
                                    this.annotationViewer.BringFocusedAnnotationToFront();
                                    this.annotationViewer.FocusedAnnotationView = annotationView;
                                }
                            }
                            break;

                        case Key.Z: // auf Bildgröße zoomen
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                            {
                                e.Handled = true;
                                // Z switches between the fitted view and the 100 % view.
                                this.Zoom(toggle: true);
                            }
                            break;

                        case Key.Back: // ausgewählte Anmerkung löschen
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                            {
                                e.Handled = true;
                                // Backspace deletes through the same routine as the viewer's
                                // Delete key, including the follow-up focus on the last remaining
                                // annotation.
                                this.DeleteSelectedAnnotations();
                            }
                            break;

                        case Key.Escape: // Anmerkung zurücksetzen falls eine gezeichnet wird, ansonsten das Fenster schließen
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                                if (this.annotationViewer.IsAnnotationBuilding)
                                {
                                    e.Handled = true;
                                    this.annotationViewer.CancelAnnotationBuilding();
                                }
                                else
                                {
                                    Window window = null;
                                    if ((window = Window.GetWindow(this)) != default)
                                    {
                                        e.Handled = true;
                                        this.windowClosedByEscape = true;
                                        window.Close();
                                    }
                                }
                            break;

                        case Key.Tab: // nächste Anmerkung selektieren
                            // Tab steps forward and Shift+Tab backward through the annotations,
                            // wrapping at both ends.
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.None || e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                            {
                                e.Handled = true;
                                this.SelectNextAnnotation(e);
                            }
                            break;
                    }
        }

        #endregion

    }
}
