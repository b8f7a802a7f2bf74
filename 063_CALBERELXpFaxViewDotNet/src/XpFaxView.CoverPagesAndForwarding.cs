/*
 * Builds, inserts, replaces and removes the cover page at the front of the fax thumbnail viewer.
 * It also drives the toolbar, tab pages and tooltips that depend on the current view state. A
 * cover page is made by loading a template into serverTextControl (CoverPageShowThumbnail),
 * merging sender fields into it and saving it as PDF bytes. Those bytes are wrapped in a
 * CoverPageMemoryStream, registered in coverPageMemoryStreams and inserted at index 0 of
 * ViewerThumbnails; EvaluateImageCoverPageAndResolution tags images from such streams as
 * "CoverPage", the marker CoverPageRemoveFromFax looks for. addedCoverPageInfo records which
 * template is in the fax, and Timer defers repeated cover page refreshes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;

using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.XpFaxShared.CoverPage;
using Util = CALBEREL.XpFaxShared.CoverPage.Util;
using CALBEREL.XpFaxViewDotNet.Annotations;
using CALBEREL.XpFaxViewDotNet.CoverPage;

using CALBEREL.XpUmsShared;
using CALBEREL.XpUmsShared.Log;
using CALBEREL.XpFaxShared.Print;

using Unity;

using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.Formatters;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.Codecs.Encoders;
using Vintasoft.Imaging.Pdf;
using Vintasoft.Imaging.UI;

namespace CALBEREL.XpFaxViewDotNet
{
    public partial class XpFaxView : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Releases the streams behind images that have left the viewer. A null array releases
        /// every cover page and destination file stream. Otherwise an image's stream is released
        /// only when no image still in ViewerThumbnails uses that same stream, so pages sharing one
        /// source stream keep it open until the last of them is gone. An empty array does nothing.
        /// </summary>
        private void CleanUpStreams(VintasoftImage[] images)
        {
            if (images == null)
            {
                CleanUpCoverPageMemoryStreams();
                CleanUpDestFileStreams();
            }
            else
            {
                if (images.Length > 0)
                {
                    foreach (VintasoftImage image in images)
                    {
                        if (image != null && image.SourceInfo != null && image.SourceInfo.Stream != null)
                        {
                            if (ViewerThumbnails.Images.Cast<VintasoftImage>().Count(i => i.SourceInfo.Stream == image.SourceInfo.Stream).Equals(0))
                            {
                                // Dispatch on the stream's runtime type; streams that are neither
                                // a CoverPageMemoryStream nor a FileStream are left untouched
                                // here.
                                if (image.SourceInfo.Stream is CoverPageMemoryStream)
                                {
                                    CleanUpCoverPageMemoryStream((CoverPageMemoryStream)image.SourceInfo.Stream);
                                }
                                else
                                {
                                    if (image.SourceInfo.Stream is FileStream)
                                    {
                                        CleanUpDestFileStream((FileStream)image.SourceInfo.Stream);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the template held in serverTextControl with sender data, renders it to PDF and
        /// places it at the front of the fax. Returns true on success and false on any exception.
        /// With selectCoverPage true, the selected list entry becomes addedCoverPageInfo and the
        /// new cover page gets focus; on failure that record is cleared again, so it never names a
        /// cover page that was not inserted.
        /// </summary>
        private bool CoverPageAddToFax(bool selectCoverPage)
        {
            // Remember the button state so the finally block restores it rather than forcing it
            // back on.
            bool buttonCoverPageAddToFaxEnabled = ButtonCoverPageAddToFax.Enabled;

            // Stops any pending deferred refresh started by CoverPageUpdateThumbnailStart, since
            // this call already does the refresh.
            Timer.Stop();

            try
            {
                ButtonCoverPageAddToFax.Enabled = false;

                if (selectCoverPage)
                {
                    // Stores a clone of the selected entry rather than the list item itself.
                    // Throws when nothing is selected; the catch below then clears
                    // addedCoverPageInfo and the method returns false.
                    addedCoverPageInfo = (CoverPageInfo)((CoverPageInfo)ListBoxCoverPages.SelectedItems[0]).Clone();
                }

                // Reloading the template is skipped for the entry whose Guid equals
                // Util.CoverPageInfoGuid, so the merge then works on whatever serverTextControl
                // already holds.
                if (ListBoxCoverPages.SelectedItems.Count > 0 && ((CoverPageInfo)ListBoxCoverPages.SelectedItems[0]).Guid != Util.CoverPageInfoGuid)
                {
                    CoverPageShowThumbnail();
                }

                Util.ConvertPlaceholdersToApplicationFields(serverTextControl);

                // Defaults for the CoverPageUpdating handlers. senderBody starts as null so the
                // merge can tell "not supplied" from an empty body and fall back to
                // TextBoxExSenderBody.
                string senderSurname = string.Empty;
                string senderFirstname = string.Empty;
                string senderMobile = string.Empty;
                string senderPhone = string.Empty;
                string senderFax = string.Empty;
                string senderBody = null;
                string senderNote = string.Empty;

                // A failing handler is only logged; the merge still runs with whatever values the
                // handlers left in the ref variables.
                try
                {
                    if (CoverPageUpdating != null)
                    {
                        CoverPageUpdating(ref senderSurname, ref senderFirstname, ref senderMobile, ref senderPhone, ref senderFax, ref senderBody, ref senderNote);
                    }
                }
                catch (Exception ex)
                {
                    logging.LogError(ex.Message);
                }

                // The last argument is one more than NumberOfPages, so a NumberOfPages of 2 hands
                // 3 to the merge.
                Util.MergeApplicationFields(serverTextControl,
                                            senderSurname,
                                            senderFirstname,
                                            senderPhone,
                                            senderMobile,
                                            senderFax,
                                            (string)LabelSenderCompanyValue.Tag,
                                            senderCustom1,
                                            senderCustom2,
                                            senderCustom3,
                                            senderCustom4,
                                            senderDepartment,
                                            (string)LabelSenderEMailValue.Tag,
                                            (string)LabelSenderFaxValue.Tag,
                                            (string)LabelSenderFirstnameValue.Tag,
                                            (string)LabelSenderSurnameValue.Tag,
                                            (string)LabelSenderPhoneValue.Tag,
                                            senderBody == null ? TextBoxExSenderBody.TextFormatted : senderBody,
                                            TextBoxExSenderNote.TextFormatted,
                                            senderNote,
                                            NumberOfPages + 1);

                byte[] binaryData = null;
                // The merged document is exported as PDF bytes, which the overload below wraps in
                // a stream for the viewer.
                serverTextControl.Save(out binaryData, TXTextControl.BinaryStreamType.AdobePDF);

                CoverPageAddToFax(binaryData, selectCoverPage);

                return true;
            }
            catch
            {
                if (selectCoverPage)
                {
                    addedCoverPageInfo = null;
                }
            }
            finally
            {
                ButtonCoverPageAddToFax.Enabled = buttonCoverPageAddToFaxEnabled;
            }
            return false;
        }

        /// <summary>
        /// Replaces any cover page in the viewer with one built from binaryData, keeping focus and
        /// selection on the same document pages; null or empty data leaves the viewer unchanged.
        /// Indices above 0 shift by the change in NumberOfCoverPages. For example, with no cover
        /// page before, a one-page cover page and focus on index 2, the focus moves to 3, while
        /// index 0 stays 0.
        /// </summary>
        private void CoverPageAddToFax(byte[] binaryData, bool selectCoverPage)
        {
            if (binaryData != null && binaryData.Length > 0)
            {
                // Captured before removal because removing and inserting pages renumbers the
                // viewer.
                int focusedIndex = ViewerThumbnails.FocusedIndex;
                int[] selectedIndices = ViewerThumbnails.SelectedIndices.ToArray();

                // false keeps addedCoverPageInfo, which the caller may just have set.
                CoverPageRemoveFromFax(false);

                CoverPageMemoryStream memoryStream = new CoverPageMemoryStream(binaryData);
                // The stream is kept in coverPageMemoryStreams so CleanUpStreams can release it
                // later; the lock guards that shared list.
                lock (coverPageMemoryStreamsSyncRoot)
                {
                    coverPageMemoryStreams.Add(memoryStream);
                }

                // The count is measured around the insert because the inserted stream can yield
                // more than one page.
                int oldNumberOfCoverPages = NumberOfCoverPages;
                ViewerThumbnails.Images.Insert(0, memoryStream, true);
                int newNumberOfCoverPages = NumberOfCoverPages;

                if (focusedIndex > 0)
                {
                    focusedIndex += newNumberOfCoverPages - oldNumberOfCoverPages;
                }

                try
                {
                    // Resetting to -1 first makes the following assignment a change even when the
                    // target index equals the current one.
                    ViewerThumbnails.FocusedIndex = -1;
                    // Failures to restore focus or selection are ignored here and below; the cover
                    // page is already inserted.
                    ViewerThumbnails.FocusedIndex = selectCoverPage ? 0 : focusedIndex;
                }
                catch { }

                foreach (int selectedIndex in selectedIndices)
                {
                    int newSelectedIndex = selectedIndex;
                    if (newSelectedIndex > 0)
                    {
                        newSelectedIndex += newNumberOfCoverPages - oldNumberOfCoverPages;
                    }
                    try
                    {
                        ViewerThumbnails.SelectedIndices.Add(newSelectedIndex);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Deletes the single selected template after a Yes answer and reloads the list. When the
        /// deleted template matches addedCoverPageInfo by FileName, its cover page is also taken
        /// out of the fax and the record cleared. With no cover page added, the comparison is
        /// against null and fails.
        /// </summary>
        private void CoverPageDelete()
        {
            if (ListBoxCoverPages.SelectedItems.Count.Equals(1))
            {
                CoverPageInfo coverPageInfo = (CoverPageInfo)ListBoxCoverPages.SelectedItems[0];

                if (MessageBox.Show(this, string.Format(Resource.CoverPageDelete, coverPageInfo.Name), Resource.XpFax, MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(DialogResult.Yes))
                {
                    Util.Delete(coverPageInfo);
                    InitCoverPages();

                    if (coverPageInfo.FileName.Equals(addedCoverPageInfo == null ? null : addedCoverPageInfo.FileName))
                    {
                        CoverPageRemoveFromFax(true);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the selected template in FormCoverPage modally; nothing changes unless the form
        /// reports Saved. After a save the preview is rebuilt from the file. If that template is
        /// the one in the fax, the fax cover page is regenerated without moving the focus.
        /// </summary>
        private void CoverPageEdit()
        {
            if (ListBoxCoverPages.SelectedItems.Count.Equals(1))
            {
                using (FormCoverPage formCoverPage = new FormCoverPage())
                {
                    CoverPageInfo coverPageInfo = (CoverPageInfo)ListBoxCoverPages.SelectedItems[0];

                    formCoverPage.FileName = coverPageInfo.FileName;
                    formCoverPage.FilePath = Util.CoverPagesPath;

                    formCoverPage.ShowDialog(this);
                    if (formCoverPage.Saved)
                    {
                        // Reloads serverTextControl from the saved file, which
                        // CoverPageAddToFax(false) then merges.
                        CoverPageShowThumbnail();

                        if (coverPageInfo.FileName.Equals(addedCoverPageInfo == null ? null : addedCoverPageInfo.FileName))
                        {
                            CoverPageAddToFax(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens FormCoverPage with a null FileName and refreshes the template list only when the
        /// form reports Saved.
        /// </summary>
        private void CoverPageNew()
        {
            using (FormCoverPage formCoverPage = new FormCoverPage())
            {
                formCoverPage.FileName = null;
                formCoverPage.ShowDialog(this);
                if (formCoverPage.Saved)
                {
                    InitCoverPages();
                }
            }
        }

        /// <summary>
        /// Removes every viewer image tagged "CoverPage" in a single RemoveRange call. Indices are
        /// collected first, so removing one page cannot shift the indices of the others.
        /// resetAddedCoverPageInfo chooses whether addedCoverPageInfo is cleared too; the insert
        /// path passes false because it adds a replacement right away. Exceptions, including a
        /// non-string Tag failing the cast, are logged and swallowed.
        /// </summary>
        private void CoverPageRemoveFromFax(bool resetAddedCoverPageInfo)
        {
            try
            {
                int nVIC = ViewerThumbnails.Images.Count;

                if (nVIC > 0)
                {
                    List<int> coverPageIndices = new List<int>();
                    for (int i = 0; i < nVIC; i++)
                    {
                        if ((string)ViewerThumbnails.Images[i].Tag == "CoverPage")
                        {
                            coverPageIndices.Add(i);
                        }
                    }
                    if (coverPageIndices.Count > 0)
                    {
                        ViewerThumbnails.Images.RemoveRange(coverPageIndices.ToArray());
                    }
                }
                if (resetAddedCoverPageInfo)
                {
                    addedCoverPageInfo = null;
                }
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Selects a template by Guid string and adds it to the fax, returning CoverPageAddToFax's
        /// result. The Guid.Empty string means no cover page: the current one is removed and false
        /// is returned. Matching ignores case. An empty list or an unknown Guid also returns false,
        /// with the list selection left cleared.
        /// </summary>
        private bool CoverPageSelect(string coverPageGuid)
        {
            if (ListBoxCoverPages.Items.Count > 0)
            {
                // Clearing first leaves nothing selected when no entry matches.
                ListBoxCoverPages.SelectedIndex = -1;
                if (coverPageGuid.Equals(Guid.Empty.ToString()))
                {
                    CoverPageRemoveFromFax(true);
                }
                else
                {
                    foreach (CoverPageInfo coverPageInfo in ListBoxCoverPages.Items)
                    {
                        if (coverPageInfo.Guid.Equals(coverPageGuid, StringComparison.CurrentCultureIgnoreCase))
                        {
                            ListBoxCoverPages.SelectedItem = coverPageInfo;
                            return CoverPageAddToFax(true);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the preview and serverTextControl. Then, for exactly one selected template whose
        /// Guid is not Guid.Empty, it loads the template into serverTextControl and renders the
        /// page at index 1 into the entry's Bitmap. serverTextControl keeps the loaded template,
        /// which is what CoverPageAddToFax merges after calling this. With no entry or several
        /// entries selected, the control stays empty.
        /// </summary>
        private void CoverPageShowThumbnail()
        {
            PictureBox.Image = null;
            serverTextControl.Clear();
            if (ListBoxCoverPages.SelectedItems.Count.Equals(1))
            {
                CoverPageInfo coverPageInfo = (CoverPageInfo)ListBoxCoverPages.SelectedItems[0];

                if (!coverPageInfo.Guid.Equals(Guid.Empty.ToString()))
                {
                    Util.Load(serverTextControl, coverPageInfo);

                    if (serverTextControl.Pages > 0)
                    {
                        coverPageInfo.Bitmap = serverTextControl.GetPages()[1].GetImage(100, TXTextControl.Page.PageContent.PagePrintablePart);
                    }

                    // When the template has no pages, the Bitmap cached earlier on the entry, if
                    // any, is shown instead.
                    PictureBox.Image = coverPageInfo.Bitmap;
                }
            }
        }

        /// <summary>
        /// Stops Timer, then regenerates the cover page in place only when one is currently in the
        /// viewer, keeping the focus where it is.
        /// </summary>
        private void CoverPageUpdateThumbnail()
        {
            Timer.Stop();

            if (!NumberOfCoverPages.Equals(0))
            {
                CoverPageAddToFax(false);
            }
        }

        /// <summary>
        /// Restarts Timer when asked and a cover page is in the viewer. Stop before Start resets
        /// the interval, so repeated calls push the next tick back.
        /// </summary>
        private void CoverPageUpdateThumbnailStart(bool coverPageUpdateThumbnail)
        {
            if (coverPageUpdateThumbnail)
            {
                if (!NumberOfCoverPages.Equals(0))
                {
                    Timer.Stop();
                    Timer.Start();
                }
            }
        }

        /// <summary>
        /// Shows the fax options with the Body tab selected, but only when both flags are set. An
        /// options panel that is already visible is not toggled closed.
        /// </summary>
        private void DisplayOptionBody()
        {
            if (AutoDisplayOptionsFaxWhenUserSelectsCoverPage && EnableOptionFaxBody)
            {
                if (!OptionsFaxVisible)
                {
                    DisplayOptionsFax();
                }
                TabControl.SelectedTab = TabPageBody;
            }
        }

        /// <summary>
        /// Toggles the cover page panel. Opening it replaces all tabs with the cover page tab
        /// alone. It also unchecks the fax options button and resets that button's icon, since both
        /// panels share TabControl.
        /// </summary>
        private void DisplayOptionCoverPage()
        {
            if (OptionCoverPageVisible)
            {
                TabControl.Visible = false;
                ToolStripButtonOptionCoverPage.Checked = false;
            }
            else
            {
                TabControl.TabPages.Clear();
                TabControl.TabPages.Add(TabPageCoverPage);

                TabControl.Visible = true;
                ToolStripButtonOptionCoverPage.Checked = true;
                ToolStripButtonOptionsFax.Checked = false;
                ToolStripButtonOptionsFax.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(XpFaxView), "Gfx." + "NavigateClose.png"));
            }
        }

        /// <summary>
        /// Toggles the fax options panel. Opening it rebuilds TabControl's tabs in a fixed order.
        /// The transmission time and sender tabs are always present and the others depend on their
        /// Enable flags. The advanced tab appears only in TabPage mode, not ToolStrip mode.
        /// </summary>
        private void DisplayOptionsFax()
        {
            if (OptionsFaxVisible)
            {
                TabControl.Visible = false;

                ToolStripButtonOptionsFax.Checked = false;
                // The icon is read from the manifest resource "Gfx.NavigateClose.png", resolved
                // relative to XpFaxView's namespace.
                ToolStripButtonOptionsFax.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(XpFaxView), "Gfx." + "NavigateClose.png"));
            }
            else
            {
                TabControl.TabPages.Clear();
                if (EnableOptionFaxBody) { TabControl.TabPages.Add(TabPageBody); }
                if (EnableOptionFaxTransmissionPriority) { TabControl.TabPages.Add(TabPageTransPrio); }
                TabControl.TabPages.Add(TabPageTransTime);
                TabControl.TabPages.Add(TabPageSender);
                if (EnableOptionFaxNote) { TabControl.TabPages.Add(TabPageNote); }
                if (EnableOptionsFaxPrinter && OptionModeFaxPrinter == OptionModes.TabPage) { TabControl.TabPages.Add(TabPageAdvanced); }

                TabControl.Visible = true;

                ToolStripButtonOptionCoverPage.Checked = false;
                ToolStripButtonOptionsFax.Checked = true;
                ToolStripButtonOptionsFax.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(XpFaxView), "Gfx." + "NavigateOpen.png"));
            }
        }

        /// <summary>
        /// Creates default driver settings when none exist for faxPrinterName, then passes the
        /// control's window handle and that printer name to ChangePrinterSetting.
        /// </summary>
        private void DisplayOptionsFaxPrinter()
        {
            PrinterSettingsHelper printerSettingsHelper = new PrinterSettingsHelper();
            if (!printerSettingsHelper.PrinterSettingsExist(faxPrinterName))
            {
                biPrnDrv.CreateDefaultSettings();
            }
            printerSettingsHelper.ChangePrinterSetting(this.Handle, faxPrinterName);
        }

        /// <summary>
        /// The drop hint text is shown only while editing is enabled.
        /// </summary>
        private void DisplayDragDropInfo()
        {
            if (enableEdit)
            {
                LabelDrop.Text = Resource.LabelDrop_Text;
            }
            else
            {
                LabelDrop.Text = string.Empty;
            }
        }

        private void DisplayError(Exception exception)
        {
            MessageBox.Show(this, exception.Message, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void DisplayError(string message)
        {
            MessageBox.Show(this, message, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Enables or disables the main areas in one chained assignment. Enabling hands over to
        /// EnableTools, which sets each tool's state and tooltip. Disabling blanks the tooltips
        /// listed here, since EnableTools is not run.
        /// </summary>
        private void EnableControl(bool enable)
        {
            LabelDrop.Enabled =
            TabControl.Enabled =
            ToolStrip.Enabled =
            Viewer.Enabled =
            ViewerThumbnails.Enabled = enable;
            if (enable)
            {
                EnableTools();
            }
            else
            {
                ToolStripButtonHighlightAnnotation.ToolTipText =
                ToolStripButtonTextAnnotation.ToolTipText =
                ToolStripButtonZoomBestFit.ToolTipText =
                ToolStripButtonZoomFitToHeight.ToolTipText =
                ToolStripButtonZoomFitToWidth.ToolTipText =
                ToolStripButtonRotateLeft.ToolTipText =
                ToolStripButtonRotateRight.ToolTipText =
                ToolStripButtonDelete.ToolTipText =
                ToolStripButtonLoad.ToolTipText =
                ToolStripButtonSave.ToolTipText =
                ToolStripComboBoxZoom.ToolTipText =
                ToolStripDropDownButtonLoad.ToolTipText =
                ToolStripDropDownButtonDelete.ToolTipText =
                ToolStripDropDownButtonStampAnnotation.ToolTipText = string.Empty;
            }
        }

        /// <summary>
        /// Sets which option buttons are visible. The cover page button needs editing, its option
        /// flag, updatedCoverPages, and either allowChangeCoverpage or no server support. The fax
        /// printer button needs monitoring, the option in ToolStrip mode and a non-empty
        /// faxPrinterName. The separator shows when either is visible, and the e-mail forward item
        /// only when the default mail client matches.
        /// </summary>
        private void EnableOptions()
        {
            ToolStripButtonOptionCoverPage.Visible = EnableEdit && EnableOptionCoverPage && (allowChangeCoverpage || !serverSupported) && updatedCoverPages;
            ToolStripButtonOptionsFax.Visible = EnableOptionsFax;
            ToolStripButtonOptionsFaxPrinter.Visible = EnableBiPrnDrvMonitoring && EnableOptionsFaxPrinter && OptionModeFaxPrinter == OptionModes.ToolStrip && !faxPrinterName.Equals(string.Empty);
            ToolStripSeparatorOptions.Visible = ToolStripButtonOptionCoverPage.Visible || ToolStripButtonOptionsFaxPrinter.Visible;
            ContextMenuStripMenuItemForwardEMail.Visible = IsOutlookTheDefaultMailClient(); // Outlook
        }

        /// <summary>
        /// Reads the per-user default mail client and falls back to the machine-wide one when that
        /// is null or empty, then compares the lowercased name with a fixed string. A missing key
        /// in both hives gives an empty string, which fails the comparison. A non-string
        /// machine-wide value becomes null, ToLower throws, and the catch returns false.
        /// </summary>
        private bool IsOutlookTheDefaultMailClient()
        {
            try
            {
                // Lese den Standard-Mail-Client aus der Registrierung
                string defaultMailClient = GetDefaultMailClientFromCurrentUser();
                if (string.IsNullOrEmpty(defaultMailClient))
                {
                    defaultMailClient = GetDefaultMailClientFromLocalMachine();
                }
                // Prüfe, ob der Standard-Mail-Client Outlook ist
                return defaultMailClient.ToLower() == "microsoft outlook";
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the unnamed default value of Software\Clients\Mail under the current user,
        /// opened read-only. A missing key or value gives an empty string, a non-string value gives
        /// null through "as string", and any exception gives an empty string.
        /// </summary>
        private string GetDefaultMailClientFromCurrentUser()
        {
            try
            {
                string defaultMailClient = string.Empty;
                // Lese den Standard-Mail-Client aus der Registrierung
                using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Clients\\Mail", false))
                {
                    if (regKey != null)
                    {
                        object result = regKey.GetValue(null);
                        if (result != null)
                        {
                            defaultMailClient = result as string;
                        }
                    }
                }
                return defaultMailClient;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup under the local machine hive, with the same results for missing, non-string
        /// and failing reads.
        /// </summary>
        private string GetDefaultMailClientFromLocalMachine()
        {
            try
            {
                string defaultMailClient = string.Empty;

                // Lese den Standard-Mail-Client aus der Registrierung
                using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Clients\\Mail", false))
                {
                    if (regKey != null)
                    {
                        object result = regKey.GetValue(null);
                        if (result != null)
                        {
                            defaultMailClient = result as string;
                        }
                    }
                }
                
                return defaultMailClient;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Derives every tool's Enabled state and tooltip from the current view state. Removal is
        /// split by image count. With 3 images removePage is true and removeDocument false, so
        /// Remove All is enabled. With 1 image it is the reverse, so the Delete button stays
        /// enabled even without a selection. Rotate and stamp tools are off while the focused page
        /// is a cover page.
        /// </summary>
        private void EnableTools()
        {
            bool enableStampAnnotations = EnableAnnotations && EnableEdit && !IsFocusedCoverPage && IsImageDisplayed;

            bool removePage = EnableEdit && EnableRemove && !IsEmpty && !ViewerThumbnails.Images.Count.Equals(1);
            bool removeDocument = EnableEdit && EnableRemove && !IsEmpty && ViewerThumbnails.Images.Count.Equals(1);
            bool removePageOrDocument = EnableEdit && EnableRemove && IsSelected;
            bool enableFileOpenMenu = EnableEdit && EnableOpenFiles;

            bool anyFiles = !IsEmpty;
            bool focused = IsFocused && !IsFocusedCoverPage;

            /*menu*/
            ContextMenuStripMenuItemRemove.Enabled = removePageOrDocument;
            ContextMenuStripMenuItemRemoveAll.Enabled = removePage;
            ContextMenuStripMenuItemStampAnnotation.Enabled = enableStampAnnotations;

            /*tool strip*/
            ToolStripButtonHighlightAnnotation.Enabled = enableStampAnnotations;
            ToolStripButtonTextAnnotation.Enabled = enableStampAnnotations;
            ToolStripComboBoxZoom.Enabled = anyFiles;
            ToolStripButtonZoomBestFit.Enabled = anyFiles;
            ToolStripButtonZoomFitToHeight.Enabled = anyFiles;
            ToolStripButtonZoomFitToWidth.Enabled = anyFiles;
            ToolStripButtonRotateLeft.Enabled = focused;
            ToolStripButtonRotateRight.Enabled = focused;
            ToolStripButtonDelete.Enabled = removePageOrDocument | removeDocument;
            ToolStripDropDownButtonDelete.Enabled = removePageOrDocument | removePage;
            ToolStripButtonLoad.Enabled = enableFileOpenMenu;
            ToolStripDropDownButtonLoad.Enabled = enableFileOpenMenu;
            ToolStripButtonSave.Enabled = anyFiles;
            ToolStripButtonPrint.Enabled = anyFiles;

            // Only items tagged with a StandardStampAnnotation are touched; other entries in that
            // menu keep their state.
            for (int i = ContextMenuStripStampAnnotation.Items.Count - 1; i >= 0; i--)
            {
                if (ContextMenuStripStampAnnotation.Items[i].Tag is Annotations.StandardStampAnnotation)
                {
                    ContextMenuStripStampAnnotation.Items[i].Enabled = enableStampAnnotations;
                }
            }

            if (enableStampAnnotations)
            {
                ToolStripButtonHighlightAnnotation.ToolTipText = Resource.HighlightAnnotation_ToolTipText;
                ToolStripButtonTextAnnotation.ToolTipText = Resource.TextAnnotation_ToolTipText;
            }
            else
            {
                ToolStripButtonHighlightAnnotation.ToolTipText = string.Empty;
                ToolStripButtonTextAnnotation.ToolTipText = string.Empty;
            }

            // The removal texts switch between singular and plural on whether exactly one
            // thumbnail is selected.
            if (removePageOrDocument | removeDocument | removePage)
            {
                ToolStripButtonDelete.ToolTipText = Resource.RemovePage;
                if (ViewerThumbnails.SelectedIndices.Count.Equals(1))
                {
                    ContextMenuStripMenuItemRemove.Text = Resource.RemoveSelectedPage;
                    ToolStripDropDownButtonDelete.ToolTipText = Resource.RemoveSelectedPageOrAllPages;
                }
                else
                {
                    ContextMenuStripMenuItemRemove.Text = Resource.RemoveSelectedPages;
                    ToolStripDropDownButtonDelete.ToolTipText = Resource.RemoveSelectedPagesOrAllPages;
                }
            }
            else
            {
                ToolStripButtonDelete.ToolTipText = string.Empty;
                ToolStripDropDownButtonDelete.ToolTipText = string.Empty;
            }

            if (enableFileOpenMenu)
            {
                // && binds tighter than ||, so the plain load text shows for an empty view, or for
                // NumberOfPages 0 when cover pages cannot be changed. A non-empty view with
                // NumberOfPages 0 and allowChangeCoverpage true gets the append text.
                if (IsEmpty || NumberOfPages.Equals(0) && !allowChangeCoverpage)
                {
                    ToolStripButtonLoad.ToolTipText = Resource.ToolStripButtonLoad_ToolTipText;
                }
                else
                {
                    ToolStripButtonLoad.ToolTipText = Resource.ToolStripButtonLoad_ToolTipText_Append;
                }
                ToolStripDropDownButtonLoad.ToolTipText = Resource.ToolStripDropDownButtonLoad_ToolTipText;
            }
            else
            {
                ToolStripButtonLoad.ToolTipText = string.Empty;
                ToolStripDropDownButtonLoad.ToolTipText = string.Empty;
            }

            if (anyFiles)
            {
                ToolStripButtonPrint.ToolTipText = Resource.ToolStripButtonPrint_ToolTipText;
                ToolStripButtonSave.ToolTipText = Resource.ToolStripButtonSave_ToolTipText;
                ToolStripButtonZoomBestFit.ToolTipText = Resource.ToolStripButtonZoomBestFit_ToolTipText;
                ToolStripButtonZoomFitToHeight.ToolTipText = Resource.ToolStripButtonZoomFitToHeight_ToolTipText;
                ToolStripButtonZoomFitToWidth.ToolTipText = Resource.ToolStripButtonZoomFitToWidth_ToolTipText;
                ToolStripComboBoxZoom.ToolTipText = Resource.ToolStripComboBoxZoom_ToolTipText;
            }
            else
            {
                ToolStripButtonPrint.ToolTipText = string.Empty;
                ToolStripButtonSave.ToolTipText = string.Empty;
                ToolStripButtonZoomBestFit.ToolTipText = string.Empty;
                ToolStripButtonZoomFitToHeight.ToolTipText = string.Empty;
                ToolStripButtonZoomFitToWidth.ToolTipText = string.Empty;
                ToolStripComboBoxZoom.ToolTipText = string.Empty;
            }

            if (focused)
            {
                ToolStripButtonRotateLeft.ToolTipText = Resource.ToolStripButtonRotateLeft_ToolTipText;
                ToolStripButtonRotateRight.ToolTipText = Resource.ToolStripButtonRotateRight_ToolTipText;
            }
            else
            {
                ToolStripButtonRotateLeft.ToolTipText = string.Empty;
                ToolStripButtonRotateRight.ToolTipText = string.Empty;
            }
        }

        /// <summary>
        /// The three cover page buttons share one condition.
        /// </summary>
        private void EnableToolsCoverPages()
        {
            ButtonCoverPageEdit.Visible = EnableEditCoverPages && allowChangeCoverpage;
            ButtonCoverPageNew.Visible = EnableEditCoverPages && allowChangeCoverpage;
            ButtonCoverPagesDelete.Visible = EnableEditCoverPages && allowChangeCoverpage;
        }
        /// <summary>
        /// Derives resolutionType from non-PDF images whose horizontal and vertical resolutions
        /// differ. It also tags images read from a CoverPageMemoryStream as "CoverPage". Null or
        /// empty arrays and null entries are skipped. FaxHigh stays once set: 204 by FAXRES_FINE_V
        /// followed by 204 by FAXRES_STANDARD_V leaves FaxHigh, because the standard case is
        /// excluded when resolutionType is FaxHigh.
        /// </summary>
        private void EvaluateImageCoverPageAndResolution(VintasoftImage[] images)
        {
            if (images != null && images.Length > 0)
            {
                float imageResolutionHorizontal = 0;
                float imageResolutionVertical = 0;

                foreach (VintasoftImage image in images)
                {
                    if (!(image == null))
                    {
                        if (image.SourceInfo.DecoderName != "Pdf")
                        {
                            imageResolutionHorizontal = image.Resolution.Horizontal;
                            // The vertical value is assigned inside the comparison, so both
                            // variables hold this image's values in the branches below. Equal
                            // resolutions leave resolutionType unchanged.
                            if (imageResolutionHorizontal != (imageResolutionVertical = image.Resolution.Vertical))
                            {
                                if (imageResolutionHorizontal.Equals(204) && imageResolutionVertical.Equals(FAXRES_STANDARD_V) && resolutionType != ResolutionTypes.FaxHigh)
                                {
                                    resolutionType = ResolutionTypes.FaxNormal;
                                }
                                else if (imageResolutionHorizontal.Equals(204) && imageResolutionVertical.Equals(FAXRES_FINE_V))
                                {
                                    resolutionType = ResolutionTypes.FaxHigh;
                                }
                            }
                        }
                        if (image.SourceInfo.Stream is CoverPageMemoryStream)
                        {
                            image.Tag = "CoverPage";
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Logs the parameter at debug level and returns ATUcSingleSignOnMethodResult.Create for
        /// it; if either step throws, the message is logged and null is returned.
        /// </summary>
        private CALBEREL.Atlas.Connection.UcSingleSignOn.ATUcSingleSignOnMethodResult FlushLog(CALBEREL.Atlas.Connection.UcSingleSignOn.ATUcSingleSignOnMethodParam a_atUcSingleSignOnMethodParam)
        {
            try
            {
                logging.LogDebug("UcSsoLogin: FlushLog: " + a_atUcSingleSignOnMethodParam);
                return CALBEREL.Atlas.Connection.UcSingleSignOn.ATUcSingleSignOnMethodResult.Create(a_atUcSingleSignOnMethodParam);
            }
            catch (Exception e)
            {
                logging.LogError(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Forwards the last opened file by e-mail through controlCTI. With annotations present,
        /// the document is first saved with them to a temp copy, fax_&lt;ticks&gt;.pdf for fax.pdf,
        /// as PDF for a .pdf extension and as TIFF otherwise. Without annotations the original file
        /// is attached. Afterwards the temp copy is deleted, Changed is cleared and the parent form
        /// is closed. Any failure is logged and shown, leaving the form open.
        /// </summary>
        private void ForwardEMail()
        {
            try
            {
                string tempFile = null;
                if (AnnotationsExist)
                {
                    // The tick count in the name keeps successive temp copies from sharing a file
                    // name.
                    tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(LastOpenedFileName) + "_" + DateTime.Now.Ticks + Path.GetExtension(LastOpenedFileName));
                    SaveFileInternal(tempFile, Path.GetExtension(LastOpenedFileName).ToLower().Equals(".pdf") ? SaveFileTypes.Pdf : SaveFileTypes.Tiff, false, false);
                }
                else
                {
                    tempFile = LastOpenedFileName;
                }

                SendEMailData sendEMailData = new SendEMailData();
                sendEMailData.Body = ForwardBody;
                sendEMailData.Path2Attachment = tempFile;
                sendEMailData.Subject = ForwardSubject;
                sendEMailData.ReceivedDateTime = ForwardReceivedDateTime;
                sendEMailData.NumberOfPages = ForwardNumberOfPages;
                sendEMailData.SenderId = ForwardSenderId;
                sendEMailData.FaxNumber = ForwardNumber;

                controlCTI.In_SendEMail(sendEMailData);

                if (AnnotationsExist)
                {
                    try
                    {
                        // A failed delete is ignored; In_SendEMail has already returned.
                        File.Delete(tempFile);
                    }
                    catch { }
                }

                Changed = false;

                if (ParentForm != null) ParentForm.Close();
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
                DisplayError(string.Format(Resource.ForwardFailed, ex.Message));
            }
        }

        /// <summary>
        /// Hands the document to XpFaxDialog.exe in the startup folder through a .grp file in the
        /// temp folder. Each page's annotations are serialized to their own file, named with the
        /// page index and resolution. The .grp file gets the attachment path and, for an answer,
        /// the recipient list from InitRecipients. The dialog is then started with the quoted path,
        /// Changed is cleared and the parent form is closed; failures are logged and shown.
        /// </summary>
        private void ForwardFax(bool answer)
        {
            try
            {
                // The full type name serves as the file name stem and the profile section name;
                // splitting at ',' keeps only the text before any comma.
                string ini_name = typeof(XpFaxView).FullName.Split(new char[] { ',' })[0];

                if (EnableAnnotations)
                {
                    for (int i = 0; i < AnnotationViewer.Images.Count; i++)
                    {
                        AnnotationVintasoftBinaryFormatter serializer = new AnnotationVintasoftBinaryFormatter();
                        // FileMode.Create overwrites an existing file of the same name. Page 0
                        // becomes <stem>.Annotations-0-<horizontal>-<vertical>.bin.
                        using (FileStream fileStreamAnnotation = new FileStream(Path.Combine(System.IO.Path.GetTempPath(), ini_name + ".Annotations-" + i + "-" + AnnotationViewer.Images[i].Resolution.Horizontal + "-" + AnnotationViewer.Images[i].Resolution.Vertical + ".bin"), FileMode.Create, FileAccess.ReadWrite))
                        {
                            AnnotationDataCollection serializationObject = AnnotationViewer.AnnotationDataController[i];
                            serializer.Serialize(fileStreamAnnotation, serializationObject);
                        }
                    }
                }

                string iniFilename = Path.Combine(System.IO.Path.GetTempPath(), ini_name + ".grp");

                // Writes the AttachmentName key into the section named by ini_name in the .grp
                // file.
                WritePrivateProfileString(ini_name, "AttachmentName", LastOpenedFileName, iniFilename);

                if (answer)
                {
                    string recipientList = null;
                    if (InitRecipients != null)
                    {
                        // Handlers may set recipientList; with no handler it stays null.
                        InitRecipients(ref recipientList);
                    }

                    // A null or blank list adds nothing; otherwise it is appended as raw text
                    // after a line break, below the profile section.
                    if (recipientList != null && !recipientList.Trim().Equals(string.Empty))
                    {
                        using (StreamWriter StreamWriterAppend = File.AppendText(iniFilename))
                        {
                            StreamWriterAppend.Write("\r\n" + recipientList);
                        }
                    }
                }

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.Arguments = "\"" + iniFilename + "\"";
                psi.CreateNoWindow = false;
                psi.ErrorDialog = false;
                psi.FileName = Path.Combine(Application.StartupPath, "XpFaxDialog.exe");
                // The program is launched through the shell with the "open" verb. ErrorDialog
                // false suppresses the shell's error dialog, so a launch failure surfaces as an
                // exception in the catch below.
                psi.UseShellExecute = true;
                psi.Verb = "open";
                psi.WindowStyle = ProcessWindowStyle.Normal;
                Process.Start(psi);

                Changed = false;

                if (ParentForm != null) ParentForm.Close();
            }
            catch (Exception ex)
            {
                logging.LogError(ex.Message);
                DisplayError(string.Format(Resource.ForwardFailed, ex.Message));
            }
        }
    }
}
