using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using CALBEREL.XpFaxShared.Print;
using CALBEREL.XpFaxViewDotNet.Annotations;
using CALBEREL.XpFaxViewDotNet.Imaging;
using CALBEREL.XpFaxViewDotNet.Print;
using CALBEREL.XpFaxViewDotNet.Registry;
using CALBEREL.XpFaxViewDotNet.Threading;
using CALBEREL.XpFaxViewDotNet.Forms;
using CALBEREL.XpFaxViewDotNet.CoverPage;
using CALBEREL.XpFaxViewDotNet.Files;
using CALBEREL.XpUmsShared.Log;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Annotation.UI;
using Vintasoft.Imaging.Codecs.Decoders;
using Vintasoft.Imaging.Codecs.Encoders;
using Vintasoft.Imaging.UI;
using Vintasoft.Imaging.UI.VisualTools;
using Vintasoft.Imaging.Utils;

namespace CALBEREL.XpFaxViewDotNet
{
	public partial class XpFaxView : UserControl, IBiPrnDrvEventsCallback
	{
		#region Delegates
		/// <summary>
		/// A delegate than is used to handle 'XpFaxView.FileAppended' event.
		/// </summary>
		public delegate void AppendedFileHandler(
			string fileName);

		/// <summary>
		/// A delegate that is used to handle 'XpFaxView.ChangeProgressBar' event.
		/// </summary>
		/// <param name="message">The value of 'XpFaxView.ProgressBar.Message' property.</param>
		/// <param name="buttonCancelVisible">Determines whether button 'XpFaxView.buttonCancel' is visible.</param>
		private delegate void ChangeProgressBarHandler(
			string message,
			bool buttonCancelVisible);

		/// <summary>
		/// Unlike the other private handler delegates here, this one returns a bool, so the
		/// handler's result reaches whoever invokes it.
		/// </summary>
		private delegate bool CoverPageSelectHandler(
			string coverPageGuid);

		/// <summary>
		/// A delegate that is used to handle 'XpFaxView.CoverPageUpdating' event.
		/// </summary>
		public delegate void CoverPageUpdatingHandler(
			ref string recipientCompany,
			ref string recipientFax,
			ref string recipientFirstname,
			ref string recipientSalutation,
			ref string recipientSurname,
			ref string senderBody,
			ref string senderSubject);

		/// <summary>
		/// A delegate that is used to handle 'XpFaxView.DisplayError' method.
		/// </summary>
		/// <param name="exception">The exception.</param>
		private delegate void DisplayErrorHandler(
			Exception exception);

		/// <summary>
		/// A delegate that is used to handle 'XpFaxView.DisplayingDefaultCoverPage' event.
		/// </summary>
		public delegate void DisplayingDefaultCoverPageHandler(
			out bool displayDefaultCoverPage);

		/// <summary>
		/// A delegate that is used to handle 'XpFaxView.InitRecipients' event.
		/// </summary>
		public delegate void InitRecipientsHandler(
			ref string recipients);

		/// <summary>
		/// A delegate than is used to handle 'XpFaxView.PagesInserted' event.
		/// </summary>
		public delegate void PagesInsertedHandler(
			bool coverPagesInserted);

		/// <summary>
		/// A delegate that is used to handle 'XpFaxView.RemovePages' event.
		/// </summary>
		public delegate void PagesRemovedHandler(
			bool coverPagesExist);

		/// <summary>
		/// A delegate that is used to handle 'XpFaxView.FileSaved' event.
		/// </summary>
		public delegate void SavedFileHandler(
			string fileName);

		/// <summary>
		/// A delegate that is used to handle 'XpFaxView.SaveAsStream' event.
		/// </summary>
		public delegate void SavedStreamHandler(
			Stream stream);

		/// <summary>
		/// A delegate that is used to handle 'XpFaxView.UpdateCoverPagesFromServer' event.
		/// </summary>
		private delegate void UpdateCoverPagesFromServerHandler(
			out bool allowChangeCoverpage,
			out string defaultCoverpage,
			out bool serverSupported);
		#endregion

		#region Nested Types

		/// <summary>
		/// Determines, what happens with the already present pages in a file,
		/// when a new file is opened.
		/// </summary>
		public enum OpenFileModes
		{
			/// <summary>
			/// If the file is the same as the already opened file, then
			/// do not open file. In other case, replace all pages currently
			/// present in '<see cref="XpFaxView"/>' with pages from a new
			/// file.
			/// </summary>
			AppendOrReplace,

			/// <summary>
			/// If the file is the same as the already opened file, then
			/// do not open file. In other case, replace all pages currently
			/// present in '<see cref="XpFaxView"/>' with pages from a new
			/// file. Remove cover pages if they exists.
			/// </summary>
			AppendOrReplaceKeepCoverPage,

			/// <summary>
			/// Add pages from the new file after currently present pages,
			/// even if pages from the file are already present in 
			/// '<see cref="XpFaxView"/>'.
			/// </summary>
			AppendOnly
		}

		/// <summary>
		/// Determines, what options are displayed in the user interface.
		/// </summary>
		public enum OptionModes
		{
			/// <summary>
			/// Options are shown on a tab page.
			/// </summary>
			TabPage,

			/// <summary>
			/// Options are shown in a tool strip.
			/// </summary>
			ToolStrip
		}

		/// <summary>
		/// Private classification of a page resolution, used only inside this control.
		/// </summary>
		private enum ResolutionTypes
		{
			/// <summary>
			/// Equal is the first member, so default(ResolutionTypes) and any unset field read as
			/// Equal, not Unknown. Reordering the members changes that.
			/// </summary>
			Equal,
			FaxHigh,
			FaxNormal,
			/// <summary>
			/// Unknown is last, so adding a member before it shifts its numeric value.
			/// </summary>
			Unknown
		}

		/// <summary>
		/// Determines, the format in which file should be saved.
		/// </summary>
		[Flags]
		public enum SaveFileTypes
		{
			/// <summary>
			/// The PDF format.
			/// </summary>
			Pdf = 0x01,

			/// <summary>
			/// The PDF/A format.
			/// </summary>
			PdfA = 0x02,

			/// <summary>
			/// The Tiff format.
			/// </summary>
			Tiff = 0x04,

			/// <summary>
			/// The TifF format for fax (1 bit, 200 dpi).
			/// </summary>
			TiffForFax = 0x08,
		}

		/// <summary>
		/// Determines whether or not to save cover pages and annotations.
		/// </summary>
		[Flags]
		public enum SaveFileModes
		{
			/// <summary>
			/// If cover pages are present, it will be saved in the file
			/// and annotations to be saved as non-editable object.
			/// </summary>
			Complete = 0x01,

			/// <summary>
			/// If cover pages are present,  the cover pages will not be saved in
			/// the file and annotations to be saved as non-editable object.
			/// </summary>
			WithoutCoverPage = 0x02,

			/// <summary>
			/// If cover pages are present,  the cover pages will  be saved in
			/// the file and annotations to be saved as editable object.
			/// </summary>
			WithEditableAnnotations = 0x04,
		}
		#endregion
	}
}
