using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vintasoft.Imaging;
using Vintasoft.Imaging.UI;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.XpFaxShared.Print;

namespace CALBEREL.XpFaxViewDotNet
{
    /// <summary>
    /// Provides all required functions to display and edit TIFF files for faxing.
    /// </summary>
    [Designer(typeof(XpFaxViewDesigner))]
    public partial class XpFaxView : UserControl, IBiPrnDrvEventsCallback
    {
        #region Properties

        /// <summary>
        /// Gets or sets the available save file types.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(SaveFileModes.Complete),
         Description("Specifies which formats will be available for saving."),
         DesignOnly(false)]
        public SaveFileTypes AvailableSaveFileTypes
        {
            get
            {
                return availableSaveFileTypes;
            }
            set
            {
                availableSaveFileTypes = value;

                // Each save menu entry is shown only when its flag is set in the combined value;
                // for example Pdf | Tiff shows the PDF and TIFF entries and hides PDF/A and TIFF
                // for fax.
                ContextMenuStripMenuItemSaveAsPDF.Visible = ((value & SaveFileTypes.Pdf) != 0);
                ContextMenuStripMenuItemSaveAsPDFA.Visible = ((value & SaveFileTypes.PdfA) != 0);
                ContextMenuStripMenuItemSaveAsTIFF.Visible = ((value & SaveFileTypes.Tiff) != 0);
                ContextMenuStripMenuItemSaveAsTIFFForFax.Visible = ((value & SaveFileTypes.TiffForFax) != 0);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the image has been modified.
        /// </summary>
        [Browsable(false)]
        public bool Changed { get; set; }

        /// <summary>
        /// Gets or sets whether to deactivate the control while appending files using the Black Ice printer driver.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(false),
         Description("Controls whether to deactivate the control while appending files using the Black Ice printer driver."),
         DesignOnly(false)]
        public bool DisableControlDuringAppendingFilesUsingBiPrnDrv
        {
            get
            {
                return disableControlDuringAppendingFilesUsingBiPrnDrv;
            }
            set
            {
                disableControlDuringAppendingFilesUsingBiPrnDrv = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display a toolbar button to forward the current fax.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(false),
         Description("Controls whether to display a toolbar button to forward the current fax."),
         DesignOnly(false)]
        public bool DisplayButtonForward
        {
            get
            {
                return displayButtonForward;
            }
            set
            {
                displayButtonForward = value;

                ToolStripDropDownButtonForward.Visible =
                    ToolStripSeparatorForward.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display a toolbar button to answer via fax.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(false),
         Description("Controls whether to display a toolbar button to answer via fax."),
         DesignOnly(false)]
        public bool DisplayButtonForwardFaxAnswer
        {
            get
            {
                return displayButtonForwardFaxAnswer;
            }
            set
            {
                displayButtonForwardFaxAnswer = value;

                ContextMenuStripMenuItemForwardFaxAnswer.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display a toolbar button to rotate the current page counter-clockwise.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(false),
         Description("Controls whether to display a toolbar button to rotate the current page counter-clockwise."),
         DesignOnly(false)]
        public bool DisplayButtonRotateLeft
        {
            get
            {
                return displayButtonRotateLeft;
            }
            set
            {
                displayButtonRotateLeft = value;

                ToolStripButtonRotateLeft.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display a toolbar button to rotate the current page clockwise.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(true),
         Description("Controls whether to display a toolbar button to rotate the current page clockwise."),
         DesignOnly(false)]
        public bool DisplayButtonRotateRight
        {
            get
            {
                return displayButtonRotateRight;
            }
            set
            {
                displayButtonRotateRight = value;

                ToolStripButtonRotateRight.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display a toolbar button to zoom to best-fit.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(false),
         Description("Controls whether to display a toolbar button to zoom to best-fit."),
         DesignOnly(false)]
        public bool DisplayButtonZoomBestFit
        {
            get
            {
                return displayButtonZoomBestFit;
            }
            set
            {
                displayButtonZoomBestFit = value;

                ToolStripButtonZoomBestFit.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display a toolbar button to zoom to fit the height of the current page.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(false),
         Description("Controls whether to display a toolbar button to zoom to fit the height of the current page."),
         DesignOnly(false)]
        public bool DisplayButtonZoomFitToHeight
        {
            get
            {
                return displayButtonZoomFitToHeight;
            }
            set
            {
                displayButtonZoomFitToHeight = value;

                ToolStripButtonZoomFitToHeight.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display a toolbar button to zoom to fit the width of the current page.
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(false),
         Description("Controls whether to display a toolbar button to zoom to fit the width of the current page."),
         DesignOnly(false)]
        public bool DisplayButtonZoomFitToWidth
        {
            get
            {
                return displayButtonZoomFitToWidth;
            }
            set
            {
                displayButtonZoomFitToWidth = value;

                ToolStripButtonZoomFitToWidth.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display the default cover page (if configured) on startup.
        /// </summary>
        [Browsable(true),
         Category("Behaviour"),
         DefaultValue(true),
         Description("Controls whether to display the default cover page (if configured) on startup."),
         DesignOnly(false)]
        public bool DisplayDefaultCoverPageOnStartup
        {
            get
            {
                return displayDefaultCoverPageOnStartup;
            }
            set
            {
                displayDefaultCoverPageOnStartup = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display the transmission time radio button "Leave in the outbox and send manually later".
        /// </summary>
        [Browsable(true),
         Category("Appearance"),
         DefaultValue(true),
         Description("Controls whether to display the transmission time radio button \"Leave in the outbox and send manually later\"."),
         DesignOnly(false)]
        public bool DisplayRadioButtonTransTimeManual
        {
            get
            {
                return displayRadioButtonTransTimeManual;
            }
            set
            {
                displayRadioButtonTransTimeManual = value;

                RadioButtonTransTimeManual.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to allow adding annotations or not.
        /// If annotations are allowed, TIFF images using different horizontal and vertical resolutions cannot be zoomed.
        /// Setting this value resets the control, i.e. existing thumbnails will be removed without confirmation.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(false),
         Description("Allow adding annotations or not. If annotations are allowed, TIFF images using different horizontal and vertical resolutions cannot be zoomed. Setting this value resets the control, i.e. existing thumbnails will be removed without confirmation."),
         DesignOnly(false)]
        public bool EnableAnnotations
        {
            get
            {
                return enableAnnotations;
            }
            set
            {
                enableAnnotations = value;

                // Both thumbnail viewers are emptied and their images disposed without asking, so
                // any loaded pages are lost whenever this property is set, even to the same value.
                AnnotatedThumbnailViewer.Images.ClearAndDisposeItems();
                ThumbnailViewer.Images.ClearAndDisposeItems();

                // The drop label is shown and the viewers hidden, returning the control to its
                // empty start state.
                LabelDrop.Visible = EnableEdit & EnableOpenFiles;
                SplitContainer.Visible = false;
                ToolStripButtonHighlightAnnotation.Visible = (value & EnableEdit);
                ToolStripButtonTextAnnotation.Visible = (value & EnableEdit);
                ToolStripDropDownButtonStampAnnotation.Visible = (value & EnableEdit);
                ToolStripSeparatorAnnotations.Visible = (value & EnableEdit);
                Viewer.Visible = false;
                ViewerThumbnails.Visible = false;
            }
        }

        /// <summary>
        /// Gets or sets whether to monitor Black Ice Printer Driver events or not.
        /// If monitoring is enabled, a progress bar will be displayed during printing and the printed TIFF image will be added to fax preview automatically.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(false),
         Description("Monitor Black Ice Printer Driver events or not. If monitoring is enabled, a progress bar will be displayed during printing and the printed TIFF image will be added to fax preview automatically."),
         DesignOnly(false)]
        public bool EnableBiPrnDrvMonitoring
        {
            get
            {
                return enableBiPrnDrvMonitoring;
            }
            set
            {
                enableBiPrnDrvMonitoring = value;

                DisplayDragDropInfo();
                EnableOptions();
            }
        }

        /// <summary>
        /// Gets or sets whether to allow editing.
        /// If not allowed editing functions like annotating and deleting pages and adding files will be hidden.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Allow editing. If not allowed editing functions like annotating and deleting pages and adding files will be hidden."),
         DesignOnly(false)]
        public bool EnableEdit
        {
            get
            {
                return enableEdit;
            }
            set
            {
                enableEdit = value;

                DisplayDragDropInfo();

                LabelDrop.Visible = value & EnableOpenFiles;
                TextBoxExSenderBody.Enabled =
                    TextBoxExSenderNote.Enabled =
                    RadioButtonTransTimeManual.Enabled =
                    RadioButtonTransTimeCheapTariff.Enabled =
                    RadioButtonTransTimeAsSoonAsPossible.Enabled =
                    RadioButtonTransTime.Enabled =
                    RadioButtonTransPrioNormal.Enabled =
                    RadioButtonTransPrioLow.Enabled =
                    RadioButtonTransPrioHigh.Enabled = value;
                ToolStripButtonHighlightAnnotation.Visible =
                    ToolStripButtonTextAnnotation.Visible =
                    ToolStripDropDownButtonStampAnnotation.Visible =
                    ToolStripSeparatorAnnotations.Visible = value & EnableAnnotations;
                // The cover page button needs editing, the cover page option, permission to change
                // cover pages (or no server support), and an updated cover page list all at once.
                ToolStripButtonOptionCoverPage.Visible = value & EnableOptionCoverPage & (allowChangeCoverpage | !serverSupported ) & updatedCoverPages;
                // The separator is shown only when at least one of the buttons it separates is
                // visible.
                ToolStripSeparatorOptions.Visible = ToolStripButtonOptionCoverPage.Visible || ToolStripButtonOptionsFaxPrinter.Visible;
                // A single delete button is used for fewer than two images, and a drop-down with
                // more choices for two or more; exactly one of the two is visible when removing is
                // allowed.
                ToolStripButtonDelete.Visible = value & EnableRemove & (Viewer.Images.Count < 2);
                ToolStripDropDownButtonDelete.Visible = value & EnableRemove & (Viewer.Images.Count >= 2);

                // The plain load button is used when there is nothing to replace: the control is
                // empty, only appending is allowed, or there are no content pages and the cover
                // page cannot be changed. Otherwise the drop-down offers a choice of how to add
                // files. The same rule is repeated in EnableOpenFiles and OpenFileMode and must
                // stay in step.
                if (IsEmpty || OpenFileMode == OpenFileModes.AppendOnly || (NumberOfPages.Equals(0) && !allowChangeCoverpage))
                {
                    ToolStripButtonLoad.Visible = value & EnableOpenFiles;
                    ToolStripDropDownButtonLoad.Visible = false;
                }
                else
                {
                    ToolStripButtonLoad.Visible = false;
                    ToolStripDropDownButtonLoad.Visible = value & EnableOpenFiles;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to allow editing of cover pages.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(false),
         Description("Allow editing of cover pages."),
         DesignOnly(false)]
        public bool EnableEditCoverPages
        {
            get
            {
                return enableEditCoverPages;
            }
            set
            {
                enableEditCoverPages = value;

                EnableToolsCoverPages();
            }
        }

        /// <summary>
        /// Gets or sets whether to allow opening files for appending them to the fax.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Allow opening files for appending them to the fax."),
         DesignOnly(false)]
        public bool EnableOpenFiles
        {
            get
            {
                return enableOpenFiles;
            }
            set
            {
                enableOpenFiles = value;

                LabelDrop.Visible = value & EnableEdit;

                // Same load-button rule as in EnableEdit and OpenFileMode; keep the three
                // conditions identical.
                if (IsEmpty || OpenFileMode == OpenFileModes.AppendOnly || (NumberOfPages.Equals(0) && !allowChangeCoverpage))
                {
                    ToolStripButtonLoad.Visible = value & EnableEdit;
                    ToolStripDropDownButtonLoad.Visible = false;
                }
                else
                {
                    ToolStripButtonLoad.Visible = false;
                    ToolStripDropDownButtonLoad.Visible = value & EnableEdit;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to display option for selecting a cover page.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Display option for selecting a cover page."),
         DesignOnly(false)]
        public bool EnableOptionCoverPage
        {
            get
            {
                return enableOptionCoverPage;
            }
            set
            {
                enableOptionCoverPage = value;

                EnableOptions();
            }
        }

        /// <summary>
        /// Gets or sets whether to display body field in fax options.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Display body field in fax options."),
         DesignOnly(false)]
        public bool EnableOptionFaxBody
        {
            get
            {
                return enableOptionFaxBody;
            }
            set
            {
                enableOptionFaxBody = value;

                EnableOptions();
            }
        }

        /// <summary>
        /// Gets or sets whether to display note field in fax options.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(false),
         Description("Display note field in fax options."),
         DesignOnly(false)]
        public bool EnableOptionFaxNote
        {
            get
            {
                return enableOptionFaxNote;
            }
            set
            {
                enableOptionFaxNote = value;

                EnableOptions();
            }
        }

        /// <summary>
        /// Gets or sets whether to display transmission priority in fax options.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Display transmission priority in fax options."),
         DesignOnly(false)]
        public bool EnableOptionFaxTransmissionPriority
        {
            get
            {
                return enableOptionFaxTransmissionPriority;
            }
            set
            {
                enableOptionFaxTransmissionPriority = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to display fax options.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Display fax options."),
         DesignOnly(false)]
        public bool EnableOptionsFax
        {
            get
            {
                return enableOptionsFax;
            }
            set
            {
                enableOptionsFax = value;

                EnableOptions();
            }
        }

        /// <summary>
        /// Gets or sets whether to display fax printer options.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Display fax printer options."),
         DesignOnly(false)]
        public bool EnableOptionsFaxPrinter
        {
            get
            {
                return enableOptionsFaxPrinter;
            }
            set
            {
                enableOptionsFaxPrinter = value;

                EnableOptions();
            }
        }

        /// <summary>
        /// Gets or sets whether to allow printing.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Allow printing."),
         DesignOnly(false)]
        public bool EnablePrint
        {
            get
            {
                return enablePrint;
            }
            set
            {
                enablePrint = value;

                ToolStripButtonPrint.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to allow removing pages from the fax.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Allow removing pages from the fax."),
         DesignOnly(false)]
        public bool EnableRemove
        {
            get
            {
                return enableRemove;
            }
            set
            {
                enableRemove = value;

                // The value is combined with EnableRemove, which already returns the value just
                // stored, so only the image count decides between the two buttons.
                ToolStripButtonDelete.Visible = value & EnableRemove &
                    (Viewer.Images.Count < 2);
                ToolStripDropDownButtonDelete.Visible = value & EnableRemove &
                    (Viewer.Images.Count >= 2);
            }
        }

        /// <summary>
        /// Gets or sets whether to allow saving as PDF or TIFF.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(true),
         Description("Allow saving as PDF or TIFF."),
         DesignOnly(false)]
        public bool EnableSave
        {
            get
            {
                return enableSave;
            }
            set
            {
                enableSave = value;

                ToolStripButtonSave.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the body of the fax.
        /// </summary>
        [Browsable(false),
         DefaultValue("")]
        public string FaxBody
        {
            get
            {
                return TextBoxExSenderBody.TextFormatted;
            }
            set
            {
                // Escaped sequences "\n" and "\r" written as literal backslash text are turned
                // into real line breaks before being shown. Null is passed through unchanged.
                if (value == null)
                    this.TextBoxExSenderBody.TextFormatted = null;
                else
                    this.TextBoxExSenderBody.TextFormatted = value.Replace("\\n", "\n").Replace("\\r", "\r");
            }
        }

        /// <summary>
        /// Gets or sets the used cover page guid.
        /// </summary>
        [Browsable(false),
         DefaultValue("")]
        public string FaxCoverPageGuid
        {
            get
            {
                // An empty string is returned when no cover page has been added, never null.
                if (addedCoverPageInfo != null)
                    return addedCoverPageInfo.Guid;
                else
                    return string.Empty;
            }
            set
            {
                // Setting the guid has no effect unless changing the cover page is allowed.
                if (allowChangeCoverpage)
                    CoverPageSelect(value);
            }
        }

        /// <summary>
        /// Gets or sets the note of the fax.
        /// </summary>
        [Browsable(false),
         DefaultValue("")]
        public string FaxNote
        {
            get
            {
                return TextBoxExSenderNote.TextFormatted;
            }
            set
            {
                // Escaped sequences "\n" and "\r" written as literal backslash text are turned
                // into real line breaks. Null is passed through unchanged.
                if (value == null)
                    this.TextBoxExSenderNote.TextFormatted = null;
                else
                    this.TextBoxExSenderNote.TextFormatted = value.Replace("\\n", "\n").Replace("\\r", "\r");
            }
        }

        /// <summary>
        /// Gets or sets the transmission time of the fax.
        /// If <c>null</c> is set, undefined time is displayed.
        /// If the time is calculated use <c>DateTime.MinValue</c>.
        /// For cheap tariff, use <c>DateTime.MaxValue</c>.
        /// </summary>
        [Browsable(false)]
        public DateTime? FaxTransmissionDateTime
        {
            get
            {
                if (RadioButtonTransTimeAsSoonAsPossible.Checked)
                    return DateTime.MinValue;
                else if (RadioButtonTransTimeCheapTariff.Checked)
                    return DateTime.MaxValue;
                else if (RadioButtonTransTime.Checked)
                {
                    // The picker supplies only the date; hour and minute come from the masked text
                    // box as "HH:mm". Seconds are always zero. A text without ':' or with
                    // non-numeric parts throws here, so a getter call can fail on bad input.
                    DateTime transmissionTime = new DateTime(
                        DateTimePickerTransTime.Value.Year,
                        DateTimePickerTransTime.Value.Month,
                        DateTimePickerTransTime.Value.Day,
                        Convert.ToInt32(MaskedTextBoxTransTime.Text.Split(':')[0]),
                        Convert.ToInt32(MaskedTextBoxTransTime.Text.Split(':')[1]),
                        0);
                    // A chosen time less than five minutes ahead, or already past, is reported as
                    // DateTime.MinValue, i.e. "as soon as possible". Example: now 10:00, chosen
                    // 10:04 gives MinValue; chosen 10:05 gives the time itself.
                    if (transmissionTime.Subtract(DateTime.Now).TotalMinutes >= 5d)
                        return transmissionTime;
                    else
                        return DateTime.MinValue;
                }
                else if (displayRadioButtonTransTimeManual)
                    return null;
                else
                    return DateTime.MinValue;
            }
            set
            {
                // Null maps to the manual option only if it is visible; otherwise it falls back to
                // "as soon as possible", mirroring the getter.
                if (value == null)
                {
                    if (displayRadioButtonTransTimeManual)
                        RadioButtonTransTimeManual.Checked = true;
                    else
                        RadioButtonTransTimeAsSoonAsPossible.Checked = true;
                }
                else if (value.Equals(DateTime.MaxValue))
                    RadioButtonTransTimeCheapTariff.Checked = true;
                else if (value.Equals(DateTime.MinValue))
                    RadioButtonTransTimeAsSoonAsPossible.Checked = true;
                else if (value.Value.Subtract(System.DateTime.Now).TotalMinutes >= 5d)
                {
                    RadioButtonTransTime.Checked = true;
                    if (value.Value < DateTimePickerTransTime.MinDate)
                        DateTimePickerTransTime.MinDate = value.Value.Date;
                    DateTimePickerTransTime.Value = value.Value;
                    // The time part is written as 24-hour "HH:mm" so the getter can split it on
                    // ':' again.
                    MaskedTextBoxTransTime.Text = value.Value.ToString("HH:mm");
                }
                else
                    RadioButtonTransTimeAsSoonAsPossible.Checked = true;
            }
        }

        /// <summary>
        /// Gets or sets the transmission priority of the fax.
        /// </summary>
        [Browsable(false)]
        public XsDnImportance FaxTransmissionPriority
        {
            get
            {
                if (RadioButtonTransPrioLow.Checked)
                    return XsDnImportance.Low;
                else if (RadioButtonTransPrioHigh.Checked)
                    return XsDnImportance.High;
                else
                    return XsDnImportance.Normal;
            }
            set
            {
                switch (value)
                {
                    case XsDnImportance.High:
                        RadioButtonTransPrioHigh.Checked = true;
                        break;
                    case XsDnImportance.Low:
                        RadioButtonTransPrioLow.Checked = true;
                        break;
                    default:
                        RadioButtonTransPrioNormal.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the body text for the fax.
        /// </summary>
        [Browsable(false),
         DefaultValue("")]
        public string ForwardBody
        {
            get
            {
                return forwardBody;
            }
            set
            {
                // Null is stored as an empty string and other values are trimmed, so the getter
                // never returns null.
                if (value == null)
                    forwardBody = string.Empty;
                else
                    forwardBody = value.Trim();
            }
        }

        /// <summary>
        /// Gets or sets the subject for the fax.
        /// </summary>
        [Browsable(false),
         DefaultValue("")]
        public string ForwardSubject
        {
            get
            {
                return forwardSubject;
            }
            set
            {
                if (value == null)
                    forwardSubject = string.Empty;
                else
                    forwardSubject = value.Trim();
            }
        }

        /// <summary>
        /// Gets or sets the received date and time for the fax.
        /// </summary>
        [Browsable(false),
         DefaultValue("")]
        public string ForwardReceivedDateTime
        {
            get
            {
                return forwardReceivedDateTime;
            }
            set
            {
                if (value == null)
                    forwardReceivedDateTime = string.Empty;
                else
                    forwardReceivedDateTime = value.Trim();
            }
        }

        /// <summary>
        /// Gets or sets the number of pages of the fax.
        /// </summary>
        [Browsable(false),
         DefaultValue("")]
        public string ForwardNumberOfPages
        {
            get
            {
                return forwardNumberOfPages;
            }
            set
            {
                if (value == null)
                    forwardNumberOfPages = string.Empty;
                else
                    forwardNumberOfPages = value.Trim();
            }
        }

        /// <summary>
        /// Gets or sets the ID of the sender.
        /// </summary>
        [Browsable(false),
         DefaultValue("")]
        public string ForwardSenderId
        {
            get
            {
                return forwardSenderId;
            }
            set
            {
                if (value == null)
                    forwardSenderId = string.Empty;
                else
                    forwardSenderId = value.Trim();
            }
        }

        /// <summary>
        /// Gets or sets the fax number of the sender.
        /// </summary>
        [Browsable(false),
         DefaultValue("")]
        public string ForwardNumber
        {
            get
            {
                return forwardNumber;
            }
            set
            {
                if (value == null)
                    forwardNumber = string.Empty;
                else
                    forwardNumber = value.Trim();
            }
        }

        /// <summary>
        /// Gets or sets the path to open file dialogs to.
        /// </summary>
        string InitialDirectory
        {
            get
            {
                // The stored folder is used only if it still exists; a missing or deleted folder
                // falls back to the user's documents folder.
                string path = Registry.Util.GetValue<string>(REGKEY, "InitialDirectory", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                if (!Directory.Exists(path))
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                return path;
            }
            set
            {
                // Null, empty or non-existent paths are ignored so the registry only ever holds an
                // existing folder.
                if (value != null && value != string.Empty)
                {
                    if (Directory.Exists(value))
                        Registry.Util.SetValue(REGKEY, "InitialDirectory", value, Microsoft.Win32.RegistryValueKind.String);
                }
            }
        }

        /// <summary>
        /// Gets or sets the path to save file dialogs to.
        /// </summary>
        private string InitialDirectorySave
        {
            get
            {
                // The stored folder is used only if it still exists; otherwise the documents
                // folder is returned.
                string path = Registry.Util.GetValue<string>(REGKEY, "InitialDirectorySave", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                if (!Directory.Exists(path))
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                return path;
            }
            set
            {
                // Only existing, non-empty paths are saved to the registry.
                if (value != null && value != string.Empty)
                {
                    if (Directory.Exists(value))
                        Registry.Util.SetValue(REGKEY, "InitialDirectorySave", value, Microsoft.Win32.RegistryValueKind.String);
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the XpFaxViewDotNet control is empty.
        /// This means no image is displayed in the viewer.
        /// </summary>
        [Browsable(false),
         DesignOnly(false)]
        public bool IsEmpty
        {
            get
            {
                return Viewer.Images.Count.Equals(0);
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the thumbnail viewer has a focused thumbnail.
        /// </summary>
        bool IsFocused
        {
            get
            {
                // A focus index of -1 means no focused thumbnail; the upper bound check guards
                // against an index left over after images were removed.
                if (!IsEmpty)
                    if (!ViewerThumbnails.FocusedIndex.Equals(-1))
                        return (ViewerThumbnails.FocusedIndex < ViewerThumbnails.Images.Count);

                return false;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the thumbnail viewer has a focused cover page.
        /// </summary>
        bool IsFocusedCoverPage
        {
            get
            {
                if (!IsEmpty)
                    if (!ViewerThumbnails.FocusedIndex.Equals(-1))
                        if (ViewerThumbnails.FocusedIndex < ViewerThumbnails.Images.Count)
                            return (string)ViewerThumbnails.Images[ViewerThumbnails.FocusedIndex].Tag == "CoverPage";

                return false;
            }
        }

        /// <summary>
        /// Gets a value that indicates that whether main image viewer has image.
        /// </summary>
        bool IsImageDisplayed
        {
            get
            {
                // Any exception while reading the current image is treated as "no image
                // displayed".
                try
                {
                    return (!IsEmpty && (Viewer.Image != null));
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the thumbnail viewer has a selected thumbnail.
        /// </summary>
        bool IsSelected
        {
            get
            {
                if (!IsEmpty)
                    return !ViewerThumbnails.SelectedIndices.Count.Equals(0);

                return false;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the thumbnail viewer has a selected cover page.
        /// </summary>
        bool IsSelectedCoverPage
        {
            get
            {
                if (IsSelected)
                    foreach (int i in ViewerThumbnails.SelectedIndices)
                        if ((string)ViewerThumbnails.Images[i].Tag == "CoverPage")
                            return true;

                return false;
            }
        }

        /// <summary>
        /// Gets the last opened file name.
        /// </summary>
        [Browsable(false)]
        public string LastOpenedFileName { get; private set; }

        /// <summary>
        /// Gets the last opened file names.
        /// </summary>
        [Browsable(false)]
        public string[] LastOpenedFileNames { get; private set; }

        /// <summary>
        /// Gets the number of cover pages.
        /// </summary>
        [Browsable(false),
         DesignOnly(false)]
        public int NumberOfCoverPages
        {
            get
            {
                // Cover pages and content pages are told apart by the Tag "CoverPage";
                // NumberOfCoverPages plus NumberOfPages always equals the thumbnail count.
                return ViewerThumbnails.Images.Cast<VintasoftImage>().Count(i => (string)i.Tag == "CoverPage");
            }
        }

        /// <summary>
        /// Gets the number of pages.
        /// </summary>
        [Browsable(false),
         DesignOnly(false)]
        public int NumberOfPages
        {
            get
            {
                return ViewerThumbnails.Images.Cast<VintasoftImage>().Count(i => (string)i.Tag != "CoverPage");
            }
        }

        /// <summary>
        /// Gets or sets how files are being added.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(OpenFileModes.AppendOnly),
         Description("Specifies how files are being added to the fax."),
         DesignOnly(false)]
        public OpenFileModes OpenFileMode
        {
            get
            {
                return openFileMode;
            }
            set
            {
                openFileMode = value;

                // Same load-button rule as in EnableEdit and EnableOpenFiles; keep the three
                // conditions identical.
                if (IsEmpty || value == OpenFileModes.AppendOnly || (NumberOfPages.Equals(0) && !allowChangeCoverpage))
                {
                    ToolStripButtonLoad.Visible = EnableEdit & EnableOpenFiles;
                    ToolStripDropDownButtonLoad.Visible = false;
                }
                else
                {
                    ToolStripButtonLoad.Visible = false;
                    ToolStripDropDownButtonLoad.Visible = EnableEdit & EnableOpenFiles;
                }
            }
        }

        /// <summary>
        /// Gets the number of open files.
        /// </summary>
        int OpenFilesCount
        {
            get
            {
                // The open file list is read under its lock because it can be changed from another
                // thread.
                lock (openFilesSyncRoot)
                {
                    return openFiles.Count;
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the cover page option is displayed.
        /// </summary>
        bool OptionCoverPageVisible
        {
            get 
            {
                // The cover page option counts as shown when the tab control has exactly one tab.
                if (TabControl.Visible)
                    return TabControl.TabPages.Count.Equals(1);
                    
                return false;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the fax options are displayed.
        /// </summary>
        bool OptionsFaxVisible
        {
            get
            {
                // The expected tab count is two fixed tabs plus one per enabled optional tab:
                // body, note, priority, and the fax printer tab when it is shown as a tab page.
                // Example: body and priority enabled, note and printer tab off gives 2 + 1 + 0 + 1
                // + 0 = 4 tabs.
                if (TabControl.Visible)
                    return TabControl.TabPages.Count.Equals
                        (2 + Math.Abs(Convert.ToInt32(EnableOptionFaxBody)) +
                        Math.Abs(Convert.ToInt32(EnableOptionFaxNote)) +
                        Math.Abs(Convert.ToInt32(EnableOptionFaxTransmissionPriority)) +
                        Math.Abs(Convert.ToInt32(EnableOptionsFaxPrinter & OptionModeFaxPrinter == OptionModes.TabPage)));

                return false;
            }
        }

        /// <summary>
        /// Gets or sets option for displaying cover page options.
        /// </summary>
        [Browsable(true),
         Category("Behavior"),
         DefaultValue(OptionModes.ToolStrip),
         Description("Specifies how to display cover page options."),
         DesignOnly(false)]
        public OptionModes OptionModeCoverPage
        {
            get
            {
                return optionModeCoverPage;
            }
            set
            {
                optionModeCoverPage = value;
            }
        }
        #endregion
    }
}
