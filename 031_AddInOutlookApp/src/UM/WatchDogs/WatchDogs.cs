using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.WatchDogs
{
    /// <summary>
    /// Keeps the watchdogs for opened items and owns their log subscriptions. Every watchdog
    /// removed from the list is closed and unsubscribed first.
    /// </summary>
    internal class WatchDogs
    {
        #region Fields

        private readonly WatchDogFactory m_factory;
        private readonly List<WatchDogBase> m_watchDogs;

        #endregion

        #region Log

        private const string LogPrefix = "WatchDogs - ";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        private void Fire_Out_Log_Error(string a_msg)
        {
            if (Out_Log_Error == null) return;
            Out_Log_Error(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            if (Out_Log_Debug == null) return;
            Out_Log_Debug(a_msg);
        }

        #endregion

        #region Contructor

        public WatchDogs()
        {
            m_watchDogs = new List<WatchDogBase>();
            m_factory = new WatchDogFactory();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Only the Explorer context is filtered. One closable Explorer watchdog is dropped, and a
        /// forwarded-voice item or an already watched EntryID creates nothing. Other contexts
        /// always add a new watchdog.
        /// </summary>
        public void Register(WatchDogData a_data)
        {
            if (a_data.Context == OlContext.Explorer) // two cases can apply here
            {
                // a) if the drweb has the status as a CLOSE_ALLOWED (saved or sent) then clean up the watchdog list of the Explorer context and use the new data for the new watchdog creation
                Unregister(dog => dog.OlContext == OlContext.Explorer && dog.CloseAllowed());

                // b) at this point an existend watchdog dat existed but was removed (case a) thats why no other wachtdog with the same context and entryId can exists => otherwise no new watchdog creation required
                if (Observervation_Not_Required(a_data)) return;
                // c) required for already read exchange items.
                if (Already_Observed(a_data)) return;
            }
            // Log handlers are attached before Register so that messages raised during
            // registration are relayed.
            WatchDogBase olWatchDog = m_factory.Create(a_data);
            olWatchDog.Out_Log_Debug += watchDog_Out_Log_Debug;
            olWatchDog.Out_Log_Error += watchDog_Out_Log_Error;
            olWatchDog.Register(a_data);
            m_watchDogs.Add(olWatchDog);
        }

        private bool Observervation_Not_Required(WatchDogData a_data)
        {
            // Starts as true, so if reading MessageClass throws, the item is treated as needing no
            // observation.
            bool msgClassIsForwardedVoiceMessage = true;
            try
            {
                // this cast can fail if the mailItem could not be downcasted and is only a MailItemBase => no further actions required
                msgClassIsForwardedVoiceMessage = String.Equals(a_data.OlMailItem.MessageClass,
                    "IPM.Note.CALBEREL.VoiceInForward", System.StringComparison.OrdinalIgnoreCase);
            }
            catch (System.Exception)
            {

            }

            return msgClassIsForwardedVoiceMessage;
        }

        private bool Already_Observed(WatchDogData a_data)
        {
            return m_watchDogs.Any(dog => dog.EntryId == a_data.OlMailItem.EntryID);
        }

        private void watchDog_Out_Log_Debug(string a_msg)
        {
            Fire_Out_Log_Debug(a_msg);
        }

        private void watchDog_Out_Log_Error(string a_msg)
        {
            Fire_Out_Log_Error(a_msg);
        }

        public void Unregister(OlContext a_olContext, string a_entryId)
        {
            Unregister(dog => dog.OlContext == a_olContext && dog.EntryId == a_entryId);
        }

        /// <summary>
        /// Closes and removes only the first matching watchdog. If closing throws, the error is
        /// logged and that watchdog stays in the list.
        /// </summary>
        private void Unregister(Predicate<WatchDogBase> out_Check)
        {
            try
            {
                if (m_watchDogs.Count == 0)
                    return;

                if (!m_watchDogs.Any(x => out_Check(x)))
                    return;

                WatchDogBase olWatchDog = m_watchDogs.First(x => out_Check(x));
                if (olWatchDog == null)
                    return;

                Close_WatchDog(olWatchDog);
                m_watchDogs.Remove(olWatchDog);
            }
            catch (System.Exception exception)
            {
                Fire_Out_Log_Error(LogPrefix + "Unregister Exception: " + exception);
            }
        }

        /// <summary>
        /// Log handlers are detached last so that messages raised while closing are still relayed.
        /// </summary>
        private void Close_WatchDog(WatchDogBase a_watchDog)
        {
            a_watchDog.RemoveConnection();
            a_watchDog.Close();
            a_watchDog.Out_Log_Debug -= watchDog_Out_Log_Debug;
            a_watchDog.Out_Log_Error -= watchDog_Out_Log_Error;
        }

        /// <summary>
        /// Only fax watchdogs carry a reply/forward EntryID. The callback is invoked only when true
        /// is returned.
        /// </summary>
        public bool Try_Get_Original_EntryId(string a_replyOrForwardEntryId, Action<string> out_EntryId)
        {
            Func<WatchDogBase, bool> Check =
                watchDog => watchDog is WatchDogFax &&
                            (watchDog as WatchDogFax).ReplyOrForwardEntryId == a_replyOrForwardEntryId;

            if (!m_watchDogs.Any(Check))
            {
                return false;
            }

            WatchDogBase olWatchDog = m_watchDogs.First(Check);
            if (olWatchDog == null)
            {
                return false;
            }

            out_EntryId.Invoke(olWatchDog.EntryId);
            return true;
        }

        /// <summary>
        /// Exceptions are swallowed. A failure on one watchdog ends the loop before Clear, so later
        /// ones are not closed.
        /// </summary>
        public void Close()
        {
            try
            {
                m_watchDogs.ForEach(Close_WatchDog);
                m_watchDogs.Clear();
            }
            catch (System.Exception)
            {
            }
        }

        #endregion
    }
}
