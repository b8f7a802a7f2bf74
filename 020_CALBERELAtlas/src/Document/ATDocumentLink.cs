namespace CALBEREL.Atlas.Document
{
	/// <summary>
	/// A document reference with its own description.
	/// </summary>
	public class ATDocumentLink : ATDocumentRef
	{
		/// <summary>
		/// Kept apart from ATDocumentRef.Description. The base gets only the entries, so its
		/// description is empty, and code holding this object as ATDocumentRef reads that empty
		/// text.
		/// </summary>
		private string m_description;

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <returns></returns>
		public string Description
		{
			get { return m_description; }
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentLink"/> class.
		/// </summary>
		public ATDocumentLink()
			: this(new ATDocumentRefEntryCollection(), string.Empty)
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentLink"/> class.
		/// </summary>
		/// <param name="a_refEntry">The ref entry.</param>
		public ATDocumentLink(ATDocumentRefEntryCollection a_refEntry)
			: this(a_refEntry, string.Empty)
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ATDocumentLink"/> class.
		/// </summary>
		/// <param name="a_refEntry">The ref entry.</param>
		/// <param name="a_description">The description.</param>
		public ATDocumentLink(ATDocumentRefEntryCollection a_refEntry, string a_description)
			: base(a_refEntry)
		{
			m_description = a_description;
		}

	}

}
