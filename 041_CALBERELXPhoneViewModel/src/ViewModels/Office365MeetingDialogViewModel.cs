/*
 * Backs a meeting scheduling dialog. Its start and end pickers each offer 48 half-hour slots, and
 * any time written into the timestamp properties is moved onto one of those slots. The chosen
 * date, time, subject and language are assembled into a conference request, which is sent only
 * while the client connection reports Connected. Assigning ReminderModel watches the reminder,
 * searches its contact, and then builds a toolbar whose commands are tagged as coming from the
 * event dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;

using Res = CALBEREL.XPhone.Properties.Resource;

using GalaSoft.MvvmLight.Command;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
	public class Office365MeetingDialogViewModel : ViewModel
	{
		#region Fields

		private Languages m_language;
		private string m_windowTitle;
		private string m_errorMessage;

		/// <summary>
		/// Holds the picker items exactly as they are bound. The matching ...ForSearch lists are
		/// sorted copies that only the slot lookup uses.
		/// </summary>
		private IReadOnlyList<object> m_endTimeStamps;

		private IReadOnlyList<object> m_startTimeStamps;

		private List<string> m_startTimeStampsForSearch;

		private List<string> m_endTimeStampsForSearch;

		private object m_selectedStartTimeInDropdown;
		private object m_selectedEndTimeInDropdown;

		private string m_starttimeStamp;

		private string m_endtimeStamp;

		private string m_startDate;

		private string m_endDate;

		private string m_subject;

		/// <summary>
		/// Holds its sources weakly. It is re-pointed at each new ReminderModel and disposed in
		/// Cleanup.
		/// </summary>
		readonly ATPropertyObserver m_observer
		= ATPropertyObserver.Create (ATPropertyObserver.SourceReference.Weak);

		#endregion Fields


		#region Ctor.

		/// <summary>
		/// Each list is a separate new instance, so the reference-equality guard in the setters
		/// always lets these first assignments through and builds both search lists before any
		/// selection is made.
		/// </summary>
		public Office365MeetingDialogViewModel ()
		{
			WindowTitle = Res.Office365MeetingWindowTitle;

			StartTimeStamps = new List<string> (CreateTimestamps ());
			EndTimeStamps = new List<string> (CreateTimestamps ());
			Language = Languages.German;
		}

		#endregion Ctor.


		#region Public

		public Languages Language
		{
			get => m_language;
			set
			{
				m_language = value;
				RaisePropertyChanged (() => Language);
			}
		}


		public string WindowTitle
		{
			get => m_windowTitle;
			set
			{
				m_windowTitle = value;
				RaisePropertyChanged (() => WindowTitle);
			}
		}

		public string Subject
		{
			get => m_subject;
			set => Set (() => Subject, ref m_subject, value);
		}

		public IReadOnlyList<object> StartTimeStamps
		{
			get => m_startTimeStamps;
			private set
			{
				// This compares by reference, because List does not override Equals, so a new list
				// with equal items still replaces the old one.
				if ( Equals (m_startTimeStamps, value) )
					return;

				m_startTimeStamps = value;

				// Ordering the zero-padded "hh:mm" strings as strings also puts them in time
				// order, which the bracketing search in FindNextAvailableStartTime relies on.
				m_startTimeStampsForSearch =
					value.Cast<string> ()
						.OrderBy (a_s => a_s)
						.ToList ();

				RaisePropertyChanged (() => StartTimeStamps);
			}
		}

		public IReadOnlyList<object> EndTimeStamps
		{
			get => m_endTimeStamps;
			private set
			{
				if ( Equals (m_endTimeStamps, value) )
					return;

				m_endTimeStamps = value;

				m_endTimeStampsForSearch =
					value.Cast<string> ()
						.OrderBy (a_s => a_s)
						.ToList ();

				RaisePropertyChanged (() => EndTimeStamps);
			}
		}

		public string StartTimeStamp
		{
			get => m_starttimeStamp;
			set
			{
				if ( m_starttimeStamp == value )
					return;

				m_starttimeStamp = value;
				// The dropdown setter may move the value onto a slot, so
				// SelectedStartTimeInDropdown can differ from StartTimeStamp when the typed time
				// is not a half-hour mark.
				SelectedStartTimeInDropdown = value;
				RaisePropertyChanged (() => StartTimeStamp);
			}
		}

		public string EndTimeStamp
		{
			get => m_endtimeStamp;
			set
			{
				if ( m_endtimeStamp == value )
					return;

				m_endtimeStamp = value;
				SelectedEndTimeInDropdown = value;
				RaisePropertyChanged (() => EndTimeStamp);
			}
		}

		public string StartDate
		{
			get => m_startDate;
			set => Set (() => StartDate, ref m_startDate, value);
		}

		public string EndDate
		{
			get => m_endDate;
			set => Set (() => EndDate, ref m_endDate, value);
		}

		/// <summary>
		/// The incoming value is replaced by a slot from the sorted list before it is stored, so
		/// the binding always receives a listed item.
		/// </summary>
		public object SelectedStartTimeInDropdown
		{
			get => m_selectedStartTimeInDropdown;
			set
			{
				var time = FindNextAvailableStartTime (value);
				Set (() => SelectedStartTimeInDropdown, ref m_selectedStartTimeInDropdown, time);
			}
		}

		public object SelectedEndTimeInDropdown
		{
			get => m_selectedEndTimeInDropdown;
			set
			{
				var time = FindNextAvailableEndTime (value);
				Set (() => SelectedEndTimeInDropdown, ref m_selectedEndTimeInDropdown, time);
			}
		}

		public string ErrorMessage
		{
			get => m_errorMessage;
			set => Set (() => ErrorMessage, ref m_errorMessage, value);
		}

		public ICommand CreateMeetingCommand
		{
			get { return m_createMeetingCommand ?? (m_createMeetingCommand = new RelayCommand<Window> (CreateMeetingAndSubmitToOffice365)); }
		}

		public ICommand ClearSubjectCommand
		{
			get { return m_clearSubjectCommand ?? (m_clearSubjectCommand = new RelayCommand (ClearSubject)); }
		}
		#endregion


		private void CreateMeetingAndSubmitToOffice365(Window a_window)
		{

		}
		/// <summary>
		/// Times the user left unset or wrote in a form that cannot be parsed stay at
		/// default(DateTime). Any exception, including one from the send, is logged and not
		/// rethrown.
		/// </summary>
		private async Task CreateMeeting()
		{
			try
			{
				DateTime start, end;
				start = default (DateTime);
				end = default (DateTime);

				var culture = new CultureInfo ("en");

				// Only the meeting culture comes from Language. Date parsing below still uses the
				// current thread culture.
				switch ( Language )
				{
					case Languages.German:
						culture = new CultureInfo ("de");
						break;
					case Languages.French:
						culture = new CultureInfo ("fr");
						break;
					case Languages.Italian:
						culture = new CultureInfo ("it");
						break;
					default:
						culture = new CultureInfo ("en");
						break;
				}

				ATUri uri = new ATUri (MasterViewModel.Instance.ClientConnector.ConnectionStateInfo.UserInfo.UcUsername);
				// The current user is the owner member. All four master-data phone numbers are
				// offered as possible caller numbers.
				ATTSetupConferenceMember conferenceMember = new ATTSetupConferenceMember (null, uri, ATTSetupConferenceUser.XPhoneOwner, null, null, null, null);
				conferenceMember.PossibleFromNumbers.Add (new ATTCallNumber (MasterViewModel.Instance.Configuration.MasterData.TelephoneNumber));
				conferenceMember.PossibleFromNumbers.Add (new ATTCallNumber (MasterViewModel.Instance.Configuration.MasterData.MobileTelephoneNumber));
				conferenceMember.PossibleFromNumbers.Add (new ATTCallNumber (MasterViewModel.Instance.Configuration.MasterData.HomeOfficeNumber));
				conferenceMember.PossibleFromNumbers.Add (new ATTCallNumber (MasterViewModel.Instance.Configuration.MasterData.HomePhoneNumber));

				DateTime startResult;
				// Date and slot are joined with a space, for example "12.05.2025" + " " + "10:30",
				// and parsed with current-culture rules.
				if ( !string.IsNullOrEmpty (StartDate) && !string.IsNullOrEmpty (StartTimeStamp) && DateTime.TryParse (StartDate + " " + StartTimeStamp, out startResult) )
					start = startResult;

				DateTime endResult;
				if ( !string.IsNullOrEmpty (EndDate) && !string.IsNullOrEmpty (EndTimeStamp) && DateTime.TryParse (EndDate + " " + EndTimeStamp, out endResult) )
					end = endResult;
				ATTSetupConference conference = new ATTSetupConference (null, null);
				conference.Sender = ATTSetupConferenceSender.XPhoneClient;
				conference.SendMailFlags = ATTSetupConferenceSendMail.All;
				conference.StartTime = start;
				conference.ExpectedEndTime = end;
				conference.Culture = culture;
				conference.Subject = Subject;
				conference.Members.Add (conferenceMember);

				// When the client is not connected, or no contract wrapper is obtained, the built
				// conference is simply discarded.
				if ( MasterViewModel.Instance.ClientConnector.ConnectionStateInfo.ConnectionState == ATConnectionState.Connected )
				{
					var conferenceContract = ATContractWrapper<IConferenceContract>.Create (MasterViewModel.Instance.ClientConnector.Unity);
					if ( conferenceContract != null )
					{
						await conferenceContract.Interface.SetConferenceAsync (conference).ContinueWithThreadPool (false);
					}
				}
			} catch (Exception e) { Logger.ERROR (() => e); }
		}

		#region Properties
		ICommand m_createMeetingCommand;
		ICommand m_clearSubjectCommand;

		XPReminderEntry m_reminderModel;

		IReadOnlyList<XPCommand> m_toolbarCommands;

		/// <summary>
		/// Every assignment, including one with the same entry, reruns Initialize, which
		/// re-attaches the observer and rebuilds the toolbar.
		/// </summary>
		public XPReminderEntry ReminderModel
		{
			get => m_reminderModel;
			set
			{
				m_reminderModel = value;
				RaisePropertyChanged (() => ReminderModel);

				Initialize ();
			}
		}

		/// <summary>
		/// Returns the first sorted slot s[i] with s[i-1] &lt; time &lt;= s[i]. For example,
		/// "10:15" lies between "10:00" and "10:30", so it gives "10:30". Times at or before the
		/// first slot, after "23:30", or null (null compares lowest) fall through to s[0], which is
		/// "00:00". The list must be non-empty.
		/// </summary>
		private object FindNextAvailableStartTime(object a_time)
		{
			string time = a_time as string;
			// With a single slot there is no pair to bracket, so that slot is the only answer.
			if (m_startTimeStampsForSearch.Count == 1)
				return m_startTimeStampsForSearch [0];

			for ( var i = 1; i < m_startTimeStampsForSearch.Count; i++ )
			{
				if ( string.Compare (m_startTimeStampsForSearch [i - 1], time, StringComparison.CurrentCulture) < 0
					&& string.Compare (m_startTimeStampsForSearch [i], time, StringComparison.CurrentCulture) >= 0 )
					return m_startTimeStampsForSearch [i];
			}

			return m_startTimeStampsForSearch [0];
		}

		/// <summary>
		/// Same bracketing search as FindNextAvailableStartTime, run over the end-time list.
		/// </summary>
		private object FindNextAvailableEndTime (object a_time)
		{
			var time = a_time as string;
			if ( m_endTimeStampsForSearch.Count == 1 )
				return m_endTimeStampsForSearch [0];

			//All other cases
			for ( var i = 1 ; i < m_endTimeStampsForSearch.Count ; i++ )
			{
				if ( string.Compare (m_endTimeStampsForSearch [i - 1], time, StringComparison.CurrentCulture) < 0
					&& string.Compare (m_endTimeStampsForSearch [i], time, StringComparison.CurrentCulture) >= 0 )
					return m_endTimeStampsForSearch [i];
			}

			return m_endTimeStampsForSearch [0];
		}

		private void Validate()
		{
		}

		private void ClearSubject()
		{
			Subject = null;
		}
		/// <summary>
		/// Runs as async void, so callers cannot await it. A failed contact search is logged, and
		/// the toolbar is still built afterwards.
		/// </summary>
		private async void Initialize ()
		{
			m_observer.ClearSource ();

			m_observer.AddSource (ReminderModel);

			try
			{
				await ReminderModel.SearchContactAsync ();
			} catch (Exception exc)
			{
				Logger.ERROR (exc);
			}

			CreateToolbar ();
		}

		/// <summary>
		/// The toolbar is built for the current ReminderModel. Any failure here is only logged as a
		/// warning, and ToolbarCommands keeps its previous value.
		/// </summary>
		private void CreateToolbar ()
		{
			try
			{
				var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPReminderEntry>
				(
					XPCommandToolbarId.ReminderWindow,
					beforeExecute: ReminderDialogToolbar_BeforeExecute
				);

				toolbar.GetCommands (ReminderModel, true);

				ToolbarCommands = toolbar.Collection;
			} catch (Exception e)
			{
				MasterViewModel.Instance.Logger.WARNING (e);
			}
		}
		/// <summary>
		/// Marks each command run from this toolbar with the dialog as its source, so that error
		/// handlers can filter by origin.
		/// </summary>
		private static void ReminderDialogToolbar_BeforeExecute (XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			a_command.SetCommandData ("CommandExecutionSource", XPhone.Classes.CommonDeclarations.CommandExecutionSource.EventDialog);
		}
		/// <summary>
		/// Prefers DisplayName, then the company field, then the Other2 field. Returns an empty
		/// string when none of them yields text; otherwise the value is inserted into the
		/// prefilled-subject template.
		/// </summary>
		private static string GetPrefilledSubject (XPContact a_xpContact)
		{
			string displayValue;

			if ( !String.IsNullOrEmpty (a_xpContact.DisplayName) )
				displayValue = a_xpContact.DisplayName;
			else
			{
				displayValue = ((VDCField) a_xpContact.BaseContact.CnoCompany)?.RawValue
					?? ((VDCField) a_xpContact.BaseContact.CnoOther2)?.RawValue;
			}

			return (!String.IsNullOrEmpty (displayValue) ? String.Format (Res.ReminderDialog_PrefilledSubjectTemplate, displayValue ?? "") : "");
		}

		/// <summary>
		/// Yields 48 strings in order, from "00:00", "00:30" through "23:30". For example, i = 9
		/// gives "09:00" and then "09:30".
		/// </summary>
		private static IEnumerable<string> CreateTimestamps()
		{
			for (var i = 0; i < 24; i++)
			{
					yield return GetLocalTime(TimeSpan.FromHours(i));
					yield return GetLocalTime(TimeSpan.FromHours(i) + TimeSpan.FromMinutes(30));
			}
		}
		/// <summary>
		/// The "hh" specifier of a TimeSpan gives zero-padded hours 00–23, so the output does not
		/// depend on the culture passed.
		/// </summary>
		private static string GetLocalTime(TimeSpan a_time)
		{
			return a_time.ToString(@"hh\:mm", CultureInfo.CurrentUICulture);
		}

		public IReadOnlyList<XPCommand> ToolbarCommands
		{
			get { return m_toolbarCommands; }
			private set { Set (() => ToolbarCommands, ref m_toolbarCommands, value); }
		}

		/// <summary>
		/// Runs the first toolbar command whose id matches.
		/// </summary>
		async Task TryExecuteCommandAsync (ATCommandId a_cmdId)
		{
			var cmd = ToolbarCommands.FirstOrDefault (a_c => a_c.CommandId == a_cmdId);
			await cmd.ExecuteAsync ();
		}

		#endregion Properties

		/// <summary>
		/// The observer is disposed before the base cleanup, which stops its handlers from firing
		/// on a torn-down view model.
		/// </summary>
		public override void Cleanup ()
		{
			m_observer.SmartDispose ();

			base.Cleanup ();
		}

	}
}
