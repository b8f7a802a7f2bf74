/*
 * Wraps an IM attachment as an observable model that tracks transfer state, progress, the last
 * error and the last file, and lets only one upload or download run at a time. UploadAsync and
 * DownloadAsync each claim the shared m_cancel slot with a compare-exchange, feed percentages into
 * Progress through FileTransferProgress, set a final state when they finish, and hand the
 * attachment to Component.AutoReleaseAttachment. CanUpload and CanDownload decide by state, and
 * CanDownload may ask the server through RefreshState, at most once per polling interval. SetState
 * can turn a pending auto-upload into a real upload. The file also defines the command and
 * midnight message subtypes.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Runtime.InteropServices;
using CALBEREL.Atlas.TPL;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace CALBEREL.XPhone.Model {
	public class XPChatAttachment : ATPropertyChangedBase {
		#region Types

		/// <summary>
		/// Adapts a delegate to IProgress so transfer code can report percentages; null reports are
		/// dropped, and a null delegate makes Report do nothing.
		/// </summary>
		public class FileTransferProgress : IProgress<Atlas.Connection.DataTransfer.ATTransferProgressInfo> {
			private readonly Action<Atlas.Connection.DataTransfer.ATTransferProgressInfo> m_report;

			public FileTransferProgress(Action<Atlas.Connection.DataTransfer.ATTransferProgressInfo> a_report)
			{
				m_report = a_report;
			}

			public void Report(Atlas.Connection.DataTransfer.ATTransferProgressInfo value)
			{
				if (value == null)
					return;

				if (m_report != null) {
					m_report(value);
				}
			}
		}

		#endregion

		#region Constants

		public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<XPChatAttachment>(c => c.State);

		public static readonly ATPropertyInfo LastErrorProperty = ATPropertyInfo.Create<XPChatAttachment>(c => c.LastError);

		public static readonly ATPropertyInfo ProgressProperty = ATPropertyInfo.Create<XPChatAttachment>(c => c.Progress);

		public static readonly ATPropertyInfo LastFileProperty = ATPropertyInfo.Create<XPChatAttachment>(c => c.LastFile);

		/// <summary>
		/// The parameterless CanDownload asks the server again only when its previous call lies
		/// further back than this interval.
		/// </summary>
		private static readonly TimeSpan MinimumDownloadStatePollingInterval = TimeSpan.FromMilliseconds(1600);

		#endregion

		#region Fields

		internal readonly XPComponentChat Component;
		/// <summary>
		/// Non-null only while a transfer runs. It also serves as the lock that keeps uploads and
		/// downloads exclusive, and it is set and cleared only through Interlocked.CompareExchange.
		/// </summary>
		private CancellationTokenSource m_cancel;

		#endregion

		#region Ctor

		/// <summary>
		/// The component and the attachment are required. The optional source becomes the default
		/// for later uploads.
		/// </summary>
		internal XPChatAttachment(XPComponentChat a_component, IMAttachment a_attachment, bool a_owner, object a_source = null)
		{
			if (a_component == null)
				throw new ArgumentNullException(nameof(a_component));

			if (a_attachment == null)
				throw new ArgumentNullException(nameof(a_attachment));

			Component = a_component;
			BaseAttachment = a_attachment;
			IsOwner = a_owner;
			Source = a_source;
		}

		#endregion

		#region Properties

		public Guid Id {
			get { return BaseAttachment.FileGuid; }
		}

		public IMAttachment BaseAttachment {
			get;
			private set;
		}

		public bool IsOwner {
			get;
			private set;
		}

        public bool IsReleased {
            get;
            internal set;
        }

        /// <summary>
        /// True while an upload or download holds the cancellation slot.
        /// </summary>
        internal bool IsActive {
            get { return m_cancel != null; }
        }

		[ATSupportPropertyChanged]
		public XPChatAttachmentState State {
			get { return AutoGet(XPChatAttachmentState.Unkown); }
			private set {
				// The old value is read before AutoSet so the trace can show the transition;
				// nothing is logged when AutoSet reports no change.
				var oldState = State;
				if (AutoSet(value)) {
					XPLog.Chat.TRACE("{0}: State changed: {1} -> {2}", this, oldState, value);
				}
			}
		}

		[ATSupportPropertyChanged]
		public string LastError {
			get { return AutoGet<string>(default(string)); }
			private set { AutoSet(value); }
		}

		[ATSupportPropertyChanged]
		public string LastFile {
			get { return AutoGet<string>(default(string)); }
			private set { AutoSet(value); }
		}

		[ATSupportPropertyChanged]
		public int Progress {
			get { return AutoGet(0); }
			private set {
				var oldValue = Progress;
				if (AutoSet(value)) {
					// Only some changes are traced, to keep the log short: any change away from 0,
					// a jump from below 50 to above 50, and reaching 100. Example: 0→10 logs,
					// 10→40 does not, 40→60 logs, 40→50 does not, 60→100 logs.
					if (oldValue == 0 || (oldValue < 50 && value > 50) || value == 100) {
						XPLog.Chat.TRACE("{0}: Progress changed: {1} -> {2}", this, oldValue, value);
					}
				}
			}
		}

		internal object Source {
			get;
			private set;
		}
        #endregion

        #region general Stuff
        public void Cancel() {
            try {
                // Takes a snapshot because a finishing transfer may clear m_cancel at the same
                // moment. Cancelling a source that is already disposed throws, and that exception
                // is logged, not rethrown.
                var cancel = m_cancel;
                if (cancel != null) {
                    cancel.Cancel();
                }
            } catch (Exception ex) {
                XPLog.Chat.ERROR(ex);
            }
        }

        public void Release() {
            // The flag is set first. An upload still running sees it in its finally block and
            // calls AutoReleaseAttachment again.
            IsReleased = true;
            Component.AutoReleaseAttachment(this);
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; exceptions from the upload are logged
        /// here. With a_force false, the requested state goes through RefreshState, and the
        /// server's answer may replace it.
        /// </summary>
        internal async void SetState(XPChatAttachmentState a_state, bool a_force = true) {
            var oldState = State;
            if (a_force) {
                State = a_state;
            } else {
                RefreshState(a_state);
            }

            // Only the move from SendPendingAutoUpload to UploadPending starts an automatic
            // upload. The test uses the requested state, not the state that RefreshState finally
            // produced.
            if (a_state == XPChatAttachmentState.UploadPending && oldState == XPChatAttachmentState.SendPendingAutoUpload) {
                try {
                    if (CanUpload()) {
                        await UploadAsync().ContinueWithThreadPool();
                    }
                } catch (Exception ex) {
                    XPLog.Chat.ERROR(ex);
                }
            }
        }

        public override string ToString()
		{
			return String.Format("XPChatAttachment({0}): {1}", State, BaseAttachment);
		}
        #endregion

        #region Upload

        /// <summary>
        /// The source defaults to the stored Source. A throw from inside the try, including the
        /// Released check, still ends in UploadFailed, because the catch sets the final state.
        /// </summary>
        public async Task UploadAsync(object a_source = null)
		{
			if (!CanUpload(a_source))
				throw new InvalidOperationException("Invalid state: " + ToString());

			var cancel = new CancellationTokenSource();

			// Claims the transfer slot. If another upload or download holds it, the new token
			// source is disposed and the call fails before any state changes.
			if (Interlocked.CompareExchange(ref m_cancel, cancel, null) != null) {
				cancel.SafeDispose();
				throw new InvalidOperationException("Upload/Download already in progress");
			}

			var state = State;
			if (a_source == null) {
				a_source = Source;
			}

			try {
				if (IsReleased)
					throw new InvalidOperationException("Released");

				Progress = 0;
				State = XPChatAttachmentState.UploadStarted;

				// Each progress report writes its percentage straight into Progress.
				await IMFileTransfer.UploadAsync(Component.Root.Unity, BaseAttachment, a_source, cancel.Token, new FileTransferProgress(p => {
					{
						Progress = p.TransferedPercent;
					}
				}))
					.ContinueWithThreadPool();

				// Source is updated only after a successful upload, so a later retry reuses the
				// source that worked.
				Source = a_source;
				LastFile = Source as string;

				state = XPChatAttachmentState.UploadDone;
				LastError = null;
				Progress = 100;
			}
			catch (Exception ex) {
				// Cancellation and failure are told apart by the token, not by the exception type.
				// A cancelled upload clears LastError.
				if (cancel.IsCancellationRequested) {
					state = XPChatAttachmentState.UploadCanceled;
					LastError = null;
				}
				else {
					state = XPChatAttachmentState.UploadFailed;
					LastError = ex.Message;
				}

				XPLog.Chat.ERROR("{0}: Upload failed: {1}", this, ex);
			}
			finally {
				// Clears the slot only if it still holds this transfer's source. The final state
				// is published after the slot is freed, so IsActive is already false when
				// observers see the end state.
				Interlocked.CompareExchange(ref m_cancel, null, cancel);
				cancel.SafeDispose();
				State = state;

				// Unlike downloads, an upload is auto-released only when it succeeded or the
				// attachment was released while the upload ran.
				if (IsReleased || state == XPChatAttachmentState.UploadDone) {
					Component.AutoReleaseAttachment(this);
				}
			}
		}

		/// <summary>
		/// A released attachment can never upload, and an owner always can. Anyone else needs a
		/// source (given or stored) and a state in the upload group.
		/// </summary>
		private bool CanUpload(object a_source = null)
		{
			if (IsReleased)
				return false;

			if (IsOwner)
				return true;

			var state = State;

			if (a_source == null) {
				a_source = Source;
			}

            if (a_source != null)
            {
				switch (state) {
                    case XPChatAttachmentState.UploadPending:
                    case XPChatAttachmentState.UploadFailed:
                    case XPChatAttachmentState.UploadCanceled:
                    case XPChatAttachmentState.UploadDone:
                        return true;

                    default:
                        return false;
                }
            }
            return false;
		}
        #endregion

        #region Download

        private DateTime m_lastDownloadStatePolling = DateTime.MinValue;

		public bool CanDownload()
		{
			// The timestamp is updated on every call, so the server is polled only after a pause
			// of more than 1.6 s since the previous call. The first call always polls because the
			// field starts at MinValue. Without polling, most states report true.
			var result = CanDownload(m_lastDownloadStatePolling + MinimumDownloadStatePollingInterval < DateTime.UtcNow);
			m_lastDownloadStatePolling = DateTime.UtcNow;
			return result;
		}

		/// <summary>
		/// For string targets the target is turned into a full file path first. For other types the
		/// target is passed through unchanged.
		/// </summary>
		public async Task<T> DownloadAsync<T>(T a_target = null) where T : class
		{
			if (!CanDownload())
				throw new InvalidOperationException("Invalid state: " + ToString());

			var cancel = new CancellationTokenSource();

			if (Interlocked.CompareExchange(ref m_cancel, cancel, null) != null) {
				cancel.SafeDispose();
				throw new InvalidOperationException("Upload/Download already in progress");
			}

			// Path handling has its own try so that an IO failure frees the transfer slot before
			// the exception is rethrown.
			try {
			if (typeof(T) == typeof(string)) {
				var fileName = a_target as string;
				// An empty target means the Downloads folder under the user profile.
				if (string.IsNullOrWhiteSpace(fileName)) {
					fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
				}
				
				// A path without an extension is treated as a folder, and the attachment's file
				// name is added. Example: a folder Temp with an attachment path ending in
				// report.pdf gives Temp\report.pdf.
				if (!System.IO.Path.HasExtension(fileName)) {
					fileName = System.IO.Path.Combine(fileName, System.IO.Path.GetFileName(BaseAttachment.FilePath));
				}

				var dir = System.IO.Path.GetDirectoryName(fileName);
				if (!System.IO.Directory.Exists(dir)) {
					System.IO.Directory.CreateDirectory(dir);
				}

				a_target = (T) (object) fileName;
			}
			}
			catch {
				Interlocked.CompareExchange(ref m_cancel, null, cancel);
				cancel.SafeDispose();
				throw;
			}

			var state = State;

			try {
				if (IsReleased)
					throw new InvalidOperationException("Released");

				Progress = 0;
				State = XPChatAttachmentState.DownloadStarted;
				LastFile = a_target as string;

				// Returns whatever the transfer layer produced for the target.
				var result = await IMFileTransfer.DownloadAsync<T>(Component.Root.Unity, BaseAttachment, a_target, cancel.Token, new FileTransferProgress(p => { Progress = p.TransferedPercent; }))
					.ContinueWithThreadPool();

				state = XPChatAttachmentState.DownloadDone;
				LastError = null;
				Progress = 100;

				return result;
			}
			catch (Exception ex) {
				if (cancel.IsCancellationRequested) {
					state = XPChatAttachmentState.DownloadCanceled;
					LastError = null;
				}
				else {
					state = XPChatAttachmentState.DownloadFailed;
					LastError = ex.Message;
				}

				XPLog.Chat.ERROR("{0}: Upload failed: {1}", this, ex);
				throw;
			}
			finally {
				Interlocked.CompareExchange(ref m_cancel, null, cancel);
				cancel.SafeDispose();
				State = state;
				// Every download, whatever its outcome, ends with an auto-release request.
				Component.AutoReleaseAttachment(this);
			}
		}

		private bool CanDownload(bool a_refreshState)
		{
			if (IsReleased)
				return false;

			var state = State;
			// Finished transfers allow a download without asking the server. A download already
			// running blocks another one.
			if (state == XPChatAttachmentState.UploadDone || state == XPChatAttachmentState.DownloadDone) {
				return true;
			}

			else if (state == XPChatAttachmentState.DownloadStarted) {
				return false;
			}

            if (a_refreshState) {
                RefreshState();
				state = State;
			}

			switch (state) {
				case XPChatAttachmentState.DownloadPending:
                case XPChatAttachmentState.DownloadCanceled:
                case XPChatAttachmentState.DownloadFailed:
                    return true;

                default:
					// Without a refresh, any other state is allowed. After a refresh, only
					// DownloadPendingWaitUpload is allowed among the remaining states.
					return !a_refreshState || state == XPChatAttachmentState.DownloadPendingWaitUpload;
			}
		}

		/// <summary>
		/// Merges the server's view into the state. Deleted is final and is never overwritten. When
		/// the client is offline or attachments are unsupported, the requested state (or the
		/// current one) is kept.
		/// </summary>
		private void RefreshState(XPChatAttachmentState? a_newState = null)
		{
			if (State == XPChatAttachmentState.Deleted)
				return;

			var state = a_newState ?? State;

			try {
				var client = Component.Client;
				if (client != null && client.IsOnline && client.AttachmentsSupported) {
					var attachmentState = client.Interface.GetAttachmentState(BaseAttachment.FileGuid);
					switch (attachmentState) {
                        case IMAttachmentState.Unknown:
                            // The server knows nothing of the file. A state still unknown or
                            // waiting for upload becomes DownloadPending, and a state whose
                            // numeric value lies between 1 and 7 becomes UploadDone.
                            if (state == XPChatAttachmentState.Unkown || state == XPChatAttachmentState.DownloadPendingWaitUpload) {
                                state = XPChatAttachmentState.DownloadPending;
                            }
                            else if ((int)state > 0 && (int)state < 8) {
                                state = XPChatAttachmentState.UploadDone;
                            }
                            break;

                        case IMAttachmentState.Deleted:
                            state = XPChatAttachmentState.Deleted;
                            break;
                    }
				}
			}
			catch (Exception ex) {
				XPLog.Chat.ERROR(ex);
			}

			// Assigned even after an exception, so a requested state still takes effect.
			State = state;
		}

		#endregion
	}

    /// <summary>
    /// Chat message that also carries a command object.
    /// </summary>
    public class XPChatCommand : XPChatMessage {
        internal XPChatCommand(XPConversation a_conversation, XPCMember a_member, IMMessage a_message, ATCommand a_command) : base(a_conversation, a_member, a_message)
        {
            Command = a_command;
        }

        public ATCommand Command {
            get;
            private set;
        }
    }

    /// <summary>
    /// Message without a member, so the base ToString prints it with the SYSTEM prefix.
    /// </summary>
    public class XPChatMidnight : XPChatMessage {
        internal XPChatMidnight(XPConversation a_conversation, IMMessage a_message) : base(a_conversation, null, a_message)
        {
        }
    }
}
