using System;
using System.Threading.Tasks;
using Unity;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UMS;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Log;
using System.Linq.Expressions;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Model to configure a personal announcement.
	/// </summary>
	public class XPVoicemailDlgModifyPersonalAnnouncement : ATPropertyChangedBase, IDisposable, IUMSVoicemailModelConfigCallbackContract
	{
		#region Properties

		/// <summary>
		/// Registers Announcement for property change notification, so UI bindings refresh when
		/// InitAsync replaces it.
		/// </summary>
		public static readonly ATPropertyInfo AnnouncementProperty = ATPropertyInfo.Create<XPVoicemailDlgModifyPersonalAnnouncement>(c => c.Announcement, true, false);

		/// <summary>Holds the current component</summary>
		public XPComponentConfiguration Component
		{
			get;
			private set;
		}

		/// <summary>Id of personal announcement</summary>
		public string AnnouncementId
		{
			get;
			private set;
		}

		/// <summary>Holds the current announcement object. If this object is null, it is a new created announcement.</summary>
		[ATSupportPropertyChanged(true)]
		public UMSVoicemailPersonalAnnouncement Announcement
		{
			get
			{
				return AutoGet(((UMSVoicemailPersonalAnnouncement)null)/*default*/);
			}
			private set
			{
				AutoSet(value);
			}
		}

		/// <summary>Direct access to the UMS server</summary>
		private ATContractWrapper<IUMSVoicemailModelConfig> ServerAccess
		{
			get;
			set;
		}

		#endregion
		#region Events

		/// <summary>
		/// Fires when a function of this model has been changed
		/// </summary>
		public event EventHandler<XPVoicemailDlgEventArgs> OnChanged;

		#endregion
		#region Construction/Destruction

		#region  Construction
		
		internal XPVoicemailDlgModifyPersonalAnnouncement(
			XPComponentConfiguration a_component,
			string a_announcementId)
		{
			//
			// Check parameter
			//
			if (a_announcementId == null)
			{
				throw new ArgumentNullException("a_announcementId");
			}
			// A personal id must have exactly the length of a GUID's default string form (36
			// characters, e.g. "00000000-0000-0000-0000-000000000000") before the format check
			// below runs; shorter or longer ids are rejected here without a server round trip.
			if (a_announcementId.Length != Guid.Empty.ToString().Length)
			{
				throw new ArgumentException("Invalid announcement id.");
			}
			if (!UMSVoicemailAnnouncement.IsValidPersonalId(a_announcementId))
			{
				throw new ArgumentException("Invalid announcement id.");
			}

			//
			// Save params
			//
			this.Component = a_component;
			this.AnnouncementId = a_announcementId;
			// Announcement and ServerAccess start as null; InitServerAccess and then InitAsync
			// must run before the model is usable.
			this.Announcement = null;
			this.ServerAccess = null;
		}

		internal void InitServerAccess(IUnityContainer a_unityContainer)
		{
			try
			{
				XPLog.Configuration.TRACE("Init server access...");

				//
				// Get a server proxy
				//
				this.ServerAccess = ATContractWrapper<IUMSVoicemailModelConfig, IUMSVoicemailModelConfigCallbackContract>.Create(a_unityContainer, this);

				XPLog.Configuration.TRACE(
					"Server access for user '{0}' initialized",
					ServerAccess.UserInfo.UcUsername);
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				// The exception is rethrown after logging so the caller knows the model has no
				// server access and cannot be used.
				throw;
			}
		}
		#endregion

		#region IUMSVoicemailConfigCallbackContract


		/// <summary>
		/// Callback function for the voicemail configuration model
		/// </summary>
		/// <param name="a_eventBack">Name of previous event</param>
		/// <param name="a_bLastEvent">"true" if previous event was the last event, otherwise "false"</param>
		/// <param name="a_infoPlay">Mask "usage-display" for play</param>
		/// <param name="a_infoRecord">Mask "usage-display" for record</param>
		/// <param name="a_infoStop">Mask "usage-display" for stop</param>
		/// <param name="a_infoSave">Mask "usage-display" for save</param>
		/// <param name="a_infoCancel">Mask "usage-display" for cancel</param>		
		public void OnEventBackToModel(
			string a_eventBack,
			bool a_bLastEvent,
			string a_infoPlay,
			string a_infoRecord,
			string a_infoStop,
			string a_infoSave,
			string a_infoCancel)
		{
			try
			{
				XPLog.Configuration.TRACE(
					"Event for user '{0}', event '{1}'",
					ServerAccess.UserInfo.UcUsername, a_eventBack);

				//
				// Fire config event
				//
				XPVoicemailDlgEventArgs changed = new XPVoicemailDlgEventArgs
				{
					EventBack = a_eventBack,
					LastEvent = a_bLastEvent,
					Play = new XPVoicemailDlgButton(a_infoPlay),
					Record = new XPVoicemailDlgButton(a_infoRecord),
					Stop = new XPVoicemailDlgButton(a_infoStop),
					Save = new XPVoicemailDlgButton(a_infoSave),
					Cancel = new XPVoicemailDlgButton(a_infoCancel)
				};

				XPLog.Configuration.TRACE("OnChanged {0}", changed);

				// The event is raised through SaveInvoke, and any exception from building the
				// arguments or raising the event is logged and swallowed below, so a failing
				// handler never propagates back into the server callback.
				ATCSServices.SaveInvoke(OnChanged, this, changed);
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
			}
		}

		#endregion
		#region IDisposable
		
		/// <summary>
		/// Flag: Has Dispose already been called?
		/// </summary>
		private bool m_disposed;
		
		/// <summary>
		/// Implementation of dispose (see IDisposable.Dispose)
		/// Dispose MUST not throw any exceptions.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			// Finalization is suppressed because the proxy has already been released here.
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Dispose implementation
		/// Dispose MUST not throw any exceptions.
		/// </summary>
		/// <param name="a_disposing">true: method was called by user, false: method was called by finalizer</param>
		protected virtual void Dispose(bool a_disposing)
		{
			if (!m_disposed)
			{
				// The flag is set before disposing the proxy so a second call, or a call from the
				// finalizer, does nothing even if disposal fails partway.
				m_disposed = true;

				//
				// Dispose server access
				//
				ATCSServices.SafeDispose(ServerAccess, a_disposing);
				// Cleared after disposal, so any method called afterwards fails on ServerAccess
				// and surfaces as an exception from that method.
				this.ServerAccess = null;
			}
		}

		#endregion
		#endregion
		#region Interface

		#region Test personal announcement
		/// <summary>
		/// Press Play in "Test personal announcement" dialog
		/// </summary>
		/// <param name="a_numberToCall">Caller for test</param>
		public async Task PlayAsync(string a_numberToCall)
		{
			try
			{
				//
				// Check params
				//
				if (a_numberToCall == null)
				{
					throw new ArgumentNullException("a_numberToCall");
				}

				XPLog.Configuration.TRACE(
					"Play personal announcement '{0}' for user '{1}', number '{2}'",
					AnnouncementId, ServerAccess.UserInfo.UcUsername, a_numberToCall);

				if (!ServerAccess.IsConnected)
				{
					throw ATConnectionException.ServerNotAvailable();
				}
				// Passing false resumes on the thread pool rather than the captured context, so
				// code after an await in these methods must not touch UI state.
				await ServerAccess.Interface.PlayPersonalAnnouncement(AnnouncementId, a_numberToCall).ContinueWithThreadPool(/*not to sync*/false);
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotPlayAnnouncementObj);
			}
		}

		/// <summary>
		/// Press Record in "Test personal announcement" dialog
		/// </summary>
		/// <param name="a_numberToCall">Caller for test</param>
		public async Task RecordAsync(string a_numberToCall)
		{
			try
			{
				//
				// Check params
				//
				if (a_numberToCall == null)
				{
					throw new ArgumentNullException("a_numberToCall");
				}

				XPLog.Configuration.TRACE(
					"Record personal announcement '{0}' for user '{1}', number '{2}'",
					AnnouncementId, ServerAccess.UserInfo.UcUsername, a_numberToCall);

				if (!ServerAccess.IsConnected)
				{
					throw ATConnectionException.ServerNotAvailable();
				}
				await ServerAccess.Interface.RecordPersonalAnnouncement(AnnouncementId, a_numberToCall).ContinueWithThreadPool(/*not to sync*/false);
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotRecordObj);
			}
		}

		/// <summary>
		/// Press DTMF in "Test personal announcement" dialog
		/// </summary>
		/// <param name="a_dtmf">Tone to press.</param>
		public async Task PressDtmfAsync(string a_dtmf)
		{
			try
			{
				//
				// Check params
				//
				if (a_dtmf == null)
				{
					throw new ArgumentNullException("a_dtmf");
				}

				XPLog.Configuration.TRACE(
					"Press '{0}', personal announcement '{1}' for user '{2}'",
					a_dtmf, AnnouncementId, ServerAccess.UserInfo.UcUsername);

				if (!ServerAccess.IsConnected)
				{
					throw ATConnectionException.ServerNotAvailable();
				}
				// The tone string is forwarded as given; only null is rejected here.
				await ServerAccess.Interface.PressDtmf(a_dtmf).ContinueWithThreadPool(/*not to sync*/false);
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotDoActionObj);
			}
		}

		/// <summary>
		/// Press Cancel in "Test personal announcement" dialog
		/// </summary>
		public async Task CancelAsync()
		{
			try
			{
				XPLog.Configuration.TRACE(
					"Cancel playing personal announcement '{0}' for user '{1}'",
					AnnouncementId, ServerAccess.UserInfo.UcUsername);

				if (!ServerAccess.IsConnected)
				{
					throw ATConnectionException.ServerNotAvailable();
				}
				// Cancel carries no announcement id, so it acts on whatever playback or recording
				// the server is running for this connection.
				await ServerAccess.Interface.Cancel().ContinueWithThreadPool(/*not to sync*/false);
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotDoActionObj);
			}
		}
		#endregion

		#region Import/Export personal voice announcement

		/// <summary>
		/// Download personal voice announcement as WAV file.
		/// </summary>
		public async Task<byte[]> DownloadAsync()
		{
			try
			{
				XPLog.Configuration.TRACE(
					"Download personal announcement '{0}' for user '{1}'",
					AnnouncementId, ServerAccess.UserInfo.UcUsername);

				if (!ServerAccess.IsConnected)
				{
					throw ATConnectionException.ServerNotAvailable();
				}
				return await ServerAccess.Interface.DownloadPersonalAnnouncement(AnnouncementId).ContinueWithThreadPool(/*not to sync*/false);
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotDoActionObj);
			}
		}

		/// <summary>
		/// Upload WAV file as personal voice announcement file.
		/// </summary>
		/// <param name="a_buffer">WAV file as bytes.</param>
		public async Task UploadAsync(byte[] a_buffer)
		{
			try
			{
				XPLog.Configuration.TRACE(
					"Upload personal announcement '{0}' for user '{1}'",
					AnnouncementId, ServerAccess.UserInfo.UcUsername);

				if (!ServerAccess.IsConnected)
				{
					throw ATConnectionException.ServerNotAvailable();
				}
				// The buffer is passed on unchecked; a null or empty buffer is left for the server
				// to reject, and its error comes back as a UMSException.
				await ServerAccess.Interface.UploadPersonalAnnouncement(AnnouncementId, a_buffer).ContinueWithThreadPool(/*not to sync*/false);
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotDoActionObj);
			}
		}
		#endregion

		#region Various
		
		/// <summary>
		/// Initialize announcement (Load announcement settings from server)
		/// </summary>
		public async Task InitAsync()
		{
			try
			{
				XPLog.Configuration.TRACE(
					"Init personal announcement '{0}' for user '{1}'",
					AnnouncementId, ServerAccess.UserInfo.UcUsername);

				if (!ServerAccess.IsConnected)
				{
					throw ATConnectionException.ServerNotAvailable();
				}
				UMSVoicemailPersonalAnnouncement announcement = await ServerAccess.Interface.QueryPersonalAnnouncement(AnnouncementId).ContinueWithThreadPool(/*not to sync*/false);
				// A server-side name of a single character is treated as a bare index and prefixed
				// with the localized label, e.g. "3" becomes the label, a space and "3". Longer
				// names are kept as they are. A null name would throw here and be reported as a
				// query failure.
				if (announcement.Name.Length == 1)
				{
					announcement.Name = ResX.Ids_PersonalAnnouncement + " " + announcement.Name;
				}
				// Announcement stays null until a query succeeds, so SaveAsync refuses to save
				// before InitAsync has completed without error.
				this.Announcement = announcement;
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotQueryAnnouncementObj);
			}
		}

		/// <summary>
		/// Saves personal announcement parameters
		/// </summary>
		public async Task SaveAsync()
		{
			try
			{
				XPLog.Configuration.TRACE(
					"Save personal announcement '{0}' for user '{1}'",
					AnnouncementId, ServerAccess.UserInfo.UcUsername);

				if (!ServerAccess.IsConnected)
				{
					throw ATConnectionException.ServerNotAvailable();
				}
				// This check sits inside the try, so a missing announcement reaches the caller as
				// a save failure UMSException, not as an ArgumentException.
				if (Announcement == null)
				{
					throw new ArgumentException("Announcement is null.");
				}
				await ServerAccess.Interface.SavePersonalAnnouncement(Announcement).ContinueWithThreadPool(/*not to sync*/false);
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotSaveAnnouncementObj);
			}
		}		
		#endregion
		#endregion
	}
}
