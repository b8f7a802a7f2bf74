using CALBEREL.XpFaxShared.Print;
using CALBEREL.XpFaxViewDotNet.Annotations;
using CALBEREL.XpFaxViewDotNet.CoverPage;
using CALBEREL.XpFaxViewDotNet.Files;
using CALBEREL.XpFaxViewDotNet.Print;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.UI;

namespace CALBEREL.XpFaxViewDotNet
{
	/// <summary>
	/// Control to view faxes.
	/// </summary>
	public partial class XpFaxView : UserControl, IBiPrnDrvEventsCallback
	{
		#region Properties

		/// <summary>
		/// Gets or sets the option mode of the 'fax printer' option.
		/// </summary>
		[Browsable(true),
		Category("Behavior"),
		DefaultValue(OptionModes.TabPage),
		Description("Specifies how to display fax printer driver options."),
		DesignOnly(false)]
		public OptionModes OptionModeFaxPrinter
		{
			get
			{
				return optionModeFaxPrinter;
			}
			set
			{
				optionModeFaxPrinter = value;
				EnableOptions();
			}
		}

		/// <summary>
		/// Gets or sets the mode of saving the fax file when a user wants to save it interactively 
		/// by clicking the appropriate toolbar button.
		/// </summary>
		[Browsable(true),
		Category("Behavior"),
		DefaultValue(SaveFileModes.Complete),
		Description("Specifies how fax files are being saved when a user wants to save interactively by clicking the appropriate toolbar button."),
		DesignOnly(false)]
		public SaveFileModes SaveFileModeInteractive
		{
			get
			{
				return saveFileModeInteractive;
			}
			set
			{
				saveFileModeInteractive = value;
			}
		}

		/// <summary>
		/// Gets or sets the mode of saving the fax file when one of the methods
		/// SaveFile, SaveFileAsync, SaveStream or SaveStreamAsync is called.
		/// </summary>
		[Browsable(true),
		Category("Behavior"),
		DefaultValue(SaveFileModes.WithoutCoverPage),
		Description("Specifies how fax files are being saved when one of the methods SaveFile, SafeFileAsync, SaveStream or SaveStreamAsync is called."),
		DesignOnly(false)]
		public SaveFileModes SaveFileModeNonInteractive
		{
			get
			{
				return saveFileModeNonInteractive;
			}
			set
			{
				saveFileModeNonInteractive = value;
			}
		}

		/// <summary>
		/// Gets the transmission date and time.
		/// </summary>
		private DateTime TransDateTime
		{
			get
			{
				// Both values read the clock separately; dtNow is the reference for the
				// five-minute check, slot is rounded.
				DateTime dtNow = DateTime.Now;
				DateTime slot = DateTime.Now;
				// Rounds up to the next quarter hour, always strictly later: at 10:07 the result
				// is 10:15; at 10:00 it is also 10:15, because Floor(0/15)+1 gives one step.
				int minutes = ((int)(Math.Floor(slot.Minute / 15.0) + 1)) * 15;
				// A result of 60 minutes cannot be passed to the DateTime constructor, so it wraps
				// to minute 0 of the next hour; e.g. 10:50 becomes 11:00.
				if (minutes.Equals(60))
				{
					minutes = 0;
					slot = slot.AddHours(+1);
				}
				slot = new DateTime(slot.Year, slot.Month, slot.Day, slot.Hour, minutes, 0);
				// Keeps at least five minutes of lead time: at 10:12 the slot 10:15 is only 3
				// minutes away, so 10:30 is used instead. The seconds of the current time count
				// too.
				if (slot.Subtract(dtNow).TotalMinutes < 5)
					slot = slot.AddMinutes(15);
				return slot;
			}
		}

		/// <summary>
		/// Gets the viewer.
		/// </summary>
		private ImageViewer Viewer
		{
			get
			{
				// The annotation and plain viewers are alternatives chosen by EnableAnnotations;
				// every caller must go through this property so that pages are added to the viewer
				// that is actually shown.
				if (EnableAnnotations)
					return AnnotationViewer;
				else
					return ImageViewer;
			}
		}

		/// <summary>
		/// Gets the thumbnail viewer.
		/// </summary>
		private ThumbnailViewer ViewerThumbnails
		{
			get
			{
				if (EnableAnnotations)
					return AnnotatedThumbnailViewer;
				else
					return ThumbnailViewer;
			}
		}

		/// <summary>
		/// <c>true</c> when waiting for updating the cover pages asynchronously; otherwise, <c>false</c>.
		/// </summary>
		[Browsable(true),
		Category("Behavior"),
		DefaultValue(true),
		Description("Update cover page information asynchronously or not."),
		DesignOnly(false)]
		public bool UpdateCoverPagesAsynchronously
		{
			get
			{
				return updateCoverPagesAsynchronously;
			}
			set
			{
				updateCoverPagesAsynchronously = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds the annotation.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="text">The text.</param>
		/// <param name="sender">The sender.</param>
		private void AddAnnotation(string type, string text, object sender)
		{
			if (CheckBuildAnnotation() && CheckFocusedImage())
			{
				// Any annotation still being built is dropped first so the new one is not mixed
				// into an unfinished interactive build.
				CancelFinishAnnotation();
				// Stays null for an unknown type; the second switch then matches no case either,
				// so nothing is added.
				object currentAnnotation = null;
				switch (type)
				{
					case "HighlightAnnotation":
						currentAnnotation = new HighlightAnnotationData();
						((HighlightAnnotationData)currentAnnotation).Size
							= new SizeF(230, 110);
						((HighlightAnnotationData)currentAnnotation).Border
							= false;
						break;

					case "TextAnnotation":
						currentAnnotation = new TextAnnotationEx();
						((TextAnnotationData)currentAnnotation).FontBrush
							= new AnnotationSolidBrush(SystemColors.GrayText);
						((TextAnnotationData)currentAnnotation).Font
							= new AnnotationFont("Arial",
								5 * Math.Min(AnnotationViewer.Image.Resolution.Horizontal,
								AnnotationViewer.Image.Resolution.Vertical) / 96,
								AnnotationFontUnit.Point);
						((TextAnnotationData)currentAnnotation).Size
							= new SizeF(200, 100);
						((TextAnnotationData)currentAnnotation).Text
							= Resource.AnnotationHintText;
						((TextAnnotationData)currentAnnotation).TextAlign
							= ContentAlignment.MiddleCenter;
						((TextAnnotationData)currentAnnotation).TextPadding
							= new PaddingF(STAMPANNOTATION_TEXTPADDING);
						break;

					case "StampAnnotation":
						currentAnnotation = new StampAnnotationEx();
						((StampAnnotationData)currentAnnotation).CornerRadius = 5;
						((StampAnnotationData)currentAnnotation).Rotation = -15;
						using (System.Drawing.Graphics graphics = CreateGraphics())
						{
							// The stamp is sized from the measured text plus twice the outline
							// width when bordered plus 20 pixels, so the rotated text fits inside
							// its rounded frame.
							SizeF sizeF = graphics.MeasureString(text,
								new Font("Arial", STAMPANNOTATION_TEXTSIZE *
									Math.Min(AnnotationViewer.Image.Resolution.Horizontal,
										AnnotationViewer.Image.Resolution.Vertical) / 96,
									GraphicsUnit.Pixel));
							((StampAnnotationData)currentAnnotation).Size
								= new SizeF(
									sizeF.Width
										+ (((StampAnnotationData)currentAnnotation).Border ? ((StampAnnotationData)currentAnnotation).Outline.Width * 2 : 0)
										+ 20,
									sizeF.Height
										+ (((StampAnnotationData)currentAnnotation).Border ? ((StampAnnotationData)currentAnnotation).Outline.Width * 2 : 0)
										+ 20);
						}
						((StampAnnotationData)currentAnnotation).Text = text;
						((StampAnnotationData)currentAnnotation).TextPadding
							= new PaddingF(STAMPANNOTATION_TEXTPADDING);
						break;
				}

				try
				{
					float height;
					float width;
					switch (type)
					{
						case "HighlightAnnotation":
							height = ((HighlightAnnotationData)currentAnnotation).Size.Height;
							width = ((HighlightAnnotationData)currentAnnotation).Size.Width;
							((HighlightAnnotationData)currentAnnotation).Location
								= new PointF((AnnotationViewer.Image.Width - width / 2) / 4 + 8,
									(height + 2 * (float)Math.Sin(15) * height) / 2);
							AnnotationViewer.AnnotationDataController
								.GetAnnotations(AnnotationViewer.Image)
								.Add(((HighlightAnnotationData)currentAnnotation));
							((ToolStripButton)sender).Checked = true;
							this.Cursor = Cursors.Cross;
							AnnotationViewer.Cursor = Cursors.Cross;
							break;

						case "TextAnnotation":
							height = ((TextAnnotationData)currentAnnotation).Size.Height;
							width = ((TextAnnotationData)currentAnnotation).Size.Width;
							((TextAnnotationData)currentAnnotation).Location
								= new PointF((AnnotationViewer.Image.Width - width / 2) / 4 + 8,
									(height + 2 * (float)Math.Sin(15) * height) / 2);
							AnnotationViewer.AnnotationDataController
								.GetAnnotations(AnnotationViewer.Image)
								.Add(((TextAnnotationData)currentAnnotation));
							((ToolStripButton)sender).Checked = true;
							this.Cursor = Cursors.Cross;
							AnnotationViewer.Cursor = Cursors.Cross;
							break;

						case "StampAnnotation":
							height = ((StampAnnotationData)currentAnnotation).Size.Height;
							width = ((StampAnnotationData)currentAnnotation).Size.Width;
							((StampAnnotationData)currentAnnotation).Location
								= new PointF((AnnotationViewer.Image.Width - width / 2) / 4 + 8,
									(height + 2 * (float)Math.Sin(15) * height) / 2);
							AnnotationViewer.AnnotationDataController
								.GetAnnotations(AnnotationViewer.Image).Add(((StampAnnotationData)currentAnnotation));
							AnnotationViewer.SelectedAnnotations
								.Where(x => (object)x == currentAnnotation)
								.Select(x => x.Data);
							// Selecting the second zoom entry triggers the zoom handler so the
							// newly placed stamp becomes visible.
							ToolStripComboBoxZoom.SelectedIndex = 1;
							break;
					}
					// Resets cursor and button state for every type, also undoing the Cross cursor
					// just set for highlight and text.
					this.Cursor = Cursors.Default;
					AnnotationViewer.Cursor = Cursors.Default;
					ToolStripButtonHighlightAnnotation.Checked = false;
					ToolStripButtonTextAnnotation.Checked = false;
				}
				catch (Exception ex)
				{
					logging.LogError(ex.Message);
					DisplayError(ex);
				}
			}
		}

		/// <summary>
		/// Adds the annotations.
		/// </summary>
		/// <param name="filename">The filename.</param>
		public void AddAnnotations(string filename)
		{
			try
			{
				if (!IsEmpty)
				{
					// Expects names like "x.Annotations-<page>-<width>-<height>.bin"; the width
					// and height groups are the resolution the annotations were stored at, used
					// below to rescale them.
					Regex rex
						= new Regex(@"(.+\.Annotations\-)(\d+)(\-)(\d+)(\-)(\d+)(\.bin)",
							RegexOptions.Compiled);
					Match match = null;
					if ((match = rex.Match(filename)) != null && match.Success)
					{
						// The page number in the name excludes cover pages, so the cover page
						// count is added to reach the viewer index. Indexes past the last page are
						// ignored.
						int pageIndex = Convert.ToInt32(match.Groups[2].Value) + NumberOfCoverPages;
						if (pageIndex < AnnotationViewer.Images.Count)
						{
							float width = Convert.ToSingle(match.Groups[4].Value);
							float height = Convert.ToSingle(match.Groups[6].Value);
							Resolution imageResolution
								= AnnotationViewer.Images[pageIndex].Resolution;
							// Every coordinate is rescaled from the stored resolution to the
							// page's resolution, e.g. a location X of 100 stored at 200 dpi on a
							// 100 dpi page becomes 50. Text font size follows the vertical ratio
							// only.
							foreach (AnnotationData annotationData in AnnotationViewer.AnnotationDataController.GetAnnotations(pageIndex))
							{
								// if annotation is text annotation
								if (annotationData is TextAnnotationData)
								{
									AnnotationFont font = ((TextAnnotationData)annotationData).Font;
									((TextAnnotationData)annotationData).Font
										= new AnnotationFont(font.FamilyName,
											font.Size * imageResolution.Vertical / height);
								}
								annotationData.Location
									= new PointF(annotationData.Location.X * imageResolution.Horizontal / width,
										annotationData.Location.Y * imageResolution.Vertical / height);
								annotationData.Size
									= new SizeF(annotationData.Size.Width * imageResolution.Horizontal / width,
										annotationData.Size.Height * imageResolution.Vertical / height);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				logging.LogError(ex.Message);
			}
		}

		/// <summary>
		/// Appends the fax printer file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public void AppendFaxPrinterFile(string fileName)
		{
			if (fileName != null)
			{
				lock (faxPrinterFilesSyncRoot)
				{
					// Names are stored lower-cased; the lookups in BiPrnDrvCancelled and
					// BiPrnDrvEndDoc lower-case their argument to match.
					faxPrinterFiles.Add(new FaxPrinterFile(fileName.ToLower()));
				}
			}
		}

		/// <summary>
		/// Appends the file.
		/// </summary>
		/// <param name="sourceFileName">Name of the source file.</param>
		/// <param name="destFileName">Name of the dest file.</param>
		/// <param name="destFileStream">The dest file stream.</param>
		private void AppendFile(string sourceFileName, string destFileName, FileStream destFileStream)
		{
			// openFiles acts as a queue: its head is the file now being processed and is removed
			// once that file is in the viewer.
			lock (openFilesSyncRoot)
			{
				if (openFiles.Count > 0)
					openFiles.RemoveAt(0);
			}
			// add file to viewer
			Viewer.Images.Add(destFileStream, true);
			RefreshImage();
			try
			{
				if (AppendedFile != null)
					AppendedFile(sourceFileName);
				// When the queue is empty the AppendedFiles event reports completion; otherwise
				// the next queued file is started, so files are appended one after another.
				if (OpenFilesCount.Equals(0))
				{
					if (AppendedFiles != null)
						AppendedFiles(this, new EventArgs());
				}
				else
					AppendFiles();
			}
			catch (Exception ex)
			{
				logging.LogError(ex.Message);
			}

			ShowTools();
		}

		/// <summary>
		/// Appends the file using BitPlane Printer Driver.
		/// </summary>
		/// <param name="sourceFileName">Name of the source file.</param>
		/// <param name="interactive">An indicator that it is an interactive call.</param>
		private void AppendFileUsingBiPrnDrv(string sourceFileName, bool interactive)
		{
			if (EnableBiPrnDrvMonitoring && !faxPrinterName.Equals(string.Empty))
			{
				try
				{
					if (DisableControlDuringAppendingFilesUsingBiPrnDrv)
						EnableControl(false);
					biPrnDrvInteractive = interactive;
					// Any earlier capture is stopped before starting a new one so only one driver
					// job is tracked at a time.
					biPrnDrv.StopCapture();
					if (biPrnDrv.StartCapture())
					{
						ChangeProgressBar(Resource.ConvertingDocument, true);
						Printing printing
							= new Printing(this, faxPrinterName, false);
						Form frm;
						if ((frm = FindForm()) != null)
							printing.MessageBoxCaption = frm.Text;
						printing.DefaultPrinterChanged
							+= printing_DefaultPrinterChanged;
						printing.EndPrint += printing_EndPrint;
						printing.PrintFailed += printing_PrintFailed;
						// Printings are kept so BiPrnDrvCancel can mark every running job as
						// cancelled.
						lock (printingsSyncRoot)
						{
							printings.Add(printing);
						}
						printing.PrintFile(sourceFileName);
					}
					else
						BiPrnDrvCancel();
				}
				catch
				{
					// The driver state and queue are reset before rethrowing so a failed print
					// does not leave the control disabled or the progress bar shown.
					BiPrnDrvCancel();
					throw;
				}
			}
			else
			{
				// Without monitoring or a printer name the file cannot be converted; it is dropped
				// from the queue head so it is not processed again.
				lock (openFilesSyncRoot)
				{
					if (openFiles.Count > 0)
						openFiles.RemoveAt(0);
				}
				AppendFiles();
			}
		}

		/// <summary>
		/// Appends the files.
		/// </summary>
		private void AppendFiles()
		{
			try
			{
				lock (imageCollectionSyncRoot)
				{
					bool interactive = false;
					string sourceFile = null;
					lock (openFilesSyncRoot)
					{
						if (openFiles.Count > 0)
						{
							sourceFile = openFiles[0].FileName;
							interactive = openFiles[0].Interactive;
						}
					}
					if (sourceFile != null)
					{
						switch (Path.GetExtension(sourceFile).ToLower())
						{
							case ".bmp":
							case ".emf":
							case ".gif":
							case ".ico":
							case ".jpeg":
							case ".jpg":
							case ".pdf":
							case ".png":
							case ".tiff":
							case ".tif":
							case ".wmf":
								// TIFF files are always opened directly even when the driver is
								// forced, since the driver's own output is a TIF that comes back
								// through this method.
								if (AlwaysUseBiPrnDrvToAppendFiles
									&& !Path.GetExtension(sourceFile).ToLower().Equals(".tif")
									&& !Path.GetExtension(sourceFile).ToLower().Equals(".tiff"))
								{
									AppendFileUsingBiPrnDrv(sourceFile, interactive);
								}
								else
								{
									// The source is copied to a temporary file with a tick suffix
									// so the viewer holds its own copy open and the original stays
									// free; the suffix keeps repeated appends of the same name
									// distinct.
									string destPath
										= Path.Combine(Path.GetTempPath(),
											Path.GetFileNameWithoutExtension(sourceFile) + "_" + DateTime.Now.Ticks.ToString()
												+ Path.GetExtension(sourceFile));
									File.Copy(sourceFile, destPath);
									// Clears attributes such as read-only copied from the source
									// so the stream can open it for read and write.
									File.SetAttributes(destPath, FileAttributes.Normal);
									FileStream destFileStream = new FileStream(destPath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
									lock (destFilesSyncRoot)
									{
										// Recorded so CleanUpDestFileStream can close the stream
										// and delete the temporary file later.
										destFiles.Add(destPath, destFileStream);
									}
									AppendFile(sourceFile, destPath, destFileStream);
									SignalHasChanged(interactive);
								}
								break;

							default:
								AppendFileUsingBiPrnDrv(sourceFile, interactive);
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				logging.LogError(ex.Message);
				DisplayError(ex);
			}
		}

		/// <summary>
		/// Appends files.
		/// </summary>
		/// <param name="fileNames">File names.</param>
		/// <param name="appendFiles">An indicator whether the files to be appended.</param>
		/// <param name="appendFilesForce">An indicator whether the files to be appended forcibly.</param>
		/// <param name="insert">An indicator whether the files to be inserted.</param>
		/// <param name="interactive">An indicator whether the files to be appended interactively.</param>
		private void AppendFilesStart(string[] fileNames, bool appendFiles, bool appendFilesForce, bool insert, bool interactive)
		{
			try
			{
				lock (imageCollectionSyncRoot)
				{
					if (!appendFiles)
						RemoveAll(true);
				}

				// The count is taken before adding; processing only starts when the queue was
				// empty, otherwise the running chain in AppendFile picks up the new entries.
				int openFilesCount = OpenFilesCount;
				lock (openFilesSyncRoot)
				{
					foreach (string fileName in fileNames)
					{
						if (insert)
							openFiles.Insert(0, new OpenFile(fileName, interactive));
						else
							openFiles.Add(new OpenFile(fileName, interactive));
					}
				}
				if (appendFilesForce || openFilesCount.Equals(0))
					AppendFiles();
			}
			catch (Exception ex)
			{
				logging.LogError(ex.Message);
				DisplayError(ex);
			}
		}

		/// <summary>
		/// The BitPlane printer driver calls this method
		/// when the current fax printer job is canceled.
		/// </summary>
		public void BiPrnDrvAbort()
		{
		}

		/// <summary>
		/// Cancels the BitPlane printer driver.
		/// </summary>
		private void BiPrnDrvCancel()
		{
			Printing printing = new Printing(this, faxPrinterName);
			printing.AbortPrintJobs();

			lock (faxPrinterFilesSyncRoot)
			{
				// Marks every pending driver file finished so a late BiPrnDrvEndDoc for it is
				// treated as cancelled and ignored.
				faxPrinterFiles.ForEach(delegate(FaxPrinterFile f) { f.PrintingFinished = true; });
			}
			lock (openFilesSyncRoot)
				openFiles.Clear();
			lock (printingsSyncRoot)
				printings.ForEach(delegate(Printing p) { p.Cancelled = true; });
			biPrnDrv.StopCapture();
			ChangeProgressBar(null, false);
			if (DisableControlDuringAppendingFilesUsingBiPrnDrv)
				EnableControl(true);
		}

		/// <summary>
		/// Indicates whether the printing was cancelled.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns>
		/// <c>true</c> if the printing was cancelled; otherwise, <c>false</c>.
		/// </returns>
		private bool BiPrnDrvCancelled(string fileName)
		{
			return faxPrinterFiles.Exists(delegate(FaxPrinterFile f)
			{
				// Compares names without directory or extension, so the group file and the TIF
				// produced from it match.
				return Path.GetFileNameWithoutExtension(f.FileName).Equals(Path.GetFileNameWithoutExtension(fileName.ToLower()))
					&& f.PrintingFinished;
			});
		}

		/// <summary>
		/// The BitPlane Fax Printer Driver calls this method
		/// when the current fax printer job is finished.
		/// </summary>
		/// <param name="GroupFileName">
		/// Name of the file, which contains all the groups of pages of the printer job.
		/// </param>
		public void BiPrnDrvEndDoc(string GroupFileName)
		{
			if (!BiPrnDrvCancelled(GroupFileName))
			{
				lock (faxPrinterFilesSyncRoot)
				{
					// Throws if GroupFileName was never registered through BiPrnDrvStarDoc, since
					// FirstOrDefault then returns null.
					faxPrinterFiles.FirstOrDefault(delegate(FaxPrinterFile f) { return f.FileName.Equals(GroupFileName.ToLower()); }).PrintingFinished = true;
				}
				lock (openFilesSyncRoot)
				{
					if (openFiles.Count > 0)
						openFiles.RemoveAt(0);
				}
				biPrnDrv.StopCapture();
				ChangeProgressBar(null, false);
				if (DisableControlDuringAppendingFilesUsingBiPrnDrv)
				{
					if (OpenFilesCount.Equals(0))
						EnableControl(true);
				}
				// The converted TIF is inserted at the head of the queue and processed at once,
				// ahead of any files still waiting.
				AppendFilesStart
					(new string[] { Path.Combine(Path.GetDirectoryName(GroupFileName), Path.GetFileNameWithoutExtension(GroupFileName) + ".TIF") },
					true, true, true, biPrnDrvInteractive);
			}
		}

		/// <summary>
		/// The BitPlane printer driver calls this method
		/// when the current page of fax printer job is finished.
		/// </summary>
		/// <param name="ImageFileName">Name of the image file.</param>
		public void BiPrnDrvEndPage(string ImageFileName)
		{
		}

		/// <summary>
		/// The BitPlane printer driver calls this method
		/// when the current fax printer job is started.
		/// </summary>
		/// <param name="GroupFileName">
		/// Name of the file, which contains all the groups of pages of the printer job.
		/// </param>
		public void BiPrnDrvStarDoc(string GroupFileName)
		{
			AppendFaxPrinterFile(GroupFileName);

			logging.LogDebug("setting GroupFileHandled...");
			try
			{
				WritePrivateProfileString
					(typeof(XpFaxView).FullName.Split(new char[] { ',' })[0], "GroupFileHandled",
					"True", GroupFileName);
				logging.LogDebug("set GroupFileHandled.");
			}
			catch (Exception ex)
			{
				logging.LogError(ex.Message);
			}
		}

		/// <summary>
		/// The BitPlane printer driver calls this method
		/// when the current page of fax printer job is started.
		/// </summary>
		/// <param name="PageNumber">Page number.</param>
		public void BiPrnDrvStartPage(int PageNumber)
		{
			ChangeProgressBar(string.Format(Resource.ConvertingPage, PageNumber), true);
		}

		/// <summary>
		/// Cancels the finish of the annotation.
		/// </summary>
		private void CancelFinishAnnotation()
		{
			if (AnnotationViewer.IsAnnotationBuilding)
				AnnotationViewer.CancelAnnotationBuilding();
			this.Cursor = Cursors.Default;
			AnnotationViewer.Cursor = Cursors.Default;
			ToolStripButtonHighlightAnnotation.Checked = false;
			ToolStripButtonTextAnnotation.Checked = false;
		}

		/// <summary>
		/// Cancels the printing.
		/// </summary>
		private void CancelPrinting()
		{
			cancelPrinting = true;
		}

		/// <summary>
		/// Cancels the saving.
		/// </summary>
		private void CancelSaving()
		{
			cancelSaving = true;
		}

		/// <summary>
		/// Changes the progress bar.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="buttonCancelVisible">Indicator whether the cancel button is visible.</param>
		private void ChangeProgressBar(string message, bool buttonCancelVisible)
		{
			lock (changeProgressBarSyncRoot)
			{
				// A null or empty message hides the progress strip and shows the tool strip again.
				if (message == null || message.Equals(string.Empty))
				{
					if (toolStripProgressVisible)
					{
						toolStripProgressVisible = false;
						ToolStrip.Visible = true;
						ToolStripProgress.Visible = false;
					}
				}
				else
				{
					ToolStripLabel.Text = message;
					// The cancel button visibility is set only when the strip first appears; later
					// messages keep the first setting.
					if (!toolStripProgressVisible)
					{
						toolStripProgressVisible = true;
						ToolStrip.Visible = false;
						ToolStripProgress.Visible = true;
						ToolStripButtonCancel.Visible = buttonCancelVisible;
					}
				}
			}
		}

		/// <summary>
		/// Checks whether the building of the annotation is possible by checking the settings.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the building of the annotation is possible by checking settings;
		/// otherwise, <c>false</c>.
		/// </returns>
		private bool CheckBuildAnnotation()
		{
			if (!EnableAnnotations)
			{
				MessageBox.Show(this, Resource.AnnotationsDisabled);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Indicates whether the dragging of files into the control is possible by checking settings.
		/// </summary>
		/// <param name="e">Drag event arguments.</param>
		private void CheckDragEffect(DragEventArgs e)
		{
			if (EnableEdit && e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Checks whether the viewer contains a focused image.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the viewer contains a focused image; otherwise, <c>false</c>.
		/// </returns>
		private bool CheckFocusedImage()
		{
			if (!IsFocused)
			{
				MessageBox.Show(this, Resource.PageNotSelected);
				return false;
			}
			else if (IsImageDisplayed && Viewer.Image.IsBad)
			{
				MessageBox.Show(this, Resource.PageIsBad);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks the size of the thumbnail.
		/// </summary>
		private void CheckThumbnailSize()
		{
			// The thumbnails are square and fill the viewer width minus a 10-pixel margin and the
			// scroll bar.
			ViewerThumbnails.ThumbnailSize
				= new Size(ViewerThumbnails.Width - 10 - SystemInformation.VerticalScrollBarWidth,
					ViewerThumbnails.Width - 10 - SystemInformation.VerticalScrollBarWidth);
		}

		/// <summary>
		/// Cleans up the cover page image.
		/// </summary>
		/// <param name="coverPageMemoryStream">The cover page image.</param>
		private void CleanUpCoverPageMemoryStream(CoverPageMemoryStream coverPageMemoryStream)
		{
			if (coverPageMemoryStream != null)
			{
				lock (coverPageMemoryStreamsSyncRoot)
				{
					// Removing from the list before closing keeps a stream from being closed twice
					// by CleanUpCoverPageMemoryStreams.
					if (coverPageMemoryStreams.Contains(coverPageMemoryStream))
						coverPageMemoryStreams.Remove(coverPageMemoryStream);
					try
					{
						coverPageMemoryStream.Close();
					}
					catch { }
					try
					{
						coverPageMemoryStream.Dispose();
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Cleans up the cover page image.
		/// </summary>
		private void CleanUpCoverPageMemoryStreams()
		{
			lock (coverPageMemoryStreamsSyncRoot)
			{
				// Runs backwards because each call removes the current entry from the list.
				for (int i = coverPageMemoryStreams.Count - 1; i >= 0; i--)
					CleanUpCoverPageMemoryStream(coverPageMemoryStreams[i]);
			}
		}

		/// <summary>
		/// Cleans up the dest file stream.
		/// </summary>
		/// <param name="destFileStream">The dest file</param>
		private void CleanUpDestFileStream(FileStream destFileStream)
		{
			if (destFileStream != null)
			{
				lock (destFilesSyncRoot)
				{
					string destPath
						= destFiles.FirstOrDefault(delegate(KeyValuePair<string, FileStream> d) { return d.Value == destFileStream; }).Key;
					if (destPath != null)
						destFiles.Remove(destPath);
					try
					{
						destFileStream.Close();
					}
					catch { }
					try
					{
						destFileStream.Dispose();
					}
					catch { }
					try
					{
						if (destPath != null)
							File.Delete(destPath);
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Cleans up the dest file streams.
		/// </summary>
		private void CleanUpDestFileStreams()
		{
			lock (destFilesSyncRoot)
			{
				// Runs backwards because each call removes its entry from destFiles; the same
				// thread may re-enter the lock.
				for (int i = destFiles.Count - 1; i >= 0; i--)
					CleanUpDestFileStream(destFiles[destFiles.Keys.ElementAt(i)]);
			}
		}

		#endregion
	}
}
