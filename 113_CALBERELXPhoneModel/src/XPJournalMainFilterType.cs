namespace CALBEREL.XPhone.Model
{
	/// <summary>
	///   The XP journal filter types.
	/// </summary>
	/// <remarks> The Wrapper shall re-implement/wrap this TMAS JournalMainFilters enumeration for DI (dependency inversion) </remarks>
	public enum XPJournalMainFilterType
	{
		/// <summary>
		///	  No filter 
		/// </summary>
		None,

		/// <summary>
		///	  Filter voice call communication data 
		/// </summary>
		Voice,

		/// <summary>
		///	  Filter text chat communication data 
		/// </summary>
		Chat,

		/// <summary>
		///	  Filter send and received facsimile communication data 
		/// </summary>
		Fax
	}
}
