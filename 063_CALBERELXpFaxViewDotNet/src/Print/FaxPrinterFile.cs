/*
 * Pairs a file name with a printing-finished flag that starts false. The public constructor sets
 * only the name, so callers update the flag themselves.
 */
namespace CALBEREL.XpFaxViewDotNet.Print
{
	internal class FaxPrinterFile
	{
		#region Constructors

		private FaxPrinterFile()
		{
			this.FileName = string.Empty;
			this.PrintingFinished = false;
		}
		#endregion
		#region Methods


		public FaxPrinterFile(string fileName) : this()
		{
			this.FileName = fileName;
		}
		#endregion
		#region Properties

		public string FileName
		{
			get;
			set;
		}

		public bool PrintingFinished
		{
			get;
			set;
		}
		#endregion
	}
}
