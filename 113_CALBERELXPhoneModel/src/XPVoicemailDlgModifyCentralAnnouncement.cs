/*
 * Lets a dialog read, save, play and control one central announcement of the voicemail server,
 * chosen by AnnouncementId. InitServerAccess has to run first: it creates ServerAccess with this
 * object as the callback, so the server's reports on a running play or record come back through
 * OnEventBackToModel and OnChanged. Every server call goes through CallAsync, which checks the
 * connection, awaits the call and turns failures into exceptions the caller can tell apart.
 * InitAsync fills Announcement, SaveAsync sends it back, and Dispose releases ServerAccess once.
 */
using System;
using System.Threading.Tasks;
using Unity;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UMS;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Model to configure a central announcement (the counterpart of
	/// XPVoicemailDlgModifyPersonalAnnouncement for the announcements of the voicemail system).
	/// </summary>
	public class XPVoicemailDlgModifyCentralAnnouncement : ATPropertyChangedBase, IDisposable, IUMSVoicemailModelConfigCallbackContract
	{
		public static readonly ATPropertyInfo AnnouncementProperty = ATPropertyInfo.Create<XPVoicemailDlgModifyCentralAnnouncement>(c => c.Announcement, true, false);

		/// <summary>
		/// Set by the first Dispose, so any later call returns at once.
		/// </summary>
		private bool m_disposed;

		internal XPVoicemailDlgModifyCentralAnnouncement(XPComponentConfiguration a_component, string a_announcementId)
		{
			this.Component = a_component;
			this.AnnouncementId = a_announcementId ?? throw new ArgumentNullException(nameof(a_announcementId));
		}

		public XPComponentConfiguration Component { get; private set; }

		public string AnnouncementId { get; private set; }

		/// <summary>The announcement as the server holds it; null until InitAsync.</summary>
		[ATSupportPropertyChanged(true)]
		public UMSVoicemailCentralAnnouncement Announcement
		{
			get { return AutoGet((UMSVoicemailCentralAnnouncement)null); }
			private set { AutoSet(value); }
		}

		/// <summary>
		/// Null before InitServerAccess and after Dispose. In that state CallAsync fails on its
		/// first use of it and reports a UMSException with the call's error text.
		/// </summary>
		private ATContractWrapper<IUMSVoicemailModelConfig> ServerAccess { get; set; }

		/// <summary>Fires when the server reports the state of a running play or record.</summary>
		public event EventHandler<XPVoicemailDlgEventArgs> OnChanged;

		internal void InitServerAccess(IUnityContainer a_unityContainer)
		{
			// Passing this as the callback is what routes server events into OnEventBackToModel.
			this.ServerAccess = ATContractWrapper<IUMSVoicemailModelConfig, IUMSVoicemailModelConfigCallbackContract>.Create(a_unityContainer, this);
		}

		public void OnEventBackToModel(string a_eventBack, bool a_bLastEvent, string a_infoPlay, string a_infoRecord, string a_infoStop, string a_infoSave, string a_infoCancel)
		{
			try
			{
				// Anything thrown while building the arguments or raising OnChanged is logged and
				// is not passed back into the server callback.
				ATCSServices.SaveInvoke(OnChanged, this, new XPVoicemailDlgEventArgs
				{
					EventBack = a_eventBack,
					LastEvent = a_bLastEvent,
					Play = new XPVoicemailDlgButton(a_infoPlay),
					Record = new XPVoicemailDlgButton(a_infoRecord),
					Stop = new XPVoicemailDlgButton(a_infoStop),
					Save = new XPVoicemailDlgButton(a_infoSave),
					Cancel = new XPVoicemailDlgButton(a_infoCancel)
				});
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
			}
		}

		public Task InitAsync() => CallAsync(async s => this.Announcement = await s.QueryCentralAnnouncement(AnnouncementId).ContinueWithThreadPool(false), ResX.Ids_CannotQueryAnnouncementObj);

		/// <summary>
		/// A null Announcement throws inside the lambda, so CallAsync reports it as UMSException
		/// with the save error text, not as ArgumentException.
		/// </summary>
		public Task SaveAsync() => CallAsync(s => s.SaveCentralAnnouncement(this.Announcement ?? throw new ArgumentException("Announcement is null.")), ResX.Ids_CannotSaveAnnouncementObj);

		/// <summary>Plays the announcement to a_numberToCall.</summary>
		public Task PlayAsync(string a_numberToCall) => CallAsync(s => s.PlayPersonalAnnouncement(AnnouncementId, a_numberToCall ?? throw new ArgumentNullException(nameof(a_numberToCall))), ResX.Ids_CannotPlayAnnouncementObj);

		public Task PressDtmfAsync(string a_dtmf) => CallAsync(s => s.PressDtmf(a_dtmf), ResX.Ids_CannotDoActionObj);

		public Task CancelAsync() => CallAsync(s => s.Cancel(), ResX.Ids_CannotDoActionObj);

		/// <summary>Calls the server; failures other than a missing connection surface as UMSException(a_error).</summary>
		private async Task CallAsync(Func<IUMSVoicemailModelConfig, Task> a_call, ATResourceString a_error)
		{
			try
			{
				// The not-connected case throws ATConnectionException, so it passes the first
				// catch unchanged, just like a connection failure during the call.
				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();
				await a_call(ServerAccess.Interface).ContinueWithThreadPool(false);
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				// Any other failure, including the argument checks inside a_call, is logged and
				// then replaced by UMSException carrying a_error.
				throw new UMSException(a_error);
			}
		}

		public void Dispose()
		{
			if (m_disposed)
				return;
			m_disposed = true;
			ATCSServices.SafeDispose(ServerAccess, true);
			ServerAccess = null;
		}
	}
}
