/*
 * Drives the fax preview control's reactions to its own UI and viewer events, and tears the
 * control down afterwards. Before images are added to the thumbnail collection, the Changing
 * handler passes them to EvaluateImageCoverPageAndResolution. Before a Clear, it records in the
 * shared coverPagesRemoved field whether cover pages were present. The Changed handler then
 * switches visibility and tool state and raises the cover page and page events. XpFaxView_Load
 * does one-time layout work and hooks the parent form, the Disposed handler removes temporary
 * files and every outside subscriber, and the Dispose override detaches the viewer and helper
 * component handlers.
 */
using CALBEREL.Atlas;
using CALBEREL.EBCPatterns;
using CALBEREL.XpFaxShared.Pdf;
using CALBEREL.XpFaxShared.Print;
using CALBEREL.XpFaxViewDotNet.Print;
using CALBEREL.XpUmsShared.Log;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.Annotation.UI.VisualTools;
using Vintasoft.Imaging.Pdf;
using Vintasoft.Imaging.UI;
using Vintasoft.Imaging.UI.VisualTools;

namespace CALBEREL.XpFaxViewDotNet
{
    /// <summary>
    /// Control for displaying the fax with its comments as the preview 
    /// </summary>
    public partial class XpFaxView : UserControl, IBiPrnDrvEventsCallback
    {

        #region Event handlers


        #region Control

        /// <summary>
        /// Changes the value of the zoom.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void ToolStripComboBoxZoom_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index changes made while the combo box is disabled are ignored, so no zoom is
            // applied for them.
            if (ToolStripComboBoxZoom.Enabled)
            {
                // The indices follow the order of the combo items: 0 to 2 choose a fit mode and 3
                // to 7 choose a fixed zoom. An index outside 0 to 7, such as -1 when nothing is
                // selected, leaves the zoom unchanged.
                switch (ToolStripComboBoxZoom.SelectedIndex)
                {
                    case 0: Zoom(ImageSizeMode.BestFit, false); break;
                    case 1: Zoom(ImageSizeMode.FitToWidth, false); break;
                    case 2: Zoom(ImageSizeMode.FitToHeight, false); break;
                    // Example: selecting the item at index 5 calls Zoom(ImageSizeMode.Zoom, 100,
                    // false), giving 100 percent.
                    case 3: Zoom(ImageSizeMode.Zoom, 25, false); break;
                    case 4: Zoom(ImageSizeMode.Zoom, 50, false); break;
                    case 5: Zoom(ImageSizeMode.Zoom, 100, false); break;
                    case 6: Zoom(ImageSizeMode.Zoom, 150, false); break;
                    case 7: Zoom(ImageSizeMode.Zoom, 200, false); break;
                }
            }
        }

        #endregion




        #region ViewerThumbnail

        /// <summary>
        /// Images are added to/removed from/replaced in collection of images.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ImageCollectionChangeEventArgs"/> instance containing the event data.</param>
        void ViewerThumbnail_Images_ImageCollectionChanged(object sender, ImageCollectionChangeEventArgs e)
        {
            // add to collection
            if (e.Action == ImageCollectionChangeAction.Add)
            {

                // After an Add the collection holds at least one page, so the drop hint is hidden
                // and the split container and both viewers are shown.
                LabelDrop.Visible = false;
                SplitContainer.Visible = true;
                Viewer.Visible = true;
                ViewerThumbnails.Visible = true;

                // Thumbnail size and tool state are recalculated only after the visibility changes
                // above.
                CheckThumbnailSize();
                EnableTools();
                ShowTools();


                // True when at least one image in this added batch is tagged "CoverPage". It
                // decides what is passed to CoverPageUpdateThumbnailStart and PagesInserted below.
                var coverPageAdded = false;

                // added sth. in total 
                if (e.Action == ImageCollectionChangeAction.Add)
                {
                    // added pages where CoverPage? -> enable button remove...
                    if (e.Images.Count(i => (string)i.Tag == "CoverPage") > 0)
                    {
                        // Any count above zero gives the same result, so one or several cover
                        // pages in the batch all enable the remove button in the same way.
                        coverPageAdded = true;
                        ButtonCoverPageRemoveFromFax.Enabled = true;

                        try
                        {
                            // A subscriber's exception is caught and logged only by its message,
                            // so the rest of this update still runs. Every event raised in this
                            // handler uses the same guard.
                            CoverPagesInserted?.Invoke(this, new EventArgs());
                        }
                        catch (Exception ex)
                        {
                            logging.LogError(ex.Message);
                        }

                    }
                }


                // CoverPageUpdateThumbnailStart is called only when OpenFilesCount is 0, with true
                // when the batch held no cover page. Example: adding two plain pages gives
                // CoverPageUpdateThumbnailStart(true).
                if (OpenFilesCount.Equals(0))
                {
                    // throw event: cover page updated
                    CoverPageUpdateThumbnailStart(!coverPageAdded);
                }


                // ...PagesInserted?.Invoke hasCoverPageInserted
                try
                {
                    // The flag reports only whether this batch contained a cover page, not whether
                    // the whole fax contains one.
                    PagesInserted?.Invoke(coverPageAdded);
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }

            }

            // remove or clear from collection
            if (e.Action == ImageCollectionChangeAction.Remove || e.Action == ImageCollectionChangeAction.Clear)
            {
                // A Clear passes null instead of a list, while a Remove passes exactly the images
                // that were taken out.
                CleanUpStreams(e.Action == ImageCollectionChangeAction.Clear ? null : e.Images);


                // Once the last page is gone, the resolution goes back to Unknown. The drop hint
                // reappears only when both EnableEdit and EnableOpenFiles are true.
                if (IsEmpty)
                {
                    resolutionType = ResolutionTypes.Unknown;
                    LabelDrop.Visible = EnableEdit && EnableOpenFiles;
                    SplitContainer.Visible = false;
                    Viewer.Visible = false;
                    ViewerThumbnails.Visible = false;
                }


                // This is the same refresh sequence as for Add, followed by RefreshImage to
                // repaint the viewer after the removal.
                CheckThumbnailSize();
                EnableTools();
                ShowTools();
                RefreshImage();


                // The initial false is replaced by a recount of the remaining collection before
                // the value is ever read.
                var coverPageRemoved = false;

                // removed cover pages at all?
                if (e.Action == ImageCollectionChangeAction.Clear && coverPagesRemoved)
                {
                    // After a Clear the images are gone from the collection, so this relies on
                    // coverPagesRemoved, which the Changing handler captured while the cover pages
                    // were still present.
                    ButtonCoverPageRemoveFromFax.Enabled = false;

                    try
                    {
                        CoverPagesRemoved?.Invoke(this, new EventArgs());
                    }
                    catch (Exception ex)
                    {
                        logging.LogError(ex.Message);
                    }

                }
                else if (e.Action == ImageCollectionChangeAction.Remove)
                {

                    // removed pages where CoverPage?
                    if (e.Images.Count(i => (string)i.Tag == "CoverPage") > 0)
                    {
                        // For a Remove, the removed images are still available in e.Images, so
                        // their tags can be checked directly.
                        ButtonCoverPageRemoveFromFax.Enabled = false;

                        try
                        {
                            CoverPagesRemoved?.Invoke(this, new EventArgs());
                        }
                        catch (Exception ex)
                        {
                            logging.LogError(ex.Message);
                        }

                    }

                }

                // ...PagesRemoved?.Invoke hasCoverPages
                coverPageRemoved = ViewerThumbnails.Images.Cast<VintasoftImage>().Count(i => (string)i.Tag == "CoverPage") > 0;

                // At this point coverPageRemoved is true when the remaining collection still holds
                // a cover page. Example: removing page 3 of a fax whose page 1 is a cover page
                // passes true here and to PagesRemoved.
                CoverPageUpdateThumbnailStart(coverPageRemoved);

                try
                {
                    // Subscribers receive the remaining-cover-page flag computed above, not the
                    // action that was taken.
                    PagesRemoved?.Invoke(coverPageRemoved);
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }
            }
        }


        /// <summary>
        /// Images are about to be added to/removed from collection of images.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ImageCollectionChangeEventArgs"/> instance containing the event data.</param>
        void ViewerThumbnail_Images_ImageCollectionChanging(object sender, ImageCollectionChangeEventArgs e)
        {
            // add to collection
            if (e.Action == ImageCollectionChangeAction.Add)
            {
                // The incoming images are handed over while they are not yet part of the
                // collection.
                EvaluateImageCoverPageAndResolution(e.Images);
            }
            // clear collection
            else if (e.Action == ImageCollectionChangeAction.Clear)
            {
                // contains coverpages before clearing
                coverPagesRemoved = ViewerThumbnails.Images.Cast<VintasoftImage>().Count(i => (string)i.Tag == "CoverPage") > 0;
            }
        }

        /// <summary>
        /// Selection of item has changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void ViewerThumbnail_SelectedIndices_Changed(object sender, EventArgs e)
        {
            // A change in selection only refreshes tool enablement; nothing else is recalculated.
            EnableTools();
        }

        /// <summary>
        /// Thumbnail has been painted.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ThumbnailPaintEventArgs"/> instance containing the event data.</param>
        void ViewerThumbnail_ThumbnailPainted(object sender, ThumbnailPaintEventArgs e)
        {
            // Any exception while drawing the label is swallowed, so the thumbnail is still shown,
            // only without its page number.
            try
            {
                // The painted thumbnail's position is found by a linear search over an array copy
                // of the collection. Index 0 is labelled with Resource.Page formatted with 1. A
                // thumbnail that is not found gets no label.
                var tuple = ViewerThumbnails.Images.ToArray().Select((thumbnail, index) => new { Thumbnail = thumbnail, Index = index }).FirstOrDefault(t => t.Thumbnail.Equals(e.Thumbnail));
                if (tuple != null)
                {
                    // The text showing the page number under the thumbnail
                    var text = string.Format(Resource.Page, tuple.Index + 1);
                    // Despite their names, heightHalf and widthHalf hold the full measured text
                    // height and width, truncated to int.
                    var newSize = e.Graphics.MeasureString(text, font);
                    var heightHalf = (int)newSize.Height;
                    var widthHalf = (int)newSize.Width;
                    var thumbnailSizeWidth = ViewerThumbnails.ThumbnailSize.Width;
                    // The text band sits at the bottom edge. Example: a 100x120 thumbnail with
                    // text measuring 40x13 gives a band starting at y = 120 - 13 - 1 = 106 with a
                    // height of 13.
                    var thumbnailSizeHeight = ViewerThumbnails.ThumbnailSize.Height - heightHalf - 1;
                    var baseRectangle = new Rectangle(0, thumbnailSizeHeight, thumbnailSizeWidth, heightHalf);

                    // The white backing box is the text width plus 10 pixels and is centred
                    // horizontally. With the numbers above, x = (100 - 40 - 10) / 2 = 25 and the
                    // width is 50.
                    e.Graphics.FillRectangle(new SolidBrush(Color.White),
                        (thumbnailSizeWidth - widthHalf - 10) / 2, thumbnailSizeHeight, widthHalf + 10, heightHalf);
                    // Centring inside baseRectangle, which spans the full thumbnail width, places
                    // the text over the white box drawn just before.
                    var sf = new StringFormat { Alignment = StringAlignment.Center };

                    e.Graphics.DrawString(text, font, new SolidBrush(Color.Black), baseRectangle, sf);
                }
            }
            catch
            {
            }
        }

        #endregion




        #region XpFaxView

        /// <summary>
        /// Handles the Disposed event of the XpFaxView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void XpFaxView_Disposed(object sender, EventArgs e)
        {
            // Capture is stopped before the temporary files belonging to it are deleted below.
            biPrnDrv.StopCapture();

            // The default printer is restored only when a name was recorded; null means there is
            // nothing to restore.
            if (defaultPrinterName != null)
            {
                Printing.SetDefaultPrinter(defaultPrinterName);
            }



            logging.LogDebug("deleting temporary files...");
            // For each fax printer file, the sibling files with the same directory and base name
            // and each listed extension are deleted. Example: job1.prn removes job1.bin, job1.grp,
            // job1.mrg, job1.tif, job1.tiff and job1.txt. File.Delete does not throw for a missing
            // file, and any other failure is ignored for that file alone.
            var extLst = new List<string> { ".bin", ".grp", ".mrg", ".tif", ".tiff", ".txt" };
            foreach (var faxPrinterFileName in faxPrinterFiles.Select(f => f.FileName))
            {
                foreach (var ext in extLst)
                {
                    try
                    {
                        File.Delete(Path.Combine(Path.GetDirectoryName(faxPrinterFileName), Path.GetFileNameWithoutExtension(faxPrinterFileName) + ext));
                    }
                    catch
                    {
                    }
                }
            }
            // The loop has no result to check, so this message is logged even when some deletions
            // failed.
            logging.LogDebug("deleted temporary files.");



            // clean-up memory streams of cover pages
            CleanUpCoverPageMemoryStreams();

            // clean-up test streams
            CleanUpDestFileStreams();



            // unsubscribe of the events: AppendedFile, AppendedFiles, CoverPageUpdating, CoverPagesInserted, 
            //  CoverPagesRemoved, DisplayingDefaultCoverPage, HasChanged, InitRecipients, PagesInserted, 
            //  PagesRemoved, Ready, SavedFile, SavedStreams
            try
            {
                // unsubscribing all subscribers of the events
                Delegate[] lst = null;

                // The invocation list is taken as an array first, so the event can be changed
                // while its entries are walked. Each subscriber is removed by casting it back to
                // the event's handler type.
                if (AppendedFile != null)
                {
                    if ((lst = AppendedFile.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            // The whole unsubscribe sequence sits in one try block. An exception
                            // in any step silently skips all the events that follow it.
                            AppendedFile -= (AppendedFileHandler)subscribers;
                        });
                    }
                }

                if (AppendedFiles != null)
                {
                    if ((lst = AppendedFiles.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            AppendedFiles -= (EventHandler)subscribers;
                        });
                    }
                }

                if (CoverPageUpdating != null)
                {
                    if ((lst = CoverPageUpdating.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            CoverPageUpdating -= (CoverPageUpdatingHandler)subscribers;
                        });
                    }
                }

                if (CoverPagesInserted != null)
                {
                    if ((lst = CoverPagesInserted.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            CoverPagesInserted -= (EventHandler)subscribers;
                        });
                    }
                }

                if (CoverPagesRemoved != null)
                {
                    if ((lst = CoverPagesRemoved.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            CoverPagesRemoved -= (EventHandler)subscribers;
                        });
                    }
                }

                if (DisplayingDefaultCoverPage != null)
                {
                    if ((lst = DisplayingDefaultCoverPage.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            DisplayingDefaultCoverPage -= (DisplayingDefaultCoverPageHandler)subscribers;
                        });
                    }
                }

                if (HasChanged != null)
                {
                    if ((lst = HasChanged.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            HasChanged -= (EventHandler)subscribers;
                        });
                    }
                }

                if (InitRecipients != null)
                {
                    if ((lst = InitRecipients.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            InitRecipients -= (InitRecipientsHandler)subscribers;
                        });
                    }
                }

                if (PagesInserted != null)
                {
                    if ((lst = PagesInserted.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            PagesInserted -= (PagesInsertedHandler)subscribers;
                        });
                    }
                }
                // Same pattern as above: after all its subscribers are removed, PagesRemoved no
                // longer calls any outside handler.
                if (PagesRemoved != null)
                {
                    if ((lst = PagesRemoved.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            PagesRemoved -= (PagesRemovedHandler)subscribers;
                        });
                    }
                }
                if (Ready != null)
                {
                    if ((lst = Ready.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            Ready -= (EventHandler)subscribers;
                        });
                    }
                }
                if (SavedFile != null)
                {
                    if ((lst = SavedFile.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            SavedFile -= (SavedFileHandler)subscribers;
                        });
                    }
                }
                // This is the last event handled. The catch below swallows any failure from the
                // whole sequence.
                if (SavedStream != null)
                {
                    if ((lst = SavedStream.GetInvocationList()) != null)
                    {
                        lst.ForEach(subscribers =>
                        {
                            SavedStream -= (SavedStreamHandler)subscribers;
                        });
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Handles the Load event of the XpFaxView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void XpFaxView_Load(object sender, EventArgs e)
        {
            // The body runs at most once per instance and never in the designer.
            // xpFaxViewLoadHandled makes later Load events do nothing.
            if (!DesignMode && !xpFaxViewLoadHandled)
            {
                xpFaxViewLoadHandled = true;
                // The splitter distance as it stands at the first load is kept in
                // splitContainer_SplitterDistance.
                splitContainer_SplitterDistance = SplitContainer.SplitterDistance;
                // list: dropdown size adjustments
                float height = 0;
                float maximumWidth = 0;
                foreach (string item in ToolStripComboBoxZoom.Items)
                {
                    // The drop-down height is the sum of all item heights, and the width comes
                    // from the widest item. Example: a widest item of 60.4 pixels with a 17-pixel
                    // scrollbar gives (int)60.4 + 17 + 5 = 82.
                    var size = Graphics.FromHwnd(this.Handle).MeasureString(item, ToolStripComboBoxZoom.Font);
                    height += size.Height;
                    if (maximumWidth < size.Width)
                    {
                        maximumWidth = size.Width;
                    }
                }
                // space for a scrollbar
                ToolStripComboBoxZoom.DropDownHeight = (int)height;
                ToolStripComboBoxZoom.Width = (int)maximumWidth + SystemInformation.VerticalScrollBarWidth + 5;

                // events
                if (ParentForm != null)
                {
                    // The parent form is hooked only if the control already has one at first load.
                    // Dispose removes these same two handlers.
                    ParentForm.Activated += ParentForm_Activated;
                    ParentForm.Deactivate += ParentForm_Deactivate;
                }
            }
        }

        #endregion



        #region Help

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.ComponentModel.Component" /> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Control.Dispose raises the Disposed event inside base.Dispose at the end of this
            // method. If XpFaxView_Disposed is attached to Disposed, it therefore runs after the
            // viewers here have been disposed.
            if (disposing && components != null)
            {
                components.Dispose();
            }


            // Handlers are detached only on managed disposal. One failure in this block silently
            // skips the remaining steps, but base.Dispose still runs.
            if (disposing)
            {
                try
                {
                    #region AnnotatedThumbnailViewer

                    // AnnotatedThumbnailViewer
                    AnnotatedThumbnailViewer.DragDrop -= Generic_DragDrop;
                    AnnotatedThumbnailViewer.DragEnter -= Generic_DragEnter;
                    // The collection and selection handlers are removed only when the viewer's
                    // Images collection is not null.
                    if (AnnotatedThumbnailViewer.Images != null)
                    {
                        // Both thumbnail viewers use the same collection, selection and paint
                        // handlers, so both are detached from them.
                        AnnotatedThumbnailViewer.Images.ImageCollectionChanged -= ViewerThumbnail_Images_ImageCollectionChanged;
                        AnnotatedThumbnailViewer.Images.ImageCollectionChanging -= ViewerThumbnail_Images_ImageCollectionChanging;
                        AnnotatedThumbnailViewer.SelectedIndices.Changed -= ViewerThumbnail_SelectedIndices_Changed;
                    }
                    AnnotatedThumbnailViewer.KeyDown -= Generic_KeyDown;
                    AnnotatedThumbnailViewer.MouseEnter -= Generic_MouseEnter;
                    AnnotatedThumbnailViewer.ThumbnailPainted -= ViewerThumbnail_ThumbnailPainted;

                    #endregion



                    #region AnnotationViewer

                    // AnnotationViewer
                    if (AnnotationViewer.AnnotationDataCollection != null)
                    {
                        // The annotation change handlers are removed only when the annotation data
                        // collection exists.
                        AnnotationViewer.AnnotationDataCollection.ItemPropertyChanged -= Annotations_Changed;
                        AnnotationViewer.AnnotationDataCollection.ItemPropertyChanging -= Annotations_Changing;
                    }
                    // Every handler attached to AnnotationViewer must be listed here. A handler
                    // left attached keeps its method referenced from the viewer.
                    AnnotationViewer.AnnotationBuildingCanceled -= AnnotationViewer_AnnotationBuildingCanceled;
                    AnnotationViewer.AnnotationBuildingFinished -= AnnotationViewer_AnnotationBuildingFinished;
                    AnnotationViewer.AnnotationBuildingStarted -= AnnotationViewer_AnnotationBuildingStarted;
                    AnnotationViewer.AnnotationTransformingStarted -= AnnotationViewer_AnnotationTransformingStarted;
                    AnnotationViewer.AnnotationTransformingFinished -= AnnotationViewer_AnnotationTransformingFinished;
                    AnnotationViewer.DragDrop -= Generic_DragDrop;
                    AnnotationViewer.DragEnter -= Generic_DragEnter;
                    AnnotationViewer.FocusedIndexChanged -= AnnotationViewer_FocusedIndexChanged;
                    AnnotationViewer.KeyDown -= Generic_KeyDown;
                    AnnotationViewer.MouseDown -= AnnotationViewer_MouseDown;
                    AnnotationViewer.MouseEnter -= Generic_MouseEnter;
                    AnnotationViewer.MouseUp -= AnnotationViewer_MouseUp;

                    #endregion



                    // controlCTI events
                    controlCTI.Out_Log_Debug -= controlCTI_Out_Log_Debug;
                    // The logging outputs of controlCTI, getClientSettings and getUMSettings are
                    // detached the same way as the viewer events.
                    controlCTI.Out_Log_Error -= controlCTI_Out_Log_Error;

                    // getClientSettings events
                    getClientSettings.Out_GetClientLanguage -= getClientSettings_Out_GetClientLanguage;
                    getClientSettings.Out_Log_Debug -= getClientSettings_Out_Log_Debug;
                    getClientSettings.Out_Log_Error -= getClientSettings_Out_Log_Error;

                    // getUMSettings event
                    getUMSettings.Out_UMSettings -= getUMSettings_Out_LoadFromServer;
                    getUMSettings.Out_Log_Debug -= getUMSettings_Out_Log_Debug;
                    getUMSettings.Out_Log_Error -= getUMSettings_Out_Log_Error;


                    #region ImageViewer

                    // ImageViewer
                    ImageViewer.DragEnter -= Generic_DragEnter;
                    ImageViewer.DragDrop -= Generic_DragDrop;
                    ImageViewer.FocusedIndexChanged -= ImageViewer_FocusedIndexChanged;
                    ImageViewer.KeyDown -= Generic_KeyDown;
                    ImageViewer.MouseEnter -= Generic_MouseEnter;

                    #endregion



                    // syncContext events
                    syncContext.Out_Msg -= syncContext_Out_Msg;
                    // Both message outputs, of syncContext and syncContextUMSettings, are
                    // detached.
                    syncContextUMSettings.Out_Msg -= syncContextUMSettings_Out_Msg;



                    #region ThumbnailViewer

                    // ThumbnailViewer
                    ThumbnailViewer.DragDrop -= Generic_DragDrop;
                    ThumbnailViewer.DragEnter -= Generic_DragEnter;
                    // As with the annotated thumbnail viewer, the collection handlers are detached
                    // only when Images is not null.
                    if (ThumbnailViewer.Images != null)
                    {
                        ThumbnailViewer.Images.ImageCollectionChanged -= ViewerThumbnail_Images_ImageCollectionChanged;
                        ThumbnailViewer.Images.ImageCollectionChanging -= ViewerThumbnail_Images_ImageCollectionChanging;
                        ThumbnailViewer.SelectedIndices.Changed -= ViewerThumbnail_SelectedIndices_Changed;
                    }
                    ThumbnailViewer.KeyDown -= Generic_KeyDown;
                    ThumbnailViewer.MouseEnter -= Generic_MouseEnter;
                    ThumbnailViewer.ThumbnailPainted -= ViewerThumbnail_ThumbnailPainted;

                    #endregion


                    // managed, possibly disposable objects
                    if (ParentForm != null)
                    {
                        // These mirror the two handlers attached in XpFaxView_Load.
                        ParentForm.Activated -= ParentForm_Activated;
                        ParentForm.Deactivate -= ParentForm_Deactivate;
                    }
                    // The child viewers are disposed only after their handlers are removed.
                    // controlCTI is released through In_CleanUp rather than Dispose, and
                    // imagesToPrint may be null.
                    AnnotatedThumbnailViewer.Dispose();
                    AnnotationViewer.Dispose();
                    controlCTI.In_CleanUp();
                    imagesToPrint?.Dispose();
                    serverTextControl.Dispose();
                    // PdfDocumentController and fontProgramsController are not disposed here; only
                    // the handlers this control attached to them are removed.
                    PdfDocumentController.DocumentOpened -= PdfDocumentController_DocumentOpened;
                    fontProgramsController.LogDebug -= fontProgramsController_LogDebug;
                }
                catch { }
            }

            // others
            base.Dispose(disposing);
        }

        #endregion

        #endregion


    }
}
