/*
 * Supplies the journal-entry commands: copying the partner's call number, submitting an entry
 * through DatevIntegration, and opening a fax or voicemail. Each Add helper tests the entry and
 * adds its command only when the test passes. The Execute methods catch and log any exception as a
 * warning and then return a completed task. GetCallNumber is shared by the add check and the copy
 * action, so the command appears only when the copy would have a number to place on the clipboard.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight.Messaging;
using RDPCOMAPILib;
using System;
using System.Threading.Tasks;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    public partial class CommandProvider
    {
        #region CopyCallNumber

        /// <summary>
        /// Offered only when GetCallNumber yields a non-empty string, so journal entries of
        /// unlisted com types never show it.
        /// </summary>
        private void AddCopyCallNumberIfPossible(IXPCommandToolbar a_toolbar, XPJournalEntry a_journalEntry)
        {
            if (!String.IsNullOrEmpty(GetCallNumber(a_journalEntry)))
            {
                a_toolbar.AddCommand(CopyCallNumberCommand, a_journalEntry);
            }
        }

        /// <summary>
        /// The number is looked up again at execution time. Clipboard or lookup failures are logged
        /// as warnings and swallowed, and the task always completes with true.
        /// </summary>
        private static Task ExecuteCopyCallNumber(XPJournalEntry a_journalEntry, IATCommandData a_data)
        {
            try
            {
                var callNumber = GetCallNumber(a_journalEntry);
                if (!String.IsNullOrEmpty(callNumber))
                {
                    System.Windows.Clipboard.SetText(callNumber);
                }
            }
            catch (Exception exception)
            {
                App.Logger.WARNING(exception);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Phone, voicemail and chat entries return the partner number in international display
        /// form, or PartnerComIdValue when the entry has no partner call number object; for
        /// example, a chat entry without one yields its com id value. Every other com type returns
        /// an empty string.
        /// </summary>
        private static string GetCallNumber(XPJournalEntry a_journalEntry)
        {
            switch (a_journalEntry.BaseEntry.ComState.GetComType())
            {
                case ATComType.Phone:
                case ATComType.VoiceMail:
                case ATComType.Chat:
                    {
                        var callNumber = a_journalEntry.BaseEntry.GetPartnerCallNumber();
                        return callNumber != null ? callNumber.DisplayNumberInternational : a_journalEntry.BaseEntry.PartnerComIdValue;
                    }
                default:
                    {
                        return String.Empty;
                    }
            }
        }

        #endregion

        #region JournalSubmitEntryToDatev

        private void AddJournalSubmitEntryToDatevIfPossible(IXPCommandToolbar a_toolbar, XPJournalEntry a_journalEntry)
        {
            // Comparing with true treats both a missing integration and a false result as not
            // connected.
            if (MasterViewModel.Instance.DatevIntegration?.ConnectedToDatev() != true)
            {
                return;
            }
            // The ?. makes a missing partner call number count as empty, so the command is added
            // only when a non-empty CallNumber exists.
            if (!String.IsNullOrEmpty(a_journalEntry.BaseEntry.GetPartnerCallNumber()?.CallNumber))
            {
                a_toolbar.AddCommand(JournalSubmitEntryToDatevCommand, a_journalEntry);
            }
        }

        /// <summary>
        /// If the integration is null or the submission throws, the exception is logged as a
        /// warning and the task still completes with true.
        /// </summary>
        private static Task ExecuteJournalSubmitEntryToDatev(XPJournalEntry a_journalEntry, IATCommandData a_data)
        {
            try
            {
                MasterViewModel.Instance.DatevIntegration.SubmitJournalEntryToDatev(a_journalEntry);
            }
            catch (Exception exception)
            {
                App.Logger.WARNING(exception);
            }
            return Task.FromResult(true);
        }

        #endregion

        #region OpenUmVoiceMailFile

        private void AddOpenFaxCommandIfPossible(IXPCommandToolbar a_toolbar, XPJournalEntry a_context)
        {
            // Whether the entry carries a fax is decided entirely by UMFaxViewer.HasFax.
            if (Classes.UMFaxViewer.HasFax(a_context))
            {
                a_toolbar.AddCommand(OpenFaxViewerCommand, a_context);
            }
        }

        private void AddOpenVoiceMailCommandIfPossible(IXPCommandToolbar a_toolbar, XPJournalEntry a_context)
        {
            // Only entries whose com type is VoiceMail get the voicemail command.
            if (a_context.BaseEntry.ComState.GetComType() == ATComType.VoiceMail)
            {
                a_toolbar.AddCommand(OpenVoiceMailCommand, a_context);
            }
        }
        #endregion
    }
}
