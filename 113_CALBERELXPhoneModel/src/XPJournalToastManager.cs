/*
 * Keeps the observable list of journal toasts that are being shown. CheckAndAddEntry adds a toast
 * for an entry whose ComState is Incall_NoConnect or Incall_Connect, unless a toast for that entry
 * is already listed, and it schedules that toast's removal after ShowTimeSpan. Consumers read the
 * Toasts view, and RemoveEntry takes a toast out of the list and SmartDisposes it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;


namespace CALBEREL.XPhone.Model
{
    internal class XPJournalToastManager
    {
        readonly ATObservableCollection<XPJournalToast> m_toasts;
        readonly XPhoneClient m_root;
        /// <summary>
        /// Built over m_toasts in the constructor, so consumers see the same toasts the manager
        /// adds and removes.
        /// </summary>
        public readonly ATReadOnlyObservableCollection<XPJournalToast> Toasts;
        /// <summary>
        /// How long a toast stays listed before the timer in AddEntry removes it.
        /// </summary>
        public static readonly TimeSpan ShowTimeSpan = TimeSpan.FromSeconds(15);

        public XPJournalToastManager(XPhoneClient a_root)
        {
            m_root   = a_root;
            m_toasts = new ATObservableCollection<XPJournalToast>();
            Toasts   = new ATReadOnlyObservableCollection<XPJournalToast>(m_toasts);
        }

        internal void CheckAndAddEntry(XPJournalEntry a_journalEntry)
        {
            if(!ShouldShowToast(a_journalEntry))
                return;

            if(AlreadyExists(a_journalEntry))
                return;

            AddEntry(a_journalEntry);
        }

        internal void RemoveEntry(XPJournalToast a_toast)
        {
            try
            {
                // Null is ignored; the timer in AddEntry calls this whether or not the toast is
                // still listed.
                if(a_toast == null)
                    return;

                m_toasts.Remove(a_toast);
                a_toast.SmartDispose();
            }
            catch(Exception ex)
            {
                XPLog.Journal.ERROR(ex);
            }
        }

        static bool ShouldShowToast(XPJournalEntry a_journalEntry)
        {
            var astate = a_journalEntry.BaseEntry.ComState;
            return astate == ATComStateEnum.Incall_NoConnect ||
                   astate == ATComStateEnum.Incall_Connect || 
                   astate == ATComStateEnum.Incall_NoConnect;
        }

        /// <summary>
        /// Entries are compared with ==, so a second call for the same entry adds no second toast.
        /// </summary>
        bool AlreadyExists(XPJournalEntry a_journalEntry) { return m_toasts.Any(a_toast => a_toast.JournalEntry == a_journalEntry); }

        void AddEntry(XPJournalEntry a_journalEntry)
        {
            var toast = new XPJournalToast(m_root, a_journalEntry);
            m_toasts.Add(toast);

            // Not awaited, so the caller returns at once and the toast is removed and disposed on
            // the thread pool 15 seconds later.
            Task.Run(async () =>
                     {
                         await Task.Delay(ShowTimeSpan)
                                   .ContinueWithThreadPool();

                         RemoveEntry(toast);
                     });
        }
    }
}
