using System;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Client base class for receiving server callback events
	/// </summary>		 
	public class ATServiceBaseCallbackContractWrapper : IATServiceBaseCallbackContract
	{
		#region Members

		/// <summary>
		/// Event for the client about the server disconnect is initiated by the server.
		/// </summary>
		private readonly Action<ConnectionClosingByServerData> m_onConnectionClosingByServer;
		/// <summary>
		/// Event for the client about the change in the users language.
		/// </summary>
		private readonly Action<String> m_onUserLanguageChanged;
		/// <summary>
		/// Event for the client about the change ATServerInfoStateFlags.
		/// </summary>
		private readonly Action<ATServerInfoStateFlags> m_onServerInfoStateFlagsChanged;

		#endregion // Members

		//--Constructing/Destructing -----------------------------------------------------------
		#region Constructing/Destructing

		/// <summary>
		/// Gets a new Instance of the ATServiceBaseCallbackContractWrapper class.
		/// </summary>
		public ATServiceBaseCallbackContractWrapper(Action<ConnectionClosingByServerData> a_onConnectionClosingByServer = null, 
			Action<String> a_onUserLanguageChanged = null, Action<ATServerInfoStateFlags> a_onServerInfoStateFlagsChanged = null)
		{
			m_onConnectionClosingByServer = a_onConnectionClosingByServer;
			m_onUserLanguageChanged = a_onUserLanguageChanged;
			m_onServerInfoStateFlagsChanged = a_onServerInfoStateFlagsChanged;
		}

		#endregion	// Constructing/Destructing

		//--Methods ----------------------------------------------------------------------------
		#region Methods

		/// <summary>
		/// Event for the client about the server disconnect is initiated by the server.
		/// </summary>
		public virtual void ConnectionClosingByServer(ConnectionClosingByServerData a_disconnectInfo)
		{
			// Every handler is optional; a null handler makes the callback a no-op, and subclasses
			// can override the virtual methods.
			if(m_onConnectionClosingByServer != null) { m_onConnectionClosingByServer(a_disconnectInfo); }
		}
		/// <summary>
		/// Event for the client about the change in the users language.
		/// </summary>
		/// <param name="a_newUserLanguage">Changed user language (culturestring) on serverside.</param>
		public virtual void UserLanguageChanged(String a_newUserLanguage)
		{
			// The language arrives as a culture string; parsing is left to the handler.
			if(m_onUserLanguageChanged != null) { m_onUserLanguageChanged(a_newUserLanguage); }
		}
		/// <summary>
		/// Event for the client about the change of the server info state flags.
		/// </summary>
		/// <param name="a_infoStateFlags">Changed server info state flags.</param>
		public virtual void ServerInfoStateFlagsChanged(ATServerInfoStateFlags a_infoStateFlags)
		{
			if(m_onServerInfoStateFlagsChanged != null) { m_onServerInfoStateFlagsChanged(a_infoStateFlags); }
		}
		#endregion	// Methods
	}
}
