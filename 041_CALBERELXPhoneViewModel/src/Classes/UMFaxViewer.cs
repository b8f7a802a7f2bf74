/*
 * Loads the fax attached to a journal entry on a background task and, unless cancelled, hands it
 * to the external fax viewer. DoOpenFax and ExecuteCancel share m_download and m_isCanceled.
 * Cancel sets the flag, runs the callback and cancels the running download, and DoOpenFax checks
 * the flag before it opens the viewer. IsLoading and ErrorMessage raise change notifications for
 * binding. A successful load marks the entry read and runs the optional callback.
 */
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public class UMFaxViewer : ATPropertyChangedBase, IWaitingInfo
    {
        [ATSupportPropertyChanged(true)]
        public string ErrorMessage
        {
            get { return AutoGet<string>((string)null, nameof(ErrorMessage)); }
            private set { AutoSet<string>(value, nameof(ErrorMessage)); }
        }

        [ATSupportPropertyChanged(true)]
        public bool IsLoading
        {
            get { return AutoGet<bool>(false, nameof(IsLoading)); }
            private set { AutoSet<bool>(value, nameof(IsLoading)); }
        }

        public string LoadingInfoText => Resource.Um_FaxIsLoading;
        public string CancelText => Resource.Um_Cancel;

        public ATCommand CancelCommand => m_cancelCommand;

        private UMFaxDownload m_download;
        private bool m_isCanceled;

        private readonly ATCommand m_cancelCommand;
        private readonly System.Action m_cancelOrFinishedAction;

        /// <summary>
        /// The callback is optional; CancelOrFinished runs it on cancel and after a successful
        /// load.
        /// </summary>
        public UMFaxViewer(System.Action a_cancelOrFinishedAction = null)
        {
            m_cancelOrFinishedAction = a_cancelOrFinishedAction;

            m_cancelCommand = new ATCommand(ATCommandId.ATCancel, ExecuteCancel);
        }

        /// <summary>
        /// Returns true only for a fax entry whose ImapId holds an int above zero, so a null or
        /// zero ImapId gives false. The entry and its BaseEntry must not be null.
        /// </summary>
        public static bool HasFax(XPJournalEntry a_journalEntry)
        {
            if (a_journalEntry.BaseEntry.ComState.GetComType() != ATComType.Fax)
                return false;

            if (a_journalEntry.BaseEntry.ImapId is int imapId && imapId > 0)
                return true;

            return false;
        }

        public async Task OpenFax(XPJournalEntry a_journalEntry)
        {
            // Task.Run unwraps the async lambda, so awaiting here waits for all of DoOpenFax,
            // including the delay and the read-state update.
            await Task.Run(() => DoOpenFax(a_journalEntry));
        }

        private async Task DoOpenFax(XPJournalEntry a_journalEntry)
        {
            try
            {
                // These are reset on each call so that an error or cancel flag from an earlier
                // open does not carry over.
                ErrorMessage = string.Empty;
                IsLoading = true;
                m_isCanceled = false;

                if (!HasFax(a_journalEntry))
                {
                    ErrorMessage = Resource.Um_NoFaxMessage;
                }
                else
                {
                    m_download = new UMFaxDownload(MasterViewModel.Instance.Model, a_journalEntry);
                    var attachmentName = await m_download.StartDownloadAsync();

                    // A download error text is rethrown as ATException, so the catch below shows
                    // that text instead of the generic message.
                    if (!string.IsNullOrEmpty(m_download.ErrorMessage))
                        throw new ATException(m_download.ErrorMessage);

                    // ReceivedDateTime is converted to local time and formatted with the current
                    // culture. Recipient is null when the entry has no partner contact.
                    var faxData = new ReceivedFaxData
                    {
                        AttachmentName   = attachmentName,
                        ReceivedDateTime = a_journalEntry.BaseEntry.TimeStarted.ToLocalTime().ToString(),
                        NumberOfPages    = a_journalEntry.BaseEntry.NumberOfPages.ToString(),
                        SenderId         = a_journalEntry.UMInfos.SenderId,
                        Body             = a_journalEntry.BaseEntry.Message,
                        Subject          = a_journalEntry.BaseEntry.Subject,
                        Number           = a_journalEntry.BaseEntry.PartnerComIdDisplayValue,
                        Recipient        = a_journalEntry.PartnerContact?.BaseContact
                    };

                    // the fax viewer is closed while the fax is loading or the link has expired before the method is completed..
                    if (!m_isCanceled) 
                        UmExternalTool.OpenFaxViewer(faxData);
                }
            }
            catch (ATException ex)
            {
                ErrorMessage = ex.Message;
                MasterViewModel.Instance.Logger.TRACE(ex);
            }
            catch (System.Exception ex)
            {
                ErrorMessage = Resource.Um_CouldNotLoadFax;
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            // ErrorMessage is empty only when no catch ran and HasFax was true, since the no-fax
            // branch sets a message.
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                // without the delay the databinding between the fax viewer and the attribute IsRead can fail ..
                await Task.Delay(1000);

                await MasterViewModel.Instance.Journal.SetEntriesReadStateAsync(a_journalEntry, true);
                CancelOrFinished();
            }

            IsLoading = false;
        }

        /// <summary>
        /// The flag is set before the download is cancelled, so a download that still completes
        /// does not open the viewer.
        /// </summary>
        private Task ExecuteCancel(IATCommandData a_atCommandData)
        {
            m_isCanceled = true;
            CancelOrFinished();

            try
            {
                // m_download is null when DoOpenFax has not yet created it, for example for an
                // entry without a fax.
                m_download?.Cancel();
            }
            catch (System.Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Exceptions from the callback are logged and swallowed, so neither the cancel command nor
        /// the loading flow fails because of them.
        /// </summary>
        private void CancelOrFinished()
        {
            try
            {
                m_cancelOrFinishedAction?.Invoke();
            }
            catch (System.Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex);
            }
        }

        #region properties

        public static readonly ATPropertyInfo ErrorMessageProperty =
            ATPropertyInfo.Create<UMFaxViewer>(a_c => a_c.ErrorMessage, true);

        public static readonly ATPropertyInfo IsLoadingProperty =
            ATPropertyInfo.Create<UMFaxViewer>(a_c => a_c.IsLoading, true);

        #endregion
    }
}
