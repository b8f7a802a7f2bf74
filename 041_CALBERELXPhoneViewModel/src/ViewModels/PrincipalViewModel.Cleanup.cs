/*
 * Tears down the main view model when it is no longer needed: it stops message and event delivery
 * to this instance, then disposes its bridges, badges, hotkeys, toolbar, observers, softphone
 * objects and collections. A step that throws is logged, the steps after it are skipped, and the
 * base cleanup still runs.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ClientSync;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Task = System.Threading.Tasks.Task;



namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed partial class PrincipalViewModel : ViewModel
    {
        #region constructor + destructor

        /// <summary>
        /// Static, so one lock object is shared by every instance.
        /// </summary>
        private static readonly object s_syncLock = new object();
        /// <summary>
        /// 1200 ms, i.e. 1.2 seconds, shared by all instances.
        /// </summary>
        private static readonly TimeSpan m_cloudPbxPasswordDelay = TimeSpan.FromMilliseconds(1200);




        #region cleanup

        public override void Cleanup()
        {
            try
            {
                // Removes every messenger registration held by this instance, so broadcast
                // messages stop reaching it.
                Messenger.Default.Unregister(this);

                // The singleton outlives this view model, so its events must be detached or they
                // would keep calling handlers on a cleaned-up instance.
                MasterViewModel.Instance.Journal.OnJournalMessage -= Journal_OnJournalMessage;
                MasterViewModel.Instance.Journal.OnJournalCallNotificationToOffice365 -= Journal_OnJournalCallNotificationToOffice365;
                MasterViewModel.Instance.Model.Main.ConversationManager.OnConversationActivated -= ConversationManager_ConversationActivated;


                // The bridges may be null, so each is checked; its handler is detached before it
                // is disposed.
                if (m_missedCallsJournalBindingBridge != null)
                {
                    m_missedCallsJournalBindingBridge.PropertyChanged -= MissedCallsJournalBindingBridgeOnPropertyChanged;
                    m_missedCallsJournalBindingBridge.Dispose();
                }
                if (m_newFederationRequestBindingBridge != null)
                {
                    m_newFederationRequestBindingBridge.PropertyChanged -= MissedCallsJournalBindingBridgeOnPropertyChanged;
                    m_newFederationRequestBindingBridge.Dispose();
                }
                m_journalTaskbarBadge?.Dispose();
                m_reminderTaskbarBadge?.Dispose();
                m_presenceStatusBridge?.Dispose();
                m_activeMeetingsTaskbarBadge?.Dispose();

                m_hotkeyManager.UnregisterHotkeys();

                // Reads the field once into a local so the null check and the dispose act on the
                // same object.
                var toolbar = m_mainToolbar;
                if (toolbar != null)
                    ToolbarHelper.Dispose(toolbar);

                ATCSServices.SafeDispose(m_observer);
                ATCSServices.SafeDispose(m_settingsObserver);
                ATCSServices.SafeDispose(m_clientObserver);

                // The test call and config are disposed before the softphone itself, and its lock
                // last.
                ATCSServices.SafeDispose(m_softphoneTestCall);
                ATCSServices.SafeDispose(m_softphoneConfig);
                ATCSServices.SafeDispose(m_softphone);
                ATCSServices.SafeDispose(m_softphoneLock);

                ATCSServices.SafeDispose(m_lyncMonitor);
                ATCSServices.SafeDispose(m_commandLineHelper);

                ConsolidatedDeviceCollection?.SmartDispose();
                m_devices?.SmartDispose();
                m_consolidatedForwardingList?.SmartDispose();
                TidyUpConversations(a_removeAll: true);

                Logger.TRACE("PrincipalViewModel cleaned up");
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            // Kept outside the try so the base cleanup runs even when a step above throws.
            base.Cleanup();
        }

        #endregion



        #endregion constructor + destructor
    }
}
