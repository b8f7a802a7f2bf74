/*
 * Keeps one single-sign-on client connection and the AUPClient built on top of it.
 * InitClientConnection and InitClientConnectionAsync return at once when both are ready. Otherwise
 * GetClient or GetClientAsync runs: when the connector is missing or not Connected, GetConnector
 * or GetConnectorAsync closes the old one and opens a fresh one, and the client is then rebuilt
 * from the new connector's Unity. The fields _clientConnector, _aupClient and _language are the
 * shared state. Most failures are logged and come back as false, null or NotConnected rather than
 * as exceptions.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Views;

namespace CALBEREL.XpSyncOutlookOM;
internal class AUPConnection
{
	/// <summary>
	/// Stays null until a connection reports the user's language; until then, Language returns the
	/// current culture.
	/// </summary>
	private CultureInfo _language;

	private ATClientConnector _clientConnector;

	/// <summary>
	/// Set back to null each time a connector is fetched, so it is always rebuilt on the current
	/// connector's Unity.
	/// </summary>
	private AUPClient _aupClient;

	public ATClientConnector ClientConnector
	{
		get
		{
			return _clientConnector;
		}
		set
		{
			_clientConnector = value;
		}
	}

	public ATConnectionState State
	{
		get
		{
			// A null connector makes the property access throw NullReferenceException, which is
			// logged and reported as NotConnected.
			try
			{
				return _clientConnector.State;
			}
			catch (Exception ex)
			{
				Logger.WARNING(ex);
			}
			return ATConnectionState.NotConnected;
		}
	}

	public AUPClient UserPresenceClient => _aupClient;

	public CultureInfo Language
	{
		get
		{
			if (_language == null)
			{
				return CultureInfo.CurrentCulture;
			}
			return _language;
		}
		protected set
		{
			_language = value;
		}
	}

	public CConfiguration GetConfiguration(EnOriginName originName = EnOriginName.Outlook)
	{
		try
		{
			// Passes _aupClient as it stands, so before any successful connection this gets a null
			// client; a constructor failure is logged and yields null.
			return new CConfiguration(_aupClient, originName);
		}
		catch (Exception ex)
		{
			Logger.ERROR(ex);
		}
		return null;
	}

	public bool ShowAUPSettings(Form a_syncForm)
	{
		// The form's Handle is needed as the dialog owner, so a null form shows nothing.
		if (a_syncForm == null)
		{
			return false;
		}
		try
		{
			// The result is not checked; if no connector exists afterwards, reading
			// ClientConnector.Unity throws, the exception is caught and false is returned.
			InitClientConnection(a_syncForm);
			ConfigurationDialog configurationDialog = new ConfigurationDialog(null)
			{
				Model = new XPhoneClient(ClientConnector.Unity, XPComponentType.Default_Commander, XPComponentFlags.OutlookIntegration | XPComponentFlags.BasicConfiguration | XPComponentFlags.DisableNonOutlookComponents, (TimeZoneInfo)null)
			};
			((IConfigurationDialog)configurationDialog).ShowDialog(ConfigurationOption.Outlook, a_syncForm.Handle);
			// True means the dialog was shown and closed, not that any setting changed.
			return true;
		}
		catch (Exception ex)
		{
			Logger.WARNING(ex);
		}
		return false;
	}

	protected ATClientConnector GetConnector(Form a_syncForm)
	{
		try
		{
			// Any existing connector is closed first, so every call yields a newly created
			// connector.
			if (_clientConnector != null)
			{
				Logger.INFO("Closing _clientConnector... ");
				_clientConnector.Close();
				Logger.INFO("_clientConnector closed ");
			}
			// The form only decides whether the login dialog handler gets a parent window.
			if (a_syncForm == null)
			{
				Logger.INFO("Create new _clientConnector ");
				_clientConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithNoParent());
				Logger.INFO("_clientConnector.Open()...");
				OpenConnectionResult openResult = _clientConnector.Open();
				Logger.INFO($"Result: {((ATConnectionStateChangedEventArgs)openResult).State}");
			}
			else
			{
				Logger.INFO("Create new _clientConnector with ParentForm ");
				_clientConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithParentForm(a_syncForm));
				Logger.INFO("_clientConnector.Open()...");
				OpenConnectionResult openResultWithForm = _clientConnector.Open();
				Logger.INFO($"Result: {((ATConnectionStateChangedEventArgs)openResultWithForm).State}");
			}
			if (_clientConnector == null)
			{
				Logger.INFO("End, _aupConnector is NULL ");
			}
			else
			{
				Logger.INFO($"End, connectionState={_clientConnector.ConnectionStateInfo.ConnectionState}, user={_clientConnector.ConnectionStateInfo.UserInfo.UcUsername} ");
			}
			// Returned even when Open did not connect; callers check State through
			// ConnectorConnected.
			return _clientConnector;
		}
		catch (Exception ex)
		{
			Logger.ERROR(ex);
		}
		return null;
	}

	protected async Task<ATClientConnector> GetConnectorAsync(Form a_syncForm)
	{
		try
		{
			Logger.INFO("Begin ");
			if (_clientConnector != null)
			{
				Logger.INFO("Closing _clientConnector... ");
				_clientConnector.Close();
				Logger.INFO("_clientConnector closed ");
			}
			if (a_syncForm == null)
			{
				Logger.INFO("Create new _clientConnector ");
				_clientConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithNoParent());
				Logger.INFO("_clientConnector.OpenAsync...");
				OpenConnectionResult openResult = await _clientConnector.OpenAsync();
				Logger.INFO($"Result: {((ATConnectionStateChangedEventArgs)openResult).State}");
			}
			else
			{
				Logger.INFO("Create new _aupConnector with form ");
				_clientConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithParentForm(a_syncForm));
				Logger.INFO("_clientConnector.OpenAsync()...");
				// Only the form branch awaits through ContinueWithThreadPool; otherwise this
				// matches GetConnector.
				OpenConnectionResult openResultWithForm = await _clientConnector.OpenAsync().ContinueWithThreadPool();
				Logger.INFO($"Result: {((ATConnectionStateChangedEventArgs)openResultWithForm).State}");
			}
			if (_clientConnector == null)
			{
				Logger.WARNING("Create failed. _clientConnector == NULL.");
			}
			else
			{
				Logger.INFO($"End, connectionState={_clientConnector.ConnectionStateInfo.ConnectionState}, user={_clientConnector.ConnectionStateInfo.UserInfo.UcUsername} ");
			}
			return _clientConnector;
		}
		catch (Exception ex)
		{
			Logger.ERROR(ex);
		}
		return null;
	}

	public void Disconnect()
	{
		try
		{
			// The field is cleared before Close, so a throwing Close still leaves no connector
			// behind. _aupClient is kept, but IsConnected returns false once the connector is
			// null.
			ATClientConnector clientConnector = _clientConnector;
			_clientConnector = null;
			if (clientConnector != null)
			{
				Logger.INFO("Closing _clientConnector... ");
				clientConnector.Close();
				Logger.INFO("_clientConnector closed ");
			}
		}
		catch (Exception ex)
		{
			Logger.ERROR($"Cannot disconnect connection. Exception: {ex}");
		}
	}

	public bool InitClientConnection(Form a_syncForm)
	{
		try
		{
			// The fast path needs both a Connected connector and an existing client.
			if (IsConnected())
			{
				Logger.INFO("AUPClient is connected.");
				return true;
			}
			return GetClient(a_syncForm);
		}
		catch (Exception ex)
		{
			Logger.ERROR(ex);
		}
		return false;
	}

	public async Task<bool> InitClientConnectionAsync(Form a_syncForm)
	{
		try
		{
			if (IsConnected())
			{
				Logger.INFO("AUPClient is connected.");
				return true;
			}
			return await GetClientAsync(a_syncForm);
		}
		catch (Exception ex)
		{
			Logger.ERROR(ex);
		}
		return false;
	}

	protected async Task<bool> GetClientAsync(Form a_syncForm)
	{
		try
		{
			if (!ConnectorConnected())
			{
				// The connector is replaced only when it is missing or its State is not exactly
				// Connected.
				ClientConnector = await GetConnectorAsync(a_syncForm).ContinueWithThreadPool();
				// Cleared after a new connector is fetched, so the check below builds a client on
				// the new Unity.
				_aupClient = null;
				if (!ConnectorConnected())
				{
					Logger.WARNING("ClientConnector == null. Unable to create ClientConnector.");
					return false;
				}
			}
			else
			{
				Logger.INFO("ClientConnector is connected");
			}
			// Created again for each new connector, and kept while the connector is reused.
			if (_aupClient == null)
			{
				_aupClient = new AUPClient(ClientConnector.Unity);
			}
			Logger.INFO("Get UserLanguage");
			try
			{
				// Failing to read the language does not fail the connection; Language keeps its
				// earlier value or the current culture.
				Language = ClientConnector.ConnectionStateInfo.UserLanguage;
			}
			catch (Exception ex)
			{
				Logger.WARNING(ex);
			}
			return true;
		}
		catch (Exception ex2)
		{
			Logger.ERROR(ex2);
		}
		return false;
	}

	protected bool GetClient(Form a_syncForm)
	{
		try
		{
			if (!ConnectorConnected())
			{
				ClientConnector = GetConnector(a_syncForm);
				_aupClient = null;
				if (!ConnectorConnected())
				{
					Logger.WARNING("ClientConnector == null. Unable to create ClientConnector.");
					return false;
				}
			}
			else
			{
				Logger.INFO("ClientConnector is connected");
			}
			if (_aupClient == null)
			{
				_aupClient = new AUPClient(ClientConnector.Unity);
			}
			Logger.INFO("Get UserLanguage");
			try
			{
				Language = ClientConnector.ConnectionStateInfo.UserLanguage;
			}
			catch (Exception ex)
			{
				Logger.WARNING(ex);
			}
			return true;
		}
		catch (Exception ex2)
		{
			Logger.ERROR(ex2);
		}
		return false;
	}

	protected bool ConnectorConnected()
	{
		try
		{
			if (ClientConnector == null)
			{
				return false;
			}
			// Any state other than Connected counts as not connected and leads callers to open a
			// new connector.
			if (ClientConnector.State != ATConnectionState.Connected)
			{
				return false;
			}
			return true;
		}
		catch (Exception ex)
		{
			Logger.ERROR(ex);
		}
		return false;
	}

	public bool IsConnected()
	{
		if (!ConnectorConnected())
		{
			return false;
		}
		try
		{
			// A Connected connector without a client, for example after the client was reset,
			// still counts as not connected.
			if (_aupClient == null)
			{
				return false;
			}
			return true;
		}
		catch (Exception ex)
		{
			Logger.ERROR(ex);
		}
		return false;
	}

	protected static IATLog Logger => Log.Write;
}
