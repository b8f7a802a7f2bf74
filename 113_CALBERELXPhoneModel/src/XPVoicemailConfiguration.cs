/*
 * Keeps a user's voicemail settings and announcement list and syncs them with a server through a
 * contract wrapper. The constructor sets empty defaults, and InitServerAccess must run before
 * InitAsync, SetPinAsync or SetPasswordAsync, because those read ServerAccess without a null
 * check. InitAsync fetches the user settings and then the announcements, and hands the
 * announcements to RefreshAnnouncements. RefreshAnnouncements relabels some of them and swaps them
 * into the backing collection that Announcements exposes read-only. The setter methods write to
 * the server first and only then update the local flags, and Dispose releases the wrapper once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UMS;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// This class contains the configuration for the voicemail in the UC settings. 
	/// </summary>
   public class XPVoicemailConfiguration : ATPropertyChangedBase, IDisposable, IUMSVoicemailModelConfigCallbackContract
   {
      #region Public members

	   /// <summary>
	   /// Name of the <see cref="ActiveAnnouncement"/> property.
	   /// </summary>
	   public static readonly ATPropertyInfo ActiveAnnouncementProperty = ATPropertyInfo.Create<XPVoicemailConfiguration>(c => c.ActiveAnnouncement, true, false);

	   /// <summary>
	   /// Name of the <see cref="UserSettings"/> property.
	   /// </summary>
	   public static readonly ATPropertyInfo UserSettingsProperty = ATPropertyInfo.Create<XPVoicemailConfiguration>(c => c.UserSettings, true, false);

	   /// <summary>
		/// Does clean-up on all managed and unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Passes true so the wrapper is disposed as a managed resource, and suppresses
			// finalization because the cleanup has already run.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
      #endregion

      /// <summary>
      /// Set on the first Dispose so later calls skip releasing the wrapper again.
      /// </summary>
      private bool m_disposed;

	  internal XPVoicemailConfiguration(XPComponentConfiguration a_component)
		{
			Component = a_component;
			ServerAccess = null;

			// This backing collection is changed only by RefreshAnnouncements, and Announcements
			// wraps it so consumers see changes but cannot edit it.
			m_announcements = new ATObservableCollection<UMSVoicemailAnnouncement>(true);
			Announcements = new ATReadOnlyObservableCollection<UMSVoicemailAnnouncement>(m_announcements, true);
			ActiveAnnouncement = null;

			// Starts as a fresh default object until InitAsync replaces it with the server's
			// settings.
			UserSettings = new UMSVoicemailUserSettings();
		}

		internal void InitServerAccess(Unity.IUnityContainer a_unityContainer)
		{
         try
         {
            XPLog.Configuration.TRACE("Init server access...");

            // Passes this as the callback target, so server events arrive at OnEventBackToModel.
            ServerAccess = ATContractWrapper<IUMSVoicemailModelConfig, IUMSVoicemailModelConfigCallbackContract>.Create(
					a_unityContainer, this);

            XPLog.Configuration.TRACE("Server access for user '{0}' initialized", ServerAccess.UserInfo.UcUsername);
         }
         catch(Exception ex)
         {
            XPLog.Configuration.ERROR(ex);
            // Rethrows the original exception after logging, so callers see the real failure.
            throw;
         }
      }

		#region Properties

      /// <summary>
      /// Reference to XPhone configuration object. 
      /// </summary>
      public XPComponentConfiguration Component
      {
         get;
         private set;
      }

      /// <summary>
      /// Contains all annoucements of the user. 
      /// </summary>
      public ATReadOnlyObservableCollection<UMSVoicemailAnnouncement> Announcements
      {
         get;
         private set;
      }

      /// <summary>
      /// Currently active anouncment or null if none is active. 
      /// </summary>
      [ATSupportPropertyChanged(true)]
      public UMSVoicemailAnnouncement ActiveAnnouncement
      {
         get { return AutoGet<UMSVoicemailAnnouncement>(); }
         set { AutoSet(value); }
      }

      /// <summary>
      /// Contains all user settings. 
      /// </summary>
      [ATSupportPropertyChanged(true)]
      public UMSVoicemailUserSettings UserSettings
      {
         get { return AutoGet<UMSVoicemailUserSettings>(); }
         set { AutoSet(value); }
      }
      #endregion

      private ATContractWrapper<IUMSVoicemailModelConfig> ServerAccess
      {
         get;
         set;
      }

		/// <summary>
		/// Gets the user data.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="System.Threading.Tasks.TaskCanceledException"></exception>
		/// <exception cref="System.AggregateException"></exception>
		public async Task InitAsync()
      {
			try
			{
				XPLog.Configuration.TRACE("Init for user '{0}'", ServerAccess.UserInfo.UcUsername);

				// Fails fast when offline, and the first catch below rethrows that
				// ATConnectionException unwrapped.
				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();

				// Settings are assigned before the announcements are fetched, so if
				// GetAnnouncements fails, UserSettings is already replaced while the old
				// announcement list remains.
				UserSettings = await ServerAccess.Interface.GetUserSettings().ContinueWithThreadPool();
				XPLog.Configuration.TRACE("Found settings on server for user '{0}': MailboxAccessType={1}, IsNameRecorded={2}, IsPasswordDefinded={3}, IsPinDefinded={4}",
					ServerAccess.UserInfo.UcUsername, UserSettings.MailboxAccessType, UserSettings.IsNameRecorded, UserSettings.IsPasswordDefinded, UserSettings.IsPinDefinded);

				// Item1 is the announcement list and Item2 is the id of the active announcement,
				// or null when none is active.
				var tResult = await ServerAccess.Interface.GetAnnouncements().ContinueWithThreadPool();
				XPLog.Configuration.TRACE("Found {0} announcements on server for user '{1}', active announcement is '{2}'",
					tResult.Item1.Count, ServerAccess.UserInfo.UcUsername, tResult.Item2 ?? "<null>");

				RefreshAnnouncements(tResult);
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch(Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				// Any non-connection failure is logged and replaced by a UMSException carrying a
				// resource message.
				throw new UMSException(ResX.Ids_CannotGetAnnouncementsObj);
			}
		}

      /// <summary>
      /// Sets a new pin. 
      /// </summary>
      /// <param name="a_newPin">New pin.</param>
		/// <exception cref="System.Exception"></exception>
		/// <exception cref="System.Threading.Tasks.TaskCanceledException"></exception>
		/// <exception cref="System.AggregateException"></exception>
		public async Task SetPinAsync(string a_newPin)
		{
			try
			{
				XPLog.Configuration.TRACE("Set PIN for user '{0}'", ServerAccess.UserInfo.UcUsername);

				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();

            await ServerAccess.Interface.SetPin(a_newPin).ContinueWithThreadPool();
            // Reached only after the server call completes, so a failed call leaves the flag
            // unchanged.
            UserSettings.IsPinDefinded = true;
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotSetVoicemailPinObj, ex);
			}
		}

		/// <summary>
		/// Sets a new mailbox password.
		/// </summary>
		/// <param name="a_newPassword">New password.</param>
		/// <exception cref="System.Exception"></exception>
		/// <exception cref="System.Threading.Tasks.TaskCanceledException"></exception>
		/// <exception cref="System.AggregateException"></exception>
		public async Task SetPasswordAsync(string a_newPassword)
		{
			try
			{
				XPLog.Configuration.TRACE("Set mailbox password for user '{0}'", ServerAccess.UserInfo.UcUsername);

				if (!ServerAccess.IsConnected)
					throw ATConnectionException.ServerNotAvailable();

            await ServerAccess.Interface.SetPassword(a_newPassword).ContinueWithThreadPool();

            // As with the PIN, the local flag changes only after the server accepted the password.
            UserSettings.IsPasswordDefinded = true;
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				// Non-connection failures are logged and surfaced as a UMSException with the
				// mailbox password message.
				throw new UMSException(ResX.Ids_CannotSetMailboxPasswordObj);
			}
		}

		/// <summary>Not used.</summary>
		public void OnEventBackToModel(string a_eventBack, bool a_bLastEvent, string a_infoPlay, string a_infoRecord, string a_infoStop, string a_infoSave, string a_infoCancel) { }

		#region Implementation
		private readonly object m_sync = new object();
		private readonly ATObservableCollection<UMSVoicemailAnnouncement> m_announcements;

      private void RefreshAnnouncements(Tuple<List<UMSVoicemailAnnouncement>, string> a_from)
      {
			if (a_from == null)
				throw new ArgumentNullException(nameof(a_from));

			foreach (var tAnnouncement in a_from.Item1)
			{
				// A personal announcement named "2" becomes the localized personal announcement
				// text, a space and "2". Names of any other length, and non-personal
				// announcements, keep their names.
				if (tAnnouncement.IsPersonalAnnouncement && tAnnouncement.Name.Length == 1)
					tAnnouncement.Name = ResX.Ids_PersonalAnnouncement + " " + tAnnouncement.Name;
			}

			// The lock serializes refreshes, so the collection contents and ActiveAnnouncement are
			// updated together.
			lock (m_sync)
			{
				m_announcements.Swap(a_from.Item1);
				// Find returns null when no announcement carries the active id, so
				// ActiveAnnouncement is then null as well.
				ActiveAnnouncement = a_from.Item2 == null ? null : a_from.Item1.Find(e => e.Id == a_from.Item2);
			}
		}

      protected virtual void Dispose(bool a_disposing)
		{
			if (!m_disposed)
			{
				// The flag is set before the wrapper is disposed, so a repeated Dispose call does
				// nothing.
				m_disposed = true;
				ServerAccess.SafeDispose(a_disposing);
				// Cleared so the disposed wrapper is no longer reachable through this object.
				ServerAccess = null;
			}
		} 
		#endregion
	}
}
