/*
 * Connects the fax viewer control's UI, printing, saving and settings events to the control's own
 * operations. Many handlers pass a click, key or validation on to a viewer method and then call
 * SignalHasChanged(true), which flags the document as modified. Printing is a sequence of steps.
 * BeginPrint builds imagesToPrint from the chosen print range and resets imageToPrint. PrintImage
 * hands out one image per call and advances that index. EndPrint, or a cancel, frees the
 * collection through ReleaseImagesToPrint. Saving handlers raise SavedFile or SavedStream and then
 * unsubscribe from the collection that raised them. Language and user settings arrive through
 * syncContext and syncContextUMSettings, and their Out_Msg handlers apply them to texts and sender
 * details.
 */
using Unity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.Pdf;
using Vintasoft.Imaging.Print;
using Vintasoft.Imaging.UI;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.EBCPatterns;
using CALBEREL.GetUMSettings.Atlas;
using static CALBEREL.GetUMSettings.Atlas.ClientConnection;
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.XpFaxShared.CoverPage;
using CALBEREL.XpFaxShared.Print;
using CALBEREL.XpFaxShared.Resources;
using CALBEREL.XpFaxViewDotNet.Annotations;
using CALBEREL.XpFaxViewDotNet.Files;
using CALBEREL.XpFaxViewDotNet.Imaging;

namespace CALBEREL.XpFaxViewDotNet
{
    /// <summary>
    /// Represents the viewer for viewing and modification of fax document.
    /// </summary>
    [Designer(typeof(XpFaxViewDesigner))]
    public partial class XpFaxView : UserControl, IBiPrnDrvEventsCallback
    {
        #region Methods

        #region Event handlers

        #region Annotations

        /// <summary>
        /// Stores the time when the mouse button is pressed.
        /// </summary>
        private void AnnotationViewer_MouseDown(object sender, MouseEventArgs e)
        {
            annotationMouseDown = DateTime.Now;
        }

        /// <summary>
        /// Stores the time when the mouse button is released.
        /// </summary>
        private void AnnotationViewer_MouseUp(object sender, MouseEventArgs e)
        {
            annotationMouseUp = DateTime.Now;
        }

        /// <summary>
        /// Initializes the predefined standard stamp annotations for button "ToolStripButtonStampAnnotation".
        /// </summary>
        private void ContextMenuStripMenuItemStampAnnotation_Click(object sender, EventArgs e)
        {
            // The cast expects a ToolStripItem sender; any other sender type throws
            // InvalidCastException before anything is added.
            ToolStripItem toolStripItem = (ToolStripItem)sender;
            // An item without a Tag is the generic stamp entry and adds a stamp with the resource
            // hint text; an item tagged with a StandardStampAnnotation uses that stamp's formatted
            // text instead.
            if (toolStripItem.Tag == null)
            {
                AddAnnotation("StampAnnotation", Resource.AnnotationHintText, sender);
            }
            else
            {
                // The as-cast yields null for a Tag of any other type, and the click then does
                // nothing.
                StandardStampAnnotation standardStampAnnotation = toolStripItem.Tag as StandardStampAnnotation;
                if (standardStampAnnotation != null)
                {
                    string textFormatted = string.Empty;
                    // The formatted text is assigned and tested in one expression; an empty
                    // formatted text adds no stamp at all.
                    if (!(textFormatted = standardStampAnnotation.TextFormatted).Equals(string.Empty))
                    {
                        AddAnnotation("StampAnnotation", textFormatted, sender);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the MouseEnter event of the menuitem "AddStampAnnotation".
        /// </summary>
        private void ContextMenuStripMenuItemStampAnnotation_MouseEnter(object sender, EventArgs e)
        {
            // get the ToolStrip menu item
            ToolStripItem toolStripItem = (ToolStripItem)sender;
            // if the item is enabled and not selected
            if (toolStripItem.Enabled && !toolStripItem.Selected)
            {
                // select the menu item
                toolStripItem.Select();
            }
        }

        /// <summary>
        /// Display FormStampAnnotations to edit the standard stamp annotations.
        /// The ContextMenuStripStampAnnotation is initialized to update the standard stamp annotations.
        /// </summary>
        private void ContextMenuStripMenuItemStampAnnotationsEdit_Click(object sender, EventArgs e)
        {
            // The dialog is disposed by the using block once ShowDialog returns; it is placed next
            // to the stamp drop-down button from that button's screen location, its size and the
            // strip's image scaling size.
            using (FormStampAnnotations dlg = new FormStampAnnotations())
            {
                ToolStripItem toolStripItem = ToolStripDropDownButtonStampAnnotation;
                dlg.ClickedItemImageSize = ToolStrip.ImageScalingSize;
                dlg.ClickedItemPoint = ToolStrip.PointToScreen(toolStripItem.Bounds.Location);
                dlg.ClickedItemSize = toolStripItem.Size;
                // Sender values are read from the Tag of each sender label, not from its Text, and
                // cast to string.
                dlg.SenderCompany = (string)LabelSenderCompanyValue.Tag;
                dlg.SenderEMail = (string)LabelSenderEMailValue.Tag;
                dlg.SenderFax = (string)LabelSenderFaxValue.Tag;
                // First name and surname are joined by a space and trimmed, so a missing part
                // leaves no stray space: a null first name with surname "B" gives " B", which
                // trims to "B".
                dlg.SenderName = (((string)LabelSenderFirstnameValue.Tag) + (" " + ((string)LabelSenderSurnameValue.Tag))).Trim();
                dlg.SenderPhone = (string)LabelSenderPhoneValue.Tag;
                dlg.ShowDialog(this);
            }
            // The standard stamps are rebuilt after the dialog closes, so any edits made in it
            // show up in the stamp menu.
            InitStandardStampAnnotations();
        }

        /// <summary>
        /// Updates the standard stamp annotations in the ContextMenuStripStampAnnotation.
        /// </summary>
        private void ContextMenuStripStampAnnotation_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // for all menu items
            for (int ii = ContextMenuStripStampAnnotation.Items.Count - 1; ii >= 0; ii--)
            {
                // Items are walked from last to first; only items tagged with a
                // StandardStampAnnotation are touched, and their text is refreshed from ToString
                // each time the menu opens.
                StandardStampAnnotation standardStampAnnotation = null;
                ToolStripItem toolStripItem = ContextMenuStripStampAnnotation.Items[ii];
                if ((standardStampAnnotation = toolStripItem.Tag as StandardStampAnnotation) != null)
                {
                    toolStripItem.Text = standardStampAnnotation.ToString();
                }
            }
        }

        #endregion

        #region Buttons

        /// <summary>
        /// The change flag is raised after CoverPageAddToFax returns, whatever that call did.
        /// </summary>
        private void ButtonCoverPageAddToFax_Click(object sender, System.EventArgs e)
        {
            CoverPageAddToFax(true);
            SignalHasChanged(true);
        }

        private void ButtonCoverPageEdit_Click(object sender, System.EventArgs e)
        {
            CoverPageEdit();
        }

        private void ButtonCoverPageNew_Click(object sender, System.EventArgs e)
        {
            CoverPageNew();
        }

        /// <summary>
        /// Removing mirrors adding: the same true argument is passed, followed by the same change
        /// signal.
        /// </summary>
        private void ButtonCoverPageRemoveFromFax_Click(object sender, System.EventArgs e)
        {
            CoverPageRemoveFromFax(true);
            SignalHasChanged(true);
        }

        private void ButtonCoverPagesDelete_Click(object sender, System.EventArgs e)
        {
            CoverPageDelete();
        }

        private void ButtonOptionsFaxPrinter_Click(object sender, System.EventArgs e)
        {
            DisplayOptionsFaxPrinter();
        }

        #endregion

        #region ContextMenuStrip

        private void ContextMenuStripMenuItemForwardEMail_Click(object sender, System.EventArgs e)
        {
            ForwardEMail();
        }

        /// <summary>
        /// The two forward items differ only in the flag given to ForwardFax: the plain forward
        /// item passes false and the answer item passes true.
        /// </summary>
        private void ContextMenuStripMenuItemForwardFax_Click(object sender, System.EventArgs e)
        {
            ForwardFax(false);
        }

        private void ContextMenuStripMenuItemForwardFaxAnswer_Click(object sender, System.EventArgs e)
        {
            ForwardFax(true);
        }

        /// <summary>
        /// Both load items use OpenFileWithDialog; the append item passes true and the replace item
        /// passes false, as does the toolbar load button.
        /// </summary>
        private void ContextMenuStripMenuItemLoadAppend_Click(object sender, System.EventArgs e)
        {
            OpenFileWithDialog(true);
        }

        private void ContextMenuStripMenuItemLoadReplace_Click(object sender, System.EventArgs e)
        {
            OpenFileWithDialog(false);
        }

        /// <summary>
        /// The single remove item passes false, while the remove-all item and the toolbar delete
        /// button pass true.
        /// </summary>
        private void ContextMenuStripMenuItemRemove_Click(object sender, System.EventArgs e)
        {
            Remove(false);
        }

        private void ContextMenuStripMenuItemRemoveAll_Click(object sender, System.EventArgs e)
        {
            Remove(true);
        }

        /// <summary>
        /// Each save item picks one SaveFileTypes value; choosing the target and writing the file
        /// are left to SaveFileWithDialog.
        /// </summary>
        private void ContextMenuStripMenuItemSaveAsPDF_Click(object sender, System.EventArgs e)
        {
            SaveFileWithDialog(SaveFileTypes.Pdf);
        }

        private void ContextMenuStripMenuItemSaveAsPDFA_Click(object sender, System.EventArgs e)
        {
            SaveFileWithDialog(SaveFileTypes.PdfA);
        }

        private void ContextMenuStripMenuItemSaveAsTIFF_Click(object sender, System.EventArgs e)
        {
            SaveFileWithDialog(SaveFileTypes.Tiff);
        }

        private void ContextMenuStripMenuItemSaveAsTIFFForFax_Click(object sender, System.EventArgs e)
        {
            SaveFileWithDialog(SaveFileTypes.TiffForFax);
        }

        #endregion

        #region ControlCTI

        /// <summary>
        /// log debug for controlCTI.
        /// </summary>
        /// <param name="obj">parameter for log debug method.</param>
        private void controlCTI_Out_Log_Debug(string obj)
        {
            // CTI debug and error messages go to the same logging object as all other log
            // callbacks in this control.
            logging.LogDebug(obj);
        }

        /// <summary>
        /// log error for controlCTI.
        /// </summary>
        /// <param name="obj">parameter for log error method.</param>
        private void controlCTI_Out_Log_Error(string obj)
        {
            logging.LogError(obj);
        }

        #endregion

        #region DateTimePickerTransTime

        /// <summary>
        /// Only the date part is compared, so today's date passes even if the chosen time is
        /// already past; the time itself is checked in MaskedTextBoxTransTime_Validating.
        /// </summary>
        private void DateTimePickerTransTime_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // if new transmission date is invalid
            if (DateTimePickerTransTime.Value.Date < DateTime.Now.Date)
            {
                // Setting Cancel keeps focus in the picker until a valid date is entered, and the
                // message box explains why.
                e.Cancel = true;
                MessageBox.Show(this, Resource.InvalidFaxTransmissionDateTime, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The change is signalled even when validation was canceled above.
            SignalHasChanged(true);
        }

        #endregion

        #region FontProgramsController

        /// <summary>
        /// Font programs controller log debug action.
        /// </summary>
        /// <param name="message">The debug message.</param>
        private void fontProgramsController_LogDebug(string message)
        {
            logging.LogDebug(message);
        }

        #endregion

        #region FormCoverpages

        private void formCoverPages_CoverPageSelected(CoverPageInfo coverPageInfo)
        {
            // CoverPageSelect returns whether the selection took effect; only then does the view
            // switch to the body option and mark the document changed.
            if (CoverPageSelect(coverPageInfo.Guid))
            {
                // Display option "Body"
                DisplayOptionBody();
                // the document has changed
                SignalHasChanged(true);
            }
        }

        #endregion

        #region Generic

        private void Generic_DragDrop(object sender, DragEventArgs e)
        {
            // Only file drops are accepted; a drop in any other data format is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop);

                // For FileDrop, GetData returns a string array of paths, which is passed whole to
                // AppendFilesStart.
                AppendFilesStart(filenames, true, false, false, true);
            }
        }

        private void Generic_DragEnter(object sender, DragEventArgs e)
        {
            // WinForms raises DragDrop only if the effect set during drag enter is not None, so
            // the decision made here controls whether Generic_DragDrop runs.
            CheckDragEffect(e);
        }

        /// <summary>
        /// Handling keyboard shortcuts.
        /// </summary>
        private void Generic_KeyDown(object sender, KeyEventArgs e)
        {
            Keys key = e.KeyCode;
            switch (key)
            {
                // handling shortcut key "Esc"
                case Keys.Escape:
                    // Esc acts only while annotations are enabled, and then cancels the annotation
                    // being added.
                    if (EnableAnnotations)
                    {
                        // cancel annotation adding
                        CancelFinishAnnotation();
                    }
                    break;

                // handling shortcut key "Del"
                case Keys.Delete:
                    // if there is an annotation and this control is focused
                    if (AnnotationViewer.SelectedAnnotations != null && IsFocused)
                    {
                        // for all annotation views
                        foreach (AnnotationView annotationView in AnnotationViewer.SelectedAnnotations)
                        {
                            // if the annotation view selected
                            if (annotationView.IsSelected)
                            {
                                // remove the annotation view
                                AnnotationViewer.AnnotationDataController.GetAnnotations(AnnotationViewer.Image).Remove(annotationView.Data);
                            }
                        }
                        // Setting Handled stops the Delete key from also being processed elsewhere
                        // once the selected annotations have been removed.
                        e.Handled = true;
                        SignalHasChanged(true);
                    }
                    else
                    {
                        // When the annotation branch does not apply, Delete passes through and
                        // marks the document changed only if both editing and removing are
                        // allowed; otherwise Handled is set and the key is swallowed.
                        if (EnableEdit && EnableRemove)
                        {
                            SignalHasChanged(true);
                        }
                        else
                        {
                            e.Handled = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Retrieves focus for the sender.
        /// </summary>
        private void Generic_MouseEnter(object sender, EventArgs e)
        {
            // Any exception while focusing is caught and dropped, so a mouse enter cannot raise an
            // error from this handler.
            try
            {
                // if automatic focusing is activated and the date-time controls not have focus
                if (AutoFocus &&
                    !DateTimePickerTransTime.Focused &&
                    !MaskedTextBoxTransTime.Focused)
                {
                    // Focus is also taken only while the parent form is active, which
                    // ParentForm_Activated and ParentForm_Deactivate track in parentFormActive.
                    if (AutoFocus && !DateTimePickerTransTime.Focused && !MaskedTextBoxTransTime.Focused && parentFormActive)
                    {
                        // if sender is the AnnotatedThumbnailViewer or the AnnotationViewer
                        if (sender == AnnotatedThumbnailViewer || sender == AnnotationViewer)
                        {
                            // for all annotation views
                            AnnotationData annotationData = null;
                            // For the two viewers, focus is taken only when a selected annotation
                            // is not a stamp or text annotation; with no selected annotations, or
                            // only stamp and text ones, focus stays where it is.
                            foreach (AnnotationView annotationView in AnnotationViewer.SelectedAnnotations)
                            {
                                // if the annotation view selected
                                if (annotationView.IsSelected)
                                {
                                    annotationData = annotationView.Data;
                                    // if the annotation is neither a stamp nor a text annotation
                                    if (annotationData == null ||
                                        !(annotationData is StampAnnotationData) &&
                                         !(annotationData is TextAnnotationData))
                                    {
                                        // focus the sender
                                        ((Control)sender).Focus();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // focus the sender
                            ((Control)sender).Focus();
                        }
                    }
                }
            }
            catch { }
        }

        #endregion

        #region GetClientSettings

        private void getClientSettings_Out_GetClientLanguage(CultureInfo obj)
        {
            // The client language is not applied here; it is posted to syncContext, and
            // syncContext_Out_Msg then sets the resource cultures and reloads the texts.
            syncContext.In_Msg(obj);
        }

        private void getClientSettings_Out_Log_Debug(string obj)
        {
            logging.LogDebug(obj);
        }

        private void getClientSettings_Out_Log_Error(string obj)
        {
            logging.LogError(obj);
        }

        #endregion

        #region GetUMSettings

        private void getUMSettings_Out_LoadFromServer(UMSettings arg1, bool arg2)
        {

            try
            {
                // arg2 controls both the single sign-on registration below and, through
                // syncContextUMSettings_Out_Msg, whether sender details are refreshed.
                if (arg2)
                {
                    if (initUcSingleSignOnService)
                    {
                        // The flag is cleared before resolving, so registration is attempted at
                        // most once, even if resolving or registering throws.
                        initUcSingleSignOnService = false;

                        IATUcSingleSignOnService atUcSingleSignOnService = null;

                        // The service comes from the Unity container behind ClientConnector; if
                        // resolving fails, the exception goes to the catch below and is only
                        // logged.
                        atUcSingleSignOnService = ClientConnector.Unity.Resolve<IATUcSingleSignOnService>();

                        if (atUcSingleSignOnService != null)
                        {
                            // FlushLog is registered under the name "FlushLog", which the service
                            // uses to reach this control's method.
                            atUcSingleSignOnService.RegisterAndReplaceClientMethod("FlushLog", FlushLog);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }

            // The settings are forwarded whether or not the registration succeeded, because any
            // exception above is caught and logged.
            syncContextUMSettings.In_Msg(new CALBERELTuple<UMSettings, bool>(arg1, arg2));
        }

        private void getUMSettings_Out_Log_Debug(string obj)
        {
            logging.LogDebug(obj);
        }

        private void getUMSettings_Out_Log_Error(string obj)
        {
            logging.LogError(obj);
        }

        #endregion

        #region ImageCollection

        /// <summary>
        /// Saves the fax document.
        /// </summary>
        private void imageCollection_ImageCollectionSaved(object sender, System.EventArgs e)
        {
            // Changed is reset first, so the document counts as unmodified even if raising the
            // events below throws.
            Changed = false;

            try
            {
                // SavedFile and SavedStream are each raised only if they have subscribers and the
                // collection reports a file name or a stream, so a single save can raise both.
                string fileName;
                System.IO.Stream stream;


                // if fax document was saved as file
                if (SavedFile != null)
                {
                    // if file name of fax document is defined
                    if ((fileName = Viewer.Images.GetFileName()) != null)
                    {
                        // publish event file name
                        SavedFile(fileName);
                    }
                }

                // if fax document was saved as stream
                if (SavedStream != null)
                {
                    // if stream of fax document is defined
                    if ((stream = Viewer.Images.GetStream()) != null)
                    {
                        // publish event with stream
                        SavedStream(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }

            try
            {
                // The four handlers are detached after each save, so this collection sends no more
                // callbacks to the view; a failed cast or removal is ignored.
                ImageCollection saver = (ImageCollection)sender;
                saver.ImageCollectionSaved -= new EventHandler(imageCollection_ImageCollectionSaved);
                saver.ImageCollectionSaving -= new EventHandler<ImageCollectionSavingEventArgs>(imageCollection_ImageCollectionSaving);
                saver.ImageCollectionSavingProgress -= new EventHandler<ProgressEventArgs>(imageCollection_ImageCollectionSavingProgress);
                saver.ImageSavingException -= new EventHandler<ExceptionEventArgs>(imageCollection_ImageSavingException);
            }
            catch
            {
                // do nothing
            }

            // Invoke runs ChangeProgressBar on the control's thread and waits for it; null and
            // false hide the progress bar.
            Invoke(new ChangeProgressBarHandler(ChangeProgressBar), null, false);
        }

        /// <summary>
        /// Fax document saving is starting.
        /// </summary>
        private void imageCollection_ImageCollectionSaving(object sender, ImageCollectionSavingEventArgs e)
        {
            // cancel fax document saving
            e.Cancel = cancelSaving;

            // if fax document saving is canceled
            if (e.Cancel)
            {
                // dispose the fax document if it is not is loaded
                // in this view and was loaded from stream or from file
                Viewer.Images.GetFileName();
                Viewer.Images.GetStream();
                // hide progress bar
                Invoke(new ChangeProgressBarHandler(ChangeProgressBar), null, false);
            }
        }

        /// <summary>
        /// During saving of fax document.
        /// </summary>
        private void imageCollection_ImageCollectionSavingProgress(object sender, ProgressEventArgs e)
        {
            // if saving can be canceled
            if (e.CanCancel)
            {
                // cancel fax document saving
                e.Cancel = cancelSaving;

                // if fax document saving is canceled
                if (e.Cancel)
                {
                    // dispose the fax document if it is not is loaded
                    // in this view and was loaded from stream or from file
                    Viewer.Images.GetFileName();
                    Viewer.Images.GetStream();
                    // hide progress bar
                    Invoke(new ChangeProgressBarHandler(ChangeProgressBar), null, false);
                }
            }
        }

        private void imageCollection_ImageSavingException(object sender, ExceptionEventArgs e)
        {
            // Only the message is logged; the full exception is shown later through DisplayError
            // on the control's thread.
            logging.LogError(e.Exception.Message);

            try
            {
                // The same detaching as after a successful save, so a failed save also leaves no
                // handlers attached to the collection.
                ImageCollection saver = (ImageCollection)sender;
                saver.ImageCollectionSaved -= new EventHandler(imageCollection_ImageCollectionSaved);
                saver.ImageCollectionSaving -= new EventHandler<ImageCollectionSavingEventArgs>(imageCollection_ImageCollectionSaving);
                saver.ImageCollectionSavingProgress -= new EventHandler<ProgressEventArgs>(imageCollection_ImageCollectionSavingProgress);
                saver.ImageSavingException -= new EventHandler<ExceptionEventArgs>(imageCollection_ImageSavingException);
            }
            catch
            {
                // do nothing
            }

            // hide progress bar
            Invoke(new ChangeProgressBarHandler(ChangeProgressBar), null, false);

            // display error and allow use source document (do not use pdfDocument)
            Invoke(new DisplayErrorHandler(DisplayError), e.Exception);
        }

        #endregion

        #region ImagePrintDocument

        /// <summary>
        /// Before printing a fax document page is starting.
        /// </summary>
        private void imagePrintDocument_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // cancel printing
            e.Cancel = cancelPrinting;

            // if printing is canceled
            if (e.Cancel)
            {
                // On cancel the collected images are released and the state is reset, so the next
                // BeginPrint starts from page zero with no collection.
                ReleaseImagesToPrint();
                // close printer
                ChangeProgressBar(null, false);
            }
            else
            {
                // Both print-state fields are reset before the new list is built; if no branch
                // below fills imagesToPrint, it stays null and PrintImage sends no image.
                imageToPrint = 0;
                imagesToPrint = null;
                // if annotations enable
                if (EnableAnnotations)
                {
                    // With annotations enabled, each page is added as the image returned by
                    // GetImageWithAnnotations, so annotations are printed with their page.
                    AnnotationViewController annotationViewController = AnnotationViewer.AnnotationViewController;
                    // what images does the printer?
                    switch (PrintDialog.PrinterSettings.PrintRange)
                    {
                        case PrintRange.AllPages:
                            // all images
                            imagesToPrint = new ImageCollection();
                            int count = Viewer.Images.Count;
                            for (int i = 0; i < count; i++)
                            {
                                imagesToPrint.Add(annotationViewController.GetImageWithAnnotations(i));
                            }
                            break;

                        case PrintRange.CurrentPage:
                            // current image
                            if (ViewerThumbnails.SelectedIndices.Count.Equals(1))
                            {
                                // CurrentPage prints only when exactly one thumbnail is selected;
                                // with none or several selected, nothing is collected.
                                imagesToPrint = new ImageCollection();
                                imagesToPrint.Add(annotationViewController.GetImageWithAnnotations(ViewerThumbnails.SelectedIndices[0]));
                            }
                            break;

                        case PrintRange.Selection:
                            // selected images
                            if (ViewerThumbnails.SelectedIndices.Count > 1)
                            {
                                // Selection needs more than one selected thumbnail; a single
                                // selection under this range collects nothing.
                                imagesToPrint = new ImageCollection();
                                foreach (int imageIndex in ViewerThumbnails.SelectedIndices)
                                {
                                    imagesToPrint.Add(annotationViewController.GetImageWithAnnotations(imageIndex));
                                }
                            }
                            break;

                        case PrintRange.SomePages:
                            // indicated the fax document pages range
                            imagesToPrint = new ImageCollection();
                            // FromPage and ToPage are 1-based and inclusive, so the loop uses
                            // indices FromPage-1 to ToPage-1: a range of 2 to 4 adds indices 1, 2
                            // and 3.
                            for (int i = PrintDialog.PrinterSettings.FromPage - 1; i < PrintDialog.PrinterSettings.ToPage; i++)
                            {
                                imagesToPrint.Add(annotationViewController.GetImageWithAnnotations(i));
                            }
                            break;
                    }
                }
                else
                {
                    // what images does the printer?
                    switch (PrintDialog.PrinterSettings.PrintRange)
                    {
                        // For all pages without annotations, the viewer's own collection is
                        // printed directly. ReleaseImagesToPrint checks for this case so that
                        // collection is neither cleared nor disposed.
                        case PrintRange.AllPages:
                            // all images
                            imagesToPrint = Viewer.Images;
                            break;

                        case PrintRange.CurrentPage:
                            // current image
                            if (ViewerThumbnails.SelectedIndices.Count.Equals(1))
                            {
                                // Single or selected pages go into a new collection that holds the
                                // viewer's own image objects, so freeing it later only empties
                                // that collection.
                                imagesToPrint = new ImageCollection();
                                imagesToPrint.Add(Viewer.Images[ViewerThumbnails.SelectedIndices[0]]);
                            }
                            break;

                        case PrintRange.Selection:
                            // selected images
                            if (ViewerThumbnails.SelectedIndices.Count > 1)
                            {
                                imagesToPrint = new ImageCollection();
                                foreach (int imageIndex in ViewerThumbnails.SelectedIndices)
                                {
                                    imagesToPrint.Add(Viewer.Images[imageIndex]);
                                }
                            }
                            break;

                        case PrintRange.SomePages:
                            // indicated the fax document pages range
                            imagesToPrint = new ImageCollection();
                            // The same 1-based, inclusive page range as in the annotated branch.
                            for (int i = PrintDialog.PrinterSettings.FromPage - 1; i < PrintDialog.PrinterSettings.ToPage; i++)
                            {
                                imagesToPrint.Add(Viewer.Images[i]);
                            }
                            break;
                    }
                }

                // open printer
                ChangeProgressBar(Resource.PrintingDocument, true);
            }
        }

        private void imagePrintDocument_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // cancel printing
            e.Cancel = cancelPrinting;
            // EndPrint always frees the collected images, whether printing finished or was
            // canceled.
            ReleaseImagesToPrint();
            // close printer
            ChangeProgressBar(null, false);
        }

        /// <summary>
        /// Releases the images of a print job: images made with annotations are disposed, while the
        /// viewer's own images are only taken out of a collection of their own, never disposed.
        /// </summary>
        private void ReleaseImagesToPrint()
        {
            if (imagesToPrint != null)
            {
                if (EnableAnnotations)
                {
                    // This relies on EnableAnnotations having the same value as when BeginPrint
                    // built the collection, because that flag decides whether the items are
                    // disposed or only removed.
                    imagesToPrint.ClearAndDisposeItems();
                }
                else if (imagesToPrint != Viewer.Images)
                {
                    // Clearing only empties this job's collection, so the images stay in the
                    // viewer; the comparison makes sure the viewer's own collection is never
                    // emptied.
                    imagesToPrint.Clear();
                }
            }
            // Resetting here lets the next BeginPrint, or a stray PrintImage, start from an empty
            // state.
            imageToPrint = 0;
            imagesToPrint = null;
        }

        private void imagePrintDocument_PrintImage(object sender, PrintImageEventArgs e)
        {
            // cancel printing
            e.Cancel = cancelPrinting;

            // if printing is canceled
            if (e.Cancel)
            {
                ReleaseImagesToPrint();
                ChangeProgressBar(null, false);
            }
            else
            {
                // if printing really takes place, send image by image to printer
                if (imagesToPrint != null && imageToPrint < imagesToPrint.Count)
                {
                    // The post-increment hands out the current image and advances the index, so
                    // imageToPrint becomes the 1-based number of the page just sent: the first
                    // call sends index 0 and reports page 1.
                    e.Image = imagesToPrint[imageToPrint++];
                    // HasMoreImages asks the print document to raise PrintImage again; with three
                    // images it is true after the first and second calls and false after the
                    // third, when imageToPrint equals 3.
                    if (imageToPrint < imagesToPrint.Count)
                    {
                        e.HasMoreImages = true;
                    }
                    else
                    {
                        e.HasMoreImages = false;
                    }
                    // The progress text is formatted with the page number that was just sent.
                    ChangeProgressBar(string.Format(Resource.PrintingPage, imageToPrint), true);
                }
            }
        }

        /// <summary>
        /// After modification of the printer settings pages are prior to main function of the printer.
        /// </summary>
        private void imagePrintDocument_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
        {
            // cancel printing
            e.Cancel = cancelPrinting;

            // if printing is canceled
            if (e.Cancel)
            {
                // A cancel here only hides the progress bar and does not free the collected
                // images; when printing continues, the margins are set to zero for this page.
                ChangeProgressBar(null, false);
            }
            else
            {
                // set page margins to zero
                e.PageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
            }
        }

        #endregion

        #region ImageViewer

        /// <summary>
        /// Focus index has changed.
        /// </summary>
        private void ImageViewer_FocusedIndexChanged(object sender, FocusedIndexChangedEventArgs e)
        {
            // EnableTools recomputes the toolbar state each time the focused page changes.
            EnableTools();
        }

        #endregion

        #region ListBoxCoverpages

        private void ListBoxCoverPages_DoubleClick(object sender, System.EventArgs e)
        {
            // Editing by double-click needs both EnableEditCoverPages and allowChangeCoverpage;
            // PictureBox_DoubleClick applies the same pair of checks.
            if (EnableEditCoverPages && allowChangeCoverpage)
            {
                CoverPageEdit();
            }
        }

        private void ListBoxCoverPages_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Add and Edit need exactly one selected cover page, while Delete works for one or
            // more; the preview thumbnail is refreshed on every selection change.
            ButtonCoverPageAddToFax.Enabled = ListBoxCoverPages.SelectedItems.Count.Equals(1);
            ButtonCoverPageEdit.Enabled = ListBoxCoverPages.SelectedItems.Count.Equals(1);
            ButtonCoverPagesDelete.Enabled = (ListBoxCoverPages.SelectedItems.Count > 0);
            CoverPageShowThumbnail();
        }

        #endregion

        #region MaskedTextBoxTransTime

        private void MaskedTextBoxTransTime_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DateTime newTransTime = DateTime.MinValue;
            // A mask showing only ":" means the time was cleared; the box is refilled from
            // TransDateTime in 24-hour HH:mm form instead of being rejected.
            if (MaskedTextBoxTransTime.Text.Trim().Equals(":"))
            {
                MaskedTextBoxTransTime.Text = TransDateTime.ToString("HH:mm");
            }
            else if (!DateTime.TryParse(DateTimePickerTransTime.Value.Date.ToShortDateString() + " " + MaskedTextBoxTransTime.Text, out newTransTime) ||
                newTransTime < DateTime.Now)
            {
                // The time is parsed together with the picker's date, so a past time is rejected
                // only for today, and text that cannot be parsed is always rejected: at 14:00,
                // "13:30" fails with today's date but passes with tomorrow's.
                e.Cancel = true;
                MessageBox.Show(this, Resource.InvalidFaxTransmissionDateTime, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // A valid time is written back in HH:mm, which normalises the text to two-digit
                // hours and minutes.
                MaskedTextBoxTransTime.Text = newTransTime.ToString("HH:mm");
            }
            // As with the date picker, the change is signalled even when validation fails.
            SignalHasChanged(true);
        }

        #endregion

        #region ParentForm

        private void ParentForm_Activated(object sender, EventArgs e)
        {
            // parentFormActive decides in Generic_MouseEnter whether hovering may move focus into
            // this control.
            parentFormActive = true;
        }

        private void ParentForm_Deactivate(object sender, EventArgs e)
        {
            parentFormActive = false;
        }

        #endregion

        private void PdfDocumentController_DocumentOpened(object sender, PdfDocumentOpenedEventArgs e)
        {
            // Each PDF document that is opened gets the view's shared fontProgramsController.
            e.Document.FontProgramsController = fontProgramsController;
        }

        private void PictureBox_DoubleClick(object sender, System.EventArgs e)
        {
            if (EnableEditCoverPages && allowChangeCoverpage)
            {
                CoverPageEdit();
            }
        }

        #region Printing

        private void printing_DefaultPrinterChanged(string printerName)
        {
            // Only the first reported printer name is kept; later reports are ignored once
            // defaultPrinterName is set.
            if (defaultPrinterName == null)
            {
                defaultPrinterName = printerName;
            }
        }

        private void printing_EndPrint(Printing printing)
        {
            // printingsSyncRoot guards the printings list; Contains and Remove run under one lock,
            // so the check and the removal cannot be split by another thread.
            lock (printingsSyncRoot)
            {
                // if list has printer
                if (printings.Contains(printing))
                {
                    // remove printer from list
                    printings.Remove(printing);
                }
            }
        }

        private void printing_PrintFailed(object sender, System.EventArgs e)
        {
            // Under openFilesSyncRoot, every open-file entry whose name matches the failed job's
            // file is removed; the sender must be a Printing for the cast to work.
            lock (openFilesSyncRoot)
            {
                // remove open file from list not filed files
                openFiles.RemoveAll(delegate(OpenFile o)
                {
                    return o.FileName.Equals(((Printing)sender).FileName);
                });
            }
            // if control must be updated
            if (DisableControlDuringAppendingFilesUsingBiPrnDrv)
            {
                // The control is enabled again after a failure only when it is set to be disabled
                // while files are appended through the printer driver.
                EnableControl(true);
            }
        }

        #endregion

        #region RadioButtonTransPrio

        private void RadioButtonTransPrio_CheckedChanged(object sender, EventArgs e)
        {
            SignalHasChanged(true);
        }

        #endregion

        #region RadioButtonTransTime

        private void RadioButtonTransTime_CheckedChanged(object sender, EventArgs e)
        {
            SignalHasChanged(true);
            // The date and time inputs are enabled only when editing is allowed and the
            // scheduled-time option is checked; for bools the non-short-circuit & gives the same
            // result as &&.
            DateTimePickerTransTime.Enabled = EnableEdit & RadioButtonTransTime.Checked;
            MaskedTextBoxTransTime.Enabled = EnableEdit & RadioButtonTransTime.Checked;
        }

        #endregion

        #region SplitContainer

        private void SplitContainer_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the splitter restores the distance stored in
            // splitContainer_SplitterDistance.
            SplitContainer.SplitterDistance = splitContainer_SplitterDistance;
        }

        /// <summary>
        /// Moving the splitter changes the thumbnail pane's size, so the thumbnail sizing is
        /// checked again.
        /// </summary>
        private void SplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // check scrollbar
            CheckThumbnailSize();
        }

        #endregion

        #region StandardStampAnnotation

        /// <summary>
        /// Returns sender details through ref parameters. They are built the same way as for the
        /// stamp editor dialog: label Tags, with first name and surname joined by a space and
        /// trimmed.
        /// </summary>
        private void standardStampAnnotation_QuerySenderDetails(ref string senderCompany, ref string senderEMail,
                                                                ref string senderFax, ref string senderName, ref string senderPhone)
        {
            senderCompany = (string)LabelSenderCompanyValue.Tag;
            senderEMail = (string)LabelSenderEMailValue.Tag;
            senderFax = (string)LabelSenderFaxValue.Tag;
            senderName = (((string)LabelSenderFirstnameValue.Tag) + (" " + ((string)LabelSenderSurnameValue.Tag))).Trim();
            senderPhone = (string)LabelSenderPhoneValue.Tag;

        }

        #endregion

        #region syncContext

        private void syncContext_Out_Msg(CultureInfo obj)
        {
            // Both resource classes get the new culture before InitTexts, so the reloaded texts
            // come out in that language.
            Resource.Culture = obj;
            CALBEREL.XpFaxShared.Resources.Util.Culture = obj;
            InitTexts();
        }

        #endregion

        #region syncContextUMSettings

        private void syncContextUMSettings_Out_Msg(CALBERELTuple<UMSettings, bool> obj)
        {
            // Sender details are refreshed only when the flag passed from
            // getUMSettings_Out_LoadFromServer is true.
            if (obj.Component2)
            {
                InitSenderDetails(obj.Component1);
            }
        }

        #endregion


        #region TextBoxExSender

        private void TextBoxExSender_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Each key release in a sender text box starts a cover page thumbnail update and marks
            // the document changed.
            CoverPageUpdateThumbnailStart(true);
            SignalHasChanged(true);
        }

        #endregion

        #region Timer

        /// <summary>
        /// Update thumbnail.
        /// </summary>
        private void Timer_Tick(object sender, System.EventArgs e)
        {
            // Each tick calls CoverPageUpdateThumbnail directly, while the key handler calls
            // CoverPageUpdateThumbnailStart(true).
            CoverPageUpdateThumbnail();
        }

        #endregion

        #region ToolStrip

        /// <summary>
        /// Selects an item.
        /// </summary>
        private void ToolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // cancel all annotations
            if (!e.ClickedItem.Name.Equals("ToolStripButtonHighlightAnnotation") &&
                !e.ClickedItem.Name.Equals("ToolStripButtonTextAnnotation"))
            {
                // Any other button first cancels an annotation in progress; the highlight and text
                // buttons are left out because they handle cancelling themselves by toggling
                // below.
                CancelFinishAnnotation();
            }
            // which button was pushed
            switch (e.ClickedItem.Name)
            {
                case "ToolStripButtonCancel":
                    {
                        // The cancel button calls all three cancel routines in this order,
                        // whichever activity is running.
                        BiPrnDrvCancel();
                        CancelPrinting();
                        CancelSaving();
                        break;
                    }
                case "ToolStripButtonDelete":
                    {
                        // The toolbar delete passes true, like the remove-all menu item.
                        Remove(true);
                        break;
                    }
                case "ToolStripButtonHighlightAnnotation":
                    {
                        // The highlight and text buttons toggle: if the button is already checked,
                        // the pending annotation is canceled; otherwise a new annotation of that
                        // kind is started with the button as sender.
                        if (ToolStripButtonHighlightAnnotation.Checked)
                        {
                            CancelFinishAnnotation();
                        }
                        else
                        {
                            AddAnnotation("HighlightAnnotation", null, ToolStripButtonHighlightAnnotation);
                        }
                        break;
                    }
                case "ToolStripButtonLoad":
                    {
                        OpenFileWithDialog(false);
                        break;
                    }
                case "ToolStripButtonOptionCoverPage":
                    {
                        // In TabPage mode the cover page tab is shown; in any other mode a
                        // FormCoverPages popup opens at the clicked button, and a pick in it goes
                        // through formCoverPages_CoverPageSelected.
                        if (OptionModeCoverPage == OptionModes.TabPage)
                        {
                            DisplayOptionCoverPage();
                        }
                        else
                        {
                            using (FormCoverPages dlg = new FormCoverPages())
                            {
                                dlg.ClickedItemImageSize = ToolStrip.ImageScalingSize;
                                dlg.ClickedItemPoint = ToolStrip.PointToScreen(e.ClickedItem.Bounds.Location);
                                dlg.ClickedItemSize = e.ClickedItem.Size;
                                // The cover page list is read again each time the popup opens.
                                dlg.CoverPageInfos = CALBEREL.XpFaxShared.CoverPage.Util.GetCoverPageInfos(serverTextControl, true);
                                dlg.CoverPageSelected += new FormCoverPages.CoverPageSelectedHandler(formCoverPages_CoverPageSelected);
                                dlg.ShowDialog(this);
                            }
                        }
                        break;
                    }
                case "ToolStripButtonOptionsFax":
                    {
                        DisplayOptionsFax();
                        break;
                    }
                case "ToolStripButtonOptionsFaxPrinter":
                    {
                        DisplayOptionsFaxPrinter();
                        break;
                    }
                case "ToolStripButtonPrint":
                    {
                        this.Print();
                        break;
                    }
                case "ToolStripButtonRotateLeft":
                case "ToolStripButtonRotateRight":
                    {
                        // the angle for rotation
                        float angle = -90F;
                        // Rotate left uses -90 degrees and rotate right +90 degrees.
                        if (e.ClickedItem.Name.Equals("ToolStripButtonRotateRight"))
                        {
                            angle = 90F;
                        }
                        // With annotations enabled, the focused page is rotated together with its
                        // annotations, but only when the control is focused; otherwise the
                        // viewer's current image, if there is one, is rotated alone.
                        if (EnableAnnotations)
                        {
                            if (AnnotationViewer.AnnotationDataController != null && IsFocused)
                            {
                                AnnotationViewer.AnnotationDataController.RotateImageWithAnnotations(AnnotationViewer.FocusedIndex, angle);
                                SignalHasChanged(true);
                            }
                        }
                        else if (Viewer.Image != null) // if image is available
                        {
                            Viewer.Image.Rotate(angle);
                            SignalHasChanged(true);
                        }
                        break;
                    }
                case "ToolStripButtonTextAnnotation":
                    {
                        if (ToolStripButtonTextAnnotation.Checked)
                        {
                            CancelFinishAnnotation();
                        }
                        else
                        {
                            AddAnnotation("TextAnnotation", null, ToolStripButtonTextAnnotation);
                        }
                        break;
                    }
                case "ToolStripButtonZoomBestFit":
                    {
                        // Each zoom button selects a fixed index in ToolStripComboBoxZoom: 0 for
                        // best fit, 2 for fit to height and 1 for fit to width, so the combo box
                        // list must keep those positions.
                        ToolStripComboBoxZoom.SelectedIndex = 0;
                        break;
                    }
                case "ToolStripButtonZoomFitToHeight":
                    {
                        ToolStripComboBoxZoom.SelectedIndex = 2;
                        break;
                    }
                case "ToolStripButtonZoomFitToWidth":
                    {
                        ToolStripComboBoxZoom.SelectedIndex = 1;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        #endregion

        #endregion



        #endregion

    }
}
