namespace CALBEREL.AddIn.Word.Common
{
	/// <summary>
	/// Holds common values.
	/// </summary>
	public static class Defines
	{
		/// <summary>
		/// Defines stuff used for loggin an error.
		/// </summary>
		public static class Logger
		{
			/// <summary>
			/// Used by new fax application.
			/// </summary>
			public const string Fax = "KeyLoggerAddInWordFaxApp";
		} // class

		// Ids are also defined in ribbon xml.
		public static class RibbonIDs
		{
			/// <summary>
			/// The group with the fax button.
			/// </summary>
			public const string Grp_Fax = "id_adxRbnGrp_calberel_word_fax";
		} // class

	} // class
}
