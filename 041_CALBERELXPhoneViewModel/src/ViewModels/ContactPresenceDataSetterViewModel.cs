using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
	public sealed partial class ContactPresenceDataSetterViewModel : ViewModel, System.ComponentModel.IDataErrorInfo
	{

		#region Fields

		//##########################################################################
		#region Fields

		private bool m_isInitialized, m_isDirty;
		private XPUserPresence m_userPresence;
		private XPContact m_contact;
		private string m_title;
		private ICommand m_saveChangesCommand;
		private ICommand m_cancelCommand;
		private IReadOnlyList<AUPAppointmentStatus> m_presenceStatusList;
		private AUPAppointmentStatus m_selectedPresenceStatus;
		private string m_info;
		private DateTime m_startDate;
		private object m_timeStamp;
		private string m_displayTimeStamp;
		private IReadOnlyList<object> m_timeStamps;
		private IReadOnlyList<AUPCallForwardingAction> m_callForwardingActions;
		private AUPCallForwardingAction m_selectedCallForwardingAction;
		private IReadOnlyList<XPCallNumber> m_callNumbers;
		private XPCallNumber m_selectedCallNumber;
		private string m_displayNumber;
		private string m_errorMessage;
		private bool m_changeOnPresenceChangesFirstTime = true;
		#endregion
		//##########################################################################

		#endregion

		#region Internal Initialization

		/// <summary>
		/// Public ctor
		/// </summary>
		public ContactPresenceDataSetterViewModel ()
		{
			// Write to log
			Logger.TRACE ("ContactPresenceDataSetterViewModel constructed");
		}

		#endregion

		#region Internal Properties

		public XPContact Contact
		{
			get => m_contact;
			set
			{
				if (Equals (m_contact, value)) return;
				if (value == null) return;
				// In the designer no contact is stored and no initialization runs.
				if (IsInDesignModeStatic) return;

				// Store value
				m_contact = value;

				// Signal data change
				RaisePropertyChanged (() => Contact);

				// Any failure while loading the contact is shown as ErrorMessage rather than
				// thrown to the binding.
				try
				{
					// Select the page title
					if (m_contact.BaseContact == null)
						// No contact
						Title = Resource.ContactPresenceDataSetter_Title;
					else
					{
						// Combine presence name with XPhone basic title
						Title = string.Format ("{0} - {1}", Resource.ContactPresenceDataSetter_Title, m_contact.DisplayName);

						// Update display properties
						Info = Contact.PresenceStatusText;
						// This runs before m_isInitialized is set, so the dialog does not become
						// dirty and the first-time flag is consumed here.
						SelectedPresenceStatus = Contact.PresenceStatus;

						SelectedCallForwardingAction = AUPCallForwardingAction.NoChange;
						// Setting StartDate already calls RefreshTimeStamps, but only when the
						// value changes, so the explicit call below makes sure the list is built.
						StartDate = DateTime.Now;
						RefreshTimeStamps ();
						CallNumbers = GetCallNumbers (m_contact);

						// Use default info if none was written
						if (string.IsNullOrWhiteSpace (Info))
							Info = SelectedPresenceStatus.Name;
					}

					// Mark as initialized
					m_isInitialized = true;
				}
				catch (Exception exc)
				{
					ErrorMessage = exc.GetDetailedMessage (Logger);
				}
			}
		}

		/// <summary>
		/// Contains own presence data
		/// </summary>
		public XPUserPresence UserPresence
		{
			get => m_userPresence;
			set
			{
				if (Equals (m_userPresence, value)) return;
				if (value == null) return;
				if (IsInDesignModeStatic) return;

				// Store value
				m_userPresence = value;

				// Signal data change
				RaisePropertyChanged (() => UserPresence);

				try
				{
					// Adjust list of presence status to wrap in other ViewModels
					var activeStatusList = m_userPresence.StatusList.Where (a_status =>
					{
						if (!a_status.Active)
							return false;

						if (a_status.Flags.HasFlag (AUPStatusFlags.NotSettable))
							return false;

						if (a_status.Flags.HasFlag (AUPStatusFlags.Cascading))
							return false;

						return true;
					});
					// Wrapped with the current synchronization context, so this setter is expected
					// to run on the UI thread.
					PresenceStatusList = new ATReadOnlyObservableCollectionVM<AUPAppointmentStatus> (activeStatusList, SynchronizationContext.Current);

					// Adjust list of call forwarding caps to wrap in other ViewModels
					CallForwardingActions = new List<AUPCallForwardingAction> (m_userPresence.CallForwardingCaps.Where (
						a_c => a_c != AUPCallForwardingAction.SimultaneousRinging && a_c != AUPCallForwardingAction.HuntGroup));
				}
				catch (Exception exc)
				{
					ErrorMessage = exc.GetDetailedMessage (Logger);
				}
			}
		}

		/// <summary>
		/// Shows the dialog's title
		/// </summary>
		public string Title
		{
			get => m_title;
			internal set
			{
				if (m_title == value) return;
				m_title = value;
				RaisePropertyChanged (() => Title);
			}
		}

		/// <summary>
		/// Contains the presence status selection
		/// </summary>
		public IReadOnlyList<AUPAppointmentStatus> PresenceStatusList
		{
			get => m_presenceStatusList;
			private set
			{
				if (Equals (m_presenceStatusList, value)) return;
				m_presenceStatusList = value;
				RaisePropertyChanged (() => PresenceStatusList);
			}
		}

		// Contains the selected Name of the presence status
		public AUPAppointmentStatus SelectedPresenceStatus
		{
			get => m_selectedPresenceStatus;
			set
			{
				if (Equals (m_selectedPresenceStatus, value)) return;
				m_selectedPresenceStatus = value;
				RaisePropertyChanged (() => SelectedPresenceStatus);

				// Signal dirty only if we have already been initialized
				m_isDirty = m_isInitialized;

				// We skip the auto-change of text only once
				if (!m_changeOnPresenceChangesFirstTime)
					Info = m_selectedPresenceStatus.Name;
				// The first assignment, made from the Contact setter, keeps the contact's own note
				// text; every later status change overwrites Info with the status name.
				m_changeOnPresenceChangesFirstTime = false;
			}
		}

		/// <summary>
		/// Contains the presence information 
		/// </summary>
		public string Info
		{
			get => m_info;
			set
			{
				if (m_info == value) return;
				m_info = value;
				RaisePropertyChanged (() => Info);

				// Signal dirty only if we have already been initialized
				m_isDirty = m_isInitialized;
			}
		}

		/// <summary>
		/// Specifies the date when the chosen presence mode should be active
		/// </summary>
		public DateTime StartDate
		{
			get => m_startDate;
			set
			{
				if (m_startDate == value) return;
				m_startDate = value;
				RaisePropertyChanged (() => StartDate);

				// Signal dirty only if we have already been initialized
				m_isDirty = m_isInitialized;

				RefreshTimeStamps ();
			}
		}

		/// <summary>
		/// Contains the time range the presence status should be displayed
		/// </summary>
		public object TimeStamp
		{
			get => m_timeStamp;
			set
			{
				if (m_timeStamp == value) return;
				m_timeStamp = value;
				RaisePropertyChanged (() => TimeStamp);

				// Signal dirty only if we have already been initialized
				m_isDirty = m_isInitialized;

				// A null value keeps the current display string; otherwise the display string is
				// derived from the selected entry so TryParsePeriod gets both.
				if (value != null)
					DisplayTimeStamp = new XPPresenceDurationToStringConverter ().Convert (value, value.GetType (), null, null) as string;
			}
		}

		/// <summary>
		/// Contains the displayed time range the presence status should be shown
		/// </summary>
		public string DisplayTimeStamp
		{
			get => m_displayTimeStamp;
			set
			{
				if (m_displayTimeStamp == value) return;
				m_displayTimeStamp = value;
				RaisePropertyChanged (() => DisplayTimeStamp);

				// Signal dirty only if we have already been initialized
				m_isDirty = m_isInitialized;
			}
		}

		/// <summary>
		/// Contains a list with the available time range strings
		/// </summary>
		public IReadOnlyList<object> TimeStamps
		{
			get => m_timeStamps;
			private set
			{
				if (Equals (m_timeStamps, value)) return;
				m_timeStamps = value;
				RaisePropertyChanged (() => TimeStamps);
			}
		}

		/// <summary>
		/// Contains the list of supported call forwarding actions
		/// </summary>
		public IReadOnlyList<AUPCallForwardingAction> CallForwardingActions
		{
			get => m_callForwardingActions;
			private set
			{
				if (Equals (m_callForwardingActions, value)) return;
				m_callForwardingActions = value;
				RaisePropertyChanged (() => CallForwardingActions);
			}
		}

		/// <summary>
		/// Contains the selected call forwarding action
		/// </summary>
		public AUPCallForwardingAction SelectedCallForwardingAction
		{
			get => m_selectedCallForwardingAction;
			set
			{
				if (m_selectedCallForwardingAction == value) return;
				m_selectedCallForwardingAction = value;
				RaisePropertyChanged (() => SelectedCallForwardingAction);

				// Signal dirty only if we have already been initialized
				m_isDirty = m_isInitialized;
			}
		}

		/// <summary>
		/// Contains the list of available call destinations
		/// </summary>
		public IReadOnlyList<XPCallNumber> CallNumbers
		{
			get => m_callNumbers;
			private set
			{
				if (Equals (m_callNumbers, value)) return;
				m_callNumbers = value;
				RaisePropertyChanged (() => CallNumbers);
			}
		}

		/// <summary>
		/// Contains the available selection of call destinations
		/// </summary>
		public XPCallNumber SelectedCallNumber
		{
			get => m_selectedCallNumber;
			set
			{
				if (Equals (m_selectedCallNumber, value)) return;
				m_selectedCallNumber = value;
				RaisePropertyChanged (() => SelectedCallNumber);

				// Signal dirty only if we have already been initialized
				m_isDirty = m_isInitialized;

				// A null selection keeps the text box; otherwise the text box is overwritten with the
				// chosen number, replacing any typed value.
				if (m_selectedCallNumber != null)
					DisplayNumber = m_selectedCallNumber.DisplayNumber;
			}
		}

		/// <summary>
		/// Contains a text box to provide other destination numbers
		/// </summary>
		public string DisplayNumber
		{
			get => m_displayNumber;
			set
			{
				if (m_displayNumber == value) return;
				m_displayNumber = value;
				RaisePropertyChanged (() => DisplayNumber);
				// Unlike the other setters this marks dirty even before initialization, so typing
				// a number always enables saving.
				m_isDirty = true;
			}
		}

		/// <summary>
		/// Holds our error message
		/// </summary>
		public string ErrorMessage
		{
			get => m_errorMessage;
			internal set
			{
				if (m_errorMessage == value) return;
				m_errorMessage = value;
				RaisePropertyChanged (() => ErrorMessage);
			}
		}

		/// <summary>
		/// Takes over changes
		/// </summary>
		public ICommand SaveChangesCommand
		{
			get
			{
				// The save command is enabled only while m_isDirty is true; Cleanup resets it, so
				// a closed dialog cannot save again.
				return m_saveChangesCommand ?? (m_saveChangesCommand = new RelayCommand<Window> (async a_wnd => await SaveChangesAsync (a_wnd), a_window => m_isDirty));
			}
		}

		/// <summary>
		/// Rejects changes
		/// </summary>
		public ICommand CancelCommand
		{
			get
			{
				return m_cancelCommand ?? (m_cancelCommand = new RelayCommand<Window> (Cancel));
			}
		}

		#endregion

		#region Internal Functions

		/// <summary>
		/// Returns null when the contact has no number list; otherwise a new list of CTI and
		/// voicemail numbers only, which may be empty.
		/// </summary>
		private static IReadOnlyList<XPCallNumber> GetCallNumbers (XPContact a_contact)
		{
			// Select only CTI and voicemail destinations
			var callnumberlist = a_contact.CallNumbers;
			if (callnumberlist is null) return null;
			var numbers = new List<XPCallNumber> (callnumberlist.Where (a_c => a_c.IsCTI || a_c.IsVoicemail));
			return new List<XPCallNumber> (numbers);
		}

		private async Task SaveChangesAsync (Window a_window)
		{
			try
			{
				// Create call forwarding data to be used only if configured - ignoring the wrong use cases
				var callForwarding = new AUPCallForwarding
				{
					Enabled = true,
					ForwardingAction = SelectedCallForwardingAction,
					ForwardingNumber = (SelectedCallNumber != null) ? SelectedCallNumber.DisplayNumber : DisplayNumber,
				};

				// Choose one of those types for the display of this presence status
				DateTime? endTime = null;
				AUPStatusDurations? statusDurations = null;
				// On failure nothing is sent and the window stays open with the parse error shown;
				// on success exactly one of duration or end time is set.
				if (PresenceDisplayHelper.TryParsePeriod (StartDate, DisplayTimeStamp, TimeStamp, out var endTimeOrDuration, out var errorMessage))
				{
					// Is it a common duration name?
					if (endTimeOrDuration is AUPStatusDurations)
					{
						var duration = (AUPStatusDurations)endTimeOrDuration;
						statusDurations = duration;
					}

					// Is it a regular date and time?
					if (endTimeOrDuration is DateTime)
					{
						var endTimePoint = (DateTime)endTimeOrDuration;
						endTime = endTimePoint;
					}

					// Configure presence on the server as well as locally
					await UserPresence.SetPresenceAsync (SelectedPresenceStatus, statusDurations, endTime, Info, callForwarding, null);

					// Clean up the UI
					Cleanup (a_window);
				}
				else
					ErrorMessage = errorMessage;

			}
			catch (Exception exc)
			{
				ErrorMessage = exc.GetDetailedMessage (Logger);
			}
		}

		private void Cancel (Window a_window)
		{
			Cleanup (a_window);
		}

		private void Cleanup (Window a_window)
		{
			// Clean up
			Cleanup ();

			// Close window
			a_window?.Close ();
		}

		#endregion

		#region IDataErrorInfo impl.

		public string Error => null;

		/// <summary>
		/// Only ErrorMessage reports a validation error, so the view can mark that field; all
		/// others report none.
		/// </summary>
		public string this [string a_columnName] => a_columnName == nameof (ErrorMessage) ? ErrorMessage : null;

		#endregion

		#region TimeStamps

		/// <summary>
		/// Offers the durations first, then the half hours left of the start day as end times.
		/// </summary>
		private void RefreshTimeStamps ()
		{
			var timeStamps = new List<object> ();
			foreach (AUPStatusDurations duration in Enum.GetValues (typeof (AUPStatusDurations)))
			{
				if (duration != AUPStatusDurations.Unspecified)
					timeStamps.Add (duration);
			}

			var dayEnd = StartDate.Date.AddDays (1);
			for (var time = StartDate.Date.AddMinutes (((int)StartDate.TimeOfDay.TotalMinutes / 30 + 1) * 30); time < dayEnd; time = time.AddMinutes (30))
				timeStamps.Add (time);

			TimeStamps = timeStamps;
		}

		/// <summary>
		/// Turns the shown time range into a duration or an end time.
		/// </summary>
		private static class PresenceDisplayHelper
		{
			/// <summary>
			/// The selected entry is taken while its text is shown unchanged; a typed text must be a
			/// time of day after a_startDate (on its day).
			/// </summary>
			public static bool TryParsePeriod (DateTime a_startDate, string a_displayTimeStamp, object a_timeStamp, out object a_endTimeOrDuration, out string a_errorMessage)
			{
				a_errorMessage = null;
				a_endTimeOrDuration = null;

				if (a_timeStamp != null && (new XPPresenceDurationToStringConverter ().Convert (a_timeStamp, a_timeStamp.GetType (), null, null) as string) == a_displayTimeStamp)
				{
					a_endTimeOrDuration = a_timeStamp is DateTime time ? a_startDate.Date + time.TimeOfDay : a_timeStamp;
					return true;
				}

				if (DateTime.TryParse (a_displayTimeStamp, out var parsed) && a_startDate.Date + parsed.TimeOfDay > a_startDate)
				{
					a_endTimeOrDuration = a_startDate.Date + parsed.TimeOfDay;
					return true;
				}

				a_errorMessage = Resource.ScreenReader_PresenceDataSetterTimeComboBoxHelp;
				return false;
			}
		}

		#endregion

		#region Base Class Overrides

		/// <summary>
		/// Clearing both flags disables the save command and makes later setter calls no longer
		/// mark the model dirty.
		/// </summary>
		public override void Cleanup ()
		{
			// Reset flags
			m_isDirty = false;
			m_isInitialized = false;

			// Call base class
			base.Cleanup ();

			// Write to log
			Logger.TRACE ("ContactPresenceDataSetterViewModel cleaned up");
		}

		#endregion
	}
}
