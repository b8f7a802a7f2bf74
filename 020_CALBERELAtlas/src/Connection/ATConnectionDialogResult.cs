namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Holds what the connection dialog returns: the button that was pressed, the login data and
	/// the server address.
	/// </summary>
	public class ATConnectionDialogResult
	{
		/// <summary>
		///     Gets or sets the button that was pressed
		/// </summary>
		public ATConnectionDialogResultButton Button { get; set; }

		/// <summary>
		///     Gets or sets the login data i.e username, password, etc.
		/// </summary>
		public ATClientLoginData LoginData { get; set; }
		
		/// <summary>
		///     Gets or sets the server address
		/// </summary>
		public ATServerAddressData ServerAddress { get; set; }

		/// <summary>
		/// Set when the user changed the password in the dialog.
		/// </summary>
		public bool UserHasPasswordChanged { get; set; }
	}
}
