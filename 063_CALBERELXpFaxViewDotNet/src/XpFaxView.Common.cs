namespace CALBEREL.XpFaxViewDotNet
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    using Vintasoft.Imaging;
    using Vintasoft.Imaging.Codecs.Encoders;
    using Vintasoft.Imaging.Print;
    using Vintasoft.Imaging.UI;

    using CALBEREL.XpFaxViewDotNet.Imaging;

    using CALBEREL.XpFaxShared;
    using CALBEREL.XpFaxShared.Print;
    using XpFaxShared.CoverPage;
    using System.ComponentModel.Design;
    using System.Linq;
    #endregion

    #region XpFaxView

    /// <summary>
    /// Provides a XpFax Image viewer.
    /// </summary>
    public partial class XpFaxView : UserControl, IBiPrnDrvEventsCallback
    {
        #region Methods

        #region  Print

        #region Print

        /// <summary>
        /// Prints the image.
        /// </summary>
        private void Print()
        {
            // The button stays disabled while the dialog and the print run, so printing cannot
            // start twice. The finally block always enables it again, including after an error.
            ToolStripButtonPrint.Enabled = false;
            try
            {
                if (!IsEmpty)
                {
                    // Current page is offered only when exactly one thumbnail is selected.
                    // Selection is offered only when more than one is selected.
                    PrintDialog.AllowCurrentPage = ViewerThumbnails.SelectedIndices.Count.Equals(1);
                    PrintDialog.AllowSelection = ViewerThumbnails.SelectedIndices.Count > 1;
                    // The page range always spans every page, 1 through Viewer.Images.Count. For
                    // example, 7 pages gives 1 to 7.
                    PrintDialog.PrinterSettings.MaximumPage = Viewer.Images.Count;
                    PrintDialog.PrinterSettings.MinimumPage = 1;
                    PrintDialog.PrinterSettings.FromPage = 1;
                    PrintDialog.PrinterSettings.ToPage = Viewer.Images.Count;

                    if (PrintDialog.ShowDialog() == DialogResult.OK)
                    {
                        using (ImagePrintDocument imagePrintDocument = new ImagePrintDocument())
                        {
                            imagePrintDocument.Center = true;
                            // StandardPrintController prints without the default Windows Forms
                            // printing status dialog.
                            imagePrintDocument.PrintController = new StandardPrintController();
                            imagePrintDocument.PrinterSettings = PrintDialog.PrinterSettings;
                            imagePrintDocument.PrintScaleMode = PrintScaleMode.BestFit;

                            imagePrintDocument.BeginPrint += new PrintEventHandler(this.imagePrintDocument_BeginPrint);
                            imagePrintDocument.EndPrint += new PrintEventHandler(this.imagePrintDocument_EndPrint);
                            imagePrintDocument.PrintImage += new EventHandler<PrintImageEventArgs>(this.imagePrintDocument_PrintImage);
                            imagePrintDocument.QueryPageSettings += new QueryPageSettingsEventHandler(this.imagePrintDocument_QueryPageSettings);

                            // The cancel flag is reset before printing so that a cancel from an
                            // earlier job does not stop this one.
                            cancelPrinting = false;
                            imagePrintDocument.Print();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
                DisplayError(ex);
            }
            finally
            {
                ToolStripButtonPrint.Enabled = true;
            }
        }
        #endregion

        #endregion

        #region RefreshImage

        /// <summary>
        /// Refreshes the image.
        /// </summary>
        private void RefreshImage()
        {
            int count = ViewerThumbnails.Images.Count;
            if (count > 0)
            {
                // The focused index is clamped to the last thumbnail. With 5 thumbnails and focus
                // on 5, focus moves to 4. With no thumbnails nothing is touched.
                int focusedIndex = ViewerThumbnails.FocusedIndex;
                if (focusedIndex >= count)
                    focusedIndex = count = count - 1;

                // Setting the index to -1 and then back forces a focused-index change, so the
                // viewer reloads the page even when the index itself did not change.
                ViewerThumbnails.FocusedIndex = -1;
                ViewerThumbnails.FocusedIndex = focusedIndex;
            }
        }

        #endregion

        #region Remove

        /// <summary>
        /// Removes the selected images
        /// </summary>
        /// <param name="removeAll">Remove all images?</param>
        private void Remove(bool removeAll)
        {
            // Removal runs under the image collection lock so it cannot interleave with other code
            // that changes the thumbnail collection under the same lock.
            lock (imageCollectionSyncRoot)
            {
                bool coverpageRemoved = false;
                // The cover page count before removal is kept so that afterwards the code can tell
                // whether cover pages were asked to go but some are still there.
                int coverPagesCountBefore = NumberOfCoverPages;
                if (removeAll)
                {
                    coverpageRemoved = true;
                    RemoveAll(false);
                }
                else if (IsSelected)
                {
                    coverpageRemoved = IsSelectedCoverPage;
                    if (allowChangeCoverpage)
                    {
                        // remove all selected pages
                        ViewerThumbnails.Images.RemoveRange(ViewerThumbnails.SelectedIndices.ToArray());
                        SignalHasChanged(true);
                    }
                    else
                    {

                        // Indices are collected first and removed in one RemoveRange call.
                        // Removing one by one inside the loop would shift the indices that come
                        // after.
                        List<int> pagesToRemove = new List<int>();
                        foreach (int sel in ViewerThumbnails.SelectedIndices)
                        {
                            // remove only usual pages
                            if ((string)ViewerThumbnails.Images[sel].Tag != "CoverPage")
                            {
                                pagesToRemove.Add(sel);
                            }
                        }
                        if (pagesToRemove.Count > 0)
                        {
                            ViewerThumbnails.Images.RemoveRange(pagesToRemove.ToArray());
                            SignalHasChanged(true);
                        }
                    }
                }
                // Once no cover page is left, the stored info about an added cover page is dropped
                // so it no longer matches a page that is gone.
                if (NumberOfCoverPages.Equals(0))
                    addedCoverPageInfo = null;
                // This shows when a cover page was part of the request but cover pages may not be
                // changed, so at least one of them stayed in the document.
                if (!allowChangeCoverpage && coverpageRemoved && coverPagesCountBefore > 0 && NumberOfCoverPages > 0)
                {
                    // if there is more than one coverpage (actually only possible in read only mode)
                    MessageBox.Show(this, Resource.RemoveCoverPagesInfo, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Removes all images
        /// </summary>
        /// <param name="respectOpenFileMode">Change the open file behavior?</param>
        private void RemoveAll(bool respectOpenFileMode)
        {
            // if changing coverpage is not allowed
            if (!allowChangeCoverpage || respectOpenFileMode && (OpenFileMode == OpenFileModes.AppendOnly || OpenFileMode == OpenFileModes.AppendOrReplaceKeepCoverPage))
            {
                int coverPageCount = NumberOfCoverPages;
                if (coverPageCount.Equals(0))
                {
                    // simply clear all images
                    ViewerThumbnails.Images.ClearAndDisposeItems();
                    // When this runs as part of the open-file flow (respectOpenFileMode true),
                    // clearing does not count as a user change, so Changed is not raised.
                    SignalHasChanged(!respectOpenFileMode);
                }
                else
                {
                    List<int> pagesToRemove = new List<int>();
                    // otherwise find all pages that are usual pages
                    for (int i = 0; i < ViewerThumbnails.Images.Count; i++)
                    {
                        if ((string)ViewerThumbnails.Images[i].Tag != "CoverPage")
                        {
                            pagesToRemove.Add(i);
                        }
                    }
                    if (pagesToRemove.Count > 0)
                    {
                        ViewerThumbnails.Images.RemoveRange(pagesToRemove.ToArray());
                        SignalHasChanged(!respectOpenFileMode);
                    }
                }
            }
            // if coverpage may be deleted
            else
            {
                // otherwise just delete all images
                ViewerThumbnails.Images.ClearAndDisposeItems();
                SignalHasChanged(!respectOpenFileMode);
            }
        }

        #endregion

        #region RemoveCoverPages

        /// <summary>
        /// Removes all coverpages
        /// </summary>
        public void RemoveCoverPages()
        {
            // only if coverpages may be changed
            if (allowChangeCoverpage)
            {
                // remove current coverpage
                CoverPageRemoveFromFax(true);
                SignalHasChanged(true);
            }
        }
        #endregion

        #region Reset

        /// <summary>
        /// Resets the current XpFaxView-scope.
        /// </summary>
        public void Reset()
        {
            addedCoverPageInfo = null;

            // Background work (driver, annotation, printing, saving) is cancelled before the
            // images are cleared and disposed, so none of it runs on disposed images.
            BiPrnDrvCancel();
            CancelFinishAnnotation();
            CancelPrinting();
            CancelSaving();
            ViewerThumbnails.Images.ClearAndDisposeItems();

            // Changed is set directly, without going through SignalHasChanged, so a reset never
            // raises HasChanged.
            Changed = false;
        }
        #endregion

        #region ResolveCoverPage

        /// <summary>
        /// Resolves the cover page guid or filename.
        /// </summary>
        /// <param name="coverPageGuidOrFileName">The cover page GUID or filename.</param>
        /// <returns>
        /// GUID of the cover page.
        /// </returns>
        public string ResolveCoverPage(string coverPageGuidOrFileName)
        {
            // A cover page matches by file name or by GUID, ignoring case under the current
            // culture. The first match wins.
            var result = Util.GetCoverPageInfos(serverTextControl).FirstOrDefault(c => c.FileName.Equals(coverPageGuidOrFileName, StringComparison.CurrentCultureIgnoreCase) ||
                                                                                       c.Guid.Equals(coverPageGuidOrFileName, StringComparison.CurrentCultureIgnoreCase));


            // When nothing matches, the result is an empty string, not null.
            return result == null ? string.Empty : result.Guid;
        }
        #endregion

        #region SaveFile

        /// <summary>
        /// Saves the displayed image to a file, using given image format.
        /// </summary>
        /// <param name="fileName">Filename to save the image to.</param>
        /// <param name="fileType">Format of the file given to save the image.</param>
        public void SaveFile(string fileName, SaveFileTypes fileType)
        {
            SaveFileInternal(fileName, fileType, false, false);
        }

        /// <summary>
        /// Saves the displayed image to a file asynchronously, using given image format.
        /// </summary>
        /// <param name="fileName">Filename to save the image to.</param>
        /// <param name="fileType">Format of the file given to save the image.</param>
        public void SaveFileAsync(string fileName, SaveFileTypes fileType)
        {
            SaveFileInternal(fileName, fileType, true, false);
        }

        /// <summary>
        /// Saves the displayed image to a file, using given image format.
        /// </summary>
        /// <param name="fileName">Filename to save the image to.</param>
        /// <param name="fileFormat">Format of the file given to save the image.</param>
        /// <param name="async">Asynchronous save.</param>
        /// <param name="interactive">Interactive save.</param>
        private void SaveFileInternal(string fileName, SaveFileTypes fileFormat, bool async, bool interactive)
        {
            try
            {
                MultipageEncoderBase encoder = null;
                // The cancel flag is reset before the collection is built, because it is checked
                // again once GetImageCollectionForSaving returns.
                cancelSaving = false;
                ChangeProgressBar(Resource.SavingDocument, true);
                ImageCollection imagesToSave = GetImageCollectionForSaving(fileFormat, interactive, out encoder);
                // When saving was cancelled or there are no pages, nothing is written and no save
                // events are attached.
                if (!cancelSaving && imagesToSave.Count > 0)
                {
                    // assign events
                    imagesToSave.ImageCollectionSaved += new EventHandler(imageCollection_ImageCollectionSaved);
                    imagesToSave.ImageCollectionSaving += new EventHandler<ImageCollectionSavingEventArgs>(imageCollection_ImageCollectionSaving);
                    imagesToSave.ImageCollectionSavingProgress += new EventHandler<ProgressEventArgs>(imageCollection_ImageCollectionSavingProgress);
                    imagesToSave.ImageSavingException += new EventHandler<ExceptionEventArgs>(imageCollection_ImageSavingException);

                    // safe the filter structure inside the image collection because it may happen that the result is only a single page or there are no images to save (e.g. a group file with localSend = false)
                    imagesToSave.SetFileName(fileName);

                    // really save the tif.
                    if (async)
                        imagesToSave.SaveAsync(fileName, encoder);
                    else
                        imagesToSave.SaveSync(fileName, encoder);
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
                // On a failure the progress bar is hidden here, because no save completion event
                // will arrive to hide it.
                ChangeProgressBar(null, false);
                DisplayError(ex);
            }
        }

        /// <summary>
        /// Saves the displayed image to a file, using given image format. Uses saving dialog to retrieve filename.
        /// </summary>
        /// <param name="fileType">Type of the file.</param>
        private void SaveFileWithDialog(SaveFileTypes fileType)
        {
            try
            {
                string initialDirectory = InitialDirectorySave;
                // apply selected filter
                switch (fileType)
                {
                    case SaveFileTypes.Pdf:
                    case SaveFileTypes.PdfA:
                        SaveFileDialog.Filter = Resource.SaveFile_Filter_PDF + " (*.pdf)|*.pdf";
                        break;
                    case SaveFileTypes.Tiff:
                    case SaveFileTypes.TiffForFax:
                        SaveFileDialog.Filter = Resource.SaveFile_Filter_TIFF + " (*.tif;*.tiff)|*.tif;*.tiff";
                        break;
                }

                //force index to select the "save all" option! do not try to determine index!
                SaveFileDialog.FilterIndex = 0;
                SaveFileDialog.InitialDirectory = initialDirectory;
                // FileName is cleared before the dialog opens. If the user cancels, it stays empty
                // and the remembered directory is left unchanged.
                SaveFileDialog.FileName = string.Empty;

                if (SaveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Saving from the dialog is always asynchronous and interactive.
                    SaveFileInternal(SaveFileDialog.FileName, fileType, true, true);
                }

                // Remembering the last directory is best effort. Any failure here is ignored and
                // does not affect the save.
                try
                {
                    string directory = string.Empty;
                    if (SaveFileDialog.FileName != null && !SaveFileDialog.FileName.Equals(string.Empty))
                    {
                        directory = System.IO.Path.GetDirectoryName(SaveFileDialog.FileName);
                        if (!directory.Equals(InitialDirectorySave))
                            InitialDirectorySave = directory;
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
                DisplayError(ex);
            }
        }
        #endregion

        #region SaveStream

        /// <summary>
        /// Saves the displayed image to a stream, using given image format.
        /// </summary>
        /// <param name="stream">Stream to save the image to.</param>
        /// <param name="fileFormat">Format of the file to save the image.</param>
        public void SaveStream(Stream stream, SaveFileTypes fileFormat)
        {
            SaveStreamInternal(stream, fileFormat, false);
        }

        /// <summary>
        /// Saves the displayed image to a stream asynchronously, using given image format.
        /// </summary>
        /// <param name="stream">Stream to save the image to.</param>
        /// <param name="fileFormat">Format of the file to save the image.</param>
        public void SaveStreamAsync(Stream stream, SaveFileTypes fileFormat)
        {
            SaveStreamInternal(stream, fileFormat, true);
        }

        /// <summary>
        /// Saves the displayed image to a stream, using given image format.
        /// </summary>
        /// <param name="stream">Stream to save the image to.</param>
        /// <param name="fileFormat">Format of the file to save the image.</param>
        /// <param name="async">Asynchronous save.</param>
        private void SaveStreamInternal(Stream stream, SaveFileTypes fileFormat, bool async)
        {
            try
            {
                // A null stream or a stream that cannot be written is ignored without an error or
                // a progress display.
                if (stream != null && stream.CanWrite)
                {
                    MultipageEncoderBase encoder = null;
                    cancelSaving = false;
                    ChangeProgressBar(Resource.SavingDocument, true);
                    // Saving to a stream is never interactive.
                    ImageCollection imagesToSave = GetImageCollectionForSaving(fileFormat, false, out encoder);
                    if (!cancelSaving && imagesToSave.Count > 0)
                    {
                        // assign events
                        imagesToSave.ImageCollectionSaved += new EventHandler(imageCollection_ImageCollectionSaved);
                        imagesToSave.ImageCollectionSaving += new EventHandler<ImageCollectionSavingEventArgs>(imageCollection_ImageCollectionSaving);
                        imagesToSave.ImageCollectionSavingProgress += new EventHandler<ProgressEventArgs>(imageCollection_ImageCollectionSavingProgress);
                        imagesToSave.ImageSavingException += new EventHandler<ExceptionEventArgs>(imageCollection_ImageSavingException);

                        // safe the filter structure inside the image collection because it may happen that the result is only a single page or there are no images to save
                        imagesToSave.SetStream(stream);

                        // really save the tif.
                        if (async)
                            imagesToSave.SaveAsync(stream, encoder);
                        else
                            imagesToSave.SaveSync(stream, encoder);
                    }
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
                ChangeProgressBar(null, false);
                DisplayError(ex);
            }
        }
        #endregion

        #region SetControlsCaption

        /// <summary>
        /// Sets the controls caption.
        /// </summary>
        private void SetControlsCaption()
        {
            ToolStripDropDownButtonForward.ToolTipText = Resource.ToolStripDropDownButtonForward_ToolTipText;
            InitTexts();
            EnableTools();
        }
        #endregion

        #region ShowTools

        /// <summary>
        /// Shows the tools depending on the number of images and editability modus.
        /// </summary>
        private void ShowTools()
        {
            // With fewer than two pages a single delete button is shown. With more, a drop-down
            // that offers more choices is shown.
            if (Viewer.Images.Count < 2)
            {
                ToolStripButtonDelete.Visible = EnableEdit & EnableRemove;
                ToolStripDropDownButtonDelete.Visible = false;
            }
            else
            {
                ToolStripButtonDelete.Visible = false;
                ToolStripDropDownButtonDelete.Visible = EnableEdit & EnableRemove;
            }

            // show load button if no document OR adding files always allowed
            if (IsEmpty || OpenFileMode == OpenFileModes.AppendOnly || (NumberOfPages.Equals(0) && !allowChangeCoverpage))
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
        #endregion

        #region SignalHasChanged

        /// <summary>
        /// Sets the <see cref="Changed" /> property to true and, if defined, calls the HasChanged event.
        /// </summary>
        /// <param name="changed"><c>true</c> if changed.</param>
        private void SignalHasChanged(bool changed)
        {
            try
            {
                // HasChanged is raised only on the change from false to true. Later calls, and
                // calls with false, raise nothing.
                if (!Changed && changed)
                {
                    Changed = true;
                    // An exception from a host handler is logged and does not reach the caller.
                    if (HasChanged != null)
                        HasChanged(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
        }
        #endregion

        #region SignalReady

        /// <summary>
        /// Calls the <see cref="Ready"/> event.
        /// </summary>
        private void SignalReady()
        {
            try
            {
                // As with HasChanged, an exception from a Ready handler is only logged.
                if (Ready != null)
                    Ready(this, new EventArgs());
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
        }
        #endregion

        #region UpdateCoverPage

        /// <summary>
        /// Updates the cover page whenever there is a new one.
        /// </summary>
        public void UpdateCoverPage()
        {
            CoverPageUpdateThumbnailStart(true);
        }

        /// <summary>
        /// Updates the cover page whenever there is a new one.
        /// </summary>
        /// <param name="immediately">Update immediatelly?</param>
        public void UpdateCoverPage(bool immediately)
        {
            if (immediately)
                CoverPageUpdateThumbnail();
            else
                CoverPageUpdateThumbnailStart(true);
        }
        #endregion

        #region UpdateCoverPages

        /// <summary>
        /// Updates the cover pages from server.
        /// </summary>
        private void UpdateCoverPages()
        {
            if (UpdateCoverPagesAsynchronously)
            {
                UpdateCoverPagesFromServerHandler delgUpdateCoverPagesFromServerAsync = new UpdateCoverPagesFromServerHandler(Util.UpdateCoverPagesFromServer);
                // BeginInvoke runs the server query on a thread pool thread. The out fields are
                // filled only by EndInvoke in UpdateCoverPagesCallback.
                delgUpdateCoverPagesFromServerAsync.BeginInvoke(out allowChangeCoverpage, out defaultCoverpage, out serverSupported, UpdateCoverPagesCallback, delgUpdateCoverPagesFromServerAsync);
            }
            else
            {
                try
                {
                    // give himself to the classes to cleanup properties used at PrnDrvCOM
                    Util.UpdateCoverPagesFromServer(out allowChangeCoverpage, out defaultCoverpage, out serverSupported);
                    // The flag is set before InitCoverPages runs, so that code sees the server
                    // data as loaded.
                    updatedCoverPages = true;
                    InitCoverPages();
                    if (defaultCoverpage != null)
                    {
                        bool result = DisplayDefaultCoverPageOnStartup;
                        // The host may override DisplayDefaultCoverPageOnStartup through the out
                        // parameter.
                        if (DisplayingDefaultCoverPage != null)
                            DisplayingDefaultCoverPage(out result);

                        if (result)
                        {
                            CoverPageSelect(defaultCoverpage);
                            DisplayOptionBody();
                        }
                    }
                    EnableOptions();
                    EnableToolsCoverPages();
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }
                finally
                {
                    // Ready is raised even when loading the cover pages failed, so the host is
                    // never left waiting.
                    SignalReady();
                }
            }
        }

        /// <summary>
        /// Updates the cover pages callback.
        /// </summary>
        private void UpdateCoverPagesCallback(IAsyncResult asyncResult)
        {
            // This callback runs on a thread pool thread, so every control access is marshaled to
            // the UI thread with Invoke.
            try
            {
                ((UpdateCoverPagesFromServerHandler)asyncResult.AsyncState).EndInvoke(out allowChangeCoverpage, out defaultCoverpage, out serverSupported, asyncResult);
                updatedCoverPages = true;
                Invoke(new MethodInvoker(InitCoverPages));
                if (defaultCoverpage != null)
                {
                    bool result = DisplayDefaultCoverPageOnStartup;
                    // Unlike the synchronous path, DisplayingDefaultCoverPage is raised here on
                    // the thread pool thread.
                    if (DisplayingDefaultCoverPage != null)
                        DisplayingDefaultCoverPage(out result);

                    if (result)
                    {
                        Invoke(new CoverPageSelectHandler(CoverPageSelect), defaultCoverpage);
                        Invoke(new MethodInvoker(DisplayOptionBody));
                    }
                }
                Invoke(new MethodInvoker(EnableOptions));
                Invoke(new MethodInvoker(EnableToolsCoverPages));
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
            finally
            {
                // Invoke can itself throw, for example when the control's handle no longer exists,
                // so signalling Ready is guarded separately.
                try
                {
                    Invoke(new MethodInvoker(SignalReady));
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }
            }
        }
        #endregion

        #region Zoom

        /// <summary>
        /// Zooms the image.
        /// </summary>
        /// <param name="imageSizeMode">Image size mode</param>
        /// <param name="silent">Silent</param>
        private void Zoom(ImageSizeMode imageSizeMode, bool silent)
        {
            // The zoom value of 100 only takes effect in Zoom mode.
            Zoom(imageSizeMode, 100, silent);
        }

        /// <summary>
        /// Zooms the image.
        /// </summary>
        /// <param name="imageSizeMode">Image size mode</param>
        /// <param name="zoom">Zoom</param>
        /// <param name="silent">Silent</param>
        private void Zoom(ImageSizeMode imageSizeMode, int zoom, bool silent)
        {
            // Nothing happens when no image is displayed. Size modes other than the four listed
            // are ignored.
            if (IsImageDisplayed)
            {
                switch (imageSizeMode)
                {
                    case ImageSizeMode.FitHeight:
                        Viewer.SizeMode = ImageSizeMode.FitHeight;
                        break;
                    case ImageSizeMode.FitWidth:
                        Viewer.SizeMode = ImageSizeMode.FitWidth;
                        break;
                    case ImageSizeMode.Normal:
                        Viewer.SizeMode = ImageSizeMode.Normal;
                        break;
                    case ImageSizeMode.Zoom:
                        Viewer.SizeMode = ImageSizeMode.Zoom;
                        // The zoom value is applied only after the size mode is set to Zoom.
                        Viewer.Zoom = zoom;
                        break;
                }
            }
        }
        #endregion

        #region Internal

        /// <summary>
        /// Determines if the group file is already handled (i.e. answered with YES or NO at dialog).
        /// </summary>
        /// <param name="fileName">Filename of a suspected groupfile</param>
        /// <returns><c>true</c> if the group file is marked as handled.</returns>
        public static bool IsAlreadyHandled(string fileName)
        {
            try
            {
                // Only an existing file with the .grp extension is read. The extension check
                // ignores case.
                if (fileName != null && File.Exists(fileName) && Path.GetExtension(fileName).ToLower().Equals(".grp"))
                {
                    StringBuilder sbtmp = new StringBuilder(255);
                    // The INI section is the type's full name. The API returns the number of
                    // characters copied, so 0 means the key is missing or empty. The buffer holds
                    // up to 255 characters.
                    if (GetPrivateProfileString(typeof(XpFaxView).FullName.Split(',')[0], "GroupFileHandled", string.Empty, sbtmp, 255, fileName) > 0)
                        return sbtmp.ToString().Equals("True");
                }
            }
            catch
            {
            }
            // A missing file, a wrong extension, a missing key or any exception gives false.
            return false;
        }
        #endregion

        #region AnnotationViewerEventHandling

        private void Annotations_Changed(object sender, Vintasoft.Imaging.Annotation.AnnotationDataPropertyChangedEventArgs e)
        {
            // if annotation is changed directly and not by transformation
            if (!_annotationTransfomationRunning || !_annotationBuildingStarted)
            {
                SignalHasChanged(true);
            }

            if (!AnnotationViewer.IsAnnotationBuilding)
            {
                // Only highlight and text annotations whose size is still at most the padding in
                // both dimensions are resized, which is the case for an annotation created by a
                // click rather than a drag.
                if ((e.AnnotationData is Vintasoft.Imaging.Annotation.HighlightAnnotationData || e.AnnotationData is Vintasoft.Imaging.Annotation.TextAnnotationData) && e.AnnotationData.Size.Height <= STAMPANNOTATION_TEXTPADDING && e.AnnotationData.Size.Width <= STAMPANNOTATION_TEXTPADDING)
                {
                    // calculate the size of the text
                    SizeF textSize = SizeF.Empty;

                    using (Graphics g = CreateGraphics())
                    {
                        // The font is 5 px at 96 dpi, scaled by the lower of the two image
                        // resolutions. For a 204x196 dpi fax this is 5*196/96 ≈ 10.2 px. A
                        // highlight is measured on 20 'A' characters so it gets a fixed size.
                        textSize = g.MeasureString(e.AnnotationData is Vintasoft.Imaging.Annotation.HighlightAnnotationData ? new string('A', 20) : ((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Text, new Font("Arial", 5f * Math.Min(AnnotationViewer.Image.Resolution.Horizontal, AnnotationViewer.Image.Resolution.Vertical) / 96f, GraphicsUnit.Pixel));
                    }

                    // if annotation should be highlighted
                    if (e.AnnotationData is Vintasoft.Imaging.Annotation.HighlightAnnotationData)
                    {
                        // set size of annotation
                        e.AnnotationData.Size = new SizeF(textSize.Width, textSize.Height);

                        // move annotation to back
                        AnnotationViewer.AnnotationDataController.GetAnnotations(AnnotationViewer.Image).Add((Vintasoft.Imaging.Annotation.HighlightAnnotationData)e.AnnotationData);
                    }
                    // if annotation is stamp annotation
                    else if (e.AnnotationData is Vintasoft.Imaging.Annotation.TextAnnotationData)
                    {
                        // set size of annotation
                        e.AnnotationData.Size = new SizeF(textSize.Width + (((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Border ? ((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Outline.Width * 2f : 0f) + STAMPANNOTATION_TEXTPADDING, textSize.Height + (((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Border ? ((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Outline.Width * 2f : 0f) + STAMPANNOTATION_TEXTPADDING);
                    }
                }
            }
            // The cursor and both annotation tool buttons are reset after every property change,
            // so the tool ends after one use.
            Cursor = Cursors.Default;
            AnnotationViewer.Cursor = Cursors.Default;

            ToolStripButtonHighlightAnnotation.Checked = false;
            ToolStripButtonTextAnnotation.Checked = false;
        }

        private void Annotations_Changing(object sender, Vintasoft.Imaging.Annotation.AnnotationDataPropertyChangingEventArgs e)
        {
            // if annotation is changing directly and not by transformation
            if (!_annotationTransfomationRunning || !_annotationBuildingStarted)
            {
                SignalHasChanged(true);
            }

            if (!AnnotationViewer.IsAnnotationBuilding)
            {
                if ((e.AnnotationData is Vintasoft.Imaging.Annotation.HighlightAnnotationData || e.AnnotationData is Vintasoft.Imaging.Annotation.TextAnnotationData) && e.AnnotationData.Size.Height <= STAMPANNOTATION_TEXTPADDING && e.AnnotationData.Size.Width <= STAMPANNOTATION_TEXTPADDING)
                {
                    // should building finish?
                    if (annotationMouseUp.Subtract(annotationMouseDown).TotalMilliseconds <= 500)
                    {
                        // calculate the size of the text
                        SizeF textSize = SizeF.Empty;
                        using (Graphics g = CreateGraphics())
                        {
                            textSize = g.MeasureString(e.AnnotationData is Vintasoft.Imaging.Annotation.HighlightAnnotationData ? new string('A', 20) : ((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Text, new Font("Arial", 5f * Math.Min(AnnotationViewer.Image.Resolution.Horizontal, AnnotationViewer.Image.Resolution.Vertical) / 96f, GraphicsUnit.Pixel));
                        }
                        // if annotation should be highlighted
                        if (e.AnnotationData is Vintasoft.Imaging.Annotation.HighlightAnnotationData)
                        {
                            // set size of annotation
                            e.AnnotationData.Size = new SizeF(textSize.Width, textSize.Height);

                            // move annotation to back
                            AnnotationViewer.AnnotationDataController.GetAnnotations(AnnotationViewer.Image).Add((Vintasoft.Imaging.Annotation.HighlightAnnotationData)e.AnnotationData);
                        }
                        // if annotation is stamp annotation
                        else if (e.AnnotationData is Vintasoft.Imaging.Annotation.TextAnnotationData)
                        {
                            // set size of annotation
                            e.AnnotationData.Size = new SizeF(textSize.Width + (((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Border ? ((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Outline.Width * 2f : 0f) + STAMPANNOTATION_TEXTPADDING, textSize.Height + (((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Border ? ((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationData).Outline.Width * 2f : 0f) + STAMPANNOTATION_TEXTPADDING);
                        }
                    }
                }
            }

            Cursor = Cursors.Default;
            AnnotationViewer.Cursor = Cursors.Default;

            ToolStripButtonHighlightAnnotation.Checked = false;
            ToolStripButtonTextAnnotation.Checked = false;
        }

        /// <summary>
        /// Annotation building canceled event handler
        /// </summary>
        private void AnnotationViewer_AnnotationBuildingCanceled(object sender, Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs e)
        {
            // The building flag is cleared before the rest of the cancel handling runs.
            _annotationBuildingStarted = false;

            // cancel finish annotation
            CancelFinishAnnotation();
        }

        /// <summary>
        /// Annotation building finished event handler
        /// </summary>
        private void AnnotationViewer_AnnotationBuildingFinished(object sender, Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs e)
        {
            // The flag is cleared first so that the property changes made below count as direct
            // changes.
            _annotationBuildingStarted = false;

            SignalHasChanged(true);

            if ((e.AnnotationView.Data is Vintasoft.Imaging.Annotation.HighlightAnnotationData || e.AnnotationView.Data is Vintasoft.Imaging.Annotation.TextAnnotationData))
            {
                // calculate the size of the text
                SizeF textSize = SizeF.Empty;
                using (Graphics g = CreateGraphics())
                {
                    // The same measurement is used as in the property-change handlers, so a
                    // finished annotation gets the same size.
                    textSize = g.MeasureString(e.AnnotationView.Data is Vintasoft.Imaging.Annotation.HighlightAnnotationData ? new string('A', 20) : ((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationView.Data).Text, new Font("Arial", 5f * Math.Min(AnnotationViewer.Image.Resolution.Horizontal, AnnotationViewer.Image.Resolution.Vertical) / 96f, GraphicsUnit.Pixel));
                }

                // if annotation should be highlighted
                if (e.AnnotationView.Data is Vintasoft.Imaging.Annotation.HighlightAnnotationData)
                {
                    // set size of annotation
                    e.AnnotationView.Data.Size = new SizeF(textSize.Width, textSize.Height);

                    AnnotationViewer.AnnotationDataController.GetAnnotations(AnnotationViewer.Image);
                }
                // if annotation is stamp annotation
                else if (e.AnnotationView.Data is Vintasoft.Imaging.Annotation.TextAnnotationData)
                {
                    // set size of annotation
                    e.AnnotationView.Data.Size = new SizeF(textSize.Width + (((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationView.Data).Border ? ((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationView.Data).Outline.Width * 2f : 0f) + STAMPANNOTATION_TEXTPADDING, textSize.Height + (((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationView.Data).Border ? ((Vintasoft.Imaging.Annotation.TextAnnotationData)e.AnnotationView.Data).Outline.Width * 2f : 0f) + STAMPANNOTATION_TEXTPADDING);
                }
            }

            // cancel finish annotation
            CancelFinishAnnotation();
        }

        /// <summary>
        /// Annotation building started event handler
        /// </summary>
        private void AnnotationViewer_AnnotationBuildingStarted(object sender, Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs e)
        {
            // Without an annotation collection there is nothing to subscribe to, and the building
            // flag stays unset.
            if (AnnotationViewer.AnnotationDataCollection != null)
            {
                _annotationBuildingStarted = true;

                try
                {
                    // The handler is removed before it is added, so repeated build starts never
                    // attach it twice. Delegates with the same target and method compare equal, so
                    // the removal finds the earlier one.
                    AnnotationViewer.AnnotationDataCollection.ItemPropertyChanged -= new EventHandler<Vintasoft.Imaging.Annotation.AnnotationDataPropertyChangedEventArgs>(Annotations_Changed);
                    AnnotationViewer.AnnotationDataCollection.ItemPropertyChanged += new EventHandler<Vintasoft.Imaging.Annotation.AnnotationDataPropertyChangedEventArgs>(Annotations_Changed);
                }
                catch
                {
                }

                try
                {
                    AnnotationViewer.AnnotationDataCollection.ItemPropertyChanging -= new EventHandler<Vintasoft.Imaging.Annotation.AnnotationDataPropertyChangingEventArgs>(Annotations_Changing);
                    AnnotationViewer.AnnotationDataCollection.ItemPropertyChanging += new EventHandler<Vintasoft.Imaging.Annotation.AnnotationDataPropertyChangingEventArgs>(Annotations_Changing);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Annotation transforming finished event handler
        /// </summary>
        private void AnnotationViewer_AnnotationTransformingFinished(object sender, Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs e)
        {
            // This flag, together with _annotationBuildingStarted, decides whether a property
            // change raises HasChanged.
            _annotationTransfomationRunning = false;
        }

        /// <summary>
        /// Annotation transforming started event handler
        /// </summary>
        private void AnnotationViewer_AnnotationTransformingStarted(object sender, Vintasoft.Imaging.Annotation.UI.VisualTools.AnnotationViewEventArgs e)
        {
            _annotationTransfomationRunning = true;
        }

        /// <summary>
        /// Annotation focused index changed event handler
        /// </summary>
        private void AnnotationViewer_FocusedIndexChanged(object sender, FocusedIndexChangedEventArgs e)
        {
            //cancel annotation building
            CancelFinishAnnotation();

            // The tools are refreshed because their state depends on the focused page.
            EnableTools();
        }
        #endregion

        #endregion
    }
    #endregion
}
