/*
 * Exposes a COM object that Notes calls to pass phone numbers, search text and email lists to a
 * CTI client, and to create, edit, update and delete server conferences tied to Notes
 * appointments. Each CTI entry point runs the same sequence: refresh the Notes profile document,
 * create a ControlCTIXPhone, try In_Start, require In_IsStarted, then call In_DialOrSearch or
 * In_ActionDlg and report whether the client state flags showed a connection. Conference entry
 * points check the shared CConfiguration singleton's connector and the user's guid, then read or
 * write conferences through the CConferencing singleton, returning error text in an out parameter
 * instead of throwing. Notes documents, sessions and directories are late-bound objects reached by
 * reflection, and ResolveAndAddMembers turns Notes names into lowercased email addresses through
 * the Notes directory. HTML invitation bodies are written to temporary files that are deleted on a
 * timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;

using CALBEREL.ControlCTI.XPhone;
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.XpNotesCOMClient
{
	/// <summary>
	/// XpCOM client. Called by Notes for dial or search.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("B9715EF0-E4ED-4056-B2C8-2D830342B01E")]
	[ProgId("XpNotesCOMClient")]
	[ComVisible(true)]
	public class CNotesCOMClient : IXPCti
	{
		/// <summary>
		/// Configuration with NotesProfileDocument information
		/// </summary>
		private CConfiguration Configuration { get; set; }

		/// <summary>
		/// Conference management for notes
		/// </summary>
		internal CConferencing Conferencing { get; set; }

		/// <summary>
		/// Calendar sync management
		/// </summary>
		internal CCalendarSync CalendarSync { get; set; }

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public CNotesCOMClient()
		{
			Log.Common.TRACE("Constructor. Get configuration");

			// The three singletons are assigned only when the integration check passes; since
			// IsNotesIntegrationInstalled returns true, they are assigned on every construction.
			bool notesIntegrationInstalled = IsNotesIntegrationInstalled();
			if (notesIntegrationInstalled)
			{
				Configuration = CConfiguration.Instance;
				Conferencing = CConferencing.Instance;
				CalendarSync = CCalendarSync.Instance;

				// A missing configuration or connector is only logged here, so construction still
				// succeeds and each method repeats its own checks before using the connector.
				if (CConfiguration.Instance == null || CConfiguration.Instance.ClientConnector == null)
				{
					Log.Cti.ERROR(String.Format("Configuration={0} or ClientConnector is null", CConfiguration.Instance));
				}
			}

			Log.Common.TRACE(String.Format("NotesIntegrationInstalled={0}, Configuration={1}", notesIntegrationInstalled, Configuration));
		}

		#endregion


		#region Methods called by Notes XpCOMClient

		/// <summary>
		/// Passes a number to the CTI client for dialing or searching. Returns true only when
		/// ConnectedToServer, ModelIsStarted and TelephonyIsConnected were all set in the state
		/// read before dialing; any failure is logged and rethrown to the COM caller.
		/// </summary>
		public bool DialOrSearch([In] string a_number)
		{
			Log.Cti.TRACE(String.Format("'{0}' {1}", a_number, Configuration));

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception("Notes-Integration is not installed.");
				}

				// A failed profile refresh is only a warning, so the dial still goes ahead.
				try
				{
					Configuration.UpdateNotesProfileDocument("CNotesCOMClient.DialOrSearch");
				}
				catch (Exception ex)
				{
					Log.Cti.WARNING(String.Format("Cannot UpdateNotesProfileDocument, exception: {0}", ex.Message));
				}


				// A fresh CTI controller is created for every call; nothing from an earlier call
				// is reused.
				IControlCTI cti = new ControlCTIXPhone();

				//CTI startup
				try
				{
					// Exceptions from In_Start are logged, not thrown, because In_IsStarted below
					// is the deciding check; a start that throws but leaves the commander running
					// still proceeds.
					Log.Cti.TRACE("Start commander");
					cti.In_Start();
				}
				catch (Exception exStart)
				{
					Log.Cti.WARNING(String.Format("Start commander exception: {0}. Stack: {1}", exStart.Message, exStart.StackTrace));
					if (exStart.InnerException != null)
					{
						Log.Cti.WARNING(String.Format("InnerException: {0}. Stack: {1}", exStart.InnerException.Message, exStart.InnerException.StackTrace));
					}
				}

				// When the commander is not running after the start attempt, this exception ends
				// the call and reaches Notes through the rethrow in the catch block.
				if (!cti.In_IsStarted())
				{
					throw new Exception("Cannot start Commander.");
				}


				//Dial
				ClientStateFlags clientState = cti.GetClientState();
				// The state was read before In_DialOrSearch, so the returned flag combination
				// describes the connection at the moment of the request, not its outcome.
				Log.Cti.TRACE(String.Format("Dial or search '{0}', clientState={1}", a_number, clientState));
				cti.In_DialOrSearch(a_number, false);

				Log.Cti.TRACE("Succeeded");
				// Example: a state of ConnectedToServer and ModelIsStarted without
				// TelephonyIsConnected returns false even though the request was handed to the
				// client.
				return clientState.HasFlag(ClientStateFlags.ConnectedToServer) &&
					   clientState.HasFlag(ClientStateFlags.ModelIsStarted) &&
					   clientState.HasFlag(ClientStateFlags.TelephonyIsConnected);
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, String.Format("Cannot DialOrSearch '{0}'", a_number));
				// The bare throw keeps the original stack trace; unlike the conference methods,
				// the CTI methods report failure by exception rather than by returning false.
				throw;
			}
		}

		/// <summary>
		/// Same startup sequence as DialOrSearch, but the result needs only ConnectedToServer and
		/// ModelIsStarted; the telephony flag is not checked.
		/// </summary>
		public bool Search([In] string a_search)
		{
			Log.Cti.TRACE(String.Format("'{0}' {1}", a_search, Configuration));

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception("Notes-Integration is not installed.");
				}

				try
				{
					Configuration.UpdateNotesProfileDocument("CNotesCOMClient.Search");
				}
				catch (Exception ex)
				{
					Log.Cti.WARNING(String.Format("Cannot UpdateNotesProfileDocument, exception: {0}", ex.Message));
				}


				IControlCTI cti = new ControlCTIXPhone();

				//CTI startup
				try
				{
					Log.Cti.TRACE("Start commander");
					cti.In_Start();
				}
				catch (Exception exStart)
				{
					Log.Cti.WARNING(String.Format("Start commander exception: {0}. Stack: {1}", exStart.Message, exStart.StackTrace));
					if (exStart.InnerException != null)
					{
						Log.Cti.WARNING(String.Format("InnerException: {0}. Stack: {1}", exStart.InnerException.Message, exStart.InnerException.StackTrace));
					}
				}

				if (!cti.In_IsStarted())
				{
					throw new Exception("Cannot start Commander.");
				}

				
				//Dial
				ClientStateFlags clientState = cti.GetClientState();
				Log.Cti.TRACE(

					String.Format("Dial or search '{0}', clientState={1}", a_search, clientState));
				cti.In_DialOrSearch(a_search, false);

				Log.Cti.TRACE("Succeeded");
				// Example: ConnectedToServer and ModelIsStarted without TelephonyIsConnected
				// returns true here, while DialOrSearch would return false for the same state.
				return clientState.HasFlag(ClientStateFlags.ConnectedToServer) &&
					   clientState.HasFlag(ClientStateFlags.ModelIsStarted);
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "Cannot Search");
				throw;
			}
		}

		/// <summary>
		/// Searches by one of two keys; the state test for the return value is the same as in
		/// Search.
		/// </summary>
		public bool SearchByEmailOrName([In] string a_email, [In] string a_name)
		{
			Log.Cti.TRACE(String.Format("'{0}', '{1}', {2}", a_email, a_name, Configuration));

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception("Notes-Integration is not installed.");
				}

				try
				{
					Configuration.UpdateNotesProfileDocument("CNotesCOMClient.SearchByEmailOrName");
				}
				catch (Exception ex)
				{
					Log.Cti.WARNING(String.Format("Cannot UpdateNotesProfileDocument, exception: {0}", ex.Message));
				}


				IControlCTI cti = new ControlCTIXPhone();

				//CTI startup
				try
				{
					Log.Cti.TRACE("Start commander");
					cti.In_Start();
				}
				catch (Exception exStart)
				{
					Log.Cti.WARNING(String.Format("Start commander exception: {0}. Stack: {1}", exStart.Message, exStart.StackTrace));
					if (exStart.InnerException != null)
					{
						Log.Cti.WARNING(String.Format("InnerException: {0}. Stack: {1}", exStart.InnerException.Message, exStart.InnerException.StackTrace));
					}
				}

				if (!cti.In_IsStarted())
				{
					throw new Exception("Cannot start Commander.");
				}

				
				//Dial
				ClientStateFlags clientState = cti.GetClientState();
				// The email wins whenever it is non-empty; the name is used only when the email is
				// null or empty, e.g. email "" and name "Smith" searches for "Smith".
				string numberOrName = a_email;
				if (string.IsNullOrEmpty(numberOrName))
				{
					numberOrName = a_name;
				}
				Log.Cti.TRACE(String.Format("Dial or search '{0}', clientState={1}", numberOrName, clientState));
				cti.In_DialOrSearch(numberOrName, false);

				Log.Cti.TRACE("Succeeded");
				return clientState.HasFlag(ClientStateFlags.ConnectedToServer) &&
					   clientState.HasFlag(ClientStateFlags.ModelIsStarted);
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "Cannot SearchByEmailOrName");
				throw;
			}
		}

		/// <summary>
		/// Searches for a semicolon-separated email list with the current user removed;
		/// a_phoneNumber and a_caption are only written to the log.
		/// </summary>
		public bool SearchByEmails([In] string a_emails, [In] string a_phoneNumber, [In] string a_caption)
		{
			Log.Cti.TRACE(String.Format("'{0}', '{1}', '{2}', {3}", a_emails, a_phoneNumber, a_caption, Configuration));

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception("Notes-Integration is not installed.");
				}

				try
				{
					Configuration.UpdateNotesProfileDocument("CNotesCOMClient.SearchByEmails");
				}
				catch (Exception ex)
				{
					Log.Cti.WARNING(String.Format("Cannot UpdateNotesProfileDocument, exception: {0}", ex.Message));
				}


				IControlCTI cti = new ControlCTIXPhone();

				//CTI startup
				try
				{
					Log.Cti.TRACE("Start commander");
					cti.In_Start();
				}
				catch (Exception exStart)
				{
					Log.Cti.WARNING(String.Format("Start commander exception: {0}. Stack: {1}", exStart.Message, exStart.StackTrace));
					if (exStart.InnerException != null)
					{
						Log.Cti.WARNING(String.Format("InnerException: {0}. Stack: {1}", exStart.InnerException.Message, exStart.InnerException.StackTrace));
					}
				}

				if (!cti.In_IsStarted())
				{
					throw new Exception("Cannot start Commander.");
				}

				
				//Search emails
				ClientStateFlags clientState = cti.GetClientState();
				// The state is logged here but read again only for the return value below, which
				// ignores telephony like Search.
				Log.Cti.TRACE(String.Format("ClientState={0}", clientState));
	
				//Build list of resolved emails
				string emailLst = string.Empty;
				// With null or empty a_emails, emailLst stays empty and an empty search string is
				// sent to the client.
				if (!string.IsNullOrEmpty(a_emails))
				{
					string[] emails1 = a_emails.Split(';').Distinct().ToArray();
					List<string> emails2 = new List<string>();
					 
					// On success the resolved addresses, which ResolveAndAddMembers lowercases,
					// are deduplicated again; false means no Notes session could be used, and the
					// raw split entries are searched unresolved.
					if (ResolveAndAddMembers(emails1, emails2))
					{
						emails2 = emails2.Distinct().ToList();
					}
					else
					{
						emails2 = new List<string>(emails1);
					}
					
					//All emails without user themselves
					try
					{
						// The current user's own address is removed from the list; Remove drops
						// only the first entry equal to the lowercased address, which matches the
						// lowercased entries of the resolve path.
						string userEMail = Configuration.UserSettings.MasterData.Email;
						if (!string.IsNullOrWhiteSpace(userEMail))
						{
							// Any failure reading the user's email is swallowed by the empty
							// catch, so the search still runs with the full list.
							emails2.Remove(userEMail.ToLower());
						}
					}
					catch
					{}
					
					emailLst = string.Join(";", emails2.ToArray());
				}

				//Dial or search
				Log.Cti.TRACE(String.Format("Start searching: '{0}'", emailLst));
				cti.In_DialOrSearch(emailLst, false);

				//Return
				Log.Cti.TRACE("Succeeded");
				return clientState.HasFlag(ClientStateFlags.ConnectedToServer) &&
					   clientState.HasFlag(ClientStateFlags.ModelIsStarted);
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "Cannot SearchByEmails");
				throw;
			}
		}

		public bool DropCall()
		{
			Log.Cti.TRACE(String.Format("{0}", Configuration));

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception("Notes-Integration is not installed.");
				}

				throw new NotImplementedException();
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "Cannot DropCall");
				throw;
			}
		}

		/// <summary>
		/// Opens the CTI action dialog over the Notes window given by a_hwnd; a_caption is what is
		/// passed to the dialog, while a_search only appears in log lines.
		/// </summary>
		public bool OpenActionDlg([In] string a_caption, [In] string a_search, [In] long a_hwnd)
		{
			Log.Cti.TRACE(String.Format("'{0}', '{1}', Hwnd={2}, {3}", a_caption, a_search, a_hwnd, Configuration));

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception("Notes-Integration is not installed.");
				}

				try
				{
					Configuration.UpdateNotesProfileDocument("CNotesCOMClient.OpenActionDlg");
				}
				catch (Exception ex)
				{
					Log.Cti.WARNING(String.Format("Cannot UpdateNotesProfileDocument, exception: {0}", ex.Message));
				}


				IControlCTI cti = new ControlCTIXPhone();

				//CTI startup
				try
				{
					Log.Cti.TRACE("Start commander");
					cti.In_Start();
				}
				catch (Exception exStart)
				{
					Log.Cti.WARNING(String.Format("Start commander exception: {0}. Stack: {1}", exStart.Message, exStart.StackTrace));
					if (exStart.InnerException != null)
					{
						Log.Cti.WARNING(String.Format("InnerException: {0}. Stack: {1}", exStart.InnerException.Message, exStart.InnerException.StackTrace));
					}
				}

				if (!cti.In_IsStarted())
				{
					throw new Exception("Cannot start Commander.");
				}


				//Action Dialog
				ClientStateFlags clientState = cti.GetClientState();
				Log.Cti.TRACE(String.Format("Open action dialog '{0}' clientState={1}", a_search, clientState));

				// The Notes window handle arrives as a long and is wrapped in an IntPtr to serve
				// as the dialog's parent.
				cti.In_ActionDlg(a_caption, ToSearch4.Contact, new IntPtr(a_hwnd));
				Log.Cti.TRACE(String.Format("'{0}' succeeded", a_search));

				// Same three-flag test as DialOrSearch, evaluated on the state read before the
				// dialog opened.
				return clientState.HasFlag(ClientStateFlags.ConnectedToServer) &&
					   clientState.HasFlag(ClientStateFlags.ModelIsStarted) &&
					   clientState.HasFlag(ClientStateFlags.TelephonyIsConnected);
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, String.Format("Cannot OpenActionDlg '{0}'", a_search));
				throw;
			}
		}

		public bool OpenConfigurationDlg([In] string a_caption, [In] long a_hwnd)
		{
			Log.Common.TRACE(String.Format("'{0}', Hwnd={1}, {2}", a_caption, a_hwnd, Configuration));

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception("Notes-Integration is not installed.");
				}

				throw new NotImplementedException();
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Common, ex, "Cannot OpenConfigurationDlg");
				throw;
			}
		}

		/// <summary>
		/// Creates a new conference on the server and returns its ids, language, plain and HTML
		/// body, body file path and location for Notes to place into an appointment. Failures
		/// return false with ex.Message in a_errorMsg and leave every other out value empty.
		/// </summary>
		public bool CreateConference([In] string a_fontName, 
									 out string a_guidConference, out string a_guidModerator, out string a_lang, 
									 out string a_body, out string a_bodyHtml, out string a_htmlFile, out string a_location, 
									 out string a_errorMsg)
		{
			Log.Cti.TRACE(String.Format("font='{0}', {1}", a_fontName, Configuration));

			// Every out value is set before the try block, so the COM caller receives defined
			// empty strings on any early failure.
			a_guidConference = string.Empty;
			a_guidModerator = string.Empty;
			a_lang = string.Empty;
			a_body = string.Empty;
			a_bodyHtml = string.Empty;
			a_htmlFile = string.Empty;
			a_location = string.Empty;
			a_errorMsg = string.Empty;

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception(ResX.NotesIntegrationNoInstalled);
				}

				//Check connection to conference server
				if (CConfiguration.Instance == null || CConfiguration.Instance.ClientConnector == null)
				{
					// A missing configuration, a connector not in Connected state and an empty
					// user guid all end with the same ConferenceServerNotConnected message.
					Log.Cti.ERROR(String.Format("Configuration={0} or ClientConnector is null", CConfiguration.Instance));
					throw new Exception(ResX.ConferenceServerNotConnected);
				}
				if (CConfiguration.Instance.ClientConnector.State != ATConnectionState.Connected)
				{
					throw new Exception(ResX.ConferenceServerNotConnected);
				}
				ATGuid userGuid = Configuration.UserSettings.MasterData.Guid;
				if (userGuid.IsEmptyGuid)
				{
					throw new Exception(ResX.ConferenceServerNotConnected);
				}

				//Check email
				if (string.IsNullOrWhiteSpace(Configuration.UserSettings.MasterData.Email))
				{
					// An empty or whitespace user email blocks creation before anything is sent to
					// the server.
					Log.Cti.WARNING("Empty email address");
					throw new Exception(ResX.CannotCreateConferenceNoEmail);
				}

				//Check conferencing allowed
				if (!Configuration.UserSettings.CollaborationTemplate.MeetingEnabled)
				{
					// The collaboration template of the user can forbid meetings; that case also
					// stops before any server call.
					Log.Cti.WARNING(String.Format("Meetings are disabled for the user {0}, {1}", userGuid, Configuration.UserSettings.MasterData.Email));
					throw new Exception(ResX.CannotCreateConferenceNotAllowed);
				}

				try
				{
					// The profile refresh runs only after every check has passed, so rejected
					// requests never touch the profile document.
					Configuration.UpdateNotesProfileDocument("CNotesCOMClient.CreateConference");
				}
				catch (Exception ex)
				{
					Log.Cti.WARNING(String.Format("Cannot UpdateNotesProfileDocument, exception: {0}", ex.Message));
				}

				ATTSetupConference setupConf;
				// Conferencing.Create supplies the new conference through the out parameter; an
				// exception from it is reported through a_errorMsg like the checks above.
				Conferencing.Create(out setupConf);

				//Create result values
				a_guidConference = setupConf.DBGuid.ToString();
				// The moderator returned to Notes is always the current user's guid.
				a_guidModerator = userGuid.ToString();
				// Only the two-letter code is passed on, e.g. a conference culture of de-DE yields
				// "de", which is also the language used for the texts below.
				a_lang = setupConf.Culture.TwoLetterISOLanguageName;
				Conferencing.GetBodyAndLocationText(setupConf, a_lang, a_fontName, out a_body, out a_bodyHtml, out a_location);
				// The HTML body is also written to a temporary file deleted after 10 seconds, so
				// Notes must read it within that window; on a write failure the path is empty.
				a_htmlFile = CreateTextTempFile(a_bodyHtml, 10);
				Log.Cti.TRACE(String.Format("Conference {0} created, moderator={1}, language={2}", 
								 a_guidConference, a_guidModerator, a_lang));
				return true;
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "CreateConference");
				// Failures become a false return with the message text, which for the checks above
				// comes from the ResX resources.
				a_errorMsg = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Shows the moderator settings dialog for an existing conference and returns texts for the
		/// appointment. Only the conference moderator may open it; a cancel returns true with
		/// a_dlgCanceled set, and errors return false with a_errorMsg.
		/// </summary>
		public bool OpenConferenceModeratorOptionsDlg([In] string a_guidConference, [In] string a_guidModerator, [In] string a_langIn, 
													  [In] bool a_showOnly, [In] string a_fontName, 
													  out string a_lang, 
													  out string a_body, out string a_bodyHtml, out string a_htmlFile, out string a_location, 
													  out bool a_dlgCanceled, 
													  out string a_errorMsg)
		{
			Log.Cti.TRACE(String.Format("conference={0}, moderator={1}, lang={2}, showOnly={3}, font='{4}', {5} ",
							 a_guidConference, a_guidModerator, a_langIn, a_showOnly, a_fontName, Configuration));

			a_lang = string.Empty;
			a_body = string.Empty;
			a_bodyHtml = string.Empty;
			a_htmlFile = string.Empty;
			a_location = string.Empty;
			a_dlgCanceled = false;
			a_errorMsg = string.Empty;

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception(ResX.NotesIntegrationNoInstalled);
				}

				//Check connection to conference server
				if (CConfiguration.Instance == null || CConfiguration.Instance.ClientConnector == null)
				{
					Log.Cti.ERROR(String.Format("Configuration={0} or ClientConnector is null", CConfiguration.Instance));
					throw new Exception(ResX.ConferenceServerNotConnected);
				}
				if (CConfiguration.Instance.ClientConnector.State != ATConnectionState.Connected)
				{
					throw new Exception(ResX.ConferenceServerNotConnected);
				}
				ATGuid userGuid = Configuration.UserSettings.MasterData.Guid;
				if (userGuid.IsEmptyGuid)
				{
					throw new Exception(ResX.ConferenceServerNotConnected);
				}


				try
				{
					Configuration.UpdateNotesProfileDocument("CNotesCOMClient.OpenConferenceModeratorOptionsDlg");
				}
				catch (Exception ex)
				{
					Log.Cti.WARNING(String.Format("Cannot UpdateNotesProfileDocument, exception: {0}", ex.Message));
				}


				//If the current user is not the conference moderator than show nothing
				//Because this is happend sonetimes in Lotus Notes, the display of the modal dialog results
				//in a bad state of the Lotus user interface and on remote my notes mail does not work anymore
				if (ATGuid.Parse(a_guidModerator) != userGuid)
				{
					Log.Cti.TRACE("Moderator of the conference is not the server user {0}/{1}", new object[] { userGuid });
					// A moderator other than the current user is reported as a failure with the
					// NoModerator text, so Notes gets false instead of a dialog.
					throw new Exception(ResX.NoModerator);
				}
								
				//We have to load current members in conference again
				ATTSetupConference setupConf = Conferencing.Get(ATGuid.Parse(a_guidConference));
	
				
				//Show moderator options dialog
				using (Form dlgSettings = new ConferenceSettingsDialog(setupConf, a_langIn, 
														   CConfiguration.Instance.UserSettings.MasterData.Language, 
														   a_showOnly))
				{
					// a_lang starts as the caller's language, so a cancel or an unchanged
					// selection hands back a_langIn.
					a_lang = a_langIn;
					DialogResult dr = dlgSettings.ShowDialog();
					// On cancel the method returns before GetBodyAndLocationText, so body, HTML
					// body, file path and location stay empty.
					if (dr != DialogResult.OK)
					{
						//Dialog canceled
						a_dlgCanceled = true;
						Log.Cti.TRACE(String.Format("Moderator dialog for conference {0} canceled, moderator={1}, language={2}, htmlFile='{3}'", 
										 a_guidConference, a_guidModerator, a_lang, a_htmlFile));
						return true;
					}
					else
					{
						//Dialog completed
						if (dr == DialogResult.OK && ((ConferenceSettingsDialog)dlgSettings).SelectedLanguage != a_langIn && !a_showOnly)
						{
							//Dialog complete and language changed
							a_lang = ((ConferenceSettingsDialog)dlgSettings).SelectedLanguage;
						}
					}
				}

				// A language picked in the dialog is used only when it differs from a_langIn and
				// a_showOnly is false; e.g. a_langIn "en", selection "de", a_showOnly false builds
				// the texts in "de".
				Conferencing.GetBodyAndLocationText(setupConf, a_lang, a_fontName, out a_body, out a_bodyHtml, out a_location);

				//Create a temp file, used when not only showing the settings, but select the attendees
				if (!a_showOnly)
				{
					// The temporary body file is created only when a_showOnly is false; in
					// show-only mode a_htmlFile stays empty.
					a_htmlFile = CreateTextTempFile(a_bodyHtml, 10);
				}
				Log.Cti.TRACE(String.Format("Moderator dialog for conference {0} created, moderator={1}, language={2}, htmlFile='{3}'", 
								 a_guidConference, a_guidModerator, a_lang, a_htmlFile));

				return true;
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "OpenConferenceModeratorOptionsDlg");
				a_errorMsg = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Merges the Notes attendee list into the server conference, then shows the meeting
		/// options dialog and returns the texts. The moderator rule, error handling and cancel flag
		/// match OpenConferenceModeratorOptionsDlg, but here the texts are built after a cancel
		/// too.
		/// </summary>
		public bool OpenMeetingOptionsDlg([In] string a_guidConference, [In] string a_guidModerator, [In] string a_emails,
										  [In] object a_appointmentDoc,
										  [In] string a_langIn, 
										  [In] bool a_showOnly, [In] string a_fontName, 
										  out string a_lang, 
										  out string a_body, out string a_bodyHtml, out string a_htmlFile, out string a_location, 
										  out bool a_dlgCanceled, 
										  out string a_errorMsg)
		{
			Log.Cti.TRACE(String.Format("conference={0}, moderator={1}, lang={2}, showOnly={3}, font='{4}', {5} ", 
										 a_guidConference, a_guidModerator, a_langIn, a_showOnly, a_fontName, Configuration));
			Log.Cti.TRACE(String.Format("emails='{0}'", a_emails));

			a_lang = string.Empty;
			a_body = string.Empty;
			a_bodyHtml = string.Empty;
			a_htmlFile = string.Empty;
			a_location = string.Empty;
			a_dlgCanceled = false;
			a_errorMsg = string.Empty;

			try
			{
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception(ResX.NotesIntegrationNoInstalled);
				}

				//Check connection to conference server
				if (CConfiguration.Instance == null || CConfiguration.Instance.ClientConnector == null)
				{
					Log.Cti.ERROR(String.Format("Configuration={0} or ClientConnector is null", CConfiguration.Instance));
					throw new Exception(ResX.ConferenceServerNotConnected);
				}
				if (CConfiguration.Instance.ClientConnector.State != ATConnectionState.Connected)
				{
					throw new Exception(ResX.ConferenceServerNotConnected);
				}
				ATGuid userGuid = Configuration.UserSettings.MasterData.Guid;
				if (userGuid.IsEmptyGuid)
				{
					throw new Exception(ResX.ConferenceServerNotConnected);
				}


				try
				{
					Configuration.UpdateNotesProfileDocument("CNotesCOMClient.OpenMeetingOptionsDlg");
				}
				catch (Exception ex)
				{
					Log.Cti.WARNING(String.Format("Cannot UpdateNotesProfileDocument, exception: {0}", ex.Message));
				}


				//If the current user is not the conference moderator than show nothing
				//Because this is happend sonetimes in Lotus Notes, the display of the modal dialog results
				//in a bad state of the Lotus user interface and on remote my notes mail does not work anymore
				if (ATGuid.Parse(a_guidModerator) != userGuid)
				{
					Log.Cti.TRACE("Moderator of the conference is not the server user {0}/{1}", new object[] { userGuid });
					throw new Exception(ResX.NoModerator);
				}
								
				//Merge attendees from notes meeting and server conference
				List<string> emailAddresses = new List<string>();
				// A null a_emails makes Split throw, which ends the call through the catch with
				// false; a false from resolution falls back to the raw split entries.
				if (ResolveAndAddMembers(a_emails.Split(';').Distinct().ToArray(), emailAddresses))
				{
					emailAddresses = emailAddresses.Distinct().ToList();
				}
				else
				{
					emailAddresses = new List<string>(a_emails.Split(';').Distinct().ToArray());
				}
				// Merging runs before the conference is loaded for the dialog, so the dialog shows
				// members added from Notes.
				MergeMembersBeforeMeetingOptionsDlg(a_guidConference, emailAddresses);

				
				//Show moderator options dialog
				ATTSetupConference setupConf = Conferencing.Get(ATGuid.Parse(a_guidConference));
				// The dialog receives this client object together with the loaded conference.
				MeetingOptionsDialog dlgSettings = new MeetingOptionsDialog(setupConf, this);
				bool? dr = dlgSettings.ShowDialog();
				// Only an explicit false counts as a cancel; a null result is handled like a
				// completed dialog.
				if (dr.HasValue && !dr.Value)
				{
					//Dialog canceled
					a_dlgCanceled = true;
				}
				else
				{
					//Dialog completed
					setupConf = Conferencing.Get(ATGuid.Parse(a_guidConference));
					// After completion the conference is reloaded to pick up dialog edits; the
					// language is the full culture name lowercased, e.g. de-DE gives "de-de",
					// unlike the two-letter code of CreateConference.
					a_lang = setupConf.Culture.ToString().ToLower();
					if (setupConf != null && setupConf.Members != null)
					{
						Log.Cti.TRACE(() => "Conference members after reading from server:\n" + CConferencing.MembersToLogString(setupConf));
						Log.Cti.TRACE("Language: " + a_lang);
					}
				}
				// The dialog is disposed after either outcome, before the texts are built.
				dlgSettings.SafeDispose();

				
				// On cancel a_lang is still empty here and the conference loaded before the dialog
				// is used for the texts.
				Conferencing.GetBodyAndLocationText(setupConf, a_lang, a_fontName, out a_body, out a_bodyHtml, out a_location);

				//Create a temp file, used when not only showing the settings, but select the attendees
				if (!a_showOnly)
				{
					a_htmlFile = CreateTextTempFile(a_bodyHtml, 10);
				}
				Log.Cti.TRACE(String.Format("Moderator dialog for conference {0} created, moderator={1}, language={2}, htmlFile='{3}'", 
								 a_guidConference, a_guidModerator, a_lang, a_htmlFile));

				return true;
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "OpenMeetingOptionsDlg");
				a_errorMsg = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Merge new members before showing the meeting options dialog.
		/// </summary>
		private void MergeMembersBeforeMeetingOptionsDlg(string a_guidConference, List<string> a_emailAddresses)
		{
			try
			{
				//Check the conference
				ATTSetupConference conf = Conferencing.Get(ATGuid.Parse(a_guidConference));
				// An active conference is left as it is; only inactive ones receive the addresses
				// from Notes, and any error is logged so the dialog still opens.
				if (conf.IsActive)
				{
					return;
				}

				//Merge new members to conference, if there are new members
				if (Conferencing.MergeMembersInConference(conf, a_emailAddresses))
				{
					// The server is written only when MergeMembersInConference reported a change.
					Conferencing.Update(conf);
				}
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "MergeMembersBeforeMeetingOptionsDlg");
			}
		}

		internal bool IsMemberInConference(string a_emailAddress, List<ATTSetupConferenceMember> a_currentMembers)
		{
			try
			{
				ATUri memberUri = new ATUri(a_emailAddress, ATUri.UriKind.Mailto);

				//Check if organizer email
				if (a_currentMembers.Any(x => x.UserId.Equals(memberUri)))
				{
					return false;
				}

				//Iterate current attendee list and check email addresses
				foreach (ATTSetupConferenceMember member in a_currentMembers)
				{
					if (member.EmailAddresses.Any(x => x.Equals(memberUri)))
					{
						return false;
					}
				}
				
				return true;
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "IsMemberToMerge");
			}

			return false;
		}

		/// <summary>
		/// Handles deletion of a Notes appointment: the conference is not removed directly but
		/// queued through AddConferenceToDelete, and only for the moderator's own appointment. It
		/// never throws; every failure is logged only.
		/// </summary>
		public void DeleteConference([In] string a_guidConference, [In] string a_guidModerator, [In] object a_appointment, out string a_errorMsg)
		{
			Log.Cti.TRACE(String.Format("conference={0}, moderator={1}, {2} ",
							 a_guidConference, a_guidModerator, Configuration));

			a_errorMsg = string.Empty;

			try
			{
				// GetItemValue returns an array per field and element 0 is taken; a field that is
				// missing or empty makes GetValue(0) throw, ending the whole method through its
				// catch.
				string appointmentType = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "AppointmentType" })).GetValue(0).ToString();
				string noticeType = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "NoticeType" })).GetValue(0).ToString();
				string busyPriority = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "$BusyPriority" })).GetValue(0).ToString();
				string postedDate = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "PostedDate" })).GetValue(0).ToString();
				string subject = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "Subject" })).GetValue(0).ToString();
				string cSFlags = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "$CSFlags" })).GetValue(0).ToString();
				string refField = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "$Ref" })).GetValue(0).ToString();
				string tmpAction = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "tmpAction" })).GetValue(0).ToString();
				string orgRepeat = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "OrgRepeat" })).GetValue(0).ToString();
				// The document's universal id identifies the appointment in the log and the copy
				// check below.
				string uid = Convert.ToString(a_appointment.GetType().InvokeMember("universalid", 
															BindingFlags.GetProperty, null, 
															a_appointment, null));
				string originalEntryId = string.Empty;
				try
				{
					// This field is optional; when it cannot be read it stays empty, which lets
					// the copy check below pass.
					originalEntryId = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "c4boriginalentryid" })).GetValue(0).ToString();
				}
				catch
				{
					Log.Cti.WARNING("Cannot get the field 'c4boriginalentryid' from Notes Appointment " + uid + " ");
				}

				Log.Cti.TRACE(() => "Notes Appointment UID=" + uid + "\nOriginalEntryId=" + originalEntryId + "\nSubject=" + subject);
				Log.Cti.TRACE(String.Format("AppointmentType={0}, NoticeType={1}, BusyPriority={2}, PostedDate={3}, CSFlags={4}, tmpAction={5}, ref={6}, orgRepeat={7}", 
								 appointmentType, noticeType, busyPriority, postedDate, cSFlags, tmpAction, refField, orgRepeat));

				// Example: AppointmentType "3", OrgRepeat "1" and $CSFlags "i" take this branch;
				// $CSFlags "ci" or an empty $CSFlags falls through to the normal delete path.
				if (appointmentType == "3" && 
					orgRepeat == "1" && 
					cSFlags.Length > 0 && !cSFlags.Contains('c'))
				{
					//This is because if the master instance of a repeated meeting is deleted, than this handler is handling every individual
					//instance creating a new session. Therefore we need a special treatment with this situation

					Log.Cti.TRACE("Repeat appointment (no parent instance) -> Do nothing with conferences on server, only start calendar sync");
					// Instead of touching server conferences, only a calendar sync is started for
					// this repeat instance.
					CCalendarSync.Instance.Start("Repeat appointment deleted.\nUID=" + uid + "\nSubject=" + subject);
					return;
				}
				
				//Get conference from server
				ATGuid userGuid = Configuration.UserSettings.MasterData.Guid;
				// Without the user's own guid, the moderator check cannot be made and nothing is
				// queued.
				if (userGuid.IsEmptyGuid)
				{
					Log.Cti.WARNING("Empty own user guid -> Cannot delete conference");
					return;
				}
				ATGuid moderatorGuid = default(ATGuid);
				// If the moderator string cannot be parsed, moderatorGuid keeps its default value
				// and goes through the same comparison.
				ATGuid.TryParse(a_guidModerator, ref moderatorGuid);
				// Only the moderator's deletion queues the conference; deletions by other users
				// leave it on the server.
				if (moderatorGuid != userGuid)
				{
					Log.Cti.TRACE(String.Format("Moderator of the conference is not the server user {0} -> Do nothing ", 
									 userGuid));
					return;
				}

				//Check if the docID is the same than in the original ModeratorSession
				//This is a special case when a conference is created with moderator opt dlg from a Notes appointment. 
				//Then a copy of the notes appointment is saved. Then the mail with the original appointment is removed.
				//This change is catched by the agent and this method is called. Then the conference would be deleted from the server if not skipped here.
				//=> This appointment copy can be recognised by checking the document fields 'tmpAction' and 'c4boriginalentryid'
				if (!string.IsNullOrEmpty(originalEntryId) && originalEntryId != uid)
				{
					// An empty originalEntryId, or one equal to the UID, lets the deletion
					// continue to the queue.
					Log.Cti.TRACE("Field 'c4boriginalentryid' found and originalEntryId != UID (copy of an appointment was deleted) -> Do nothing\nUID=" + uid + "\nOriginalEntryId=" + originalEntryId);
					return;
				}
				
				
				//Add conference to remove service		
				AddConferenceToDelete(a_guidConference, a_guidModerator, out a_errorMsg);
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "DeleteConference");
			}
		}

		/// <summary>
		/// Parses both guids and hands them to Conferencing.AddToDelete; a parse or queue failure
		/// is only logged, and a_errorMsg is empty on every return.
		/// </summary>
		private void AddConferenceToDelete(string a_guidConference, string a_guidModerator, out string a_errorMsg)
		{
			Log.Cti.TRACE(String.Format("Add conference {0} / {1} to delete-list, {2} ", 
							 a_guidConference, a_guidModerator, Configuration));

			a_errorMsg = string.Empty;

			try
			{
				Conferencing.AddToDelete(ATGuid.Parse(a_guidConference), ATGuid.Parse(a_guidModerator));
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "AddConferenceToDelete");
			}
		}

		/// <summary>
		/// Applies one attendee's reply: the member taken from tmpOwner is removed from or added to
		/// the server conference. It returns true on every path, including exceptions, which are
		/// reported only through a_errorMsg.
		/// </summary>
		private bool UpdateConferenceByMember(string a_guidConference, string a_guidModerator, 
											 object a_doc, bool a_bRemoveMember, out string a_errorMsg)
		{
			try
			{
				Log.Cti.TRACE(String.Format("MEMBER ACTION '{0}': conference={1}, moderator={2}", 
												(a_bRemoveMember ? "REMOVE MEMBER" : "ADD MEMBER"), a_guidConference, a_guidModerator));

				a_errorMsg = string.Empty;

				//Load required properties from notes appointment
				string appointmentType = ((System.Array)a_doc.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_doc, new Object[] { "AppointmentType" })).GetValue(0).ToString();
				string noticeType = ((System.Array)a_doc.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_doc, new Object[] { "NoticeType" })).GetValue(0).ToString();
				string subject = ((System.Array)a_doc.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_doc, new Object[] { "Subject" })).GetValue(0).ToString();
				string cSFlags = ((System.Array)a_doc.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_doc, new Object[] { "$CSFlags" })).GetValue(0).ToString();
				Log.Cti.TRACE(String.Format("Subject={0}", subject));
				Log.Cti.TRACE(String.Format("AppointmentType={0}, NoticeType={1}, CSFlags={2}", appointmentType, noticeType, cSFlags));

				//Check if a conference
				if (appointmentType != "3")
				{
					// Documents that are not AppointmentType "3" are skipped as successful.
					Log.Cti.TRACE("AppointmentType != 3 -> Do nothing");
					return true;
				}


				//Determine notes member		
				Array tmpOwner = ((System.Array)a_doc.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_doc, new Object[] { "tmpOwner" }));
				List<string> members = new List<string>();
				ResolveAndAddMembers(tmpOwner, members);
				members = members.Distinct().ToList();
				Log.Cti.TRACE(String.Format("Notes members='{0}'", string.Join("; ", members)));


				// Nothing is changed when resolution produced no usable address.
				if (members.Count == 0 || string.IsNullOrEmpty(members[0]))
				{
					Log.Cti.TRACE("Empty notes member -> Do nothing ");
					return true;
				}


				//Check necessary stuff
				if (!IsNotesIntegrationInstalled())
				{
					// The integration check runs only after the document fields were read, so
					// skipped documents never reach it.
					throw new Exception(ResX.NotesIntegrationNoInstalled);
				}

				
				//Check connection to conference server
				Log.Cti.TRACE("Check server connection");
				if (CConfiguration.Instance == null || CConfiguration.Instance.ClientConnector == null)
				{
					Log.Cti.ERROR(String.Format("Configuration={0} or ClientConnector is null", CConfiguration.Instance));
					throw new Exception(ResX.ConferenceServerNotConnected);
				}


				//Get conference from server
				Log.Cti.TRACE("Get conference from server");
				ATTSetupConference setupConf = Conferencing.Get(ATGuid.Parse(a_guidConference));

				
				//Check if conference already started, then forget it
				if (setupConf.Started)
				{
					// A conference that has started already keeps its member list.
					Log.Cti.TRACE("Conference already started -> Do nothing ");
					return true;
				}
				Log.Cti.TRACE(String.Format("Current conference members='{0}'",
								 String.Join("; ", setupConf.Members.SelectMany(x => x.EmailAddresses).ToList())));


				//Remove or add member
				bool bConfChanged = false;
				if (a_bRemoveMember)
				{
					Log.Cti.TRACE(String.Format("Remove member '{0}'", members[0]));
					// Every member whose address list contains the mailto URI is removed; e.g. 5
					// members with one match leave 4, and the differing counts mark the conference
					// as changed.
					int memberCount1 = setupConf.Members.Count;
					setupConf.Members.RemoveAll(x => x.EmailAddresses.Contains(new ATUri(members[0], ATUri.UriKind.Mailto)));
					int memberCount2 = setupConf.Members.Count;
					bConfChanged = (memberCount1 != memberCount2);
				}
				else
				{
					Log.Cti.TRACE(String.Format("Add member '{0}'", members[0]));
					ATUri uri = new ATUri(members[0], ATUri.UriKind.Mailto);
					// A member is added only if no existing member lists that address; the new
					// member is marked External, with its remaining constructor arguments null.
					if (!setupConf.Members.Exists(x => x.EmailAddresses.Contains(uri)))
					{
						ATTSetupConferenceMember newMember = new ATTSetupConferenceMember(null, uri, ATTSetupConferenceUser.External, null, null, null, null);
						setupConf.Members.Add(newMember);
						bConfChanged = true;
					}
				}

				// With no change the server is not called.
				if (!bConfChanged)
				{
					Log.Cti.TRACE("Conference members not changed -> Do nothing");
					return true;
				}
				

				//Conference must be updated
				Log.Cti.TRACE("Conference members changed -> Update conference on server");
				Conferencing.Update(setupConf);
				
				
				return true;
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "UpdateConferenceByMember");
				a_errorMsg = ex.Message;
				return true;
			}
		}

		/// <summary>
		/// Called when a Notes document changes. AppointmentType "3" with NoticeType "R" or "D"
		/// removes the replying member and "A" adds one; every other document goes through the
		/// moderator path, which may queue deletion or rewrite the server conference from the
		/// appointment. Errors return false with a_errorMsg.
		/// </summary>
		public bool UpdateConference([In] string a_guidConference, [In] string a_guidModerator, 
									 [In] object a_appointment, out string a_errorMsg)
		{
			Log.Cti.TRACE(String.Format("conference={0}, moderator={1}, {2} ",
							 a_guidConference, a_guidModerator, Configuration));

			a_errorMsg = string.Empty;

			try
			{
				//Load required properties from notes appointment
				string form = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "Form" })).GetValue(0).ToString();
				string appointmentType = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "AppointmentType" })).GetValue(0).ToString();
				string noticeType = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "NoticeType" })).GetValue(0).ToString();
				Log.Cti.TRACE(String.Format("Form={0}, AppointmentType={1}, NoticeType={2}", 
								 form, appointmentType, noticeType));

				
				// The member branch returns before the moderator fields below are read, so those
				// fields are needed only for moderator documents.
				if (appointmentType == "3")
				{
					if (noticeType == "R")
					{
						//Member removed!
						return UpdateConferenceByMember(a_guidConference, a_guidModerator, a_appointment, true, out a_errorMsg);
					}
					else if (noticeType == "D")
					{
						//Meeting invitation declined
						return UpdateConferenceByMember(a_guidConference, a_guidModerator, a_appointment, true, out a_errorMsg);
					}
					else if (noticeType == "A")
					{
						//New member!
						return UpdateConferenceByMember(a_guidConference, a_guidModerator, a_appointment, false, out a_errorMsg);
					}
				}

				
				// These fields are read with GetValue(0) as well, so a missing one throws and the
				// call returns false.
				string busyPriority = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "$BusyPriority" })).GetValue(0).ToString();
				string postedDate = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "PostedDate" })).GetValue(0).ToString();
				string subject = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "Subject" })).GetValue(0).ToString();
				string cSFlags = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "$CSFlags" })).GetValue(0).ToString();
				string refField = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "$Ref" })).GetValue(0).ToString();
				string tmpAction = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "tmpAction" })).GetValue(0).ToString();
				string orgRepeat = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "OrgRepeat" })).GetValue(0).ToString();
				string tmpActionType = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "tmpActionType" })).GetValue(0).ToString();
				string uid = Convert.ToString(a_appointment.GetType().InvokeMember("universalid", 
															BindingFlags.GetProperty, null, 
															a_appointment, null));
				Log.Cti.TRACE(String.Format("MODERATOR ACTION: Subject={0}, UID={1}", 
								 subject, uid));
				Log.Cti.TRACE(String.Format("AppointmentType={0}, NoticeType={1}, BusyPriority={2}, PostedDate={3}, CSFlags={4}, tmpAction={5}, ref={6}, orgRepeat={7}, tmpActionType={8}", 
								 appointmentType, noticeType, 
								 busyPriority, postedDate, cSFlags, tmpAction, 
								 refField, orgRepeat, tmpActionType));

				//Check if notes body
				if (form != "Appointment")
				{
					// Only documents of form "Appointment" can change a conference; other forms
					// return true untouched.
					Log.Cti.TRACE("Document (Form) must be an 'Appointment' -> Do nothing");
					return true;
				}

				//Check if conference should be deleted
				if (appointmentType == "3")
				{
					//Appointment canceled
					if (noticeType.Length >= 1 && noticeType[0] == 'C')
					{
						// Only the first character is tested, so a NoticeType of "C" or any value
						// starting with 'C' queues the conference for deletion.
						Log.Cti.TRACE("Appointment canceled (noticeType == C) -> Delete conference");
						AddConferenceToDelete(a_guidConference, a_guidModerator, out a_errorMsg);
						return true;
					}
					
					//Appointment removed/deleted
					if (tmpActionType.Length >= 1 && tmpActionType[0] == 'C')
					{
						// tmpActionType starting with 'C' is handled the same way as a cancel
						// notice.
						Log.Cti.TRACE("Appointment canceled (tmpActionType == C) -> Delete conference");
						AddConferenceToDelete(a_guidConference, a_guidModerator, out a_errorMsg);
						return true;
					}
				}
				
				
				//Check if we must do something
				if (string.IsNullOrEmpty(busyPriority))
				{
					// An empty $BusyPriority is treated as a draft unless $CSFlags contains 'c'
					// and tmpAction is not "2". Examples: flags "c" with tmpAction "2" stops,
					// flags "c" with tmpAction "1" continues, flags "" stops; a non-empty
					// $BusyPriority always continues.
					if (cSFlags.Contains('c'))
					{
						//This is a repeated appointment
						if (!string.IsNullOrEmpty(tmpAction) && tmpAction == "2")
						{
							//Repeat parent appointment
							Log.Cti.TRACE("Repeat parent appointment is a draft -> Do nothing");
							return true;
						}
						
						Log.Cti.TRACE("Repeat parent appointment is NOT a draft -> Continue");
					}
					else
					{
						Log.Cti.TRACE("Appointment is a draft -> Do nothing");
						return true;
					}
				}
				

				//Check necessary stuff
				ATGuid userGuid = Configuration.UserSettings.MasterData.Guid;
				// A missing own guid is not an error for the caller; the method returns true after
				// the warning.
				if (userGuid.IsEmptyGuid)
				{
					Log.Cti.WARNING("Empty own user guid -> Cannot update conference");
					return true;
				}
				//Only moderator is allowed to update conference
				ATGuid moderatorGuid = default(ATGuid);
				// As in DeleteConference, an unparsable moderator string is compared using the
				// default value of moderatorGuid.
				ATGuid.TryParse(a_guidModerator, ref moderatorGuid);
				// Only the moderator's own appointment may rewrite the server conference;
				// attendees' copies return true here.
				if (moderatorGuid != userGuid)
				{
					Log.Cti.TRACE(String.Format("Moderator of the conference is not the server user {0} -> Do nothing ", 
									 userGuid));
					return true;
				}
				// The draft and moderator checks above come first, so those cases return true
				// without needing the integration or server connection.
				if (!IsNotesIntegrationInstalled())
				{
					throw new Exception(ResX.NotesIntegrationNoInstalled);
				}

				
				//Check connection to conference server
				Log.Cti.TRACE("Check server connection");
				if (CConfiguration.Instance == null || CConfiguration.Instance.ClientConnector == null)
				{
					Log.Cti.ERROR(String.Format("Configuration={0} or ClientConnector is null", CConfiguration.Instance));
					throw new Exception(ResX.ConferenceServerNotConnected);
				}
				// Unlike the member path, the moderator path also requires the connector to be in
				// Connected state.
				if (CConfiguration.Instance.ClientConnector.State != ATConnectionState.Connected)
				{
					throw new Exception(ResX.ConferenceServerNotConnected);
				}


				//Get conference from server
				Log.Cti.TRACE("Get conference from server");
				ATTSetupConference setupConf = Conferencing.Get(ATGuid.Parse(a_guidConference));


				//Check appointment and conference
				Log.Cti.TRACE("Check conference and appointment");
				Array startTimeArr = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "StartDateTime" }));
				Array endTimeArr = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "EndDateTime" }));
				// Both times are converted to UTC because the conference times are compared with
				// them and then overwritten by them.
				DateTime startTime = Convert.ToDateTime(startTimeArr.GetValue(0)).ToUniversalTime();
				DateTime endTime = Convert.ToDateTime(endTimeArr.GetValue(0)).ToUniversalTime();

				//Get user language
				CultureInfo lang = CConfiguration.Instance.ClientConnector.ConnectionStateInfo.UserLanguage;

				//Get conference text language from appointment (updated by NO with moderator opt option because possible that display language is different than email text language)
				string confTextLang = string.Empty;
				// The text language stored in the appointment overrides the user language; an
				// empty value keeps the user language, and an unknown name or unreadable field
				// falls back to it through the catch. Example: "de" gives the specific culture
				// de-DE.
				try
				{
					confTextLang = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "c4bconferencetextlanguage" })).GetValue(0).ToString();
					if (string.IsNullOrEmpty(confTextLang))
					{
						confTextLang = string.Empty;
						Log.Cti.WARNING("Cannot get conference language from notes appointment");
					}
					else
					{
						lang = CultureInfo.CreateSpecificCulture(confTextLang);
					}
				}
				catch (Exception ex)
				{
					Log.Cti.WARNING(String.Format("Cannot create CultureInfo from conference language='{0}'. Exception {1}", confTextLang, ex));
					lang = CConfiguration.Instance.ClientConnector.ConnectionStateInfo.UserLanguage;
				}

				Log.Cti.TRACE(String.Format("New StartTime={0}, ExpectedEndTime={1}, Language={2} (from c4bconferencetextlanguage='{3}')", 
								 startTime.ToString("u"), endTime.ToString("u"), lang.TwoLetterISOLanguageName, confTextLang));

				//May be some participants added or removed
				Array reqLst = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "InetRequiredNames" }));
				Array optLst = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "InetOptionalNames" }));
				
				List<string> emailAddresses = new List<string>();
				AddMembers(reqLst, emailAddresses);
				AddMembers(optLst, emailAddresses);
				Log.Cti.TRACE(String.Format("Inet-Members='{0}'", String.Join("; ", emailAddresses)));
				
				Array arrReq = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "RequiredAttendees" }));
				Array arrOpt = ((System.Array)a_appointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_appointment, new Object[] { "OptionalAttendees" }));
			
				ResolveAndAddMembers(arrReq, emailAddresses);
				ResolveAndAddMembers(arrOpt, emailAddresses);
				// Inet and resolved addresses may overlap, so the combined list is deduplicated
				// before merging.
				emailAddresses = emailAddresses.Distinct().ToList();
				Log.Cti.TRACE(() => "Notes document emails:\n" + string.Join("; ", emailAddresses));


				// The update is skipped only when the merge added nobody, the conference is
				// active, and start, end, two-letter language, subject and sender all still match;
				// any single difference, e.g. a changed subject, leads to an update.
				if (!Conferencing.MergeMembersInConference(setupConf, emailAddresses))
				{
					if (setupConf.IsActive)
					{
						if (setupConf.StartTime.Equals(startTime))
						{
							if (setupConf.ExpectedEndTime.Equals(endTime) && setupConf.Culture.TwoLetterISOLanguageName == lang.TwoLetterISOLanguageName && setupConf.Subject.Equals(subject) && setupConf.Sender == ATTSetupConferenceSender.EmailClient)
							{
								Log.Cti.TRACE("Conference not changed -> Do nothing");
								return true;
							}
						}
					}
				}
				
				
				//Conference changed
				Log.Cti.TRACE(() => "Conference changed -> Update conference on server\nConference members:\n" + CConferencing.MembersToLogString(setupConf));
				// Marking the conference active and setting Sender to EmailClient are also what
				// let the next unchanged call take the skip branch above.
				setupConf.IsActive = true;
				setupConf.EntryID = uid;
				setupConf.StartTime = startTime;
				setupConf.ExpectedEndTime = endTime;
				setupConf.Culture = lang;
				setupConf.Subject = subject;
				setupConf.Sender = ATTSetupConferenceSender.EmailClient;
				Conferencing.Update(setupConf);
				// Every server update is followed by a calendar sync.
				CCalendarSync.Instance.Start("Appointment updated.\nUID=" + uid + "\nSubject=" + subject);
				
				return true;
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "UpdateConference");
				a_errorMsg = ex.Message;
				return false;
			}
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Creates a late-bound Notes session from its ProgID. If the ProgID is not registered,
		/// GetTypeFromProgID yields null and CreateInstance throws, so the method logs and returns
		/// null; callers release a returned session with ReleaseComObject.
		/// </summary>
		internal static object CreateNotesSession()
		{
			try
			{
				Log.Cti.TRACE("Create 'Notes.NotesSession'");
				object session;
            
				System.Type type = System.Type.GetTypeFromProgID("Notes.NotesSession");
            
				session = Activator.CreateInstance(type);
				if (session != null)
				{
					return session;
				}
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "Cannot CreateNotesSession");
			}
			return null;
		}

		/// <summary>
		/// Releases each given COM object; a null array or null entries are skipped, and release
		/// errors are ignored so cleanup in finally blocks cannot throw.
		/// </summary>
		internal static void ReleaseComObject(params object[] a_comObjects)
		{
			if (a_comObjects == null)
			{
				return;
			}

			foreach (object o in a_comObjects)
			{
				try
				{
					if (o != null)
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Copies entries that pass email validation, lowercased, without directory lookup or
		/// deduplication; all other entries are dropped.
		/// </summary>
		private void AddMembers(Array a_from, List<string> a_to)
		{
			foreach (object entry in a_from)
			{
				string email = Convert.ToString(entry);
				if (ATValidation.IsValidEmail(email))
				{
					a_to.Add(email.ToLower());
				}
			}
		}
		
		/// <summary>
		/// Resolves Notes names to lowercased internet addresses and appends them to a_to. Returns
		/// true for empty input or once every entry was tried, even if some failed; false only when
		/// no session exists or a session-level step throws, which callers treat as a signal to use
		/// the raw entries.
		/// </summary>
		private bool ResolveAndAddMembers(Array a_from, List<string> a_to)
		{
			// Null, zero length or a single null or empty entry count as nothing to resolve: e.g.
			// {""} returns true with nothing added, and no Notes session is opened.
			if (a_from == null || a_from.GetLength(0) == 0 || 
				(a_from.GetLength(0) == 1 && 
				string.IsNullOrEmpty(Convert.ToString(a_from.GetValue(0)))))
			{
				return true;
			}

			object session = null;
			object directory = null;
			try 
			{
				//Open Notes Session
				session = CreateNotesSession();
				// Without a session, false tells callers to fall back to the unresolved entries.
				if (session == null)
				{
					//Cannot connect to the Notes user manager
					return false;
				}
				Log.Cti.TRACE("Notes user=" + Convert.ToString(session.GetType().InvokeMember("CommonUserName", 
								 BindingFlags.GetProperty, null, session, null)));
                
				//Open NAB
				directory = session.GetType().InvokeMember("GetDirectory", 
										   BindingFlags.InvokeMethod, null, session, 
										   new Object[] { "" });
				if (directory == null)
				{
					throw new Exception("Cannot GetDirectory from NotesSession");
				}

				// Each entry has its own try block, so one failing name is logged and the rest are
				// still processed.
				foreach (object entry in a_from)
				{
					object name = null;
					Array inetAdr = null;
					try
					{
						string memberName = Convert.ToString(entry);
						if (string.IsNullOrEmpty(memberName))
						{
							continue;
						}
							
						string member = string.Empty;
						Log.Cti.TRACE(String.Format("Try to resolve '{0}'", memberName));

						//Check if member is an email
						if (ATValidation.IsValidEmail(memberName))
						{
							// An entry that already is a valid email is used directly, with no
							// directory lookup.
							member = memberName;
						}
						else
						{
							name = session.GetType().InvokeMember("CreateName",
											  BindingFlags.InvokeMethod, null, session,
											  new Object[] { memberName });

							//Canonical
							string canonical = string.Empty;
							// Lookup tries the canonical, abbreviated and common forms, then the
							// raw name; each later stage runs only while no result array exists,
							// and an exception resets the result to null so the next form is
							// tried.
							try
							{
								canonical = Convert.ToString(name.GetType().InvokeMember("Canonical",
															 BindingFlags.GetProperty, null, name,
															 null));
								Log.Cti.TRACE(String.Format("GetMailInfo by canonical name '{0}'", canonical));
								inetAdr = (Array)directory.GetType().InvokeMember("GetMailInfo",
															  BindingFlags.InvokeMethod, null,
															  directory,
															  new Object[] { canonical, false, true });
							}
							catch (Exception ex)
							{
								LogException_Warning(Log.Cti, ex, "Cannot resolve canonical name '" + canonical + "'");
								inetAdr = null;
							}

							//Abbreviated
							string abbreviated = string.Empty;
							try
							{
								if (inetAdr == null)
								{
									abbreviated = Convert.ToString(name.GetType().InvokeMember("Abbreviated",
																   BindingFlags.GetProperty, null, name,
																   null));
									Log.Cti.TRACE(String.Format("GetMailInfo by abbreviated name '{0}'", abbreviated));
									inetAdr = (Array)directory.GetType().InvokeMember("GetMailInfo",
																  BindingFlags.InvokeMethod, null,
																  directory,
																  new Object[] { abbreviated, false, true });
								}
							}
							catch (Exception ex)
							{
								LogException_Warning(Log.Cti, ex, "Cannot resolve abbreviated name '" + abbreviated + "'");
								inetAdr = null;
							}

							//Common
							string commonName = string.Empty;
							try
							{
								if (inetAdr == null)
								{
									commonName = Convert.ToString(name.GetType().InvokeMember("Common",
															   BindingFlags.GetProperty, null, name,
															   null));
									Log.Cti.TRACE(String.Format("GetMailInfo by common name '{0}'", commonName));
									inetAdr = (Array)directory.GetType().InvokeMember("GetMailInfo",
																  BindingFlags.InvokeMethod, null,
																  directory,
																  new Object[] { commonName, false, true });
								}
							}
							catch (Exception ex)
							{
								LogException_Warning(Log.Cti, ex, "Cannot resolve common name '" + commonName + "'");
								inetAdr = null;
							}

							//Memeber
							string memName = memberName;
							try
							{
								if (inetAdr == null)
								{
									Log.Cti.TRACE(String.Format("GetMailInfo by member name '{0}'", memName));
									inetAdr = (Array)directory.GetType().InvokeMember("GetMailInfo",
																  BindingFlags.InvokeMethod, null,
																  directory,
																  new Object[] { memName, false, true });
								}
							}
							catch (Exception ex)
							{
								LogException_Warning(Log.Cti, ex, "Cannot resolve member name '" + memName + "'");
								inetAdr = null;
							}
							
							if (inetAdr != null)
							{
								Log.Cti.TRACE("Get internet email address from MailInfo");
								// Element 7 of the GetMailInfo result is taken as the address, and
								// it still has to pass the email validation below.
								member = Convert.ToString(inetAdr.GetValue(7));
								string allVals = string.Empty;
								foreach (object val in inetAdr)
								{
									allVals = allVals + Convert.ToString(val) + ", ";
								}
								Log.Cti.TRACE(String.Format("Resolved: '{0}' -> {1}", member, allVals));
							}
							else
							{
								Log.Cti.WARNING(String.Format("Cannot resolve '{0}' or multiple matches in NotesDirectory exist", 
												  memberName));
								// An unresolved name falls back to the raw text, which is then
								// validated like a resolved value.
								member = memberName;
							}
							
							// Entries that do not end in a valid email are skipped, not added.
							if (!ATValidation.IsValidEmail(member))
							{
								Log.Cti.WARNING(String.Format("Internet email address is empty or invalid: '{0}'", member));
								continue;
							}
						}
						
						Log.Cti.TRACE(String.Format("Add internet email address '{0}'", member));
						a_to.Add(member.ToLower());
					}
					catch (Exception ex)
					{
						LogException_Warning(Log.Cti, ex, "Cannot ResolveAndAddMembers");
					}
					finally
					{
						// The per-entry name object is released even when the entry failed or was
						// skipped.
						ReleaseComObject(name);
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Cti, ex, "Cannot ResolveAndAddMembers");
				return false;
			}
			finally
			{
				// Directory and session are released on every exit, including the early false
				// return, where both are still null and skipped.
				ReleaseComObject(directory, session);
			}
		}
		
		/// <summary>
		/// Returns true without checking anything, so every "not installed" branch in this class is
		/// passed.
		/// </summary>
		private static bool IsNotesIntegrationInstalled()
		{
			return true;
		}

		private static bool IsNotesIntegrationInstalledSaveOld()
		{
			try
			{
				RegistryKey hklm = Registry.LocalMachine;
				RegistryKey regKey = hklm.OpenSubKey("Software\\CALBEREL\\Xphone50", false);
				if (regKey != null)
				{
					return regKey.GetValue("FEATURE_NOTESINTEGRATION", string.Empty).ToString() == "1";
				}

				return false;
			}
			catch (Exception ex)
			{
				LogException_Error(Log.Common, ex, "Cannot read registry " + "Software\\CALBEREL\\Xphone50");
				return false;
			}
		}

		/// <summary>
		/// Writes one warning for the exception and one for its direct inner exception; deeper
		/// inner exceptions are not logged, and a null exception writes nothing.
		/// </summary>
		internal static void LogException_Warning(IATLog a_log, Exception a_ex, string a_msg)
		{
			if (a_ex == null)
			{
				return;
			}
			a_log.WARNING(String.Format("{0}. Exception {1}: {2}. Stack: {3}",
							a_msg, a_ex.GetType(), a_ex.Message, a_ex.StackTrace));
			if (a_ex.InnerException != null)
			{
				a_log.WARNING(String.Format("InnerException {0}: {1}. Stack: {2}",
								a_ex.InnerException.GetType(), a_ex.InnerException.Message, a_ex.InnerException.StackTrace));
			}
		}
		
		/// <summary>
		/// Same layout as LogException_Warning, written at error level.
		/// </summary>
		internal static void LogException_Error(IATLog a_log, Exception a_ex, string a_msg)
		{
			if (a_ex == null)
			{
				return;
			}
			a_log.ERROR(String.Format("{0}. Exception {1}: {2}. Stack: {3}",
							a_msg, a_ex.GetType(), a_ex.Message, a_ex.StackTrace));
			if (a_ex.InnerException != null)
			{
				a_log.ERROR(String.Format("InnerException {0}: {1}. Stack: {2}",
								a_ex.InnerException.GetType(), a_ex.InnerException.Message, a_ex.InnerException.StackTrace));
			}
		}

		/// <summary>
		/// Create a new file and write the given text. Delete this file after a_deleteAfterSec seconds. Use for HTML body output.
		/// Returns empty string if the operation failed.
		/// </summary>
		private string CreateTextTempFile(string a_text, int a_deleteAfterSec)
		{
			string fileFullName = string.Empty;

			try
			{
				//Create file
				string fileName = Path.GetTempFileName();
				// GetTempFileName has already created an empty file with a unique name in the
				// user's temp folder.
				Log.Cti.TRACE(String.Format("Write html body to file {0}", fileName));
				File.WriteAllText(fileName, a_text, Encoding.UTF8);
				// The path is returned only after the text was written in full.
				fileFullName = fileName;

				//Delete after timeout
				Task.Delay(a_deleteAfterSec * 1000).
					 ContinueWith((a_task) => 
					 {
						 // The delay is not awaited, so the path is returned at once and the
						 // delete runs later on a pool thread; e.g. a_deleteAfterSec 10 gives a
						 // 10000 ms delay.
						 try
						 {
							 File.Delete(fileName);
						 }
						 catch (Exception ex)
						 {
							 LogException_Warning(Log.Cti, ex, "CreateTextTempFile, cannot delete file");
						 }
					 });
			}
			catch (Exception ex)
			{
				LogException_Warning(Log.Cti, ex, "CreateTextTempFile, cannot write text to file");
			}

			// Empty when creating or writing the file failed.
			return fileFullName;
		}

		#endregion
	}
}
