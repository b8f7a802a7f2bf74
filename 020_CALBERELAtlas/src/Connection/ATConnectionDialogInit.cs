using System;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Owns LoginData: disposing this object also disposes LoginData and clears the reference.
	/// </summary>
	public class ATConnectionDialogInit : IDisposable
	{
		/// <summary>
		///     Gets or sets UserInterface options for ConnectDialog
		/// </summary>
		public ATConnectionDialogUiOptions UiOptions { get; set; }

		/// <summary>
		///     Gets or sets the login data i.e username, password, etc.
		/// </summary>
		public ATClientLoginData LoginData { get; set; }

		/// <summary>
		///     Gets or sets a value indicating whether to save the user password in the local credential store
		/// </summary>
		public Boolean SaveUserPassword { get; set; }

		/// <summary>
		///     Gets or sets a value indicating whether to show dummy password for not visible password fields
		/// </summary>
		public Boolean ShowDummyPassword { get; set; }

		/// <summary>
		///     Gets or sets the server address
		/// </summary>
		public ATServerAddressData ServerAddress { get; set; }

		/// <summary>
		///     Gets or sets an error message
		/// </summary>
		public String ErrorMessage { get; set; }

		/// <summary>
		///     Gets or sets the server discovery UI support
		/// </summary>
		public IATServerDiscoveryUiSupport ServerDiscoveryUiSupport { get; set; }

		/// <summary>
		///		Gets or sets the text of the button with role cancel
		/// </summary>
		public String ButtonCancelText { get; set; }

		/// <summary>
		///		Gets or sets the text of the button with role connect
		/// </summary>
		public String ButtonConnectText { get; set; }

		/// <summary>
		///     Gets or sets the text of the button labeled "Try again later"
		/// </summary>
		public String ButtonTryAgainLaterText { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to update server URI only
		/// </summary>
		public Boolean UseServerUrIsOnly { get; set; }

		/// <summary>
		///     Disposes the connection dialog initialization object
		/// </summary>
		public void Dispose()
		{
			// Exceptions thrown while disposing LoginData are swallowed, so Dispose never throws.
			try
			{
				if (LoginData != null)
				{
					LoginData.Dispose();
					// Clearing the reference means a second call to Dispose does not dispose
					// LoginData again.
					LoginData = null;
				}
			}
			catch
			{
			}
		}
	}
}
