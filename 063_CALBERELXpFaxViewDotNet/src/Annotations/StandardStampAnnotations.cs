using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CALBEREL.XpFaxViewDotNet.Annotations
{
	/// <summary>
	/// Represents standard stamp annotation.
	/// </summary>
	public class StandardStampAnnotation : ICloneable, IDisposable
	{
		/// <summary>
		/// Represents a method that is called when <see cref="TextFormatted"/>
		/// is generated.
		/// </summary>
		/// <param name="senderCompany">Name of company from which file has came.</param>
		/// <param name="senderEMail">E-mail address from which file has came.</param>
		/// <param name="senderFax">Fax number from which file has came.</param>
		/// <param name="senderName">Name of user from which file has came.</param>
		/// <param name="senderPhone">Phone number from which file has came.</param>
		public delegate void QuerySenderDetailsHandler(ref string senderCompany, ref string senderEMail, ref string senderFax, ref string senderName, ref string senderPhone);
		/// <summary>
		/// Occurs if <see cref="TextFormatted"/>
		/// is generated.
		/// </summary>
		public event QuerySenderDetailsHandler QuerySenderDetails;

		/// <summary>
		/// Makes a second Dispose call, or the finalizer after Dispose, a no-op.
		/// </summary>
		private bool disposed;
		#region Standard stamp annotation data
		private string text = null;

		/// <summary>
		/// Gets or sets the text of the annotation.
		/// </summary>
		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				// Null is stored as empty, so Text is never null and TextFormatted can call
				// Replace on it unchecked. Trim also drops leading and trailing blank lines.
				if (value == null)
					this.text = string.Empty;
				else
					this.text = value.Trim();
			}
		}

		/// <summary>
		/// Gets formatted text of the annotation.
		/// </summary>
		[XmlIgnore]
		public string TextFormatted
		{
			get
			{
				string senderCompany = string.Empty;
				string senderEMail = string.Empty;
				string senderFax = string.Empty;
				string senderName = string.Empty;
				string senderPhone = string.Empty;

				// With no subscriber, every sender placeholder is replaced by an empty string.
				if (this.QuerySenderDetails != null)
					this.QuerySenderDetails(ref senderCompany, ref senderEMail, ref senderFax, ref senderName, ref senderPhone);

				// Each placeholder is a two-character token. The date and the time are read from
				// DateTime.Now separately, in the current culture's short formats.
				return this.Text.Replace("%c", senderCompany)
					.Replace("%e", senderEMail)
					.Replace("%f", senderFax)
					.Replace("%n", senderName)
					.Replace("%p", senderPhone)
					.Replace("%d", DateTime.Now.ToShortDateString()) // replaces the actual date
					.Replace("%t", DateTime.Now.ToShortTimeString()); // replaces the actual time
			}
		}
		#endregion
		/// <summary>
		/// Initializes a new instance of the <see cref="StandardStampAnnotation"/> class.
		/// </summary>
		public StandardStampAnnotation() : base()
		{
			this.disposed = false;

			this.Text = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardStampAnnotation"/> class.
		/// </summary>
		/// <param name="text">The text of the annotation.</param>
		public StandardStampAnnotation(string text): this()
		{
			this.Text = text;
		}

		/// <summary>
		/// Finalizes the <see cref="StandardStampAnnotation"/> class.
		/// </summary>
		~StandardStampAnnotation()
		{
			Dispose(false);
		}

		/// <summary>
		/// Creates a clone of the <see cref="StandardStampAnnotation"/> instance.
		/// </summary>
		/// <returns>
		/// A clone of the <see cref="StandardStampAnnotation"/> instance.
		/// </returns>
		public object Clone()
		{
			// Only the text is copied; QuerySenderDetails subscribers are not carried over to the
			// clone.
			return new StandardStampAnnotation(this.Text);
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		/// <param name="disposing">
		/// Indicates whether the Dispose method was called.
		/// </param>
		private void Dispose(bool disposing)
		{
			try
			{
				if (!this.disposed)
				{
					// Removes every subscriber so this instance no longer holds references to
					// their targets. This also runs from the finalizer.
					Delegate[] list = null;
					if (this.QuerySenderDetails != null)
					{
						list = this.QuerySenderDetails.GetInvocationList();
						if (list != null)
						{
							foreach (QuerySenderDetailsHandler method in list)
								this.QuerySenderDetails -= method;

						}
					}

					this.disposed = true;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current <see cref="StandardStampAnnotation"/> object.
		/// </returns>
		public override string ToString()
		{
			System.Text.RegularExpressions.Regex findRE =
				new System.Text.RegularExpressions.Regex("\\r\\n\\s*\\r\\n", System.Text.RegularExpressions.RegexOptions.Compiled);
			System.Text.RegularExpressions.Regex splitRE = new System.Text.RegularExpressions.Regex("\\r\\n", System.Text.RegularExpressions.RegexOptions.Compiled);

			// Runs of blank lines collapse into one line break, so the preview shows the first two
			// non-empty lines. Example: "A\r\n\r\nB\r\nC" becomes "A ... B ...". Only \r\n counts
			// as a line break.
			string[] splittedText = splitRE.Split(findRE.Replace(this.TextFormatted, "\r\n"));

			// Split always returns at least one element, so index 0 is valid even for empty text.
			if(splittedText.Length < 2)
				return splittedText[0];

			return splittedText[0] + " ... " + splittedText[1] + (splittedText.Length.Equals(2) ? string.Empty : " ...");
		}
	}

	/// <summary>
	///  Stores the values of <see cref="StandardStampAnnotation"/>.
	/// </summary>
	public class StandardStampAnnotations : List<StandardStampAnnotation>
	{
		public StandardStampAnnotations() : base() { }

		public StandardStampAnnotations(IEnumerable<StandardStampAnnotation> collection) : base(collection) { }
	}

	/// <summary>
	///  Represents the standard stamp annotations in XML representation.
	/// </summary>
	[XmlRootAttribute("StandardStampAnnotations")]
	public class StandardStampAnnotationRoot
	{
		private StandardStampAnnotations standardStampAnnotations;

		public StandardStampAnnotationRoot()
		{
			this.StandardStampAnnotations = null;
		}

		public StandardStampAnnotationRoot(StandardStampAnnotations standardStampAnnotationList)
		{
			this.StandardStampAnnotations = standardStampAnnotationList;
		}

		/// <summary>
		/// These element names define the saved file layout. Renaming them stops existing files
		/// from loading.
		/// </summary>
		[XmlArray("Items"), XmlArrayItem("Item")]
		public StandardStampAnnotations StandardStampAnnotations
		{
			get { return this.standardStampAnnotations; }
			set
			{
				// Null becomes an empty list, so the property is never null after construction or
				// deserialization.
				if (value == null)
					this.standardStampAnnotations = new StandardStampAnnotations();
				else
					this.standardStampAnnotations = value;
			}
		}
	}
}
