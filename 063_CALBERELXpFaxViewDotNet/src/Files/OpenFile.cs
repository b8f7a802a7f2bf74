/*
 * Holds a file name together with an interactive flag. The private constructor sets defaults of an
 * empty name and false, and the public constructor then overwrites both.
 */
namespace CALBEREL.XpFaxViewDotNet.Files
{
	internal class OpenFile
	{
		#region Constructors

		private OpenFile()
		{
			this.FileName = string.Empty;
			this.Interactive = false;
		}
		#endregion
		#region Methods

		public OpenFile(string fileName, bool interactive)
			: this()
		{
			this.FileName = fileName;
			this.Interactive = interactive;
		}
		#endregion
		#region Properties

		public string FileName
		{
			get;
			set;
		}

		public bool Interactive
		{
			get;
			set;
		}
		#endregion
	}
}
