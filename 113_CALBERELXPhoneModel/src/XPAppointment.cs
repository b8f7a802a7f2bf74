/*
 * Keeps an observable list of appointment entries in step with an appointment client's cache. The
 * constructor creates the client, subscribes to its cache-changed event and wraps the writable
 * collection in the read-only view AppointmentEntries. InitAsync first checks the component flags:
 * if the appointment list is disabled, it does nothing. Otherwise it initializes the client with
 * source flags chosen by whether local storage is used, then loads the cache once. After that,
 * every cache-changed event loads it again. LoadAppointments swaps the cache's current values into
 * the collection, and SaveLocal writes the cache to a local config section.
 */
using System;
using System.Collections.Concurrent;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UserService.Appointment;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Central class AppointmentList for managing the collection of appointment entries
	/// </summary>
	public sealed class XPAppointment : ATPropertyChangedBase, IDisposable
    {
		#region [internal] {props} AppointmentEntries
		/// <summary>
		/// Read-only view over m_appointmentEntries, so consumers see what LoadAppointments puts
		/// there but cannot change it.
		/// </summary>
		internal ATReadOnlyObservableCollection<USMAppointmentEntry> AppointmentEntries { get; private set; }
		#endregion //AppointmentEntries

		#region Member Variables
		private readonly USMAppointmentClient m_appointmentClient;
		private readonly XPhoneClient m_root;
		private readonly ATObservableCollection<USMAppointmentEntry> m_appointmentEntries;
		/// <summary>
		/// Disposed together with the appointment client in Dispose.
		/// </summary>
		readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong);
		/// <summary>
		/// Set once by Dispose and checked by LoadAppointments, so a cache event that arrives after
		/// disposal leaves the list untouched.
		/// </summary>
		private bool m_disposed;

		#endregion

		#region .ctor()
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_root">Reference to parent object - XPhoneClient</param>
		internal XPAppointment(XPhoneClient a_root)
		{
			// Thrown before anything is created or subscribed, so a failed construction leaves no
			// event handler attached.
			if (a_root == null) throw new ArgumentNullException("a_root");
			
			m_root = a_root;
			m_appointmentClient = new USMAppointmentClient(XPLog.Appointment);
			// Subscribed before InitAsync runs, so a cache change raised during initialization
			// also reaches LoadAppointments.
			m_appointmentClient.OnAppointmentCacheChanged += AppointmentClient_OnAppointmentCacheChanged;
			m_appointmentEntries = new ATObservableCollection<USMAppointmentEntry>(true);
			AppointmentEntries = new ATReadOnlyObservableCollection<USMAppointmentEntry>(m_appointmentEntries, true);
		}
		#endregion

		#region <internal, async> {method} InitAsync

		internal async System.Threading.Tasks.Task InitAsync()
		{
			try
			{
				XPLog.Appointment.TRACE(() => "Initialize appointment list",ATLogEventType.Auto);

				// Returning here leaves the client uninitialized and the list empty.
				if((m_root.ComponentFlags & XPComponentFlags.DisableAppointmentList) != 0)
				{
					XPLog.Appointment.TRACE(()=> "Component in model is disabled (DisableAppointmentList)-> appointment list disabled", ATLogEventType.Auto);
					return;
				}

				// With local storage, the list is kept in the local cache as well; otherwise it
				// comes from the server only, from Outlook and Office 365. OR-ing with None adds
				// nothing.
				var initFlags =
					m_root.ComponentFlags.HasFlag(XPComponentFlags.UseLocalStorage) ?
					USMAppointmentClient.InitFlag.None | USMAppointmentClient.InitFlag.DontUseContainer | USMAppointmentClient.InitFlag.UseLocalCache :
					USMAppointmentClient.InitFlag.None | USMAppointmentClient.InitFlag.DontUseContainer | USMAppointmentClient.InitFlag.UseOutlook | USMAppointmentClient.InitFlag.UseOffice365;

				// LoadAppointments runs only after the client's initialization has completed, so
				// the first load reads a populated cache.
				await m_appointmentClient.InitAsync(m_root.Unity, m_root.GetComponentThrow<XPComponentConfiguration>().UserSettings, initFlags).ContinueWithThreadPool(false);
				LoadAppointments();
			}
			catch (Exception ex)
			{
				// The error is logged and swallowed, so the returned task completes normally even
				// if initialization failed; the list then keeps its previous contents.
				XPLog.Appointment.ERROR(ex);
			}
		}
		#endregion

		#region IDisposable
		public void Dispose()
		{
			// A second call returns here, so the client is unsubscribed and disposed only once.
			if (m_disposed) return;
			m_disposed = true;

			if (m_appointmentClient != null)
			{
				// Unsubscribing before disposing the client keeps further cache events from
				// reaching this instance.
				m_appointmentClient.OnAppointmentCacheChanged -= AppointmentClient_OnAppointmentCacheChanged;
			}
			m_appointmentClient.SafeDispose();
			m_observer.SafeDispose();
		}
		#endregion

		#region [internal] {method} SaveLocal
		/// <summary>
		/// Save appointment manually
		/// </summary>
		internal void SaveLocal()
		{
			try
			{
				XPLog.Appointment.TRACE(() => "Save appointment list in user.config", ATLogEventType.Auto);
				// Same disabled-list guard as InitAsync, so nothing is saved for a disabled
				// component.
				if ((m_root.ComponentFlags & XPComponentFlags.DisableAppointmentList) != 0)
				{
					XPLog.Appointment.TRACE(() => "Component in model is disabled (DisableAppointmentList)-> appointment list disabled", ATLogEventType.Auto);
					return;
				}

				var compconfig = m_root.GetComponentThrow<XPComponentConfiguration>();
				// The target location comes from the component configuration, keyed by the user id
				// and server id of the current user settings.
				m_appointmentClient.SaveToLocalConfigSection(compconfig.AppointmentAppDataLocal, compconfig.UserSettings.UserId, compconfig.UserSettings.ServerId);
			}
			catch (Exception ex)
			{
				XPLog.Appointment.ERROR(ex);
			}
		}

		#endregion

		#region Events
		#region Appointment Client Event
		void AppointmentClient_OnAppointmentCacheChanged(object a_sender, EventArgs a_e)
		{
			try
			{
				XPLog.Appointment.TRACE(()=>"AppointmentClient_OnAppointmentCacheChanged called", ATLogEventType.Auto);
				// Any exception is logged here and does not propagate back into the client that
				// raised the event.
				LoadAppointments();
			}
			catch (Exception e)
			{
				XPLog.Appointment.ERROR(e);
			}
		}
		#endregion
		#endregion
		
		#region Private Members

		#region [private] {method} LoadAppointments
		private void LoadAppointments()
		{
			try
			{
			XPLog.Appointment.TRACE(() => String.Format("LoadAppointments: disposed={0}, state={1}", m_disposed, m_root.State), ATLogEventType.Auto);
			if (m_disposed) return;
			
			// Terminating or disabled roots keep whatever the list last held instead of being
			// refreshed.
			if (m_root.State == XPClientState.Terminating || m_root.ComponentFlags.HasFlag(XPComponentFlags.DisableAppointmentList))
			{
				return;
			}

			var appointmentDict = m_appointmentClient.Cache.AppointmentCollection;

			// Takes the values of the cache's appointment dictionary; the dictionary keys are not
			// used.
			m_appointmentEntries.Swap(appointmentDict.Values);
			}
			catch (Exception e)
			{
				XPLog.Appointment.ERROR(e);
			}
		}
		#endregion

		#endregion //Private Members
	}
}
