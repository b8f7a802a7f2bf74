/*
 * Drives server-side recording and playback of a user's spoken name through a contract wrapper
 * that also takes callbacks from the server. InitServerAccess must run first: it creates the
 * wrapper with this object as callback target, and every other method reads ServerAccess. Each
 * async method checks the connection, forwards one call to the server interface and awaits it;
 * connection errors are logged and rethrown, other errors become a UMSException, except in
 * InitAsync. Server events arrive in OnEventBackToModel, which parses five button descriptions and
 * raises OnChanged.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UMS;
#pragma warning disable 1591


namespace CALBEREL.XPhone.Model
{
#region XPVoicemailDlgRecordName
	public class XPVoicemailDlgRecordUserName : IDisposable, IUMSVoicemailModelConfigCallbackContract
	{
		// Fields...
		private bool m_disposed;

        /// <summary>
        /// Occurs when [on changed].
        /// </summary>
        public event System.EventHandler<XPVoicemailDlgEventArgs> OnChanged;

        #region IDisposable Members

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		/// <param name="a_disposing">If <c>true</c> calls done from Dispose; <c>false</c> otherwise.</param>
		protected virtual void Dispose(bool a_disposing)
		{
			// The flag turns repeated Dispose calls into no-ops, so the wrapper is released at
			// most once.
			if (!this.m_disposed)
			{
				this.m_disposed = true;

				// The disposing flag is passed through unchanged; clearing the property afterwards
				// drops this object's reference to the wrapper.
				ATCSServices.SafeDispose(this.ServerAccess, a_disposing);
				this.ServerAccess = null;
			}
		}

        /// <summary>
        /// Called whenever the controller gets an event that it must report back to the listening code
        /// </summary>
        /// <param name="a_eventBack">The name of the event that can be used to configure the display state of the Ui Dialog</param>
        /// <param name="a_bLastEvent">Parameter that signals that this event will be the last of the current sequence</param>
        /// <param name="a_infoPlay">Additional parameters for the Play menuitem</param>
        /// <param name="a_infoRecord">Additional parameters for the Record menuitem</param>
        /// <param name="a_infoStop">Additional parameters for the Stop menuitem</param>
        /// <param name="a_infoSave">Additional parameters for the Save menuitem</param>
        /// <param name="a_infoCancel">Additional parameters for the Cancel menuitem</param>
        public void OnEventBackToModel(string a_eventBack, bool a_bLastEvent, string a_infoPlay, string a_infoRecord, string a_infoStop, string a_infoSave, string a_infoCancel ) 
        {
            try
            {
	            XPLog.Configuration.TRACE("Event for user '{0}', event '{1}'", ServerAccess.UserInfo.UcUsername, a_eventBack);

                // Each info string goes through XPVoicemailDlgButton: null or empty gives
                // DontChange; otherwise the first comma item is the DTMF ("-" means none) and the
                // rest are state flags, so "1,enable,show" gives Dtmf "1" and State Show|Enable.
                XPVoicemailDlgEventArgs eventData = new XPVoicemailDlgEventArgs
                {
                    EventBack = a_eventBack,
                    LastEvent = a_bLastEvent,

                    Play = new XPVoicemailDlgButton(a_infoPlay),
                    Record = new XPVoicemailDlgButton(a_infoRecord),
                    Stop = new XPVoicemailDlgButton(a_infoStop),
                    Save = new XPVoicemailDlgButton(a_infoSave),
                    Cancel = new XPVoicemailDlgButton(a_infoCancel)
                };

	            XPLog.Configuration.TRACE("OnChanged {0}", eventData);
                // This instance is the sender; any exception that reaches this method's catch is
                // logged and not passed on to the server-side caller.
                this.OnChanged.SaveInvoke(this, eventData );
            }
            catch (Exception ex)
            {
                XPLog.Configuration.ERROR(ex);
            }
        }

		// Properties...
		private ATContractWrapper<IUMSVoicemailModelConfig> ServerAccess { get; set; }

		public XPComponentConfiguration Component { get; private set; }
		// Creation...
		internal XPVoicemailDlgRecordUserName(XPComponentConfiguration a_component)
		{
			// ServerAccess stays null until InitServerAccess runs.
			Component = a_component;
			ServerAccess = null;
		}



		/// <summary>
		/// initializes the communication endpoint for the voicemail services running on the server
		/// </summary>
		/// <param name="a_unityContainer">container for the contract</param>
		internal void InitServerAccess(Unity.IUnityContainer a_unityContainer)
		{
			try
			{
				XPLog.Configuration.TRACE("Init server access...");
				// This instance is handed over as the IUMSVoicemailModelConfigCallbackContract
				// object, so server events for this wrapper come back to OnEventBackToModel.
				ServerAccess = ATContractWrapper<IUMSVoicemailModelConfig, IUMSVoicemailModelConfigCallbackContract>.Create(a_unityContainer, this);
				XPLog.Configuration.TRACE("Server access for user '{0}' initialized", ServerAccess.UserInfo.UcUsername);
			}
			catch (Exception ex)
			{
                XPLog.Configuration.ERROR(ex);
				// After logging, the original exception is rethrown unchanged, so a failed setup
				// stays visible to the caller.
				throw;
			}
		}

		// Functions...
        // Functions for controlling the voicemail dialogs

		public async System.Threading.Tasks.Task PlayAsync(string a_numberToCall )
		{
			try
			{
			    // The ArgumentNullException thrown here is caught by the general catch below and
			    // reaches the caller as a UMSException, not as an argument error.
			    if (a_numberToCall == null)
			    {
                    throw new System.ArgumentNullException("a_numberToCall");
			    }

				XPLog.Configuration.TRACE("Play name for user '{0}', number '{1}'", ServerAccess.UserInfo.UcUsername, a_numberToCall );

				// A disconnected wrapper fails at once; the first catch logs this connection
				// exception and rethrows it as is.
				if ( ServerAccess.IsConnected == false )
					throw ATConnectionException.ServerNotAvailable();

				await ServerAccess.Interface.PlayName(a_numberToCall).ContinueWithThreadPool();
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				// Only the resource message is carried; the original exception is not attached.
				throw new UMSException(ResX.Ids_CannotPlayNameObj);
			}
		}

		/// <summary>
		/// Same flow as PlayAsync, calling RecordName on the server and using its own error
		/// message.
		/// </summary>
		public async System.Threading.Tasks.Task RecordAsync(string a_numberToCall )
		{
			try
			{
			    if (a_numberToCall == null)
			    {
                    throw new System.ArgumentNullException("a_numberToCall");
			    }

				XPLog.Configuration.TRACE("Record name for user '{0}', number '{1}'", ServerAccess.UserInfo.UcUsername, a_numberToCall);

				if ( ServerAccess.IsConnected == false )
					throw ATConnectionException.ServerNotAvailable();

				await ServerAccess.Interface.RecordName(a_numberToCall).ContinueWithThreadPool();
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
		/// Takes no argument; any failure other than a connection error maps to the generic action
		/// message.
		/// </summary>
		public async System.Threading.Tasks.Task CancelAsync()
		{
			try
			{
				XPLog.Configuration.TRACE("Cancel playing/recording name for user '{0}'", ServerAccess.UserInfo.UcUsername);

				if ( ServerAccess.IsConnected == false )
					throw ATConnectionException.ServerNotAvailable();

				await ServerAccess.Interface.Cancel().ContinueWithThreadPool();
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch ( Exception ex )
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotDoActionObj);
			}
        }

		/// <summary>
		/// Null check, connection check and error mapping follow the same order as in PlayAsync.
		/// </summary>
		public async System.Threading.Tasks.Task PressDtmfAsync(string a_dtmf)
		{
			try
			{
                if (a_dtmf == null)
                {
                    throw new System.ArgumentNullException("a_dtmf");
                }

				XPLog.Configuration.TRACE("Press '{0}' for user '{1}' while playing/recording name", a_dtmf, ServerAccess.UserInfo.UcUsername);

				if ( ServerAccess.IsConnected == false )
					throw ATConnectionException.ServerNotAvailable();

				await ServerAccess.Interface.PressDtmf(a_dtmf).ContinueWithThreadPool();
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
		/// The awaited result of the server's DownloadName call is returned as is.
		/// </summary>
		public async System.Threading.Tasks.Task<byte[]> DownloadAsync()
		{
			try
			{
				XPLog.Configuration.TRACE("Download recorded name for user '{0}'", ServerAccess.UserInfo.UcUsername);

				if ( ServerAccess.IsConnected == false )
					throw ATConnectionException.ServerNotAvailable();

				return await ServerAccess.Interface.DownloadName().ContinueWithThreadPool();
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
		/// The buffer is forwarded without a null check here; unlike the other methods, the
		/// UMSException keeps the original exception as its inner exception.
		/// </summary>
		public async System.Threading.Tasks.Task UploadAsync(byte[] a_buffer)
		{
			try
			{
				XPLog.Configuration.TRACE("Upload recorded name for user '{0}'", ServerAccess.UserInfo.UcUsername);

				if ( ServerAccess.IsConnected == false )
					throw ATConnectionException.ServerNotAvailable();

				await ServerAccess.Interface.UploadName(a_buffer).ContinueWithThreadPool();
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw new UMSException(ResX.Ids_CannotDoActionObj, ex);
			}
		}

		/// <summary>
		/// Inits this XPVoicemailDlgRecordUserName.
		/// </summary>
		/// <returns></returns>
		public async System.Threading.Tasks.Task InitAsync()
		{
			try
			{
				// Unlike the other methods, any failure other than a connection error is turned
				// into a server-not-available ATConnectionException below, so every failure
				// reaches the caller as a connection error.
				XPLog.Configuration.TRACE("Init for user '{0}'", ServerAccess.UserInfo.UcUsername);
				if (ServerAccess.IsConnected == false )
					throw ATConnectionException.ServerNotAvailable();

				// IsAlive serves as a probe of the server: its result is ignored, and only a
				// completed call counts as success.
				await ServerAccess.Interface.IsAlive().ContinueWithThreadPool();
			}
			catch (ATConnectionException ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw ATConnectionException.ServerNotAvailable();
			}
		}
	}
	#endregion
}
