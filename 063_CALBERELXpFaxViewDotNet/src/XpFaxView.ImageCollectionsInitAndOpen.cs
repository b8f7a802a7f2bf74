using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using CALBEREL.XpFaxShared;
using CALBEREL.XpFaxShared.Print;
using CALBEREL.XpFaxViewDotNet.Annotations;
using CALBEREL.XpFaxShared.CoverPage;

using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.GetUMSettings;

using TXTextControl;

using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.Codecs.Decoders;
using Vintasoft.Imaging.Codecs.Encoders;
using Vintasoft.Imaging.ImageProcessing;
using Vintasoft.Imaging.UI;
using Vintasoft.Imaging.Utils;

using CoverPageUtil = CALBEREL.XpFaxShared.CoverPage.Util;
using StampAnnotationUtil = CALBEREL.XpFaxViewDotNet.Annotations.Util;

namespace CALBEREL.XpFaxViewDotNet
{
    [Designer(typeof (XpFaxViewDesigner))]
    public partial class XpFaxView : UserControl, IBiPrnDrvEventsCallback
    {
        #region private methods

        #region private Vintasoft.Imaging.ImageCollection GetClonedImageCollection(bool cloneWithAnnotations, bool interactive)

        /// <summary>
        /// Erstellt eine geklonte Bild-Sammlung die mit Anmerkungen geklont wird oder nicht. Entscheidung über interactive die Logik welches Deckblatt und ob mit Anmerkungen gespeichert wird
        /// </summary>
        /// <param name="cloneWithAnnotations">mit Anmerkungen speichern</param>
        /// <param name="interactive">interaktiver Aufruf</param>
        /// <returns>Bild-Sammlung</returns>
        private ImageCollection GetClonedImageCollection(bool cloneWithAnnotations, bool interactive)
        {
            // The new collection gets its own AnnotationDataController, so cloned annotations are
            // attached to the cloned images in this collection and not to the viewer's pages.
            var imageCollection = new ImageCollection();
            var imageCollectionToAnnotationController = new AnnotationDataController(imageCollection);

            //cloned annotations
            var imageCount = Viewer.Images.Count;

            // The interactive argument selects which mode property is checked; for example,
            // interactive true with SaveFileModeInteractive lacking Complete gives false even if
            // SaveFileModeNonInteractive has Complete, so cover pages are dropped.
            var mayHaveCoverpageInside = (interactive && (SaveFileModeInteractive & SaveFileModes.Complete) == SaveFileModes.Complete)
                                         || (!interactive && (SaveFileModeNonInteractive & SaveFileModes.Complete) == SaveFileModes.Complete);

            // Same choice of mode property, for the WithEditableAnnotations flag; this only
            // matters when cloneWithAnnotations is true.
            var haveToSaveEditableAnnotations = (interactive && (SaveFileModeInteractive & SaveFileModes.WithEditableAnnotations) == SaveFileModes.WithEditableAnnotations)
                                                || (!interactive && (SaveFileModeNonInteractive & SaveFileModes.WithEditableAnnotations) == SaveFileModes.WithEditableAnnotations);

            // An exception ends the loop, is logged, and the pages cloned so far are still
            // returned, so a caller can get fewer pages than the viewer holds.
            try
            {
                for (int i = 0; i < imageCount; i++)
                {
                    // cancelSaving is checked before each page, after adding a page and before
                    // each annotation, so cancelling yields a partial collection rather than an
                    // exception or null.
                    if (cancelSaving)
                        break;

                    // A page counts as a cover page only by its Tag string "CoverPage"; a null Tag
                    // compares unequal and the page is kept.
                    if (!mayHaveCoverpageInside && ((string)Viewer.Images[i].Tag == "CoverPage"))
                        continue;

                    // Three paths: annotations cloned as editable objects, annotations drawn into
                    // a merged image, or the bare image without annotations.
                    if (cloneWithAnnotations)
                    {
                        if (haveToSaveEditableAnnotations)
                        {
                            // add images
                            var imageToAdd = AnnotationViewer.Images[i].Clone() as VintasoftImage;

                            var ms = new MemoryStream();
                            var encoder = new JpegEncoder(new JpegEncoderSettings(10));
                            encoder.AnnotationsFormat = AnnotationsFormat.VintasoftXmp;
                            imageToAdd.Save(ms, encoder);

                            // The image is added to the collection before its annotations are
                            // requested, so the collection's controller already knows imageToAdd
                            // when GetAnnotations is called.
                            imageCollection.Add(imageToAdd);
                            if (cancelSaving)
                                break;

                            // add annotation
                            var imageAnnotations = imageCollectionToAnnotationController.GetAnnotations(imageToAdd);
                            // Annotations are read by viewer index i, not by the index in the new
                            // collection, which can be smaller when cover pages were skipped; each
                            // is added as a clone.
                            foreach (var oldAnnotation in AnnotationViewer.AnnotationDataController.GetAnnotations(i))
                            {
                                if (cancelSaving)
                                    break;

                                imageAnnotations.Add(oldAnnotation.Clone() as AnnotationData);
                            }
                        }
                        else
                        {
                            // add merged images
                            imageCollection.Add(AnnotationViewer.AnnotationViewController.GetImageWithAnnotations(i));
                        }
                    }
                    else
                    {
                        // add images
                        imageCollection.Add(Viewer.Images[i].Clone() as VintasoftImage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the method goes on to return the partly filled
                // collection.
                logging.LogError(ex.Message);
            }

            return imageCollection;
        }

        #endregion

        #region private Vintasoft.Imaging.ImageCollection GetImageCollectionForSaving(SaveFileTypes fileFormat, bool interactive, out Vintasoft.Imaging.Codecs.Encoders.MultipageEncoderBase encoder)

        /// <summary>
        /// Holt die Bild-Sammlung um zu speichern
        /// </summary>
        /// <param name="fileFormat">das Dateiformat</param>
        /// <param name="interactive">interaktiver Aufruf</param>
        /// <param name="encoder">der Encoder der gefüllt wird</param>
        /// <returns>Bild-Sammlung</returns>
        private ImageCollection GetImageCollectionForSaving(SaveFileTypes fileFormat, bool interactive, out MultipageEncoderBase encoder)
        {
            // Same flag logic as in GetClonedImageCollection: the interactive argument decides
            // whether SaveFileModeInteractive or SaveFileModeNonInteractive must contain Complete.
            var mayHaveCoverpageInside = (interactive && (SaveFileModeInteractive & SaveFileModes.Complete) == SaveFileModes.Complete)
                                         || (!interactive && (SaveFileModeNonInteractive & SaveFileModes.Complete) == SaveFileModes.Complete);

            // Decides, only for the Tiff branch below, whether annotations stay editable or are
            // burned in.
            var haveToSaveEditableAnnotations = (interactive && (SaveFileModeInteractive & SaveFileModes.WithEditableAnnotations) == SaveFileModes.WithEditableAnnotations)
                                                || (!interactive && (SaveFileModeNonInteractive & SaveFileModes.WithEditableAnnotations) == SaveFileModes.WithEditableAnnotations);

            // When cover pages exist and the mode keeps them, CoverPageAddToFax(false) runs before
            // any cloning, so the cover page is already among the viewer pages the builders copy.
            if (!NumberOfCoverPages.Equals(0) & mayHaveCoverpageInside)
            {
                CoverPageAddToFax(false);
            }

            // encoder is an out parameter and must be assigned on every path; setting null first
            // covers the default branch, which throws.
            encoder = null;
            ImageCollection imageCollection = null;

            // Format table with EnableAnnotations true: Pdf clones with annotations, PdfA and
            // TiffForFax burn them in, and Tiff keeps them editable or burns them in by the mode
            // flag; with EnableAnnotations false every format gets plain clones.
            switch (fileFormat)
            {
                // Pdf
                case SaveFileTypes.Pdf:
                    // For Pdf with annotations, GetClonedImageCollection decides itself, from
                    // WithEditableAnnotations, whether they stay as objects or are drawn into the
                    // pages.
                    encoder = new PdfEncoder(true);
                    if (EnableAnnotations)
                        imageCollection = GetClonedImageCollection(true, interactive);
                    else
                        imageCollection = GetClonedImageCollection(false, interactive);
                    break;

                // PdfA
                case SaveFileTypes.PdfA:
                    // PDF/A uses the same encoder as Pdf with PdfACompatible set on its settings;
                    // annotations are always burned in here, never kept editable.
                    encoder = new PdfEncoder(true);
                    ((PdfEncoder)encoder).Settings.PdfACompatible = true;
                    if (EnableAnnotations)
                        imageCollection = GetMergedImageCollection(fileFormat, interactive);
                    else
                        imageCollection = GetClonedImageCollection(false, interactive);
                    break;

                // Tiff
                case SaveFileTypes.Tiff:
                    encoder = new TiffEncoder(true);
                    if (EnableAnnotations)
                    {
                        // Example: Tiff, EnableAnnotations true, interactive true,
                        // SaveFileModeInteractive containing WithEditableAnnotations;
                        // GetClonedImageCollection(true, true) is called, sees the same flag and
                        // keeps the annotations as objects.
                        if (haveToSaveEditableAnnotations)
                            imageCollection = GetClonedImageCollection(true, interactive);
                        else
                            imageCollection = GetMergedImageCollection(fileFormat, interactive);
                    }
                    else
                        imageCollection = GetClonedImageCollection(false, interactive);
                    break;

                // TiffForFax
                case SaveFileTypes.TiffForFax:
                    encoder = new TiffEncoder(true);
                    // Fax TIFF always goes through GetMergedImageCollection, which also applies
                    // the fax resolution, black-white and width steps.
                    if (EnableAnnotations)
                        imageCollection = GetMergedImageCollection(fileFormat, interactive);
                    else
                        imageCollection = GetClonedImageCollection(false, interactive);
                    break;

                // exception
                default:
                    // An undefined enum value throws with its number, for example (SaveFileTypes)7
                    // gives "invalid fileformat number given [7]"; encoder stays null.
                    throw new Exception(
                        String.Format("invalid fileformat number given [{0}]", ((int)fileFormat)));
            }

            return imageCollection;
        }

        #endregion

        #region private ImageCollection GetMergedImageCollection(SaveFileTypes fileFormat, bool interactive)

        /// <summary>
        /// Erstellt eine Bild-Sammlung, in deren Bilder die Anmerkungen
        /// eingebrannt sind. Beim Fax-TIFF werden die Bilder zusätzlich
        /// auf Fax-Auflösung gebracht und in Schwarz-Weiß umgewandelt.
        /// </summary>
        /// <param name="fileFormat">das Dateiformat</param>
        /// <param name="interactive">interaktive Ausführung</param>
        /// <returns>fertig verschmolzene Bildersammlung</returns>
        private ImageCollection GetMergedImageCollection(SaveFileTypes fileFormat, bool interactive)
        {
            // A data controller and a view controller are built on the new collection; the view
            // controller is what burns the cloned annotations into this collection's images.
            var imageCollection = new ImageCollection();
            var iaController = new AnnotationDataController(imageCollection);
            var ivController = new AnnotationViewController(iaController);
            // The page count is taken from AnnotationViewer here, while the cover page test below
            // reads Viewer.Images[i].Tag, so both must hold the same pages.
            var imageCount = AnnotationViewer.Images.Count;

            var mayHaveCoverpageInside = (interactive && (SaveFileModeInteractive & SaveFileModes.Complete) == SaveFileModes.Complete)
                                         || (!interactive && (SaveFileModeNonInteractive & SaveFileModes.Complete) == SaveFileModes.Complete);

            try
            {
                for (var i = 0; i < imageCount; i++)
                {
                    if (cancelSaving)
                        break;

                    if (!mayHaveCoverpageInside && ((string)Viewer.Images[i].Tag == "CoverPage"))
                        continue;

                    // The clone is kept in image because the fax steps further down change it in
                    // place after it is already in the collection.
                    var image = AnnotationViewer.Images[i].Clone() as VintasoftImage;
                    imageCollection.Add(image);
                    if (cancelSaving)
                        break;

                    // clone annotations
                    var imageAnnotations = iaController.GetAnnotations(image);
                    foreach (var oldAnnotation in AnnotationViewer.AnnotationDataController.GetAnnotations(i))
                    {
                        if (cancelSaving)
                            break;

                        // Each annotation is cloned before the fax-specific changes, so the border
                        // and text changes below apply only to the copy being burned in.
                        var op = oldAnnotation.Clone() as AnnotationData;

                        // for fileFormat == SaveFileTypes.TiffForFax highlights get a black border
                        if (fileFormat == SaveFileTypes.TiffForFax)
                        {
                            // Only highlight annotations are changed: border on, black outline of
                            // width 2, so the highlight still shows as an outline after the page
                            // becomes black and white.
                            HighlightAnnotationData opCast;
                            if ((opCast = op as HighlightAnnotationData) != null)
                            {
                                opCast.Border = true;
                                opCast.Outline.Color = Color.Black;
                                opCast.Outline.Width = 2;
                            }
                        }

                        // text empty when hint

                        TextAnnotationData opTextAnnoFax;
                        var op1 = op as TextAnnotationData;
                        opTextAnnoFax = op1;

                        // A text annotation whose trimmed text equals Resource.AnnotationHintText
                        // is emptied, so the hint placeholder is not burned into the page; the
                        // same text with spaces around it is also emptied.
                        if ((opTextAnnoFax != null) && (opTextAnnoFax.Text.Trim().Equals(Resource.AnnotationHintText)))
                            opTextAnnoFax.Text = String.Empty;

                        imageAnnotations.Add(op);
                    }
                    // If cancelSaving was set during the annotation loop, the last added page is
                    // neither burned nor converted, and the next iteration stops the loop.
                    if (!cancelSaving)
                    {
                        // Count - 1 is the index of the image just added, which differs from i
                        // once cover pages have been skipped.
                        ivController.BurnAnnotationCollectionOnImage(imageCollection.Count - 1);

                        if (fileFormat == SaveFileTypes.TiffForFax)
                        {
                            //Resizing

                            if ((resolutionType != ResolutionTypes.FaxNormal) && (resolutionType != ResolutionTypes.FaxHigh))
                                resolutionType = ResolutionTypes.FaxHigh;

                            // The horizontal target is 204 in both cases; only the vertical target
                            // differs, FAXRES_STANDARD_V for FaxNormal and FAXRES_FINE_V for
                            // FaxHigh.
                            var targetPixelSize = 204f;
                            float targetPPM = FAXRES_STANDARD_V;
                            if (resolutionType == ResolutionTypes.FaxNormal)
                            {
                                targetPixelSize = 204f;
                                targetPPM = FAXRES_STANDARD_V;
                            }
                            else if (resolutionType == ResolutionTypes.FaxHigh)
                            {
                                targetPixelSize = 204f;
                                targetPPM = FAXRES_FINE_V;
                            }

                            // Resampling only happens when either axis is below its target; for
                            // example, a page with 200 horizontal is resampled because 200 < 204,
                            // while a page at or above both targets keeps its resolution.
                            if ((image.Resolution.Horizontal < targetPixelSize) || (image.Resolution.Vertical < targetPPM))
                            {
                                try
                                {
                                    // A failed resample is logged and the page still goes through
                                    // the black-white and width steps.
                                    new ResampleCommand(targetPixelSize, targetPPM).ExecuteInPlace(image);
                                }
                                catch (Exception exc)
                                {
                                    logging.LogError(exc.Message);
                                }
                            }

                            // Reduce to B/W
                            if (image.BitsPerPixel > 1)
                                new ChangePixelFormatToBlackWhiteCommand(573).ExecuteInPlace(image);

                            // downsize to fax line width for receiver's printer
                            if (image.Width > SV_LINEWIDTH_A4)
                                new ResizeCommand(1728, (int)(SV_LINEWIDTH_A4 / image.Width * image.Height)).ExecuteInPlace(image);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged and the pages built so far are returned, as in
                // GetClonedImageCollection.
                logging.LogError(ex.Message);
            }

            return imageCollection;
        }

        #endregion

        #region private void InitCoverPages()

        /// <summary>
        /// Initialisiert die Deckblätter
        /// </summary>
        private void InitCoverPages()
        {
            // add CoverPage to ListBox
            var infos = CoverPageUtil.GetCoverPageInfos(serverTextControl);
            // The list is cleared before refilling, so repeated calls do not duplicate entries.
            ListBoxCoverPages.Items.Clear();
            // Entries whose Guid string equals Guid.Empty get an empty sort key and come ahead of
            // the named entries; the rest are ordered by Name.
            foreach (var info in infos.OrderBy(c => c.Guid.Equals(Guid.Empty.ToString()) ? String.Empty : c.Name))
                ListBoxCoverPages.Items.Add(info);

            // serverSupported is checked first: without server support the button is disabled
            // whatever the cover page count.
            if (serverSupported)
            {
                // With server support, zero cover pages disables the button, and any other count
                // enables it with a tooltip chosen by EnableOptionFaxNote.
                if (infos.Count.Equals(0))
                {
                    ToolStripButtonOptionCoverPage.Enabled = false;
                    ToolStripButtonOptionCoverPage.ToolTipText = Resource.ToolStripButtonOptionCoverPage_ToolTipText_NoCoverPages;
                }
                else
                {
                    ToolStripButtonOptionCoverPage.Enabled = true;
                    ToolStripButtonOptionCoverPage.ToolTipText = EnableOptionFaxNote ? Resource.ToolStripButtonOptionCoverPage_ToolTipText_Edit : Resource.ToolStripButtonOptionCoverPage_ToolTipText;
                }
            }
            else
            {
                ToolStripButtonOptionCoverPage.Enabled = false;
                ToolStripButtonOptionCoverPage.ToolTipText = Resource.ToolStripButtonOptionCoverPage_ToolTipText_ServerNotSupported;
            }
        }

        #endregion

        #region private void InitSenderDetails()

        /// <summary>
        /// Initialisiert die Benutzer-Informationen Ungültig
        /// </summary>
        private void InitSenderDetails()
        {
            // Chained assignment gives all six value labels the missing-detail text.
            LabelSenderSurnameValue.Text = LabelSenderPhoneValue.Text = LabelSenderFirstnameValue.Text = LabelSenderFaxValue.Text = LabelSenderEMailValue.Text = LabelSenderCompanyValue.Text = Resource.SenderDetailMissing;
            // Gray text marks every label as empty until real values arrive.
            LabelSenderSurnameValue.ForeColor = LabelSenderPhoneValue.ForeColor = LabelSenderFirstnameValue.ForeColor = LabelSenderFaxValue.ForeColor = LabelSenderEMailValue.ForeColor = LabelSenderCompanyValue.ForeColor = SystemColors.GrayText;
            // The Tags hold the real values while Text may show the placeholder, so clearing Tags,
            // the four custom fields and the department resets every sender value to String.Empty.
            LabelSenderSurnameValue.Tag = LabelSenderPhoneValue.Tag = LabelSenderFirstnameValue.Tag = LabelSenderFaxValue.Tag = LabelSenderEMailValue.Tag = LabelSenderCompanyValue.Tag = senderCustom1 = senderCustom2 = senderCustom3 = senderCustom4 = senderDepartment = String.Empty;
        }

        /// <summary>
        /// Initialisiert die Benutzer-Informationen anhand Benutzerdaten
        /// </summary>
        /// <param name="umSettings">die UMSettings</param>
        private void InitSenderDetails(UMSettings umSettings)
        {
			// With null settings or null PersonalSettings nothing is changed, and the labels keep
			// whatever they showed before.
			if ((umSettings != null) && (umSettings.PersonalSettings != null))
            {
                // Tag and Text both get the trimmed value; Tag keeps it even when Text is replaced
                // by the placeholder below.
                LabelSenderCompanyValue.Tag = LabelSenderCompanyValue.Text = umSettings.PersonalSettings.Company.Trim();
                LabelSenderEMailValue.Tag = LabelSenderEMailValue.Text = umSettings.PersonalSettings.EMail.Trim();
                LabelSenderFaxValue.Tag = LabelSenderFaxValue.Text = umSettings.PersonalSettings.FaxNumber.Trim();
                LabelSenderFirstnameValue.Tag = LabelSenderFirstnameValue.Text = umSettings.PersonalSettings.FirstName.Trim();
                LabelSenderPhoneValue.Tag = LabelSenderPhoneValue.Text = umSettings.PersonalSettings.PhoneNumber.Trim();
                LabelSenderSurnameValue.Tag = LabelSenderSurnameValue.Text = umSettings.PersonalSettings.LastName.Trim();

                // Colors are decided before the placeholders are filled in, because afterwards
                // Text is no longer empty; for example, FaxNumber "  " trims to "", gets GrayText,
                // then shows SenderDetailMissing while its Tag stays "".
                LabelSenderCompanyValue.ForeColor = LabelSenderCompanyValue.Text.Equals(String.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                LabelSenderEMailValue.ForeColor = LabelSenderEMailValue.Text.Equals(String.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                LabelSenderFaxValue.ForeColor = LabelSenderFaxValue.Text.Equals(String.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                LabelSenderFirstnameValue.ForeColor = LabelSenderFirstnameValue.Text.Equals(String.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                LabelSenderPhoneValue.ForeColor = LabelSenderPhoneValue.Text.Equals(String.Empty) ? SystemColors.GrayText : SystemColors.ControlText;
                LabelSenderSurnameValue.ForeColor = LabelSenderSurnameValue.Text.Equals(String.Empty) ? SystemColors.GrayText : SystemColors.ControlText;

                // Only empty labels get the placeholder; filled ones keep their trimmed value.
                if (LabelSenderCompanyValue.Text.Equals(String.Empty)) { LabelSenderCompanyValue.Text = Resource.SenderDetailMissing; }
                if (LabelSenderEMailValue.Text.Equals(String.Empty)) { LabelSenderEMailValue.Text = Resource.SenderDetailMissing; }
                if (LabelSenderFaxValue.Text.Equals(String.Empty)) { LabelSenderFaxValue.Text = Resource.SenderDetailMissing; }
                if (LabelSenderFirstnameValue.Text.Equals(String.Empty)) { LabelSenderFirstnameValue.Text = Resource.SenderDetailMissing; }
                if (LabelSenderPhoneValue.Text.Equals(String.Empty)) { LabelSenderPhoneValue.Text = Resource.SenderDetailMissing; }
                if (LabelSenderSurnameValue.Text.Equals(String.Empty)) { LabelSenderSurnameValue.Text = Resource.SenderDetailMissing; }

                // The custom fields and the department have no labels here and are only stored,
                // trimmed, in fields.
                senderCustom1 = umSettings.PersonalSettings.UserDefined1.Trim();
                senderCustom2 = umSettings.PersonalSettings.UserDefined2.Trim();
                senderCustom3 = umSettings.PersonalSettings.UserDefined3.Trim();
                senderCustom4 = umSettings.PersonalSettings.UserDefined4.Trim();
                senderDepartment = umSettings.PersonalSettings.Department.Trim();
            }
        }

        #endregion

        #region private void InitStandardStampAnnotations()

        /// <summary>
        /// Initialisiert die Liste der standardisierte Stempel-Annotationen
        /// </summary>
        private void InitStandardStampAnnotations()
        {
            // avoid duplication
            try
            {
                // The enabled state is computed once and given to each new stamp item; this method
                // does not update it later.
                var enableMenuItemStampAnnotation = EnableAnnotations && EnableEdit && !IsFocusedCoverPage && IsImageDisplayed;

                // remove all, except ContextMenuStripMenuItemStampAnnotation
                for (var i = ContextMenuStripStampAnnotation.Items.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so a removal does not shift items not yet visited;
                    // only items tagged with a StandardStampAnnotation are removed, so fixed
                    // entries such as ContextMenuStripMenuItemStampAnnotation stay.
                    if (ContextMenuStripStampAnnotation.Items[i].Tag is StandardStampAnnotation)
                        ContextMenuStripStampAnnotation.Items.Remove(ContextMenuStripStampAnnotation.Items[i]);
                }

                // get array with standard stamps possible
                var standardStampAnnotations = StampAnnotationUtil.LoadStandardStampAnnotations();

                // add if exists
                if (standardStampAnnotations.Count > 0)
                {
                    // get index of ContextMenuStripMenuItemStampAnnotation
                    var index = ContextMenuStripStampAnnotation.Items.IndexOf(ContextMenuStripMenuItemStampAnnotation);

                    // Inserting at index++ places the stamps, in load order, just before
                    // ContextMenuStripMenuItemStampAnnotation; for example, with that item at 2,
                    // three stamps go to 2, 3 and 4, and the fixed item moves to 5.
                    foreach (StandardStampAnnotation standardStampAnnotation in standardStampAnnotations)
                    {
                        // Stamps raise QuerySenderDetails to ask for sender values, which
                        // standardStampAnnotation_QuerySenderDetails answers.
                        standardStampAnnotation.QuerySenderDetails += standardStampAnnotation_QuerySenderDetails;

                        var toolStripMenuItemStampAnnotation = new ToolStripMenuItem();
                        toolStripMenuItemStampAnnotation.Enabled = enableMenuItemStampAnnotation;
                        // The stamp in Tag lets the shared Click and MouseEnter handlers find
                        // their stamp, and lets the removal loop above recognize these items on
                        // the next call.
                        toolStripMenuItemStampAnnotation.Tag = standardStampAnnotation;
                        ContextMenuStripStampAnnotation.Items.Insert(index++, toolStripMenuItemStampAnnotation);

                        toolStripMenuItemStampAnnotation.Click += ContextMenuStripMenuItemStampAnnotation_Click;
                        toolStripMenuItemStampAnnotation.MouseEnter += ContextMenuStripMenuItemStampAnnotation_MouseEnter;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and can leave the menu with only some stamps added.
                logging.LogError(ex.Message);
            }
        }

        #endregion

        #region private void InitTexts()

        /// <summary>
        /// Initialisiert die Texte der gleichnamigen Ressource, die die Applikation nutzt
        /// </summary>
        private void InitTexts()
        {
            // Each control's text is set from the localized Resource entry of the same name.
            ButtonCoverPageAddToFax.Text = Resource.ButtonCoverPageAddToFax_Text;
            ButtonCoverPageEdit.Text = Resource.ButtonCoverPageEdit_Text;
            ButtonCoverPageNew.Text = Resource.ButtonCoverPageNew_Text;
            ButtonCoverPageRemoveFromFax.Text = Resource.ButtonCoverPageRemoveFromFax_Text;
            ButtonCoverPagesDelete.Text = Resource.ButtonCoverPagesDelete_Text;
            ButtonOptionsFaxPrinter.Text = Resource.ButtonOptionsFaxPrinter_Text;
            ContextMenuStripMenuItemForwardEMail.Text = Resource.ContextMenuStripMenuItemForwardEMail_Text;
            ContextMenuStripMenuItemForwardFax.Text = Resource.ContextMenuStripMenuItemForwardFax_Text;
            ContextMenuStripMenuItemForwardFaxAnswer.Text = Resource.ContextMenuStripMenuItemForwardFaxAnswer_Text;
            ContextMenuStripMenuItemLoadAppend.Text = Resource.ContextMenuStripMenuItemLoadAppend_Text;
            ContextMenuStripMenuItemLoadAppend.ToolTipText = Resource.ContextMenuStripMenuItemLoadAppend_ToolTipText;
            ContextMenuStripMenuItemLoadReplace.Text = Resource.ContextMenuStripMenuItemLoadReplace_Text;
            ContextMenuStripMenuItemLoadReplace.ToolTipText = Resource.ContextMenuStripMenuItemLoadReplace_ToolTipText;
            ContextMenuStripMenuItemRemoveAll.Text = Resource.ContextMenuStripMenuItemRemoveAll_Text;
            ContextMenuStripMenuItemSaveAsPDF.Text = Resource.ContextMenuStripMenuItemSaveAsPDF_Text;
            ContextMenuStripMenuItemSaveAsPDFA.Text = Resource.ContextMenuStripMenuItemSaveAsPDFA_Text;
            ContextMenuStripMenuItemSaveAsTIFF.Text = Resource.ContextMenuStripMenuItemSaveAsTIFF_Text;
            ContextMenuStripMenuItemSaveAsTIFFForFax.Text = Resource.ContextMenuStripMenuItemSaveAsTIFFForFax_Text;
            ContextMenuStripMenuItemStampAnnotation.Text = Resource.StampAnnotation_Text;
            ContextMenuStripMenuItemStampAnnotationsEdit.Text = Resource.ContextMenuStripMenuItemStampAnnotationEdit_Text;
            // faxPrinterName is formatted into this label and into the fax printer tooltip below,
            // so it must be set before this runs for the name to show.
            LabelExtended.Text = String.Format(Resource.LabelExtended_Text, faxPrinterName);
            LabelSenderCompany.Text = Resource.LabelSenderCompany_Text;
            LabelSenderEMail.Text = Resource.LabelSenderEMail_Text;
            LabelSenderFax.Text = Resource.LabelSenderFax_Text;
            LabelSenderFirstname.Text = Resource.LabelSenderFirstname_Text;
            LabelSenderNote.Text = Resource.LabelSenderNote_Text;
            LabelSenderPhone.Text = Resource.LabelSenderPhone_Text;
            LabelSenderSurname.Text = Resource.LabelSenderSurname_Text;
            RadioButtonTransPrioHigh.Text = Resource.RadioButtonTransPrioHigh_Text;
            RadioButtonTransPrioLow.Text = Resource.RadioButtonTransPrioLow_Text;
            RadioButtonTransPrioNormal.Text = Resource.RadioButtonTransPrioNormal_Text;
            RadioButtonTransTime.Text = Resource.RadioButtonTransTime_Text;
            RadioButtonTransTimeAsSoonAsPossible.Text = Resource.RadioButtonTransTimeAsSoonAsPossible_Text;
            RadioButtonTransTimeCheapTariff.Text = Resource.RadioButtonTransTimeCheapTariff_Text;
            RadioButtonTransTimeManual.Text = Resource.RadioButtonTransTimeManual_Text;
            TabPageCoverPage.Text = Resource.TabPageCoverPage_Text;
            TabPageAdvanced.Text = Resource.TabPageAdvanced_Text;
            TabPageNote.Text = Resource.TabPageNote_Note;
            TabPageSender.Text = Resource.TabPageSender_Text;
            TabPageBody.Text = Resource.TabPageBody_Text;
            TabPageTransPrio.Text = Resource.TabPageTransPrio_Text;
            TabPageTransTime.Text = Resource.TabPageTransTime_Text;
            TextBoxExSenderBody.Hint = Resource.TextBoxExSenderBody_Hint;
            TextBoxExSenderNote.Hint = Resource.TextBoxExSenderNote_Hint;
            ToolStripButtonCancel.Text = Resource.ToolStripButtonCancel_Text;
            ToolStripButtonOptionsFax.Text = Resource.ToolStripButtonOptionsFax_Text;
            ToolStripButtonOptionsFax.ToolTipText = Resource.ToolStripButtonOptionsFax_ToolTipText;
            ToolStripButtonOptionsFaxPrinter.ToolTipText = String.Format(Resource.ToolStripButtonOptionsFaxPrinter_ToolTipText, faxPrinterName);
            ToolStripDropDownButtonStampAnnotation.ToolTipText = Resource.StampAnnotation_ToolTipText;

            // Refreshes the drag-and-drop info text along with the other texts.
            DisplayDragDropInfo();

            // Zoom items 0 to 2 are replaced by index, so the combo box must already hold at least
            // three items, or the indexer throws ArgumentOutOfRangeException.
            ToolStripComboBoxZoom.Items[0] = Resource.ToolStripComboBoxZoom_Items0_Text;
            ToolStripComboBoxZoom.Items[1] = Resource.ToolStripComboBoxZoom_Items1_Text;
            ToolStripComboBoxZoom.Items[2] = Resource.ToolStripComboBoxZoom_Items2_Text;
        }

        #endregion

        #endregion
        /// <summary>
        /// Fügt ein Deckblatt aus den angegebenen Daten aus der XtraToBeSent.InsertCoverPage.oCoverPage ein
        /// </summary>
        /// <param name="binaryData">die Binärdaten des Deckblattes</param>
        public void InsertCoverPage(byte[] binaryData)
        {
            // The public one-argument overload always passes true for selectCoverPage.
            InsertCoverPage(binaryData, true);
        }

        /// <summary>
        /// Fügt ein Deckblatt aus den angegebenen Daten aus der XtraToBeSent.InsertCoverPage.oCoverPage ein
        /// </summary>
        /// <param name="binaryData">die Binärdaten des Deckblattes</param>
        /// <param name="selectCoverPage">will be obsolete</param>
        public void InsertCoverPage(byte[] binaryData, bool selectCoverPage)
        {
            // When allowChangeCoverpage is false the call is ignored, with no error and nothing
            // logged.
            if (allowChangeCoverpage)
                CoverPageAddToFax(binaryData, selectCoverPage);
        }

        /// <summary>
        /// Bindet die Rückrufe an
        /// </summary>
        /// <param name="e">Event-Argumente</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            // The base handler runs first, so the usual HandleCreated handling is done before the
            // wiring below.
            base.OnHandleCreated(e);

            // In the designer nothing is wired or requested.
            if (this.DesignMode) return;

            // A control's handle can be recreated, which runs OnHandleCreated again; the flag
            // makes the subscriptions and requests happen only once, so the handlers are not
            // attached twice.
            if (!onHandleCreated)
            {
                onHandleCreated = true;

                // All handlers are attached before the requests below, so responses raised during
                // In_GetClientLanguage or In_LoadFromServer are not missed.
                getClientSettings.Out_GetClientLanguage += getClientSettings_Out_GetClientLanguage;
                getClientSettings.Out_Log_Debug += getClientSettings_Out_Log_Debug;
                getClientSettings.Out_Log_Error += getClientSettings_Out_Log_Error;

                getUMSettings.Out_UMSettings += getUMSettings_Out_LoadFromServer;
                getUMSettings.Out_Log_Debug += getUMSettings_Out_Log_Debug;
                getUMSettings.Out_Log_Error += getUMSettings_Out_Log_Error;

                syncContext.Out_Msg += syncContext_Out_Msg;
                syncContextUMSettings.Out_Msg += syncContextUMSettings_Out_Msg;

                // lang is only set once at start
                getClientSettings.In_GetClientLanguage();
                // The user settings arrive through Out_UMSettings, handled by
                // getUMSettings_Out_LoadFromServer.
                getUMSettings.In_LoadFromServer();

                try
                {
                    // A failure while updating the cover pages is logged only; handle creation
                    // continues.
                    UpdateCoverPages();
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Fügt eine Datei dem aktuell geöffnetem Dokument an oder ersetzt es
        /// </summary>
        /// <param name="fileName">Dateiname</param>
        /// <param name="appendFile">true: anfügen; false: ersetzen</param>
        public void OpenFile(String fileName, bool appendFile)
        {
            // The public overload always counts as non-interactive.
            OpenFile(fileName, appendFile, false);
        }

        /// <summary>
        /// Fuegt eine Datei dem aktuell gesoeffneten Dokument an oder ersetzt es
        /// </summary>
        /// <param name="fileName">Dateiname</param>
        /// <param name="appendFile">true: anfuegen; false: ersetzen</param>
        /// <param name="interactive">Interaktiver Aufruf, vom Anwender angestossen; true: interaktiv; false: nicht interaktiv</param>
        private void OpenFile(String fileName, bool appendFile, bool interactive)
        {
            // The name is recorded before loading, so it stays set even if loading fails.
            LastOpenedFileName = fileName;

            try
            {
                // OpenFileMode AppendOnly overrides appendFile, so a replace request appends
                // instead.
                AppendFilesStart(new[] { fileName }, OpenFileMode == OpenFileModes.AppendOnly ? true : appendFile, false, false, interactive);
            }
            catch (Exception ex)
            {
                // Errors are both logged and shown to the user, not passed on to the caller.
                logging.LogError(ex.Message);
                DisplayError(ex);
            }
        }

        /// <summary>
        /// Fügt Dateien dem aktuell geöffnetem Dokument an oder ersetzt es
        /// </summary>
        /// <param name="fileNames">Dateinamen</param>
        /// <param name="appendFiles">true: anfügen; false: ersetzen</param>
        public void OpenFiles(String[] fileNames, bool appendFiles)
        {
            OpenFiles(fileNames, appendFiles, false);
        }

        /// <summary>
        /// Fuegt Dateien dem aktuell geoeffnetem Dokument an oder ersetzt es
        /// </summary>
        /// <param name="fileNames">Dateinamen</param>
        /// <param name="appendFiles">true: anfuegen; false: ersetzen</param>
        /// <param name="interactive">Interaktiver Aufruf, vom Anwender angestossen; true: interaktiv; false: nicht interaktiv</param>
        private void OpenFiles(String[] fileNames, bool appendFiles, bool interactive)
        {
            // The names are stored even when null or empty, though nothing is then loaded.
            LastOpenedFileNames = fileNames;

            try
            {
                // A null or empty array loads nothing and raises no error.
                if (!(fileNames == null || fileNames.Length == 0))
                    AppendFilesStart(fileNames, OpenFileMode == OpenFileModes.AppendOnly ? true : appendFiles, false, false, interactive);
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
                DisplayError(ex);
            }
        }

        /// <summary>
        /// Öffnet einen Dateidialog für XP
        /// </summary>
        /// <param name="appendFiles">true: anfügen; false: ersetzen</param>
        private void OpenFileWithDialog(bool appendFiles)
        {
            var initialDir = InitialDirectory;

            // With AlwaysUseBiPrnDrvToAppendFiles every file type is offered; otherwise the filter
            // lists the fixed image and PDF extensions.
            if (AlwaysUseBiPrnDrvToAppendFiles)
                OpenFileDialog.Filter = String.Format("{0}{1}", Resource.OpenFile_FilterAll, "|*.*");
            else
                OpenFileDialog.Filter = String.Format("{0} (*.bmp;*.emf;*.gif;*.ico;*.jpg;*.jpeg;*.pdf;*.png;*.tif;*.tiff;*.wmf)|*.bmp;*.emf;*.gif;*.ico;*.jpg;*.jpeg;*.pdf;*.png;*.tif;*.tiff;*.wmf", Resource.OpenFile_Filter);

            OpenFileDialog.FilterIndex = 0;
            OpenFileDialog.InitialDirectory = initialDir;

            // Files chosen in the dialog are opened as an interactive call.
            if (OpenFileDialog.ShowDialog() == DialogResult.OK)
                OpenFiles(OpenFileDialog.FileNames, appendFiles, true);

            try
            {
                // to not overwrite initial dir with this when filename was empty by canceling the dialog
                var lastPath = String.Empty;
                // InitialDirectory changes only when the dialog has a file name, so a cancelled
                // dialog with an empty name keeps the old directory.
                if (!(OpenFileDialog.FileName == null) && !OpenFileDialog.FileName.Equals(String.Empty))
                {
                    // Example: initialDir is a folder A and the chosen file lies in its subfolder
                    // B, so InitialDirectory becomes A\B; choosing a file in A itself changes
                    // nothing.
                    if (!(lastPath = Path.GetDirectoryName(OpenFileDialog.FileName)).Equals(initialDir))
                    {
                        InitialDirectory = lastPath;
                    }
                }
            }
            catch { }
        }
    }
}
