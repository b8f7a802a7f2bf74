/*
 * Downloads the voicemail audio of one journal entry into a local WAV file and publishes its path
 * for playback. StartDownload sets IsLoading, replaces any earlier cancellation source with a new
 * one and awaits DownloadFile. Errors end up in ErrorMessage, and IsLoading is cleared on every
 * exit. DownloadFile reuses an existing non-empty WAV file. Otherwise it streams the message into
 * a temporary file and moves that onto the WAV name, then marks the entry read and sets
 * VoiceMailFilename. Cancel and Dispose signal the current token, which only the stream save
 * observes.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.Classes
{
	public class VoiceMailDownloadHelper : ATPropertyChangedBase, IDisposable
	{
		/// <summary>
		/// These are public and assignable. They supply the extensions for the final and the
		/// temporary file names.
		/// </summary>
		public static string FileExtensionWav = "wav";

		public static string FileExtensionTmp = "tmp";

		private readonly XPJournalEntry m_journalEntry;

		private CancellationTokenSource m_cancelTokenSource;

		private bool m_disposed;

		public static readonly ATPropertyInfo ErrorMessageProperty = ATPropertyInfo.Create<VoiceMailDownloadHelper>((VoiceMailDownloadHelper a_c) => a_c.ErrorMessage, true, false);

		[ATSupportPropertyChanged(true)]
		public string ErrorMessage
		{
			get
			{
				return AutoGet<string>();
			}
			private set
			{
				AutoSet(value, "ErrorMessage");
			}
		}

		[ATSupportPropertyChanged(true)]
		public bool IsLoading
		{
			get
			{
				return AutoGet<bool>();
			}
			private set
			{
				AutoSet(value, "IsLoading");
			}
		}
		[ATSupportPropertyChanged(true)]
		public string VoiceMailFilename
		{
			get
			{
				return AutoGet<string>();
			}
			private set
			{
				AutoSet(value, "VoiceMailFilename");
			}
		}

		public VoiceMailDownloadHelper(XPJournalEntry a_journalEntry)
		{
			m_journalEntry = a_journalEntry;
		}

		public async Task StartDownload()
		{
			try
			{
				MasterViewModel.Instance.Logger.TRACE("VoiceMailPlayer: Start Download...");
				IsLoading = true;
				// A token from an earlier call is cancelled and disposed, so each download gets a
				// fresh token.
				if (m_cancelTokenSource != null)
				{
					m_cancelTokenSource.Cancel();
					m_cancelTokenSource.Dispose();
				}
				m_cancelTokenSource = new CancellationTokenSource();
				await DownloadFile();
				MasterViewModel.Instance.Logger.TRACE("VoiceMailPlayer: Download finished.");
				return;
			}
			catch (Exception ex)
			{
				// DownloadFile catches its own exceptions, so this catch only sees failures
				// outside it, such as in logging or token handling.
				ErrorMessage = ex.Message;
				return;
			}
			finally
			{
				IsLoading = false;
			}
		}

		internal void Cancel()
		{
			try
			{
				m_cancelTokenSource?.Cancel();
			}
			catch (Exception a_ex)
			{
				MasterViewModel.Instance.Logger.ERROR(a_ex);
			}
		}

		public void Dispose()
		{
			if (m_disposed)
			{
				return;
			}
			m_disposed = true;
			try
			{
				m_cancelTokenSource?.Cancel();
				m_cancelTokenSource?.Dispose();
				m_cancelTokenSource = null;
			}
			catch (Exception a_ex)
			{
				MasterViewModel.Instance.Logger.ERROR(a_ex);
			}
		}

		private async Task DownloadFile()
		{
			try
			{
				UMFileStore fileStore = new UMFileStore(MasterViewModel.Instance.Model);
				// An entry without an IMAP id is skipped: no file is written, the read state is
				// not changed and VoiceMailFilename is left as it was.
				if (m_journalEntry.BaseEntry.ImapId.HasValue)
				{
					string fullname = fileStore.GetFullFilename(m_journalEntry.BaseEntry.Guid.ToString(), m_journalEntry.BaseEntry.ImapId.Value, FileExtensionWav);
					// A zero-length WAV file is deleted, so it is downloaded again rather than
					// reused.
					if (File.Exists(fullname) && new FileInfo(fullname).Length == 0L)
					{
						File.Delete(fullname);
					}
					if (File.Exists(fullname))
					{
						VoiceMailFilename = fullname;
						MasterViewModel.Instance.Logger.TRACE("Voicemail (Guid: " + m_journalEntry.BaseEntry.Guid.ToString() + " / ImapId: " + m_journalEntry.BaseEntry.ImapId.Value.ToString() + ") saved: " + fullname + "  File already exists!");
					}
					else
					{
						// The data goes to a .tmp file first and is moved onto the .wav name only
						// after it is fully saved.
						string tmpFullname = fileStore.GetFullFilename(m_journalEntry.BaseEntry.Guid.ToString(), m_journalEntry.BaseEntry.ImapId.Value, FileExtensionTmp);
						using (Stream input = MasterViewModel.Instance.Journal.GetUmMessageStream(m_journalEntry))
						{
							await ATStreamHelper.SaveStreamToFileAsync(input, tmpFullname, m_cancelTokenSource.Token);
						}
						// The result of the move is only logged.
						bool moveFileExResult = NativeMethods.MoveFileEx(tmpFullname, fullname, 8);
						MasterViewModel.Instance.Logger.TRACE("Voicemail (Guid: " + m_journalEntry.BaseEntry.Guid.ToString() + " / ImapId: " + m_journalEntry.BaseEntry.ImapId.Value.ToString() + ") saved: " + fullname + "  MoveFileExResult: " + moveFileExResult.ToString());
					}
					// The entry is marked read whether the file was reused or newly downloaded.
					await MasterViewModel.Instance.Journal.SetEntriesReadStateAsync(m_journalEntry, true);
					// IsLoading is cleared here before the filename is published, and
					// StartDownload's finally clears it again.
					IsLoading = false;
					VoiceMailFilename = fullname;
				}
			}
			catch (Exception a_ex)
			{
				MasterViewModel.Instance.Logger.ERROR(a_ex);
				ErrorMessage = a_ex.Message;
				// On failure the filename is reset to empty rather than keeping an earlier value.
				VoiceMailFilename = string.Empty;
			}
		}
	}
}
